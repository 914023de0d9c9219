/*
 * Request to export account entries to Sage: the body holds the Sage connection settings and the
 * entries, a list that starts empty rather than null.
 */
using GatewayCommon.Models.Sage;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GatewayCommon.Models {
    public class SageExportRequest : Request {

        [JsonProperty(PropertyName = "body")]
        public SageExportBody Body { get; set; }
    }
    
    public class SageExportBody {

        [JsonProperty(PropertyName = "sageConfiguration")]
        public SageConfiguration SageConfiguration { get; set; }

        [JsonProperty(PropertyName = "accountEntries")]
        public List<AccountEntry> AccountEntries = new List<AccountEntry>();
    }
}
