/*
 * Models the server's subscription status. It holds int flags and codes, a status string, a trial
 * end time, the current subscription id, the user's subscriptions and UI hints. Every mapped key
 * ignores nulls, so a null leaves the field at its default: 0, false or null. IsTrialEligible is
 * excluded from JSON and holds client-side state only.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WOK.Data
{
    public class SubscriptionStatusData
    {
        /// <summary>
        /// An int flag, not a bool, so callers must compare it with a number.
        /// </summary>
        [JsonProperty("is_subscribed", NullValueHandling = NullValueHandling.Ignore)]
        public int IsSubscribed;
        [JsonProperty("platform", NullValueHandling = NullValueHandling.Ignore)]
        public int Platform;
        [JsonProperty("provider", NullValueHandling = NullValueHandling.Ignore)]
        public int Provider;
        [JsonProperty("payment_mode_type", NullValueHandling = NullValueHandling.Ignore)]
        public int PaymentModeType;
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status;
        /// <summary>
        /// A long, left at 0 when the key is missing or null.
        /// </summary>
        [JsonProperty("trial_end_date", NullValueHandling = NullValueHandling.Ignore)]
        public long TrialEndDate;
        [JsonProperty("subscription", NullValueHandling = NullValueHandling.Ignore)]
        public Subscription Subscription;
        /// <summary>
        /// Null when the response omits the key, so callers must check before iterating.
        /// </summary>
        [JsonProperty("user_subscriptions", NullValueHandling = NullValueHandling.Ignore)]
        public List<UserSubscriptions> UserSubscriptions;
        /// <summary>
        /// Server-sent flags and text for which subscription buttons and trial messages to show.
        /// </summary>
        [JsonProperty("ui", NullValueHandling = NullValueHandling.Ignore)]
        public UI UI;
        /// <summary>
        /// JsonIgnore keeps this out of both reading and writing, so no response ever sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsTrialEligible;
    }

    public class Subscription
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id;
    }
    /// <summary>
    /// One subscription of the user: its product key and an int upgrade flag.
    /// </summary>
    public class UserSubscriptions
    {
        [JsonProperty("unique_key", NullValueHandling = NullValueHandling.Ignore)]
        public string UniqueKey;

        [JsonProperty("is_upgraded", NullValueHandling = NullValueHandling.Ignore)]
        public int IsUpgrade;
    }

    /// <summary>
    /// Each button flag is false when its key is missing or null, so a missing hint hides nothing
    /// by itself.
    /// </summary>
    public class UI
    {
        [JsonProperty("show_start_trial_button", NullValueHandling = NullValueHandling.Ignore)]
        public bool ShowStartTrialButton;
        [JsonProperty("show_cancel_button", NullValueHandling = NullValueHandling.Ignore)]
        public bool ShowCancelButton;
        [JsonProperty("show_change_button", NullValueHandling = NullValueHandling.Ignore)]
        public bool ShowChangeButton;
        [JsonProperty("trial_expiry_text", NullValueHandling = NullValueHandling.Ignore)]
        public string TrialExpiryText;
        [JsonProperty("trial_status_text", NullValueHandling = NullValueHandling.Ignore)]
        public string TrialStatusText;
    }
}
