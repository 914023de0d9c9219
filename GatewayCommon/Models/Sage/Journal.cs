/*
 * Journal with its number, label and journal type; no JSON attributes, and the constructor sets
 * all three.
 */
using GatewayCommon.Utility;

namespace GatewayCommon.Models.Sage {
    public sealed class Journal {
        public GatewayEnum.JournalType Type { get; set; }

        public string Label { get; set; }

        public string JournalNumber { get; set; }

        public Journal(string journalNumber, string label, GatewayEnum.JournalType type) {
            this.Type = type;
            this.Label = label;
            this.JournalNumber = journalNumber;
        }
    }
}
