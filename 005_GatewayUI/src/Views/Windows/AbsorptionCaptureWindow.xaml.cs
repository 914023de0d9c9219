using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace GatewayUI.Views.Windows
{
    /// <summary>
    /// Logique d'interaction pour AbsorptionCaptureWindow.xaml
    /// </summary>
    public partial class AbsorptionCaptureWindow : Window
    {
        public AbsorptionCaptureWindow(ServerConfigLight SelectedCaptureConfig)
        {
            InitializeComponent();
            // Each window gets its own view model built from the selected server, so it edits only
            // that server's settings.
            DataContext = new AbsorptionCaptureViewModel(SelectedCaptureConfig);
        }
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void RestoreMaximiseButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Normal, including Minimized, is treated as maximised and goes
            // back to Normal.
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
                // The button label follows the state it will switch to next, so it must change
                // together with WindowState.
                this.buttonRestore.Content = OB.Restore;
            }
            else
            {
                this.WindowState = WindowState.Normal;
                this.buttonRestore.Content = OB.Maximize;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Cancel only closes the window and saves nothing.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
