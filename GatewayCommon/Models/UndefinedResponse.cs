/*
 * Response of no specific type, reusing the generic Body with its result dictionaries and error
 * string.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models {
    public class UndefinedResponse : Response {

        [JsonProperty(PropertyName = "body", Order = 1)]
        public Body Body { get; set; }
    }
}
