/*
 * Key, type and value strings attached to account entries and their lines.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {
    public class Information {

        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
