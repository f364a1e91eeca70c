/*
 * Describes one pay-as-you-go package as sent by the server: the brick quantity, price, discount
 * percent, promotional text and colour.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class PayAsYouGoPackageData
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("description")]
        public string Description;
        [JsonProperty("brick_qty")]
        public int BrickQty;
        /// <summary>
        /// Price is read into a float.
        /// </summary>
        [JsonProperty("price")]
        public float Price;
        [JsonProperty("discount_percent")]
        public int DiscountPercentage;
        [JsonProperty("promotional_text")]
        public string Promotional;
        /// <summary>
        /// An int, not a bool, so callers must compare it with a number.
        /// </summary>
        [JsonProperty("is_active")]
        public int IsActive;
        [JsonProperty("package_type")]
        public string PackageType;
        /// <summary>
        /// The "unique_key" key fills ProductId, linking the package to a store product.
        /// </summary>
        [JsonProperty("unique_key")]
        public string ProductId;
        [JsonProperty("pack_color")]
        public string PackColor;
    }
}
