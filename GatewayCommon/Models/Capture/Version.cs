/*
 * Reply of the server-information call; GetCaptureVersion returns only its version string.
 */
namespace GatewayCommon.Models.Capture
{
    public class Version
    {
        public string version { get; set; }
    }
}
