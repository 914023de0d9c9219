/*
 * Table result of a script run: rows of string cells plus a public Type field naming the widget.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Jscript {
    public class JSEP_WidgetTable : AJSE_Result {
        
        [JsonProperty(PropertyName = "values")]
        public string[][] Values { get; set; }

        public string Type = "JSEP_WidgetTable";
    }
}
