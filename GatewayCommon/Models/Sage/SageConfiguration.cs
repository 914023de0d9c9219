/*
 * Settings for reaching a Sage database: server, database, a company name under
 * "jalratoCompanyName", and login and password; carried by both export and import request bodies.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {
    public class SageConfiguration {

        [JsonProperty(PropertyName = "serverName")]
        public string ServerName { get; set; }

        [JsonProperty(PropertyName = "databaseName")]
        public string DatabaseName { get; set; }

        [JsonProperty(PropertyName = "jalratoCompanyName")]
        public string JalratoCompanyName { get; set; }

        [JsonProperty(PropertyName = "login")]
        public string Login { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
    }

}
