/*
 * Response to a SQL request; Body, which other responses reuse, holds results as a list of
 * string-to-string dictionaries plus an error string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GatewayCommon.Models {
    public class SqlResponse : Response {
        [JsonProperty(PropertyName = "body", Order = 1)]
        public Body Body { get; set; }
    }

    public class Body : IDisposable {

        [JsonProperty("result")]
        public IList<Dictionary<string, string>> Result = new List<Dictionary<string, string>>();
        [JsonProperty("error")]
        public string Error { get; set; }

        public void Dispose() {
            this.Result = null;
            this.Error = null;
        }
    }
}
