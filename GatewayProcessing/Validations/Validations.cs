/*
 * Checks method arguments and turns an incoming gateway message into a typed request object.
 * ValidateRequest first reads the message as a base Request to learn its type, then reads the same
 * message again into the matching subtype and checks that the routing fields and type-specific
 * fields are present. It does not throw for bad input. It records the problem in the request's
 * Exception property, sets the out flag invalidRequest, and logs it, so the caller always gets a
 * request object back. The settings field shared by every subtype read lets extra JSON properties
 * through.
 */
using GatewayCommon.Helper;
using GatewayCommon.Models;
using GatewayCommon.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GatewayProcessing.Validations
{
    internal static class Validations
    {
        /// <summary>
        /// Null, empty and whitespace-only strings are all rejected with the same exception.
        /// </summary>
        public static void ValidateInput(string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new Exception("Input string parameter '" + name + "' is null or empty. Please correct it.");
            }
        }

        /// <summary>
        /// Compares with default(T), so for value types the default value is rejected as well. For
        /// example, an int of 0 or a bool of false throws, even though the message says "null".
        /// </summary>
        public static void ValidateInput<T>(T value, string name)
        {
            if (object.Equals(value, default(T)))
            {
                throw new Exception("Input parameter '" + name + "' is null. Please correct it.");
            }

        }

        /// <summary>
        /// The returned request is never null. Callers are meant to check invalidRequest, or the
        /// request's Exception, instead of catching exceptions.
        /// </summary>
        public static Request ValidateRequest(ResponseMessage message, GatewayEnum.ServerType serverType, out bool invalidRequest)
        {
            Request request = null;
            invalidRequest = false;
            string id = null;
            JObject requestJson = null;

            #region
            try
            {

                // Type names embedded in the JSON are ignored in this first pass, so only the
                // fields of Request itself are filled.
                JsonSerializerSettings baseRequestSettings = new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.None
                };

                // Parsing into a JObject first means the id can still be recovered when the later
                // step of reading it as a Request fails.
                requestJson = JObject.Parse(message.ToString());

                // A missing "id" leaves id null. Any JSON value is kept in its string form.
                if (requestJson.TryGetValue("id", out var idToken))
                {
                    id = idToken.ToString();
                }
                
                request = JsonConvert.DeserializeObject<Request>(message.ToString(), baseRequestSettings);
            }
            catch (Exception ex)
            {
                LogManager.Error("Invalid received request", typeof(Validations), ex);
                // If the text was not valid JSON, requestJson is still null and an empty Request
                // is returned. If it parsed but could not be read as a Request, the recovered id
                // is kept so the error can be matched to the sender's request.
                if (requestJson == null && string.IsNullOrWhiteSpace(id))
                {
                    request = new Request();
                }
                else
                {
                    request = new Request { Id = id };
                }
                // Marking the type UNDEFINED here means the switch below is skipped, because this
                // path returns early.
                request.Type = GatewayEnum.RequestType.UNDEFINED;
                request.Exception = ex;
                invalidRequest = true;
                return request;
            }
            #endregion

            // Each known type re-reads the whole message into its own subtype. The base request
            // read above only serves to choose the branch.
            switch (request.Type)
            {
                case GatewayEnum.RequestType.SQL:
                    #region Sql Request
                    try
                    {
                        // Replaces the base request with the subtype instance. Properties set on
                        // the base object are not carried over, apart from what the message itself
                        // contains.
                        request = JsonConvert.DeserializeObject<SqlRequest>(message.ToString(), settings);
                        // An SQL request needs a non-blank sender and target id and type, plus
                        // both a connection string and SQL text in its body.
                        if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.From.Type)
                            || string.IsNullOrWhiteSpace(request.To.Id) || string.IsNullOrWhiteSpace(request.To.Type)
                            || string.IsNullOrWhiteSpace(((SqlRequest)request).Body.Connection_string)
                            || string.IsNullOrWhiteSpace(((SqlRequest)request).Body.Sql)
                            || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type))
                        {
                            request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                            invalidRequest = true;
                            LogManager.Error("Invalid received SqlRequest request : Missing informations", typeof(Validations), request.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch also covers a missing From, To or Body object, whose null
                        // access throws during the checks. request then holds whichever object was
                        // assigned last, either the base request or the subtype, so it is never
                        // null here.
                        LogManager.Error("An error occurred while Deserialize request to SqlRequest", typeof(Validations), ex);
                        request.Exception = ex;
                        invalidRequest = true;
                    }
                    #endregion
                    break;

                case GatewayEnum.RequestType.SQL_CHECK_CONNECTION:
                    #region SqlCheckConnection Request
                    try
                    {
                        // A connection check reads the same SqlRequest shape but does not require
                        // SQL text, only the connection string.
                        request = JsonConvert.DeserializeObject<SqlRequest>(message.ToString(), settings);
                        if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.From.Type)
                            || string.IsNullOrWhiteSpace(request.To.Id) || string.IsNullOrWhiteSpace(((SqlRequest)request).Body.Connection_string) 
                            || string.IsNullOrWhiteSpace(request.To.Type)
                            || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type))
                        {
                            request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                            invalidRequest = true;
                            LogManager.Error("Invalid received Sql check connection Request request : Missing informations", typeof(Validations), request.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("An error occurred while Deserialize request to SqlRequest", typeof(Validations), ex);
                        request.Exception = ex;
                        invalidRequest = true;
                    }
                    #endregion
                    break;
                case GatewayEnum.RequestType.DESTINATION_NOT_FOUND:
                    // Unlike the other branches, this one keeps the base request without
                    // re-reading it and has no try block. It is the only branch that also requires
                    // a non-blank request Id.
                    if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.Id)
                        || string.IsNullOrWhiteSpace(request.From.Type) || string.IsNullOrWhiteSpace(request.To.Id)
                        || string.IsNullOrWhiteSpace(request.To.Type) || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type))
                    {
                        request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                        LogManager.Error("Invalid received DESTINATION_NOT_FOUND request : Missing informations", typeof(Validations), request.Exception);
                        invalidRequest = true;
                    }
                    break;
                case GatewayEnum.RequestType.OMSageImport:
                    #region SageImport Request
                    try
                    {
                        // Besides the routing fields, the body's ImportType must be a defined
                        // ImportType member. A numeric value outside the enum's members marks the
                        // request invalid.
                        request = JsonConvert.DeserializeObject<SageImportRequest>(message.ToString(), settings);
                        if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.From.Type)
                            || string.IsNullOrWhiteSpace(request.To.Id) || string.IsNullOrWhiteSpace(request.To.Type)
                            || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type)
                            || !Enum.IsDefined(typeof(GatewayEnum.ImportType), ((SageImportRequest)request).Body.ImportType))
                        {
                            request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                            invalidRequest = true;
                            LogManager.Error("Invalid received SageImportRequest request : Missing informations", typeof(Validations), request.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("An error occurred while Deserialize request to SageImportRequest", typeof(Validations), ex);
                        request.Exception = ex;
                        invalidRequest = true;
                    }
                    #endregion
                    break;
                case GatewayEnum.RequestType.OMSageExport:
                    #region SageExport Request
                    try
                    {
                        // Export requests are checked only for the routing fields and a defined
                        // type. No body fields are checked.
                        request = JsonConvert.DeserializeObject<SageExportRequest>(message.ToString(), settings);
                        if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.From.Type)
                            || string.IsNullOrWhiteSpace(request.To.Id) || string.IsNullOrWhiteSpace(request.To.Type)
                            || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type))
                        {
                            request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                            invalidRequest = true;
                            LogManager.Error("Invalid received SageExportRequest request : Missing informations", typeof(Validations), request.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("An error occurred while Deserialize request to SageExportRequest", typeof(Validations), ex);
                        request.Exception = ex;
                        invalidRequest = true;
                    }
                    #endregion
                    break;
                case GatewayEnum.RequestType.JScript:
                    #region JScript Request
                    try
                    {
                        // Script requests are checked only for the routing fields and the request
                        // type.
                        request = JsonConvert.DeserializeObject<JscriptRequest>(message.ToString(), settings);
                        if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.From.Type)
                            || string.IsNullOrWhiteSpace(request.To.Id) || string.IsNullOrWhiteSpace(request.To.Type)
                            || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type))
                        {
                            request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                            invalidRequest = true;
                            LogManager.Error("Invalid received JscriptRequest request : Missing informations", typeof(Validations), request.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("An error occurred while Deserialize request to JscriptRequest", typeof(Validations), ex);
                        request.Exception = ex;
                        invalidRequest = true;
                    }
                    #endregion
                    break;
                case GatewayEnum.RequestType.JScriptV2:
                    #region JScriptV2 Request
                    try
                    {
                        // JScriptV2 uses its own request class but the same routing-field checks
                        // as JScript.
                        request = JsonConvert.DeserializeObject<JScriptV2Request>(message.ToString(), settings);
                        if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.From.Type)
                            || string.IsNullOrWhiteSpace(request.To.Id) || string.IsNullOrWhiteSpace(request.To.Type)
                            || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type))
                        {
                            request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                            invalidRequest = true;
                            LogManager.Error("Invalid received JScriptV2Request request : Missing informations", typeof(Validations), request.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("An error occurred while Deserialize request to JScriptV2Request", typeof(Validations), ex);
                        request.Exception = ex;
                        invalidRequest = true;
                    }
                    #endregion
                    break;
                case GatewayEnum.RequestType.FileDownload:
                    #region File Download Request
                    try
                    {
                        // File download requests are checked only for the routing fields and the
                        // request type.
                        request = JsonConvert.DeserializeObject<FileDownloadRequest>(message.ToString(), settings);
                        if (string.IsNullOrWhiteSpace(request.From.Id) || string.IsNullOrWhiteSpace(request.From.Type)
                            || string.IsNullOrWhiteSpace(request.To.Id) || string.IsNullOrWhiteSpace(request.To.Type)
                            || !Enum.IsDefined(typeof(GatewayEnum.RequestType), request.Type))
                        {
                            request.Exception = new Exception(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestMissingInformations);
                            invalidRequest = true;
                            LogManager.Error("Invalid received FileDownloadRequest request : Missing informations", typeof(Validations),
                                request.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("An error occurred while Deserialize request to FileDownloadRequest", typeof(Validations), ex);
                        request.Exception = ex;
                        invalidRequest = true;
                    }
                    #endregion
                    break;
                default:
                    #region
                    // The message is built from the original type before the next line overwrites
                    // it with UNDEFINED. This order keeps the unrecognized value in the error
                    // text.
                    request.Exception = new Exception(string.Format(GatewayCommon.Resources.Resource.Gatewway_Exception_RequestUndefinedType, request?.Type));
                    request.Type = GatewayEnum.RequestType.UNDEFINED;
                    invalidRequest = true;
                    LogManager.Error("Invalid received request : Undefined type", typeof(Validations), request.Exception);
                    #endregion
                    break;

            }
            // Here the request may be a base Request or one of the subtypes. Callers should use
            // its Type to decide how to cast it.
            return request;
        }

        /// <summary>
        /// Shared by every subtype read in the switch. Ignoring missing members means JSON
        /// properties with no matching class member are skipped instead of causing an error.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
    }
}
