/*
 * Wraps the Capture web-service calls used by the gateway: listing buyers, ending a token session,
 * uploading a document with a checksum, downloading a file, and creating or checking the stored
 * API key. GenerateAndSaveApiKey opens a token session, creates a key with it, stores the key
 * encrypted and base64-encoded in the shared GatewayConfig entry matched by Address and Login,
 * saves the config, and always ends the session through UnRegister. ValidateCaptureApiKey reads
 * that stored key and probes the server with it, and calls GenerateAndSaveApiKey when the key is
 * empty, cannot be read or the probe fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

using GatewayCommon.Configuration;
using GatewayCommon.Helper;
using GatewayCommon.Models;
using GatewayCommon.Models.Capture;
using static GatewayCommon.Models.Capture.Buyer;
using GatewayCommon.Resources;
using GatewayCommon.Utility;

namespace GatewayCommon
{
    public static class CaptureHelper
    {
        /// <summary>
        /// Maps each buyer returned by CaptureWsHelper.GetBuyers to a BuyerLight holding only its
        /// id and name; a null result gives an empty list, so callers never receive null.
        /// </summary>
        public static List<BuyerLight> GetCaptureBuyers(ServerConfig serverConfig, ProxyConfig proxyConfig)
        {
            List<BuyerLight> buyers = new List<BuyerLight>();

            LogManager.Debug("Begin GetBuyers", typeof(CaptureHelper));

            List<BuyerCapture> buyersCapture = CaptureWsHelper.GetBuyers(serverConfig);

            if (buyersCapture != null)
            {
                foreach (var item in buyersCapture)
                {
                    buyers.Add(new BuyerLight(item.id, item.name));
                }
            }

            return buyers;
        }

        /// <summary>
        /// Ends the session identified by token; every failure, including a non-OK result, is
        /// caught and logged here, so callers never see an exception and cannot tell whether it
        /// succeeded.
        /// </summary>
        public static void UnRegister(ServerConfig serverConfig, string token, ProxyConfig proxyConfig)
        {
            try
            {
                LogManager.Debug("Begin unRegistering", typeof(CaptureHelper));
                CaptureRequestUnregister captureRequestUnregister = new CaptureRequestUnregister(DMSHelper.CreateObWsRequest(serverConfig, proxyConfig, token));
                CaptureResponseUnregister captureResponseUnregister = new CaptureResponseUnregister();
                captureResponseUnregister.Parse(captureRequestUnregister.GetCaptureResponse());

                // Result is compared as text with the enum name "OK"; any other value, such as one
                // containing INVALID_SESSION, is turned into a localized message by
                // GetExceptionMessage.
                if (captureResponseUnregister.Result != HttpStatusCode.OK.ToString())
                {
                    throw new Exception(GetExceptionMessage(captureResponseUnregister.Result));
                }
                else
                {
                    LogManager.Debug("End unRegistering", typeof(CaptureHelper));
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("Error on unRegistering", typeof(CaptureHelper), ex);
            }
        }

        /// <summary>
        /// Uploads file to the given buyers through the V2 endpoint, falls back to V1 only when V2
        /// answers NotFound, and treats any other status as an error; every error is logged with
        /// address, file and buyers and then rethrown. buyers is joined before the try block, so a
        /// null list throws without being logged.
        /// </summary>
        public static void SendDocument(ServerConfig serverConfig, string gatewayId, List<string> buyers, string file, string sourceProduct)
        {
            string buyersString = string.Join(",", buyers.ToArray());

            try
            {
                // The checksum is computed once and sent with both the V2 and the V1 attempt, so
                // the file is hashed only once.
                string checksum = Encryption.LogSHA256HashFromFile(file);

                LogManager.Info($"Address : {serverConfig.Address} Begin SendDocument to capture :  {file} - buyers : {buyersString} - checksum : {checksum}", typeof(CaptureHelper));

                HttpStatusCode result = CaptureWsHelper.SendDocumentV2(serverConfig, gatewayId, buyers, file, checksum, GatewayConst.ChecksumAlgo, sourceProduct);

                if (result == HttpStatusCode.OK)
                {
                    LogManager.Info($"Address : {serverConfig.Address} End SendDocumentV2 to capture with Success :  {file} - buyers : {buyersString}", typeof(CaptureHelper));
                }
                else if (result == HttpStatusCode.NotFound)
                {
                    LogManager.Info($"Address : {serverConfig.Address} SendDocumentV2 returned not found ==> execute SendDocumentV1 :  {file} - buyers : {buyersString}", typeof(CaptureHelper));

                    // V1 receives no sourceProduct; a non-OK answer from it is turned into an
                    // exception that the catch below logs and rethrows.
                    if (CaptureWsHelper.SendDocumentV1(serverConfig, gatewayId, buyers, file, checksum, GatewayConst.ChecksumAlgo) == HttpStatusCode.OK)
                    {
                        LogManager.Info($"Address : {serverConfig.Address} End SendDocumentV1 with Success :  {file} - buyers : {buyersString}", typeof(CaptureHelper));
                    }
                    else
                    {
                        throw new Exception("Error while executing SendDocumentV1.");
                    }
                }
                else
                {
                    throw new Exception("Error while executing SendDocumentV2");
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"Address : {serverConfig.Address} Error SendDocument :  {file} - buyers : {buyersString}", typeof(CaptureHelper), ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Downloads url with the given Authorization header and writes the body to outputPath. The
        /// whole body is held in memory first, and the calls block through .Result. A non-success
        /// status makes EnsureSuccessStatusCode throw before any file is touched, and
        /// FileMode.Create overwrites an existing file.
        /// </summary>
        public static void RequestDownloadFile(string url, Headers downloadHeaders, string outputPath)
        {
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    client.DefaultRequestHeaders.Add("Authorization", downloadHeaders.Authorization);
                    var response = client.GetAsync(url).Result;

                    response.EnsureSuccessStatusCode();

                    byte[] fileBytes = response.Content.ReadAsByteArrayAsync().Result;

                    // The parent directory is created on demand, so outputPath must include a
                    // directory part.
                    string outputDirectory = Path.GetDirectoryName(outputPath);

                    if (!Directory.Exists(outputDirectory))
                    {
                        Directory.CreateDirectory(outputDirectory);
                    }

                    using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(fileBytes, 0, fileBytes.Length);
                    }

                    LogManager.Info("File downloaded successfully. ", typeof(CaptureHelper));


                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks the tokens in this order and returns the first match, so a code containing
        /// several tokens gets the message of the earliest one; an unmatched code gets the default
        /// message, and a null code throws.
        /// </summary>
        public static string GetExceptionMessage(string code)
        {
            if (code.Contains("TOO_MANY_CONNECTION"))
                return Resource.Gateway_CaptureHelper_TOO_MANY_CONNECTION;
            else if (code.Contains("INVALID_LICENCE"))
                return Resource.Gateway_CaptureHelper_INVALID_LICENCE;
            else if (code.Contains("INVALID_SESSION"))
                return Resource.Gateway_CaptureHelper_INVALID_SESSION;

            return Resource.Gateway_CaptureHelper_DEFAULT_ERROR;
        }

        /// <summary>
        /// Returns the new key in plain text, while the config stores it encrypted and
        /// base64-encoded. The finally block ends the token session on success and on failure
        /// alike, and UnRegister swallows its own errors, so it cannot hide an exception rethrown
        /// here.
        /// </summary>
        public static string GenerateAndSaveApiKey(ServerConfig serverConfigFromUI)
        {
            string token = string.Empty;

            try
            {

                //Get Token from Capture
                token = CaptureWsHelper.GetToken(serverConfigFromUI, false);

                //Create a new Apikey in Capture
                string key = CaptureWsHelper.CreateApiKey(serverConfigFromUI, "bearer " + token).ToString();


                //Save it in GatewayConfig & serverConfigFromUI.APIKey on Encrypted mode
                if (GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(x => x.Address == (serverConfigFromUI.Address)
                                                                                && x.Login == (serverConfigFromUI.Login))
                    .Any())
                {
                    // Any() has just confirmed a match, so FirstOrDefault cannot return null here;
                    // if several entries share Address and Login, only the first is updated.
                    GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(x => x.Address == (serverConfigFromUI.Address) 
                                                                                && x.Login == (serverConfigFromUI.Login))
                        .FirstOrDefault()
                            .ApiKey = Convert.ToBase64String(Encryption.Encrypt(key, "CAPTURE_SYMMETRIC_KEY_PLACEHOLDER"));
                }
                else
                {
                    CaptureConfig captureConfigTosave = new CaptureConfig();

                    captureConfigTosave.Address = serverConfigFromUI.Address;
                    captureConfigTosave.Login = serverConfigFromUI.Login;
                    captureConfigTosave.ApiKey = Convert.ToBase64String(Encryption.Encrypt(key, "CAPTURE_SYMMETRIC_KEY_PLACEHOLDER"));

                    // In this branch the encrypted key is also written to the passed
                    // serverConfigFromUI.
                    serverConfigFromUI.ApiKey = Convert.ToBase64String(Encryption.Encrypt(key, "CAPTURE_SYMMETRIC_KEY_PLACEHOLDER"));
                }
                // Save persists the whole GatewayConfig after either branch.
                GatewayConfig.GatewayConfigInstance.Save();

                return key;
            }
            catch (Exception)
            {
                LogManager.Error("Error while saving capture configuration", typeof(CaptureHelper));
                throw;
            }
            finally
            {
                try
                {
                    // token stays empty when GetToken threw or returned nothing, and then there is
                    // no session to end.
                    if (!string.IsNullOrEmpty(token))
                    {
                        UnRegister(serverConfigFromUI, token, GatewayConfig.GatewayConfigInstance.ProxyConfig);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }
        
        /// <summary>
        /// Returns a usable key: the stored one when it can be read and a GetBuyers probe with the
        /// stored config returns non-null, otherwise a freshly generated and saved one.
        /// </summary>
        public static string ValidateCaptureApiKey(ServerConfig serverConfigFromUI)
        {
            string apiKey = string.Empty;

            if (serverConfigFromUI != null)// launching service ==> no server config && OnStartup of Settings:  you need to check if the apiKey is here and if it's valid
            {

                CaptureConfig captureConfig = GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(x => x.Address == (serverConfigFromUI.Address)
                                                                                && x.Login == (serverConfigFromUI.Login))
                                                                                .FirstOrDefault();

                bool captureConfigSuccess;

                try
                {
                    // No matching entry leaves key null, and the null key then goes through the
                    // same decrypt-or-copy step as a stored one.
                    string key = captureConfig?.ApiKey;

                    // GetAPIKeyDecrypted selects whether the stored value is returned as it is or
                    // is passed through Encryption.Decrypt first; any exception from that step is
                    // swallowed below and leaves apiKey empty.
                    if(serverConfigFromUI.GetAPIKeyDecrypted)
                    {
                        apiKey = key;
                    }else
                    {
                        apiKey = Encryption.Decrypt(key, "");
                    }
                }
                catch (Exception)
                {

                    apiKey = string.Empty;
                }
                
                // The probe runs even when the key could not be read, and its result alone decides
                // success, whatever apiKey holds.
                captureConfigSuccess = CaptureWsHelper.GetBuyers(captureConfig) != null;

                if(string.IsNullOrEmpty(apiKey) || !captureConfigSuccess)
                {
                    apiKey = GenerateAndSaveApiKey(serverConfigFromUI);
                }
            }
            else
            {
                apiKey = GenerateAndSaveApiKey(serverConfigFromUI);
            }
            return apiKey;
        }
    }
}
