/*
 * Reply of the token request. GetToken keeps only token and throws when it is empty.
 */
namespace GatewayCommon.Models.Capture
{
    public class Token
    {
        public string token { get; set; }
        public User user { get; set; }
        public string sessionID { get; set; }
        public object error { get; set; }
    }

}
