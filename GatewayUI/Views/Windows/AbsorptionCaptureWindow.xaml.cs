/*
 * Edits buyer choices per folder row for one capture configuration. The constructor sets a new
 * AbsorptionCaptureViewModel as DataContext and feeds its row list to FolderList. Each row's buyer
 * ListBox is kept in step with that row: loading selects its saved buyers, and selection changes
 * write the whole selection back to the row. The other handlers run the title-bar buttons and
 * closing.
 */
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayUI.ViewModels;
using System.Collections.Generic;
using System.Linq;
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
            DataContext = new AbsorptionCaptureViewModel(SelectedCaptureConfig);
            // The rows list is static and replaced by each new view model, so it is read after it.
            FolderList.ItemsSource = AbsorptionCaptureViewModel.FolderConfigurations;
        }

        /// <summary>
        /// Shows the row's saved buyers as selected.
        /// </summary>
        private void Buyers_Loaded(object sender, RoutedEventArgs e)
        {
            var list = (ListBox)sender;
            // The saved set is copied first because each Add below can raise SelectionChanged,
            // which replaces SelectedBuyers with the partial selection made so far.
            foreach (var buyer in ((AbsorptionCaptureViewModel.FolderConfiguration)list.DataContext).SelectedBuyers.ToList())
            {
                // Skips buyers already selected, so a second load adds no duplicates.
                if (!list.SelectedItems.Contains(buyer))
                {
                    list.SelectedItems.Add(buyer);
                }
            }
        }

        /// <summary>
        /// The row keeps its selection as a name to id dictionary.
        /// </summary>
        private void Buyers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every selected item must be a KeyValuePair<string, object>, or the cast throws. A
            // name that appears twice makes ToDictionary throw.
            var list = (ListBox)sender;
            ((AbsorptionCaptureViewModel.FolderConfiguration)list.DataContext).SelectedBuyers =
                list.SelectedItems.Cast<KeyValuePair<string, object>>().ToDictionary(b => b.Key, b => b.Value);
        }
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void RestoreMaximiseButton_Click(object sender, RoutedEventArgs e)
        {
            // A minimized window takes the else branch, so it is restored to Normal.
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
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

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
