/*
 * Base envelope for every request: id, sender and receiver sides and the request type go into the
 * JSON, while the connection and any exception stay local.
 */
using GatewayCommon.Models.Gateway;
using GatewayCommon.Utility;
using Newtonsoft.Json;
using System;

namespace GatewayCommon.Models {
	public class Request {
		
		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; } = Guid.NewGuid().ToString();

		[JsonIgnore]
		public GatewayConnection GatewayConnection { get; set; }

		[JsonProperty(PropertyName = "from")]
		public Side From { get; set; }

		[JsonProperty(PropertyName = "to")]
		public Side To { get; set; }

		[JsonProperty(PropertyName = "type")]
		public GatewayEnum.RequestType Type { get; set; }

		[JsonIgnore]
		public Exception Exception { get; set; }
	}
}
