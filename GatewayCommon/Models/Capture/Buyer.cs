/*
 * Nested classes give the shape of each element in the JSON buyer list that
 * CaptureWsHelper.GetBuyers deserializes. BuyerCapture is the element type, and the other classes
 * are its nested objects. Property names are the JSON keys, and Json.NET matches them without
 * regard to case, so renaming one leaves it unfilled. Fields typed object or List<object> take any
 * JSON value without a fixed shape.
 */
using System.Collections.Generic;

namespace GatewayCommon.Models.Capture
{
    public class Buyer
    {
        /// <summary>
        /// This class and the next one have the same four fields. Each is bound from the JSON key
        /// that matches its property name in FormatLabelEntry.
        /// </summary>
        public class _60745250bf4ee520e0c94e49
        {
            public string label { get; set; }
            public bool isScripted { get; set; }
            public int timeout { get; set; }
            public object targetGateways { get; set; }
        }

        public class _60745250bf4ee520e0c94e48
        {
            public string label { get; set; }
            public bool isScripted { get; set; }
            public int timeout { get; set; }
            public object targetGateways { get; set; }
        }

        /// <summary>
        /// Only entries under the two keys named by these properties are read; entries under any
        /// other key are dropped during deserialization.
        /// </summary>
        public class FormatLabelEntry
        {
            public _60745250bf4ee520e0c94e49 _60745250bf4ee520e0c94e49 { get; set; }
            public _60745250bf4ee520e0c94e48 _60745250bf4ee520e0c94e48 { get; set; }
        }

        public class AccountingConfiguration
        {
            public FormatLabelEntry formatLabelEntry { get; set; }
            /// <summary>
            /// The name, spelled exactly as it stands, is the JSON key this property binds to.
            /// </summary>
            public int maxLabelEntryLenght { get; set; }
            public int accountNumberSize { get; set; }
            public bool enableNegativeValue { get; set; }
            public bool mergeSameAccount { get; set; }
            public int personalAccountNumberSize { get; set; }
            public string analyticalBreakDownValidation { get; set; }
            public bool applyDiscountRate { get; set; }
        }

        public class TranscodExist
        {
            public string idExtractor { get; set; }
            public string transcodExist { get; set; }
            public string accountTranscodExist { get; set; }
        }

        public class DetailsTemplate
        {
            public string id { get; set; }
            public string parentID { get; set; }
            public List<TranscodExist> transcodExists { get; set; }
        }

        public class InputWay
        {
            public string type { get; set; }
            public string path { get; set; }
        }

        /// <summary>
        /// Element type of the list that GetBuyers returns.
        /// </summary>
        public class BuyerCapture
        {
            public string id { get; set; }
            public string city { get; set; }
            public string zipCode { get; set; }
            public string address { get; set; }
            public string email { get; set; }
            public string faxNumber { get; set; }
            public string phoneNumber { get; set; }
            public string tvaIntra { get; set; }
            public string siret { get; set; }
            public List<string> docTypes { get; set; }
            public string status { get; set; }
            public string name { get; set; }
            /// <summary>
            /// These three lists and the two template fields further down stay untyped and hold
            /// whatever JSON the server sends.
            /// </summary>
            public List<object> additionalInformations { get; set; }
            public List<object> financialPeriods { get; set; }
            public List<object> ledgers { get; set; }
            public AccountingConfiguration accountingConfiguration { get; set; }
            public List<DetailsTemplate> detailsTemplates { get; set; }
            public List<InputWay> inputWays { get; set; }
            public bool thirdPartSharable { get; set; }
            public object accountingExportTemplate { get; set; }
            public object accountingImportTemplate { get; set; }
        }
    }
}
