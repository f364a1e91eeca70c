/*
 * Holds the version gate for a device type: the version string, the normal and forced messages, a
 * force_update flag and a store URL. This class never compares versions itself.
 */
using System;
using Newtonsoft.Json;

namespace WOK.Data
{
    public class VersionGate
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("version")]
        public string Version;
        [JsonProperty("device_type")]
        public string DeviceType;
        [JsonProperty("normal_message")]
        public string Message;
        [JsonProperty("force_message")]
        public string ForceMessage;
        /// <summary>
        /// Read as a bool from "force_update". A missing key leaves it false.
        /// </summary>
        [JsonProperty("force_update")]
        public bool ForceUpdate;
        [JsonProperty("store_url")]
        public string StoreUrl;
    }
}
