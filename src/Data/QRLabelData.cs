/*
 * Carries the label_id of a scanned QR label.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class QRLabelData
    {
        [JsonProperty("label_id")]
        public string LabelId;
    }
}
