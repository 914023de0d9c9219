namespace GatewayUI.Views
{
    /// <summary>
    /// Live messages and connection state; DataContext is the main window's GatewayViewModel.
    /// </summary>
    public partial class GatewayUC
    {
        public GatewayUC()
        {
            InitializeComponent();
        }
    }
}
