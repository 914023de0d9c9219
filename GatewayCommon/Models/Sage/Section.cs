/*
 * Analytical section with a code; Label maps to the JSON key "name".
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {
    public class Section {

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Label { get; set; }
    }

}
