/*
 * Account for a supplier, adding a CT_Num string and an escompte rate, both set by the constructor
 * along with the base number and label.
 */
namespace GatewayCommon.Models.Sage {
    public sealed class SupplierAccount : Account {

        public string CT_Num { get; set; }

        public double EscompteRate { get; set; }
        
        public SupplierAccount(string accountNumber, string label, string ct_Num, double escompteRate) : base(accountNumber, label) {
            this.CT_Num = ct_Num;
            this.EscompteRate = escompteRate;
        }
    }
}
