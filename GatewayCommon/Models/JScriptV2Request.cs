/*
 * Request envelope that sends a script to run, with a time-out and a type string stored under the
 * capitalized JSON key "Type".
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models {


	public class JScriptV2Request : Request {

		[JsonProperty(PropertyName = "body")]
		public JScriptV2Body Body { get; set; }
	}

	public class JScriptV2Body {
		[JsonProperty(PropertyName = "timeOut")]
		public long TimeOut { get; set; }

		[JsonProperty(PropertyName = "script")]
		public string Script { get; set; }

		[JsonProperty(PropertyName = "Type")]
		public string Type { get; set; }
	}
}
