/*
 * Plain value result of a script run: an untyped values array and a calculated value string, which
 * the second constructor sets alone.
 */
using Newtonsoft.Json;
using System;

namespace GatewayCommon.Models.Jscript {
    public class JSE_Result : AJSE_Result {
        
        [JsonProperty(PropertyName = "values")]
        public Array Values { get; set; }

        [JsonProperty(PropertyName = "calculatedValue")]
        public string CalculatedValue { get; set; }

        public JSE_Result() {}

        public JSE_Result(string calculatedValue) {
            this.CalculatedValue = calculatedValue;
        }
    }
}
