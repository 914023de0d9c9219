/*
 * Response to a Sage import: the body extends Body, adds the import type written as its enum name,
 * and returns items in an untyped object list that starts empty.
 */
using GatewayCommon.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace GatewayCommon.Models {
    public class SageImportResponse : Response {

        [JsonProperty(PropertyName = "body", Order = 1)]
        public SageImportResponseBody Body { get; set; }
    }

    public class SageImportResponseBody : Body, IDisposable {

        [JsonProperty(PropertyName = "importType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public GatewayEnum.ImportType ImportType { get; set; }

        [JsonProperty("result")]
        public List<object> Result = new List<object>();
    }
}
