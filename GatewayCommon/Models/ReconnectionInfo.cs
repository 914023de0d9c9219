/*
 * Immutable holder of a connection type used as reconnection information; Create simply calls the
 * constructor.
 */
using GatewayCommon.Utility;

namespace GatewayCommon.Models {
	public class ReconnectionInfo {

		public ReconnectionInfo (GatewayEnum.ConnectionType type) {
			this.Type = type;
		}

		public GatewayEnum.ConnectionType Type { get; }

		public static ReconnectionInfo Create (GatewayEnum.ConnectionType type) {
			return new ReconnectionInfo(type);
		}
	}
}
