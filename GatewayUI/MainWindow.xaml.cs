/*
 * Sets up the main window with the product name from the shared configuration as its title and a
 * GatewayViewModel, given this window, as its data context, and handles the window's own close,
 * minimize and maximize/restore buttons.
 */
using System.Windows;
using GatewayCommon.Configuration;
using GatewayUI.ViewModels;

namespace GatewayUI
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = GatewayConfig.GatewayConfigInstance.ProductName;
            DataContext = new GatewayViewModel(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RestoreMaximiseButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Normal, including Minimized, goes back to Normal; the button
            // content is swapped so it shows the action a next click would take.
            if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
                buttonRestore.Content = OB.Restore;

            }
            else
            {
                WindowState = WindowState.Normal;
                buttonRestore.Content = OB.Maximize;
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
