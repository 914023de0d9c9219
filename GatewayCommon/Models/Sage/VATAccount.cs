/*
 * VAT account adding a TARate value and an analytic flag; the constructor sets all four fields.
 */
namespace GatewayCommon.Models.Sage {
    public sealed class VATAccount : Account {
        public double TARate { get; set; }

        public bool AuthorizedAnalytic { get; set; }

        public VATAccount(string accountNumber, string label, double taRate, bool authorizedAnalytic) : base(accountNumber, label) {
            this.TARate = taRate;
            this.AuthorizedAnalytic = authorizedAnalytic;
        }
    }
}
