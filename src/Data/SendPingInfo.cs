/*
 * Wraps a sent brick together with an is_self flag.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class SendPingInfo
    {
        [JsonProperty("is_self")]
        public bool IsSelf;
        [JsonProperty("brick")]
        public BrickData Brick;
    }
}
