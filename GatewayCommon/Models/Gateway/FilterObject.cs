/*
 * Holds search filters for gateway records; IsNullFilterObject reports whether any of them is set.
 */
using System.Collections.Generic;

namespace GatewayCommon.Models.Gateway {
    public class FilterObject {
        public FilterObject() { }

        public List<string> ConfigurationIds { get; set; }
        public int Status { get; set; }
        public string DocumentPath { get; set; }
        public string CaptureBuyerName { get; set; }
        public string ErrorMessage { get; set; }
        public string AbsorptiontDate { get; set; }

        public bool IsNullFilterObject() {
            // True only when Status equals GatewayConst.StatusAllValue and every other filter is
            // unset; an empty ConfigurationIds list, or an empty CaptureBuyerName or
            // AbsorptiontDate string, still counts as set, while blank DocumentPath and
            // ErrorMessage do not.
            return Status == GatewayConst.StatusAllValue && ConfigurationIds == null && string.IsNullOrWhiteSpace(DocumentPath) && CaptureBuyerName == null && string.IsNullOrWhiteSpace(ErrorMessage) && AbsorptiontDate == null;
        }
    }
}
