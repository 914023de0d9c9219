/*
 * Response to a Sage export: the body extends Body, keeping its error string and Dispose, and
 * lists SageExportResult items, each with an entry id, export status and error message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GatewayCommon.Models {
    public class SageExportResponse : Response {

        [JsonProperty(PropertyName = "body", Order = 1)]
        public SageExportResponseBody Body { get; set; }
    }

    public class SageExportResponseBody : Body, IDisposable {

        [JsonProperty("result")]
        public List<SageExportResult> Result = new List<SageExportResult>();
    }

    public class SageExportResult {

        [JsonProperty(PropertyName = "accountEntryID")]
        public string AccountEntryID { get; set; }

        [JsonProperty(PropertyName = "exportStatus")]
        public string ExportStatus { get; set; }

        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Takes the entry id, export status and error message in that order.
        /// </summary>
        public SageExportResult(string id, string status, string error) {
            this.AccountEntryID = id;
            this.ExportStatus = status;
            this.ErrorMessage = error;
        }
    }
}
