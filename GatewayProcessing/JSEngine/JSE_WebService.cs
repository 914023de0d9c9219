using GatewayProcessing.JSEngine.Utility.WebServices;
using System.Net.Http;

namespace GatewayProcessing.JSEngine
{
    /// <summary>
    /// Web calls for scripts.
    /// </summary>
    internal class JSE_WebService
    {
        /// <summary>
        /// Gets the specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>OBWebResponse.</returns>
        public static OBWebResponse get(string url)
        {
            using (var client = new HttpClient())
            using (var response = client.GetAsync(url).GetAwaiter().GetResult())
            {
                return new OBWebResponse { StatusCode = (int)response.StatusCode, Content = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult() };
            }
        }
    }
}
