/*
 * One gallery image of an organization. The "img" key fills ImageUrl, and "order_index" gives its
 * display position.
 */
using Newtonsoft.Json;
namespace WOK.Data
{
    public class BusinessGalleryData
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("organization_id")]
        public string OrganizationId;
        [JsonProperty("img")]
        public string ImageUrl;
        [JsonProperty("order_index")]
        public int DisplayOrder;
    }
}
