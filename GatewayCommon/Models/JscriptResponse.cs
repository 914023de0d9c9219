/*
 * Response envelope for a script run; the body pairs an AJSE_Result, written with its runtime
 * subclass's properties, with an error string.
 */
using GatewayCommon.Models.Jscript;
using Newtonsoft.Json;
using System;

namespace GatewayCommon.Models {
	public class JscriptResponse : Response {

		[JsonProperty(PropertyName = "body", Order = 1)]
		public JscriptResponseBody Body { get; set; }
	}

	public class JscriptResponseBody : IDisposable {
		[JsonProperty("result")]
		public AJSE_Result Result = new AJSE_Result();
		[JsonProperty("error")]
		public string Error { get; set; }

		/// <summary>
		/// Only drops the two references; nothing else is released.
		/// </summary>
		public void Dispose () {
			this.Result = null;
			this.Error = null;
		}
	}
}
