using System.Windows;
using GatewayCommon;

namespace GatewayUI
{
    /// <summary>
    /// Logging comes from GatewayUI.exe.config and the texts follow the configured culture before
    /// MainWindow opens.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            GatewayUtility.InitLog4net(GatewayConst.BinFolder + GatewayConst.GatewayUIConfigFile);
            GatewayUtility.SetLanguage();
            base.OnStartup(e);
        }
    }
}
