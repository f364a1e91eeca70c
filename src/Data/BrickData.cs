/*
 * Defines the JSON shapes for a brick and its ping counts, and adds two small client-side holders
 * for paging and filtering. Newtonsoft.Json maps each snake_case key to a field.
 * NullValueHandling.Ignore makes a JSON null skip the field when reading, so the field keeps its
 * default or initializer; when writing, null fields are left out. BrickData also nests
 * BulkRecipients and OrganizationData objects. Pagination and Filter carry no brick data and keep
 * their own defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace WOK.Data
{
    /// <summary>
    /// Ping counts for a brick. A missing or null key leaves a count at 0.
    /// </summary>
    public class BrickStats
    {
        [JsonProperty("owned_pings_count", NullValueHandling = NullValueHandling.Ignore)]
        public int OwnedPings;
        [JsonProperty("gifted_pings_count", NullValueHandling = NullValueHandling.Ignore)]
        public int GiftedPings;
        [JsonProperty("received_pings_count", NullValueHandling = NullValueHandling.Ignore)]
        public int ReceivedPings;
    }

    /// <summary>
    /// Marks the class as serializable for .NET and Unity serializers, separately from the Json.NET
    /// attributes below.
    /// </summary>
    [Serializable]
    public class BrickData
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id;

        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        public string Code;

        [JsonProperty("sender_name", NullValueHandling = NullValueHandling.Ignore)]
        public string SenderName;

        [JsonProperty("receiver_name", NullValueHandling = NullValueHandling.Ignore)]
        public string ReceiverName;

        /// <summary>
        /// The "full_name" key fills Name, so the field name and the key do not match.
        /// </summary>
        [JsonProperty("full_name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name;

        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email;

        [JsonProperty("phone_no", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber;

        [JsonProperty("occasion", NullValueHandling = NullValueHandling.Ignore)]
        public string Occasion;

        [JsonProperty("img", NullValueHandling = NullValueHandling.Ignore)]
        public string Image;
        [JsonProperty("img_1", NullValueHandling = NullValueHandling.Ignore)]
        public string Image1;
        [JsonProperty("img_2", NullValueHandling = NullValueHandling.Ignore)]
        public string Image2;
        
        [JsonProperty("icon_url", NullValueHandling = NullValueHandling.Ignore)]
        public string IconUrl;

        /// <summary>
        /// Starts at -1, so a missing or null key leaves -1 instead of the int default of 0.
        /// </summary>
        [JsonProperty("is_default_bricks", NullValueHandling = NullValueHandling.Ignore)]
        public int IsDefaultBrick = -1;

        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message;

        [JsonProperty("total_like", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalLikes;

        [JsonProperty("total_love", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalLoves;

        [JsonProperty("total_cheer", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalCheers;

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public int Status;

        /// <summary>
        /// Read as a 64-bit number. A missing or null key leaves 0.
        /// </summary>
        [JsonProperty("send_at", NullValueHandling = NullValueHandling.Ignore)]
        public long SendAt;

        [JsonProperty("is_scheduled", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsScheduled;

        [JsonProperty("is_highlighted", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsHighlighted;

        [JsonProperty("is_approved", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsApproved;

        [JsonProperty("is_owner", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsOwner;

        [JsonProperty("can_view_content", NullValueHandling = NullValueHandling.Ignore)]
        public bool CanViewContent;

        [JsonProperty("is_private", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsPrivate;

        [JsonProperty("is_private_placeholder", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsPrivatePlaceholder;

        [JsonProperty("is_quarantined", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsQuarantined;

        [JsonProperty("organization_id", NullValueHandling = NullValueHandling.Ignore)]
        public string OrganizationId;

        /// <summary>
        /// Stays null when the response has no "bulk_recipients" key, so callers must check for
        /// null before iterating.
        /// </summary>
        [JsonProperty("bulk_recipients", NullValueHandling = NullValueHandling.Ignore)]
        public List<BulkRecipients> BulkRecipients;

        /// <summary>
        /// Parsed from a nested "organization" object into OrganizationData.
        /// </summary>
        [JsonProperty("organization", NullValueHandling = NullValueHandling.Ignore)]
        public OrganizationData OrganizationData;

        /// <summary>
        /// This field and the two below have no JsonProperty attribute, so Json.NET matches each
        /// one by its own field name.
        /// </summary>
        public Sprite OccasionImage;
        public Status BrickStatus;

        public bool BrickAnimation;
    }

    /// <summary>
    /// Paging values. Unlike the brick fields, these keys have no NullValueHandling.Ignore, so a
    /// JSON null is not skipped. "totalPages" is camelCase, unlike the other keys here.
    /// </summary>
    public class Pagination
    {
        [JsonProperty("total")]
        public int Total;
        [JsonProperty("page")]
        public int Page = 1;
        [JsonProperty("limit")]
        public int Limit = 100;
        [JsonProperty("totalPages")] 
        public int TotalPages = 1;

        /// <summary>
        /// Restores the same values as the field initializers (0, page 1, limit 100, 1 page), so a
        /// reused instance starts a fresh query at the first page. Keep the two in step if a
        /// default changes.
        /// </summary>
        public void Reset()
        {
            Total = 0;
            Page = 1;
            Limit = 100;
            TotalPages = 1;
        }
    }
    
    /// <summary>
    /// Has no JSON attributes. Type is a plain int whose values are not defined here.
    /// </summary>
    public class Filter
    {
        public int Type;
        public string Search;
    }
}
