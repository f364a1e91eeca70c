/*
 * Holds one bulk recipient's email, first name and last name, read from snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class BulkRecipients
    {
        [JsonProperty("email")] public string Email;
        [JsonProperty("first_name")] public string FirstName;
        [JsonProperty("last_name")] public string LastName;
    }
}
