/*
 * Named free-information field, read from the "name" key.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {

    public class FreeInformation {

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
