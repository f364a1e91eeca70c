/*
 * One receiver's first name, last name and email, read from snake_case JSON keys.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace WOK.Data
{
    [System.Serializable]
    public class ReceiverData
    {
        [JsonProperty("first_name")] public string FirstName;
        [JsonProperty("last_name")] public string LastName;
        [JsonProperty("email")] public string EmailAddress;
    }
}
