/*
 * Request to run a SQL statement, with the connection string sent under the "connection_string"
 * key.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models {
	public class SqlRequest : Request {

		[JsonProperty(PropertyName = "body")]
		public SqlBody Body { get; set; }
	}

	public class SqlBody {

		[JsonProperty(PropertyName = "sql")]
		public string Sql { get; set; }

		[JsonProperty(PropertyName = "connection_string")]
		public string Connection_string { get; set; }
	}
}
