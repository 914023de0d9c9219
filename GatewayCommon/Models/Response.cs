/*
 * Base envelope for every response, using the same id, from, to and type keys as Request;
 * subclasses add a body with Order 1 so it is written after these keys.
 */
using GatewayCommon.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace GatewayCommon.Models {
	public abstract class Response : IDisposable {

		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "from")]
		public Side From { get; set; }

		[JsonProperty(PropertyName = "to")]
		public Side To { get; set; }

		/// <summary>
		/// Writes the type as its enum name rather than as a number.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		[JsonProperty(PropertyName = "type")]
		public GatewayEnum.RequestType Type { get; set; }

		/// <summary>
		/// Clears only the two sides; Id and Type keep their values.
		/// </summary>
		public void Dispose() {
			this.From = null;
			this.To = null;
		}
	}

	public class Side {

		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "type")]
		public string Type { get; set; }
	}
}
