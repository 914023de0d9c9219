/*
 * Describes a file download: the body carries the source URL, the local output path and headers to
 * send with the download.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models {

	public class FileDownloadRequest : Request {

		[JsonProperty(PropertyName = "body")]
		public FileDownloadBody Body { get; set; }
	}

	public class FileDownloadBody {

		[JsonProperty(PropertyName = "outputPath")]
		public string OutputPath;

		[JsonProperty(PropertyName = "downloadURL")]
		public string DownloadURL;

		[JsonProperty(PropertyName = "downloadHeaders")]
		public Headers DownloadHeaders = new Headers();
	}

	public class Headers {
		public string Authorization;
	}
}
