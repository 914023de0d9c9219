/*
 * Holds the runtime state of one gateway connection: its two timers, the exit event, its details
 * and two flags. ExecuteProcessFolders starts true, while CancelReconnection starts false and
 * every reference property starts null until assigned.
 */
using GatewayCommon.Details;
using static GatewayCommon.Utility.GatewayEnum;
using System.Threading;
using System.Timers;

namespace GatewayCommon.Models.Gateway
{
    public class GatewayConnection
    {
        public string Id { get; set; }

        public string ServerLogPart { get; set; }

        public System.Timers.Timer RefreshTimer { get; set; }

        public System.Timers.Timer WebSocketTimer { get; set; }

        public ManualResetEvent ExitEvent { get; set; }

        public GatewayDetails GatewayDetails { get; set; }

        public bool CancelReconnection { get; set; }

        public bool ExecuteProcessFolders { get; set; } = true;
    }
}
