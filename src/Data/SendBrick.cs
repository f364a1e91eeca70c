/*
 * Holds the payload for sending a brick, including recipient details, message, schedule, category
 * and animation ids, images and time zone.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace WOK.Data
{
    public class SendBrick
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("first_name")] 
        public string FirstName;
        [JsonProperty("last_name")] 
        public string LastName;
        [JsonProperty("email")]
        public string Email;
        [JsonProperty("phone_no")]
        public string PhoneNo;
        [JsonProperty("message")] 
        public string Message;
        /// <summary>
        /// A long with no unit fixed in this class. It defaults to 0 when not set.
        /// </summary>
        [JsonProperty("schedule_date")]
        public long ScheduleDate;
        [JsonProperty("category_id")]
        public string CategoryId;
        [JsonProperty("animation_id")]
        public string AnimationId;
        /// <summary>
        /// Json.NET writes byte arrays as base64 strings, so the full image and the thumbnail
        /// travel as text.
        /// </summary>
        [JsonProperty("img")]
        public byte[] FullImage;
        [JsonProperty("img_1")]
        public byte[] ThumbnailImage;
        [JsonProperty("receiver_id")]
        public string ReceiverId;
        [JsonProperty("timezone")]
        public string TimeZone;
        /// <summary>
        /// Defaults to the string "0" when not set.
        /// </summary>
        [JsonProperty("delivery_method")]
        public string DeliveryMethod = "0";
        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET would include it under its field name.
        /// </summary>
        public Sprite PingImage;

        /// <summary>
        /// The only constructor, so every instance needs an id.
        /// </summary>
        public SendBrick(string id)
        {
            Id = id;
        }
    }
}
