/*
 * Account for a client, adding a personal account number and a discount rate, which the
 * constructor sets after the base number and label.
 */
namespace GatewayCommon.Models.Sage {
    public sealed class ClientAccount : Account {

        public string PersonalAccountNumber { get; set; }

        public double DiscounteRate { get; set; }

        public ClientAccount(string accountNumber, string label, string personalAccountNumber, double discountRate) : base(accountNumber, label) {
            this.PersonalAccountNumber = personalAccountNumber;
            this.DiscounteRate = discountRate;
        }
    }
}
