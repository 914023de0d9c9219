namespace GatewayProcessing.JSEngine.Utility.WebServices
{
    /// <summary>
    /// Answer of a web call made by a script.
    /// </summary>
    internal class OBWebResponse
    {
        public int StatusCode { get; set; }

        public byte[] Content { get; set; }
    }
}
