/*
 * Console entry point; Main only passes the bin folder plus config file path to InitLog4net, then
 * exits.
 */
using GatewayCommon;

namespace SageConsole {
    public class Program {
        static void Main(string[] args) {
            GatewayUtility.InitLog4net(GatewayConst.BinFolder + GatewayConst.GatewayServiceConfigFile);
		}
    }
}
