using GatewayUI.ViewModels;

namespace GatewayUI.Views
{
    /// <summary>
    /// History of the documents sent to Capture, with filters, paging and resend.
    /// </summary>
    public partial class Historic
    {
        public Historic()
        {
            InitializeComponent();
            DataContext = new HistoricViewModel();
        }
    }
}
