using System.Diagnostics;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Navigation;
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Resources;

namespace GatewayUI.Views
{
    /// <summary>
    ///     Logique d'interaction pour AboutUC.xaml
    /// </summary>
    public partial class AboutUC : UserControl
    {
        public AboutUC()
        {
            InitializeComponent();
            DisplayProductInfo();
        }

        private void DisplayProductInfo()
        {
            labelVersion.Content = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMajorPart +
                                   "." + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMinorPart + "." +
                                   FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileBuildPart + "-" + VersionPrivateString;
            labelCopyright.Content = string.Format(Resource.GatewayUI_labelCopyright, System.DateTime.Now.Year);
            // The link text is shown only when the configured product name matches one exact
            // string; any other name leaves it empty.
            SyviriolinkText.Text = GatewayConfig.GatewayConfigInstance.ProductName == "SyviRio™ Gateway"
                ? GatewayConst.OpenbeeLinkLabel
                : string.Empty;
        }

        private string VersionPrivateString
        {
            get
            {
                string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

                return version.Remove(0, version.LastIndexOf('.') + 1);
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the constant link rather than e.Uri, and marks the event handled so it goes no
            // further.
            Process.Start(new ProcessStartInfo(GatewayConst.OpenbeeLink));
            e.Handled = true;
        }
    }
}
