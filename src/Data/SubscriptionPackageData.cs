/*
 * Describes one subscription package: its duration in months, bricks per month, price, discount,
 * trial days, text and colour.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class SubscriptionPackageData
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("description")]
        public string Description;
        /// <summary>
        /// From "duration_months", so the value is a count of months.
        /// </summary>
        [JsonProperty("duration_months")]
        public int Duration;
        /// <summary>
        /// Comes from "bricks_per_month", not "brick_qty" as in the pay-as-you-go packages.
        /// </summary>
        [JsonProperty("bricks_per_month")]
        public int BrickQty;
        [JsonProperty("price")]
        public float Price;
        [JsonProperty("discount_percent")]
        public int DiscountPercentage;
        [JsonProperty("promotional_text")]
        public string Promotional;
        [JsonProperty("trial_days")]
        public int TrialDays;
        /// <summary>
        /// IsActive and IsUnlimited are ints, not bools, so callers must compare them with numbers.
        /// </summary>
        [JsonProperty("is_active")]
        public int IsActive;
        [JsonProperty("is_unlimited")]
        public int IsUnlimited;
        [JsonProperty("subscription_type")]
        public string PackageType;
        /// <summary>
        /// The "unique_key" key fills ProductId, the store product for this package.
        /// </summary>
        [JsonProperty("unique_key")]
        public string ProductId;
        [JsonProperty("trial_includes")]
        public string TrialIncludeText;
        [JsonProperty("pack_color")]
        public string PackColor;
    }
}
