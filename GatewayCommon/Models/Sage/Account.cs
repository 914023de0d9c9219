/*
 * Abstract base for the Sage account types, holding the number and label; Order -2 writes these
 * two ahead of subclass properties.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {
    public abstract class Account {
        [JsonProperty(Order = -2)]
        public string AccountNumber { get; set; }
        [JsonProperty(Order = -2)]
        public string Label { get; set; }

        public Account(string accountNumber, string label) {
            this.AccountNumber = accountNumber;
            this.Label = label;
        }
    }
}
