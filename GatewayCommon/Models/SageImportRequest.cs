/*
 * Request to import data from Sage: the body holds the Sage connection settings and an ImportType
 * value choosing what to import.
 */
using GatewayCommon.Models.Sage;
using GatewayCommon.Utility;
using Newtonsoft.Json;

namespace GatewayCommon.Models {
    public class SageImportRequest : Request {

        [JsonProperty(PropertyName = "body")]
        public SageImportBody Body { get; set; }
    }

    public class SageImportBody {

        [JsonProperty(PropertyName = "sageConfiguration")]
        public SageConfiguration SageConfiguration { get; set; }

        [JsonProperty(PropertyName = "importType")]
        public GatewayEnum.ImportType ImportType { get; set; }
    }

    
}
