/*
 * One accounting entry with an id, ledger code, creation date as a long, information items and
 * lines; two helpers pick out a line.
 */
using GatewayCommon.Utility;
using Newtonsoft.Json;
using System.Linq;

namespace GatewayCommon.Models.Sage {
    public class AccountEntry {

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "creationDate")]
        public long CreationDate { get; set; }

        [JsonProperty(PropertyName = "ledgerCode")]
        public string LedgerCode { get; set; }

        [JsonProperty(PropertyName = "information")]
        public Information[] Information { get; set; }

        [JsonProperty(PropertyName = "lineAccountEntries")]
        public LineAccountEntry[] LineAccountEntries { get; set; }

        public LineAccountEntry FirstPersonalAccountLine() {
            // Returns the first line with a non-empty GenericAccountNumber, or null when there are
            // no lines or none match.
            return LineAccountEntries?.FirstOrDefault(l => string.IsNullOrEmpty(l.GenericAccountNumber) == false);
        }

        /// <summary>
        /// Each line covers NBGeneratedOMLines numbers from zero: counts 2, 3, 1 give totals 2, 5,
        /// 6, so 0–1 maps to the first line, 2–4 to the second, 5 to the third, and 6 or more to
        /// null; a zero-count line is never returned.
        /// </summary>
        public LineAccountEntry GetLineFromGeneratedLineNumber(int lineNumber) {
            if (LineAccountEntries == null) {
                return (null);
            }
            int total = 0;

            foreach (LineAccountEntry lae in LineAccountEntries) {
                total += lae.NBGeneratedOMLines;

                if (lineNumber < total) {
                    return (lae);
                }
            }
            return null;
        }
    }



}
