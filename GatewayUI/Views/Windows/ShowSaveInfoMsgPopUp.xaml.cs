using System.Windows;
using GatewayUI.ViewModels;

namespace GatewayUI.Views.Windows
{
    /// <summary>
    /// Shown after a server is added or edited; its box turns the message off for later saves.
    /// </summary>
    public partial class ShowSaveInfoMsgPopUp : Window
    {
        public ShowSaveInfoMsgPopUp()
        {
            InitializeComponent();
            DataContext = new ShowSaveInfoMsgPopUpViewModel();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
