/*
 * Response envelope for a file download, whose body carries a result or an error string; the JSON
 * leaves out either one while it is null.
 */
using Newtonsoft.Json;
using System;

namespace GatewayCommon.Models {
	public class FileDownloadResponse : Response {

		[JsonProperty(PropertyName = "body", Order = 1)]
		public FileDownloadResponseBody Body { get; set; }

	}

	public class FileDownloadResponseBody : IDisposable {
		[JsonProperty(PropertyName = "result", NullValueHandling = NullValueHandling.Ignore)]
		public string Result { get; set; }

		[JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Ignore)]
		public string Error { get; set; }

		/// <summary>
		/// Only clears the two strings; nothing else is released.
		/// </summary>
		public void Dispose() {
			this.Result = null;
			this.Error = null;
		}
	}


}
