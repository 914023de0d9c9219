/*
 * One analytical plan paired with one of its sections: plan number and label, section code and
 * label, and a mandatory-plan string.
 */
using GatewayCommon.Utility;
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {

    public class BasicPlan {
        
        [JsonProperty(PropertyName = "basicPlanNumber")]
        public string BasicPlanNumber { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "codeSection")]
        public string CodeSection { get; set; }

        [JsonProperty(PropertyName = "labelSection")]
        public string LabelSection { get; set; }

        [JsonProperty(PropertyName = "mandatoryPlan")]
        public string MandatoryPlan { get; set; }

        /// <summary>
        /// With no parameterless constructor, Json.NET builds instances through this one, matching
        /// JSON keys to parameter names.
        /// </summary>
        public BasicPlan(string basicPlanNumber, string label, string codeSection, string labelSection, string mandatoryPlan) {
            this.BasicPlanNumber = basicPlanNumber;
            this.Label = label;
            this.CodeSection = codeSection;
            this.LabelSection = labelSection;
            this.MandatoryPlan = mandatoryPlan;

        }
    }
}
