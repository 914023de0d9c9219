// Stand-in for the Portal/Capture client library: the request base, errors and helpers that the
// gateway uses, over plain HttpWebRequest.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using OpenBeeApi.Common.Request;

namespace OpenBeeApi.Common
{
    /// <summary>Position sent with a request; the gateway never sets one.</summary>
    public class GPSInfos
    {
    }

    /// <summary>Error answered by the server: its JSON <c>code</c> and <c>message</c>.</summary>
    public class ObException : Exception
    {
        public string code;

        public ObException(string code, string message, Exception inner) : base(message ?? code, inner)
        {
            this.code = code;
        }
    }

    public static class Utility
    {
        /// <summary>Would add the request's position to url; the gateway sends none, so url stays.</summary>
        public static void AffectGPSInfosParamsToGetRequest(ObWsRequest request, ref string url)
        {
        }

        /// <summary>
        /// Throws an ObException carrying the server's code when the error response has a JSON body
        /// with one; otherwise rethrows the WebException.
        /// </summary>
        public static void ParseError(WebException wex)
        {
            string body = null;
            if (wex.Response != null)
                using (var reader = new StreamReader(wex.Response.GetResponseStream(), Encoding.UTF8))
                    body = reader.ReadToEnd();
            JObject error = null;
            try { error = JObject.Parse(body ?? ""); } catch (Exception) { }
            string code = (string)error?["code"];
            if (code == null)
                throw wex;
            throw new ObException(code, (string)error["message"], wex);
        }

        /// <summary>The response's status name ("OK" on success), "" without a response.</summary>
        public static string GetResult(HttpWebResponse response)
        {
            if (response == null)
                return string.Empty;
            using (response)
                return response.StatusCode.ToString();
        }
    }
}

namespace OpenBeeApi.Common.Serialisation
{
    public static class ObJson
    {
        /// <summary>Reads the body of a successful response as T.</summary>
        public static T Read<T>(HttpWebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
        }
    }
}

namespace OpenBeeApi.Common.Request
{
    /// <summary>
    /// Where and as whom to call: either login, password and API key (Basic authentication, the key
    /// in the "apikey" header) or a session token (sent as the Authorization header).
    /// </summary>
    public class ObWsRequest
    {
        public string Login { get; }
        public string Password { get; }
        public string ApiKey { get; }
        public string Token { get; }
        public string Url { get; }
        public WebProxy Proxy { get; }
        public int Timeout { get; }
        public bool KeepAlive { get; }

        public ObWsRequest(string login, string password, string apiKey, string address, string port, bool useSSL,
            WebProxy proxy, int timeout, GPSInfos gpsInfos, bool keepAlive, bool option1, bool option2)
            : this(null, address, port, useSSL, proxy, timeout, gpsInfos)
        {
            Login = login;
            Password = password;
            ApiKey = apiKey;
            KeepAlive = keepAlive;
        }

        public ObWsRequest(string token, string address, string port, bool useSSL, WebProxy proxy, int timeout, GPSInfos gpsInfos)
        {
            Token = token;
            Url = (useSSL ? "https" : "http") + "://" + address + (string.IsNullOrEmpty(port) ? "" : ":" + port);
            Proxy = proxy;
            Timeout = timeout;
        }
    }

    /// <summary>One HTTP call; subclasses create WebRequest, then call AffectParams.</summary>
    public abstract class ObWsBaseRequest : IDisposable
    {
        public HttpWebRequest WebRequest { get; set; }

        protected abstract string Method { get; }

        /// <summary>Creates WebRequest for request.Url + path and applies the request's parameters.</summary>
        protected void Prepare(ObWsRequest request, string path)
        {
            WebRequest = (HttpWebRequest)System.Net.WebRequest.Create(request.Url + path);
            AffectParams(request);
        }

        public void AffectParams(ObWsRequest request)
        {
            WebRequest.Method = Method;
            WebRequest.KeepAlive = request.KeepAlive;
            if (request.Proxy != null)
                WebRequest.Proxy = request.Proxy;
            if (request.Timeout > 0)
                WebRequest.Timeout = request.Timeout;
            if (request.Token != null)
                WebRequest.Headers[HttpRequestHeader.Authorization] = request.Token;
            else
            {
                WebRequest.Headers[HttpRequestHeader.Authorization] = "Basic " +
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(request.Login + ":" + request.Password));
                if (!string.IsNullOrEmpty(request.ApiKey))
                    WebRequest.Headers["apikey"] = request.ApiKey;
            }
        }

        /// <summary>Sends body (JSON) when given, then returns the response; HTTP errors throw WebException.</summary>
        public HttpWebResponse GetResponse(string body = null)
        {
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                WebRequest.ContentType = "application/json";
                WebRequest.ContentLength = bytes.Length;
                using (Stream stream = WebRequest.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            return (HttpWebResponse)WebRequest.GetResponse();
        }

        public void Dispose()
        {
            WebRequest = null;
        }
    }

    public class ObWsDeleteRequest : ObWsBaseRequest
    {
        protected override string Method => "DELETE";
    }

    public class ObWsGetRequest : ObWsBaseRequest
    {
        protected override string Method => "GET";
    }

    public class ObWsPostRequest : ObWsBaseRequest
    {
        protected override string Method => "POST";
    }
}

namespace OpenBeeApi.Common.Response
{
    public class ObResponse
    {
        public string Result { get; set; }

        public void Dispose()
        {
        }
    }
}
