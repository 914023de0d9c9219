// Stand-in for the Portal/Capture client library: the Portal REST v3 calls the gateway makes
// (authentication and API keys), served by the Portal stand-in server under /api/v3/.
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using OpenBeeApi.Common;
using OpenBeeApi.Common.Request;
using OpenBeeApi.Common.Response;
using OpenBeeApi.Common.Serialisation;
using OpenBeeApi.WSRestV3Request.ApiKey;
using OpenBeeApi.WSRestV3Request.Authentication;
using OpenBeeApi.WSRestV3Response.ApiKey;
using OpenBeeApi.WSRestV3Response.Authentication;

namespace OpenBeeApi
{
    /// <summary>Each call returns the parsed answer; a server error throws ObException (its code), a transport error WebException.</summary>
    public static class WSRestV3Facade
    {
        public static ObResponseAuthentication Authentication(ObRequestAuthentication request) => Call<ObResponseAuthentication>(request, null);

        public static ObResponseGetApiKeys GetApiKeys(ObRequestGetApiKeys request) => Call<ObResponseGetApiKeys>(request, null);

        public static ObResponseAddApiKeys AddApiKey(ObRequestAddApiKey request) =>
            Call<ObResponseAddApiKeys>(request, JsonConvert.SerializeObject(new { description = request.Description }));

        private static T Call<T>(ObWsBaseRequest request, string body)
        {
            try
            {
                return ObJson.Read<T>(request.GetResponse(body));
            }
            catch (WebException wex)
            {
                Utility.ParseError(wex);
                throw;
            }
        }
    }
}

namespace OpenBeeApi.WSRestV3Request.Authentication
{
    /// <summary>POST /api/v3/authentication with login, password and API key.</summary>
    public class ObRequestAuthentication : ObWsPostRequest
    {
        public ObRequestAuthentication(ObWsRequest request) { Prepare(request, "/api/v3/authentication"); }
    }
}

namespace OpenBeeApi.WSRestV3Request.ApiKey
{
    /// <summary>GET /api/v3/apikeys: the user's keys.</summary>
    public class ObRequestGetApiKeys : ObWsGetRequest
    {
        public ObRequestGetApiKeys(ObWsRequest request) { Prepare(request, "/api/v3/apikeys"); }
    }

    /// <summary>POST /api/v3/apikeys {"description": ...}: creates a key for the user.</summary>
    public class ObRequestAddApiKey : ObWsPostRequest
    {
        public string Description { get; }

        public ObRequestAddApiKey(ObWsRequest request, string description)
        {
            Description = description;
            Prepare(request, "/api/v3/apikeys");
        }
    }
}

namespace OpenBeeApi.WSRestV3Response.Authentication
{
    public class ObToken
    {
        public string TOKEN { get; set; }
    }

    /// <summary>{"token": {"token": "..."}}</summary>
    public class ObResponseAuthentication : ObResponse
    {
        public ObToken Token { get; set; }
    }
}

namespace OpenBeeApi.WSRestV3Response.ApiKey
{
    public class ObApiKey
    {
        public string api_key { get; set; }
        public string description { get; set; }
    }

    /// <summary>{"apiKeys": [{"api_key": "...", "description": "..."}]}</summary>
    public class ObResponseGetApiKeys : ObResponse
    {
        public List<ObApiKey> ApiKeys { get; set; }
    }

    /// <summary>{"apiKey": {"api_key": "...", "description": "..."}}</summary>
    public class ObResponseAddApiKeys : ObResponse
    {
        public ObApiKey ApiKey { get; set; }
    }
}
