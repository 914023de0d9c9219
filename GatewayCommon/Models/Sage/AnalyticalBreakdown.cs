/*
 * Analytical breakdown of an entry line: a type and a list of ventilated plans, each pairing a
 * plan with lines that give a section, an allocated amount and a type value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GatewayCommon.Models.Sage {
    public class AnalyticalBreakdown {

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "ventilatedPlanList")]
        public List<VentilatedPlan> VentilatedPlans { get; set; }
    }

    public class VentilatedPlan {

        [JsonProperty(PropertyName = "plan")]
        public Plan Plan { get; set; }

        [JsonProperty(PropertyName = "lines")]
        public List<SingleVentilatedLine> Lines { get; set; }
    }

    public class Plan {

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        /// <summary>
        /// Kept as a string, not a bool, and read from the "mandatoryPlan" key.
        /// </summary>
        [JsonProperty(PropertyName = "mandatoryPlan")]
        public string IsMandatory { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    public class SingleVentilatedLine {

        [JsonProperty(PropertyName = "section")]
        public Section Section { get; set; }

        [JsonProperty(PropertyName = "allocatedAmount")]
        public Double AllocatedAmount { get; set; }

        [JsonProperty(PropertyName = "typeValue")]
        public string TypeValue { get; set; }
    }
}
