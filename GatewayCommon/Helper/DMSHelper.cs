/*
 * Wraps the OpenBee REST v3 facade calls that the gateway uses to authenticate and to manage its
 * API key. Each public entry point checks the ServerConfig fields it needs, builds a WebProxy from
 * the ProxyConfig, wraps both into an ObWsRequest, calls WSRestV3Facade and disposes the request
 * or response objects in a finally block. Any ObException, WebException or other exception is
 * logged and rethrown as a plain Exception. That exception's message comes from
 * GetExceptionMessage, which turns the failure into a localized resource string. The class holds
 * no state besides constants, so its methods can be called in any order.
 */
using GatewayCommon.Configuration;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using OpenBeeApi;
using OpenBeeApi.Common;
using OpenBeeApi.Common.Request;
using OpenBeeApi.Common.Serialisation;
using OpenBeeApi.WSRestV3Request.ApiKey;
using OpenBeeApi.WSRestV3Request.Authentication;
using OpenBeeApi.WSRestV3Response.ApiKey;
using OpenBeeApi.WSRestV3Response.Authentication;
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace GatewayCommon.Helper
{
    public static class DMSHelper
    {
        /// <summary>
        /// These tags pick GetExceptionMessage's branch. Each catch block must pass the tag that
        /// matches its exception type, because the branch casts on the tag and not on the runtime
        /// type.
        /// </summary>
        private const string ExceptionTag = "Exception";
        private const string WebExceptionTag = "WebException";
        private const string ObExceptionTag = "ObException";

        /// <summary>
        /// This description marks the gateway's own key among the server's API keys. GetApiKey
        /// finds it by exact match and also uses it when it creates a new key.
        /// </summary>
        private const string DescriptionAPIKey = "Gateway";

        private const int SuccessCode = 200;

        #region Get token et apiKey
        /// <summary>
        /// Returns the session token for a Portal server. Validation runs first, so a missing
        /// field, ApiKey included, throws before any network call. Every later failure arrives as a
        /// plain Exception with a localized message from GetPortalToken.
        /// </summary>
        public static string GetToken(ServerConfig serverConfig, ProxyConfig proxyConfig)
        {
            string token = string.Empty;
            LogManager.Debug(String.Format("Start GetToken ({0}:{1}, {2})", serverConfig.Address,
                serverConfig.Port, serverConfig.Login), typeof(DMSHelper), null);
            ValidateServerConfiguration(serverConfig, GatewayEnum.ServerType.Portal);
            token = GetPortalToken(CreateObWsRequest(serverConfig, proxyConfig));
            LogManager.Debug("End GetToken", typeof(DMSHelper), null);
            return token;
        }

        /// <summary>
        /// Throws with the mandatory-fields message when Address, Port, Login or Password is
        /// missing. For the Portal server type ApiKey is required as well; other types skip that
        /// check.
        /// </summary>
        private static void ValidateServerConfiguration(ServerConfig serverConfig, GatewayEnum.ServerType serverType)
        {
            if (String.IsNullOrEmpty(serverConfig.Address) || serverConfig.Port == null || String.IsNullOrEmpty(serverConfig.Login) ||
                String.IsNullOrEmpty(serverConfig.Password) || (serverType == GatewayEnum.ServerType.Portal && String.IsNullOrEmpty(serverConfig.ApiKey)))
            {
                throw new Exception(Resource.Gateway_FieldsMandatoryNotEntered);
            }
        }

        /// <summary>
        /// Authenticates with the given request and reads the token from the response. The catch
        /// blocks run from most to least specific, so ObException and WebException get their own
        /// message lookups before the general case. The finally block disposes the request and
        /// response whether or not the call failed.
        /// </summary>
        private static string GetPortalToken(ObWsRequest request)
        {
            string token = string.Empty;
            ObRequestAuthentication obRequest = null;
            ObResponseAuthentication obResponse = null;
            try
            {
                obRequest = new ObRequestAuthentication(request);
                obResponse = WSRestV3Facade.Authentication(obRequest);
                token = obResponse.Token.TOKEN;
            }
            catch (ObException ex)
            {
                LogManager.Error("Error GetPortalToken", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, ObExceptionTag));
            }
            catch (WebException ex)
            {
                LogManager.Error("Error GetPortalToken", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, WebExceptionTag));
            }
            catch (Exception ex)
            {
                LogManager.Error("Error GetPortalToken", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, ExceptionTag));
            }
            finally
            {
                if (obRequest != null)
                {
                    obRequest.Dispose();
                    obRequest = null;
                }

                if (obResponse != null)
                {
                    obResponse.Dispose();
                    obResponse = null;
                }
            }
            return token;
        }
        #endregion
        #region Proxy
        /// <summary>
        /// Builds the proxy for web service calls from the configured type. A null config or type
        /// None gives null, meaning no proxy. AutomaticProxy takes the system default proxy with
        /// the current user's network credentials. ManualProxy uses the configured address and
        /// port, with the configured login when Authentification is set and empty credentials
        /// otherwise. Any other type throws. keepAlive is false on every path.
        /// </summary>
        public static WebProxy CreateProxy(ProxyConfig proxyConfig, out bool keepAlive)
        {
            LogManager.Debug("Start create proxy ", typeof(DMSHelper), null);
            WebProxy proxy = null;
            keepAlive = false;
            if (proxyConfig != null)
            {
                LogManager.Debug("Proxy Authentification Type : " + ((GatewayEnum.ProxyType)proxyConfig.Type).ToString(), typeof(DMSHelper), null);
                // This return comes before the closing debug line, so type None logs only the
                // start.
                if (proxyConfig.Type == (int)GatewayEnum.ProxyType.None)
                    return proxy;
                if (proxyConfig.Type == (int)GatewayEnum.ProxyType.AutomaticProxy)
                {
                    proxy = System.Net.WebProxy.GetDefaultProxy();
                    proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else if (proxyConfig.Type == (int)GatewayEnum.ProxyType.ManualProxy)
                {
                    // Port.Value throws InvalidOperationException when a manual proxy has no port.
                    proxy = new System.Net.WebProxy(proxyConfig.Address, proxyConfig.Port.Value);
                    if (proxyConfig.Authentification)
                        proxy.Credentials = new NetworkCredential(proxyConfig.Login, proxyConfig.Password);
                    else
                        proxy.Credentials = new NetworkCredential();
                }
                else
                    throw new Exception("_InvalidProxytype");
            }
            LogManager.Debug("End create proxy ", typeof(DMSHelper), null);
            return proxy;
        }
        #endregion
        #region Request
        /// <summary>
        /// Builds a request that signs in with login, password and ApiKey; GetToken, GetApiKey and
        /// ValidateApiKey use it. A null Port is passed on as null rather than as a string. A
        /// constructor failure is logged and rethrown with throw, which keeps the original
        /// exception and its stack trace.
        /// </summary>
        public static ObWsRequest CreateObWsRequest(ServerConfig serverConfig, ProxyConfig proxyConfig)
        {
            LogManager.Debug("Create ObWsRequest ", typeof(DMSHelper), null);
            bool keepAlive = false;
            System.Net.WebProxy proxy = CreateProxy(proxyConfig, out keepAlive);

            GPSInfos gpsInfos = null;
            try
            {
                return new ObWsRequest(serverConfig.Login, serverConfig.Password, serverConfig.ApiKey, serverConfig.Address,
                    serverConfig.Port == null ? null : serverConfig.Port.ToString(), serverConfig.UseSSL,
                    proxy, serverConfig.Timeout, gpsInfos, keepAlive, true, false);
            }
            catch (Exception ex)
            {
                LogManager.Error("Error creating OB WS request", typeof(DMSHelper), ex);
                throw;
            }
        }

        /// <summary>
        /// Token-based variant for callers that already hold a session token. It carries no login,
        /// password or ApiKey. A failure while building it is logged and rethrown unchanged.
        /// </summary>
        internal static ObWsRequest CreateObWsRequest(ServerConfig serverConfig, ProxyConfig proxyConfig, string token)
        {
            LogManager.Debug("Create ObWsRequest ", typeof(DMSHelper), null);
            bool keepAlive = false;
            System.Net.WebProxy proxy = CreateProxy(proxyConfig, out keepAlive);

            GPSInfos gpsInfos = null;
            try
            {
                return new ObWsRequest(token, serverConfig.Address, serverConfig.Port == null ? null : serverConfig.Port.ToString(), serverConfig.UseSSL,
                    proxy, serverConfig.Timeout, gpsInfos);
            }
            catch (Exception ex)
            {
                LogManager.Error("Error creating OB WS request", typeof(DMSHelper), ex);
                throw;
            }
        }
        #endregion
        #region Api Key
        /// <summary>
        /// Returns the value of the API key whose description is Gateway. When the server's list is
        /// null, empty or has no such entry, it creates that key on the server. Only Address, Port,
        /// Login and Password are required, since ApiKey is what this method obtains. With several
        /// matching keys, the first one the server lists is taken.
        /// </summary>
        public static string GetApiKey(ServerConfig serverConfig, ProxyConfig proxyConfig)
        {
            LogManager.Debug(String.Format("Start GetApiKey ({0}:{1}, {2})", serverConfig.Address,
                serverConfig.Port, serverConfig.Login), typeof(DMSHelper), null);
            string apiKey = string.Empty;
            ObResponseGetApiKeys respGetApiKey = null;
            ObResponseAddApiKeys obResponseAdd = null;
            if (String.IsNullOrEmpty(serverConfig.Address) || serverConfig.Port == null || String.IsNullOrEmpty(serverConfig.Login) || String.IsNullOrEmpty(serverConfig.Password))
                throw new Exception(Resource.Gateway_FieldsMandatoryNotEntered);
            try
            {

                respGetApiKey = WSRestV3Facade.GetApiKeys(new OpenBeeApi.WSRestV3Request.ApiKey.ObRequestGetApiKeys(CreateObWsRequest(serverConfig, proxyConfig)));
                if (respGetApiKey.ApiKeys == null || !respGetApiKey.ApiKeys.Any() || !respGetApiKey.ApiKeys.Where(x => x.description == DescriptionAPIKey).Any())
                {
                    // The add call gets a fresh request of its own rather than the one built for
                    // the list call.
                    ObRequestAddApiKey obRequest = new ObRequestAddApiKey(CreateObWsRequest(serverConfig, proxyConfig), DescriptionAPIKey);
                    obResponseAdd = WSRestV3Facade.AddApiKey(obRequest);
                    apiKey = obResponseAdd.ApiKey.api_key;
                }
                else
                    apiKey = respGetApiKey.ApiKeys.Where(x => x.description == DescriptionAPIKey).FirstOrDefault().api_key;
            }
            catch (ObException ex)
            {
                LogManager.Error("Error GetApiKey", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, ObExceptionTag));
            }
            catch (WebException ex)
            {
                LogManager.Error("Error GetApiKey", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, WebExceptionTag));
            }
            catch (Exception ex)
            {
                LogManager.Error("Error GetApiKey", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, ExceptionTag));
            }
            finally
            {
                // Both responses are disposed here on success and on failure. obResponseAdd stays
                // null when an existing key was found.
                if (respGetApiKey != null)
                {
                    respGetApiKey.Dispose();
                    respGetApiKey = null;
                }
                if (obResponseAdd != null)
                {
                    obResponseAdd.Dispose();
                    obResponseAdd = null;
                }
            }
            LogManager.Debug("End GetApiKey", typeof(DMSHelper), null);
            return apiKey;
        }

        /// <summary>
        /// Checks that ApiKey is set and that the server returns at least one API key for these
        /// credentials. It returns nothing and signals failure only by throwing.
        /// </summary>
        public static void ValidateApiKey(ServerConfig serverConfig, ProxyConfig proxyConfig)
        {
            LogManager.Debug("Start ValidateApiKey", typeof(DMSHelper), null);
            ObResponseGetApiKeys respGetApiKey = null;
            if (String.IsNullOrEmpty(serverConfig.ApiKey))
                throw new Exception(Resource.Gateway_EmptyApiKey);
            try
            {

                respGetApiKey = WSRestV3Facade.GetApiKeys(new OpenBeeApi.WSRestV3Request.ApiKey.ObRequestGetApiKeys(CreateObWsRequest(serverConfig, proxyConfig)));
                // This exception is raised inside the try, so the general catch below receives it.
                if (respGetApiKey.ApiKeys == null || !respGetApiKey.ApiKeys.Any())
                    throw new Exception(Resource.Gateway_NoApiKeyFound);
            }
            catch (ObException ex)
            {
                LogManager.Error("Error ValidateApiKey", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, ObExceptionTag));
            }
            catch (WebException ex)
            {
                LogManager.Error("Error ValidateApiKey", typeof(DMSHelper), ex);
                throw new Exception(GetExceptionMessage(ex, WebExceptionTag));
            }
            catch (Exception ex)
            {
                LogManager.Error("Error ValidateApiKey", typeof(DMSHelper), ex);
                // Keeps the no-key message as it is. Otherwise GetExceptionMessage would replace
                // it with the default error, because the generic tag maps every exception to that
                // text.
                throw new Exception(ex.Message == Resource.Gateway_NoApiKeyFound ? ex.Message : GetExceptionMessage(ex, ExceptionTag));
            }
            finally
            {
                if (respGetApiKey != null)
                {
                    respGetApiKey.Dispose();
                    respGetApiKey = null;
                }
            }
            LogManager.Debug("End ValidateApiKey", typeof(DMSHelper), null);
        }
        #endregion

        /// <summary>
        /// Maps a failure to a user-facing message, starting from the default error. For the web
        /// tag, the WebException status name is compared upper-cased. Timeout, ConnectFailure or
        /// ConnectionClosed, and NameResolutionFailure have their own resources. Any other status,
        /// for example ProtocolError, is looked up as resource
        /// Gateway_DmsHelper_Error_ProtocolError, with the default used when that name has no
        /// value. The ObException tag goes to GetOBExceptionMessage with the exception's code, and
        /// any other tag returns the default. If the cast or the lookup throws, the error is logged
        /// and the message reached so far is returned.
        /// </summary>
        private static string GetExceptionMessage(Exception ex, string exceptionType)
        {
            string result = Resource.Gateway_DmsHelper_Error_DefaultError;
            try
            {
                switch (exceptionType)
                {
                    case WebExceptionTag:
                        WebExceptionStatus status = ((WebException)ex).Status;
                        result = status.ToString();
                        if (result.ToUpper() == "TIMEOUT")
                            result = Resource.Gateway_WebException_Timeout;
                        else if (result.ToUpper() == "CONNECTFAILURE" || result.ToUpper() == "CONNECTIONCLOSED")
                            result = Resource.Gateway_DmsHelper_WebException_CONNECTFAILURE;
                        else if (result.ToUpper() == "NAMERESOLUTIONFAILURE")
                            result = Resource.Gateway_WebException_NameResolutionFailure;
                        else
                        {
                            string resourceName = "Gateway_DmsHelper_Error_" + result;
                            result = Resource.ResourceManager.GetString(resourceName);
                            if (String.IsNullOrEmpty(result))
                                result = Resource.Gateway_DmsHelper_Error_DefaultError;
                        }
                        break;
                    case ObExceptionTag:
                        return GetOBExceptionMessage(((ObException)ex).code);
                    default:
                        return result;
                }
            }
            catch (Exception e)
            {
                LogManager.Error("Error getting exception message", typeof(DMSHelper), e);
            }

            return result;
        }

        /// <summary>
        /// Translates an ObException code into a localized message by exact, case-sensitive match.
        /// BAD_CREDENTIALS and INVALID_CREDENTIALS share the incorrect-password text, and null or
        /// unknown codes get the default error.
        /// </summary>
        private static string GetOBExceptionMessage(string code)
        {
            switch (code)
            {
                case "PERMISSION_DENIED":
                    return Resource.Gateway_DmsHelper_Error_PERMISSION_DENIED;
                case "RESOURCE_NOTFOUND":
                    return Resource.Gateway_DmsHelper_Error_RESOURCE_NOTFOUND;
                case "INTERNAL_ERROR":
                    return Resource.Gateway_DmsHelper_Error_INTERNAL_ERROR;
                case "INVALID_REQUEST_PARAMETER":
                    return Resource.Gateway_DmsHelper_Error_INVALID_REQUEST_PARAMETER;
                case "PLUGIN_NOT_AVAILABLE":
                    return Resource.Gateway_DmsHelper_Error_PLUGIN_NOT_AVAILABLE;
                case "MAX_USER_EXCEEDED":
                    return Resource.Gateway_DmsHelper_Error_MAX_USER_EXCEEDED;
                // This literal is matched exactly, non-breaking space included, and gives the same
                // default error as an unknown code.
                case "Primitive JSON non valide\u00A0: .":
                    return Resource.Gateway_DmsHelper_Error_DefaultError;
                case "BAD_CREDENTIALS":
                case "INVALID_CREDENTIALS":
                    return Resource.Gateway_RestMethods_Authenticate_Error_IncorrectPassword;
                case "ACCESS_DENIED_HTTP_EXCEPTION":
                    return Resource.Gateway_DmsHelper_Error_ACCESS_DENIED_HTTP_EXCEPTION;
                case "MAX_SESSIONS_EXCEEDED":
                    return Resource.Gateway_DmsHelper_Error_MAX_SESSIONS_EXCEEDED;
                case "DISABLED_ACCOUNT":
                    return Resource.Gateway_DmsHelper_DISABLED_ACCOUNT;
            }
            return Resource.Gateway_DmsHelper_Error_DefaultError;
        }

    }
}
