/*
 * Consistency-check result of a script run: a message, a state string and a success flag, with a
 * read-only type that always returns TYPE.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Jscript {
	public class JSE_Consistency_Result : AJSE_Result{

		public const string TYPE = "JSE_Consistency_Result";

		[JsonProperty(PropertyName = "message")]
		public string Message { get; set; }

		[JsonProperty(PropertyName = "state")]
		public string State { get; set; }

		[JsonProperty(PropertyName = "success")]
		public bool Success { get; set; }

		[JsonProperty(PropertyName = "type")]
		public string Type {
			get { return TYPE; }
		}
	}
}
