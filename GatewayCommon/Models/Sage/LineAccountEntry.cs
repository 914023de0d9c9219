/*
 * One line of an account entry: account numbers, label, amount, meaning, VAT data, information
 * items and an optional analytical breakdown.
 */
using GatewayCommon.Utility;
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {
    public class LineAccountEntry {

        [JsonProperty(PropertyName = "analyticalBreakdown")]
        public AnalyticalBreakdown AnalyticalBreakdown { get; set; }

        [JsonProperty(PropertyName = "labelLine")]
        public string LabelLine { get; set; }

        [JsonProperty(PropertyName = "accountNumber")]
        public string AccountNumber { get; set; }

        [JsonProperty(PropertyName = "genericAccountNumber")]
        public string GenericAccountNumber { get; set; }

        /// <summary>
        /// Nullable, so a missing amount stays null instead of reading as 0.
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        public double? Amount { get; set; }

        /// <summary>
        /// Not nullable, unlike AccountType, so a missing key leaves the enum's zero value.
        /// </summary>
        [JsonProperty(PropertyName = "meaning")]
        public GatewayEnum.Meaning Meaning { get; set; }

        [JsonProperty(PropertyName = "vatAccountNumberAssociated")]
        public string VatAccountNumberAssociated { get; set; }

        /// <summary>
        /// Nullable, so a missing account type can be told apart from the enum's zero value.
        /// </summary>
        [JsonProperty(PropertyName = "accountType")]
        public GatewayEnum.AccountType? AccountType { get; set; }

        /// <summary>
        /// Not nullable; a missing key reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "accountVATRate")]
        public double AccountVATRate { get; set; }

        [JsonProperty(PropertyName = "information")]
        public Information[] Information { get; set; }

        /// <summary>
        /// Local only, never in the JSON. AccountEntry.GetLineFromGeneratedLineNumber sums it, so
        /// set it on every line before that lookup.
        /// </summary>
        [JsonIgnore]
        public int NBGeneratedOMLines { get; set; }
    }
}
