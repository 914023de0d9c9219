/*
 * JSON reply of the API key creation call. CreateApiKey reads only value, and the three dates stay
 * raw long numbers.
 */
namespace GatewayCommon.Models.Capture
{
    public class ApiKey
    {
        public string id { get; set; }
        public string userID { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public long creationDate { get; set; }
        public long expirationDate { get; set; }
        public long lastUsedDate { get; set; }
    }
}
