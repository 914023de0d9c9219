/*
 * Plain account with an analytic flag; the two-argument constructor leaves AuthorizedAnalytic at
 * false.
 */
namespace GatewayCommon.Models.Sage {
    public sealed class SimpleAccount : Account {
        public bool AuthorizedAnalytic { get; set; }

        public SimpleAccount(string accountNumber, string label, bool authorizedAnalytic) : base(accountNumber, label) {
            this.AuthorizedAnalytic = authorizedAnalytic;
        }

        public SimpleAccount(string accountNumber, string label) : base(accountNumber, label) {}
    }

}
