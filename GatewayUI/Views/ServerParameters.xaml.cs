namespace GatewayUI.Views
{
    /// <summary>
    /// Portal and Capture server forms; DataContext is the main window's GatewayViewModel.
    /// </summary>
    public partial class ServerParameters
    {
        public ServerParameters()
        {
            InitializeComponent();
        }
    }
}
