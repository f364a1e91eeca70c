/*
 * One notification with id, title, description and an int status. Here the using directive sits
 * inside the namespace.
 */
namespace WOK.Data
{
    using Newtonsoft.Json;

    public class NotificationData
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("title")] public string Title;
        [JsonProperty("desc")] public string Description;
        [JsonProperty("status")] public int Status;
    }
}
