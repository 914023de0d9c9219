/*
 * Entry point: hands one GatewayService instance to ServiceBase.Run, which blocks while the
 * service control manager drives it.
 */
using System.ServiceProcess;
using GatewayCommon.Helper;

namespace GatewayService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new GatewayService() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
