/*
 * Text result of a script run: one string value plus a public Type field naming the widget.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Jscript {
    public class JSEP_WidgetText : AJSE_Result {

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        public string Type = "JSEP_WidgetText";
    }
}
