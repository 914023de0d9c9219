/*
 * Describes one data-table column: its id, title and type string, plus an untyped array read from
 * the availableValues key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GatewayCommon.Models.Jscript {
	public class JSE_DatatableHeader {
		[JsonProperty(PropertyName = "availableValues")]
		public Array AvailableValues { get; set; }
        
        [JsonProperty(PropertyName = "title")]
		public string Title { get; set; }

		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "type")]
		public string Type { get; set; }

	}
}
