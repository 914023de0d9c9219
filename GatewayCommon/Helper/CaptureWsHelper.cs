/*
 * Talks to the capture server over HTTP, using a new HttpClient for each call. It uploads a
 * document as multipart form data, fetches a session token with Basic credentials, turns that
 * token into a named API key, lists buyers and reads the server version. Every address is built
 * from the ServerConfig as a scheme picked by UseSSL, then Address and Port, then a fixed path.
 * The upload and buyer calls send the stored ApiKey after decryption, and GetCaptureVersion falls
 * back to Basic credentials when no key is stored. Each call blocks on .Result and so runs
 * synchronously on the calling thread.
 */
using GatewayCommon.Configuration;
using GatewayCommon.Models.Capture;
using GatewayCommon.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;

namespace GatewayCommon.Helper
{
    public class CaptureWsHelper
    {
        /// <summary>
        /// Passed with the stored ApiKey to Encryption.DecryptApiKey in every call here that sends
        /// an apikey header.
        /// </summary>
        private const string ApiKeyEncryptionKey = "<api-key-encryption-key>";

        /// <summary>
        /// Uploads one file with its checksum and buyer ids to the gateway endpoint and returns the
        /// HTTP status the server sent. A non-success status is returned rather than thrown, while
        /// network and file errors propagate to the caller.
        /// </summary>
        public static HttpStatusCode SendDocumentV1(ServerConfig captureConfig, string gatewayId, List<string> buyers, string filePath, string checksum, string checksumAlgo)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    // Set request URI
                    string uri = (captureConfig.UseSSL ? GatewayConst.ProtocolHttps : GatewayConst.ProtocolHttp) + "://" + captureConfig?.Address + ":" + captureConfig?.Port;
                    // captureConfig must be non-null because UseSSL is read without ?. on the line
                    // above. For example, Address "srv", Port 8443 and UseSSL set give
                    // ProtocolHttps + "://srv:8443/ws/document/send/gateway".
                    uri += "/ws/document/send/gateway";

                    // Set authorization header
                    client.DefaultRequestHeaders.Add("apikey", Encryption.DecryptApiKey(captureConfig?.ApiKey, ApiKeyEncryptionKey));
                    // Create request
                    using var wsRequest = new MultipartFormDataContent();


                    // Add checksum
                    wsRequest.Add(new StringContent(checksum), "OB-CHECKSUM");
                    wsRequest.Add(new StringContent(checksumAlgo), "OB-CHECKSUM-ALGO");

                    // Add every buyer id
                    foreach (var buyer in buyers)
                    {
                        // Each buyer becomes its own part under the same name "buyer", so the
                        // field repeats. An empty list sends no buyer part at all.
                        wsRequest.Add(new StringContent(buyer), "buyer");
                    }
                    // Add other request parameters
                    wsRequest.Add(new StringContent(gatewayId), "gatewayID");
                    // The folder of filePath goes here, for example C:\in\a.pdf gives C:\in. For a
                    // root path GetDirectoryName returns null, and the StringContent constructor
                    // then throws.
                    wsRequest.Add(new StringContent(Path.GetDirectoryName(filePath)), "gatewayFolderPath");
                    // The file stream belongs to wsRequest and is closed when the multipart
                    // content is disposed at the end of its using. The part's file name is the
                    // full filePath, not just the file name.
                    wsRequest.Add(new StreamContent(File.OpenRead(filePath)), "files", filePath);

                    LogManager.Info($"Sending request to capture server: {uri}", typeof(CaptureWsHelper));
                    // Send HTTP request
                    var httpResponse = client.PostAsync(uri, wsRequest).Result;
                    LogManager.Info($"Received response from capture server. Status code: {httpResponse.StatusCode}", typeof(CaptureWsHelper));
                    // Only the status code leaves the method; the response body is never read.
                    return httpResponse.StatusCode;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same upload as SendDocumentV1, except that the endpoint ends with sourceProduct and the
        /// id and folder travel as sourceID and sourcePath.
        /// </summary>
        public static HttpStatusCode SendDocumentV2(ServerConfig captureConfig, string sourceId, List<string> buyers, string filePath, string checksum, string checksumAlgo, string sourceProduct)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    // Set request URI
                    string uri = (captureConfig.UseSSL ? GatewayConst.ProtocolHttps : GatewayConst.ProtocolHttp) + "://" + captureConfig?.Address + ":" + captureConfig?.Port;
                    // sourceProduct is appended as-is as the last path segment, so "x" gives
                    // /ws/document/send/x.
                    uri += "/ws/document/send/" + sourceProduct;

                    // Set authorization header
                    client.DefaultRequestHeaders.Add("apikey", Encryption.DecryptApiKey(captureConfig?.ApiKey, ApiKeyEncryptionKey));
                    // Create request
                    using var wsRequest = new MultipartFormDataContent();

                    // Add checksum
                    wsRequest.Add(new StringContent(checksum), "OB-CHECKSUM");
                    wsRequest.Add(new StringContent(checksumAlgo), "OB-CHECKSUM-ALGO");

                    // Add every buyer id
                    foreach (var buyer in buyers)
                    {
                        wsRequest.Add(new StringContent(buyer), "buyer");
                    }
                    // Add other request parameters
                    wsRequest.Add(new StringContent(sourceId), "sourceID");
                    wsRequest.Add(new StringContent(Path.GetDirectoryName(filePath)), "sourcePath");
                    wsRequest.Add(new StreamContent(File.OpenRead(filePath)), "files", filePath);

                    LogManager.Info($"Sending request to capture server: {uri}", typeof(CaptureWsHelper));
                    // Send HTTP request
                    var httpResponse = client.PostAsync(uri, wsRequest).Result;
                    LogManager.Info($"Received response from capture server. Status code: {httpResponse.StatusCode}", typeof(CaptureWsHelper));
                    return httpResponse.StatusCode;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a session token obtained with Login and Password, or an empty string when
        /// captureConfig is null. Every failure, an empty token included, is logged and rethrown as
        /// a new Exception whose message comes from CaptureHelper.GetExceptionMessage, without the
        /// original as inner exception.
        /// </summary>
        public static string GetToken(ServerConfig captureConfig, bool tryGenerateApiKey = true)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    if (captureConfig == null)
                    {
                        return string.Empty;
                    }

                    // Set request URI
                    string uri = (captureConfig.UseSSL ? GatewayConst.ProtocolHttps : GatewayConst.ProtocolHttp) + "://" + captureConfig?.Address + ":" + captureConfig?.Port;
                    uri += "/ws/user/tokenAuthentication";

                    // Set authorization header
                    var BasicAuth = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(captureConfig?.Login + ":" + captureConfig?.Password));
                    // The Basic credential is Base64 of the UTF-8 text "login:password". For
                    // example, login a and password b give "a:b", which is sent as "Basic YTpi".
                    client.DefaultRequestHeaders.Add("Authorization", "Basic " + BasicAuth);

                    LogManager.Info($"Sending request to capture server: {uri}", typeof(CaptureWsHelper));
                    var httpResponse = client.GetAsync(uri).Result;
                    string content = httpResponse.Content.ReadAsStringAsync().Result;

                    LogManager.Info($"Received response from capture server. Response status code: {httpResponse.StatusCode}", typeof(CaptureWsHelper));
                    // The status code is not checked, so an error reply is parsed as a Token as
                    // well. A body that deserializes to null makes .token throw, and the catch
                    // below rewraps that.
                    string token = JsonConvert.DeserializeObject<Models.Capture.Token>(content).token;

                    if (string.IsNullOrEmpty(token))
                    {
                        // Thrown inside the try so that it reaches the same catch and is logged
                        // and rewrapped like a transport failure.
                        throw new Exception("Empty token");
                    }

                    return token;
                }
                catch (Exception ex)
                {
                    LogManager.Error("Error getting token", typeof(CaptureWsHelper), ex);
                    throw new Exception(CaptureHelper.GetExceptionMessage(ex.Message));
                }
            }
        }

        /// <summary>
        /// Returns the buyers the server lists for the API key. It gives an empty list when
        /// captureConfig is null but null on any failure, which is logged without the exception, so
        /// callers have to tell the two apart.
        /// </summary>
        public static List<Buyer.BuyerCapture> GetBuyers(ServerConfig captureConfig)
        {
            using (var client = new HttpClient())
            {
                var buyers = new List<Buyer.BuyerCapture>();
                try
                {
                    if (captureConfig == null)
                    {
                        return buyers;
                    }

                    // Set request URI
                    string uri = (captureConfig.UseSSL ? GatewayConst.ProtocolHttps : GatewayConst.ProtocolHttp) + "://" + captureConfig?.Address + ":" + captureConfig?.Port;
                    uri += "/ws/buyer/list/userLimited";

                    // Set authorization header
                    client.DefaultRequestHeaders.Add("apikey", Encryption.DecryptApiKey(captureConfig?.ApiKey, ApiKeyEncryptionKey));

                    LogManager.Info($"Sending request to capture server: {uri}", typeof(CaptureWsHelper));
                    var httpResponse = client.GetAsync(uri).Result;
                    string content = httpResponse.Content.ReadAsStringAsync().Result;

                    LogManager.Info($"Received response from capture server. Response status code: {httpResponse.StatusCode}", typeof(CaptureWsHelper));
                    // The status is not checked, so a body that is not a JSON array fails here and
                    // ends in the null return. A JSON null body also yields null.
                    buyers = JsonConvert.DeserializeObject<List<Buyer.BuyerCapture>>(content);

                    return buyers;
                }
                catch (Exception)
                {
                    LogManager.Error("Error when receiving response from capture server.", typeof(CaptureWsHelper));
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates an API key on the server, authorized by token, and returns the value field of
        /// the reply. Any error propagates unchanged.
        /// </summary>
        public static string CreateApiKey(ServerConfig captureConfig, string token)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    // Set request URI
                    string uri = (captureConfig.UseSSL ? GatewayConst.ProtocolHttps : GatewayConst.ProtocolHttp) + "://" + captureConfig?.Address + ":" + captureConfig?.Port;
                    // A fresh Guid makes the key name differ from call to call.
                    string name = string.Format("OBGateway{0}", Guid.NewGuid());
                    uri += string.Format("/ws/apikey/{0}/{1}", name, GatewayConst.ApiKeyExpirationDate);

                    // Set authorization header                
                    client.DefaultRequestHeaders.Add("Authorization", token);
                    // The POST carries an empty body; the name and the expiry travel only in the
                    // path.
                    var wsRequest = new StringContent(string.Empty);

                    LogManager.Info($"Sending request to capture server: {uri}", typeof(CaptureWsHelper));
                    var httpResponse = client.PostAsync(uri, wsRequest).Result;
                    string content = httpResponse.Content.ReadAsStringAsync().Result;

                    LogManager.Info($"Received response from capture server. Response status code: {httpResponse.StatusCode}", typeof(CaptureWsHelper));
                    var apiKey = JsonConvert.DeserializeObject<Models.Capture.ApiKey>(content);

                    // A reply without a value field gives null, and a reply that deserializes to
                    // null throws here.
                    return apiKey.value;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the server version string; errors are logged and rethrown unchanged.
        /// </summary>
        public static string GetCaptureVersion(ServerConfig captureConfig)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    string uri = (captureConfig.UseSSL ? GatewayConst.ProtocolHttps : GatewayConst.ProtocolHttp) + "://" + captureConfig?.Address + ":" + captureConfig?.Port;
                    uri += "/ws/capture/serverInformation";

                    // Set authorization header
                    if (!string.IsNullOrEmpty(captureConfig?.ApiKey))
                    {
                        // A stored ApiKey takes priority. Basic credentials are used only when the
                        // key is null or empty, so this call also works before a key exists.
                        client.DefaultRequestHeaders.Add("apikey", Encryption.DecryptApiKey(captureConfig?.ApiKey, ApiKeyEncryptionKey));
                    }
                    else
                    {
                        var BasicAuth = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(captureConfig?.Login + ":" + captureConfig?.Password));
                        client.DefaultRequestHeaders.Add("Authorization", "Basic " + BasicAuth);
                    }

                    // Create request
                    return JsonConvert.DeserializeObject<Models.Capture.Version>(client.GetAsync(uri).Result.Content.ReadAsStringAsync().Result).version;
                }
                catch (Exception)
                {
                    LogManager.Error("Error when receiving response from capture server.", typeof(CaptureWsHelper));
                    throw;
                }
            }
        }
    }
}
