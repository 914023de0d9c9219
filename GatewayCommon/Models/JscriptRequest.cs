/*
 * Request envelope that sends a script to run, together with its time-out, in the body.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models {


	public class JscriptRequest : Request {

		[JsonProperty(PropertyName = "body")]
		public JscriptBody Body { get; set; }
	}

	public class JscriptBody {
		[JsonProperty(PropertyName = "timeOut")]
		public long TimeOut { get; set; }

		[JsonProperty(PropertyName = "script")]
		public string Script { get; set; }
	}
}
