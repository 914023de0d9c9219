/*
 * One line of an analytical allocation grid: a label, a plan number, a section code, and a
 * repartition type with its value.
 */
using GatewayCommon.Utility;
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {

    public class AVentilateGrid {
        
        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "planNum")]
        public string PlanNum { get; set; }

        [JsonProperty(PropertyName = "codeSection")]
        public string CodeSection { get; set; }

        [JsonProperty(PropertyName = "repartitionType")]
        public GatewayEnum.AnalyticalTypeValue RepartitionType { get; set; }

        [JsonProperty(PropertyName = "repartitionValue")]
        public double RepartitionValue { get; set; }
        
        /// <summary>
        /// The only constructor takes every field, so Json.NET builds instances through it,
        /// matching JSON keys to parameter names.
        /// </summary>
        public AVentilateGrid(string label, string planNum, string codeSection, GatewayEnum.AnalyticalTypeValue repartitionType, double repartitionValue) {
            this.Label = label;
            this.PlanNum = planNum;
            this.CodeSection = codeSection;
            this.RepartitionType = repartitionType;
            this.RepartitionValue = repartitionValue;
        }
    }

}
