/*
 * Data-table result of a script run: untyped header and value arrays, plus a read-only type that
 * always returns TYPE for the JSON.
 */
using Newtonsoft.Json;
using System;

namespace GatewayCommon.Models.Jscript {
    public class JSE_Datatable : AJSE_Result {
        public const string TYPE = "JSE_Datatable";
        [JsonProperty(PropertyName = "headers")]
        public Array Headers { get; set; }

        [JsonProperty(PropertyName = "values")]
        public Array Values { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type {
            get { return TYPE; }
        }
    }
}
