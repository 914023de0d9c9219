/*
 * Base result of a script run, holding collected log lines and an exception text; the widget,
 * data-table and consistency results extend it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GatewayCommon.Models.Jscript {
    public class AJSE_Result {

        [JsonIgnore]
        public bool isBuildFromScript { get; set; } = false;
        
        public List<string> logs { get; set; }

        public string exception { get; set; }

        public AJSE_Result() { }

        public AJSE_Result(Exception exception) {
            // Stores ToString(), so the JSON gets type, message and stack trace as one string; a
            // null argument throws here.
            this.exception = exception.ToString();
        }
        
    }
}
