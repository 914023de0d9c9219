/*
 * Response envelope for a V2 script run; the body pairs an AJSE_Result, or any subclass of it,
 * with an error string.
 */
using GatewayCommon.Models.Jscript;
using Newtonsoft.Json;
using System;

namespace GatewayCommon.Models {
	public class JScriptV2Response : Response {

		[JsonProperty(PropertyName = "body", Order = 1)]
		public JScriptV2ResponseBody Body { get; set; }
	}

	public class JScriptV2ResponseBody : IDisposable {
		[JsonProperty("result")]
		public AJSE_Result Result = new AJSE_Result();
		[JsonProperty("error")]
		public string Error { get; set; }

		public void Dispose () {
			this.Result = null;
			this.Error = null;
		}
	}
}
