namespace GatewayUI.Views
{
    /// <summary>
    /// Language, messages, debug, proxy and service account; DataContext is the main window's
    /// GatewayViewModel.
    /// </summary>
    public partial class ParametersPreferences
    {
        public ParametersPreferences()
        {
            InitializeComponent();
        }
    }
}
