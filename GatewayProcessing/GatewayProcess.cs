/*
 * Keeps one websocket link per enabled Portal and Capture configuration, each held as a Link in
 * the static links dictionary keyed by configuration id, and runs each link's setup and wait on
 * its own background thread. Messages other than the keep-alive text go to ProcessMessage on the
 * thread pool, where a shared semaphore sized from MaxParallelTasks limits how many run at once;
 * each is executed by its type and answered on the same websocket. A one-shot timer polls the
 * asked-actions folder to start, stop or reload configurations. StartMultiInstancesProcess must
 * run first, since it creates that semaphore and timer.
 */
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using GatewayCommon.Models;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using GatewayProcessing.JSEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Websocket.Client;
using static GatewayCommon.Utility.GatewayEnum;
using ResponseMessage = GatewayCommon.Models.ResponseMessage;

namespace GatewayProcessing
{
    /// <summary>
    /// Runs one websocket link per enabled Portal and Capture configuration, each on its own
    /// thread, answers the requests they carry and handles the actions asked through files.
    /// </summary>
    public static partial class GatewayProcess
    {
        /// <summary>
        /// Milliseconds between the keep-alive texts each link's WebSocketTimer sends, that is
        /// every 30 seconds.
        /// </summary>
        private const int KeepAliveInterval = 30000;

        /// <summary>
        /// A running link: its configuration type, its state and its websocket.
        /// </summary>
        private class Link
        {
            public ServerType Type;
            public GatewayConnection Connection;
            public WebsocketClient Client;
            public readonly HashSet<string> InaccessibleFolders = new HashSet<string>();
        }

        /// <summary>
        /// Portal and Capture ids share this one dictionary. Because StartInstance uses TryAdd, an
        /// id holds at most one link, and starting an id that already runs does nothing.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Link> links = new ConcurrentDictionary<string, Link>();
        /// <summary>
        /// ProcessMessage copies this field before waiting, so it releases the same semaphore it
        /// waited on even if StartMultiInstancesProcess creates a new one in between.
        /// </summary>
        private static SemaphoreSlim parallelTasks;
        /// <summary>
        /// Stop with SERVICE sets this field to null, so the re-arm at the end of a pass in
        /// progress finds nothing to restart.
        /// </summary>
        private static System.Timers.Timer askedActionsTimer;

        /// <summary>
        /// Starts every enabled configuration and the watcher of asked actions; returns at once.
        /// </summary>
        public static void StartMultiInstancesProcess(GatewayConfig gatewayConfig)
        {
            // The id is the websocket sender id; Save generates it when it is empty.
            if (string.IsNullOrEmpty(gatewayConfig.GatewayId))
            {
                gatewayConfig.Save();
            }
            // Math.Max keeps the count at least 1. A configured 0 would block every request
            // forever, and a negative value would make the SemaphoreSlim constructor throw.
            parallelTasks = new SemaphoreSlim(Math.Max(1, gatewayConfig.MaxParallelTasks));

            // StartInstance only starts a thread and returns, so this loop does not wait for any
            // connection to open.
            foreach (var config in EnabledConfigs(gatewayConfig))
            {
                StartInstance(config.Type, config.Id);
            }

            // With AutoReset off and the restart at the end of the handler, passes never overlap.
            // The next pass begins RefreshInterval after the previous one ends.
            askedActionsTimer = new System.Timers.Timer(GatewayConst.RefreshInterval) { AutoReset = false };
            askedActionsTimer.Elapsed += (s, e) =>
            {
                CheckAskedActions();
                // The null-conditional call covers a Stop(SERVICE) made during the pass; the
                // polling then ends for good.
                askedActionsTimer?.Start();
            };
            askedActionsTimer.Start();
        }

        /// <summary>
        /// Stops one link (Portal or Capture with its id) or, with SERVICE, every link.
        /// </summary>
        public static void Stop(ServerType serverType, string idConfig = null)
        {
            // Only a SERVICE stop ends the polling of asked actions. Stopping a single Portal or
            // Capture link leaves it running.
            if (serverType == ServerType.SERVICE)
            {
                askedActionsTimer?.Stop();
                askedActionsTimer = null;
            }

            // A null idConfig stops every link of that type. Links returns a copied list, so
            // removing entries from links inside this loop is allowed.
            foreach (var link in Links(serverType).Where(l => idConfig == null || l.Connection.Id == idConfig))
            {
                GatewayConnection connection = link.Connection;
                WebsocketClient client;
                // RunInstance stores and starts the client under this same lock. Either the client
                // is already stored and is closed below, or RunInstance later sees
                // CancelReconnection and disposes the client without starting it.
                lock (link)
                {
                    // CancelReconnection makes the DisconnectionHappened handler cancel the
                    // client's reconnection. With ExecuteProcessFolders false, later folder ticks
                    // return at once.
                    connection.CancelReconnection = true;
                    connection.ExecuteProcessFolders = false;
                    client = link.Client;
                }
                connection.RefreshTimer?.Stop();
                connection.RefreshTimer?.Dispose();
                connection.WebSocketTimer?.Stop();
                connection.WebSocketTimer?.Dispose();
                try
                {
                    // The wait is capped at five seconds, so a server that never answers the close
                    // does not hold up the stop. Errors here are only logged.
                    client?.Stop(WebSocketCloseStatus.NormalClosure, string.Empty).Wait(5000);
                }
                catch (Exception ex)
                {
                    LogManager.Error(connection.ServerLogPart + "Error while closing the websocket", typeof(GatewayProcess), ex);
                }
                AddMessage(link, Resource.Gateway_MessageGatewayStoped, GatewayConst.ErrColor, false);
                LogManager.Info(connection.ServerLogPart + "Stopped", typeof(GatewayProcess));
                // The link leaves the dictionary before ExitEvent releases its thread, so a later
                // Start of the same id builds a fresh link.
                links.TryRemove(connection.Id, out _);
                connection.ExitEvent.Set();
            }
        }

        /// <summary>
        /// Writes the stopped message in the details of each link of that type (SERVICE: all).
        /// </summary>
        public static void AddGatewayStoppedMessage(ServerType serverType)
        {
            // Only writes the message into each details file. No link is stopped here.
            foreach (var link in Links(serverType))
            {
                AddMessage(link, Resource.Gateway_MessageGatewayStoped, GatewayConst.ErrColor, false);
            }
        }

        private static List<Link> Links(ServerType serverType)
        {
            // The copy lets callers change links while they loop over the result.
            return links.Values.Where(l => serverType == ServerType.SERVICE || l.Type == serverType).ToList();
        }

        /// <summary>
        /// A configuration counts as enabled only when its own On flag and the global switch for
        /// its kind are both on. With PortalConfigOn false, no Portal starts even if its On is
        /// true. The value tuples compare by value, which the Contains check in ReloadConfig relies
        /// on.
        /// </summary>
        private static IEnumerable<(ServerType Type, string Id)> EnabledConfigs(GatewayConfig config)
        {
            return config.PortalConfigs.Where(c => config.PortalConfigOn && c.On).Select(c => (ServerType.Portal, c.Id))
                .Concat(config.CaptureConfigs.Where(c => config.CaptureConfigOn && c.On).Select(c => (ServerType.Capture, c.Id)));
        }

        private static void StartInstance(ServerType serverType, string idConfig)
        {
            var link = new Link
            {
                Type = serverType,
                Connection = new GatewayConnection
                {
                    Id = idConfig,
                    ExitEvent = new ManualResetEvent(false),
                    GatewayDetails = GatewayDetails.Load(Path.Combine(serverType == ServerType.Portal ? GatewayConst.PortalDetailsFolder : GatewayConst.CaptureDetailsFolder, idConfig + GatewayConst.jsonExtension))
                }
            };
            // When the id already has a link, the new Link is discarded and no thread starts. The
            // thread is a background one, so it does not keep the process alive.
            if (links.TryAdd(idConfig, link))
            {
                new Thread(() => RunInstance(link)) { IsBackground = true, Name = serverType + " " + idConfig }.Start();
            }
        }

        /// <summary>
        /// Body of a link's thread: gets the token or API key, opens the websocket and waits
        /// until Stop sets ExitEvent. The websocket client reconnects by itself.
        /// </summary>
        private static void RunInstance(Link link)
        {
            GatewayConnection connection = link.Connection;
            try
            {
                ServerConfig initialConfig = link.Type == ServerType.Portal ? (ServerConfig)GatewayUtility.GetPortalConfigById(connection.Id) : GatewayUtility.GetCaptureConfigById(connection.Id);
                // Only the log prefix comes from this lookup. It uses ConfigName when set and
                // Address otherwise, e.g. "[Capture - Scan1] ".
                connection.ServerLogPart = $"[{link.Type} - {(string.IsNullOrEmpty(initialConfig?.ConfigName) ? initialConfig?.Address : initialConfig.ConfigName)}] ";
                connection.GatewayDetails.ServiceError = false;
                AddMessage(link, Resource.Gateway_MessageGatewayStarting, GatewayConst.DefaultColor, false);

                // Returns the configuration used to build the address. Any exception here reaches
                // the catch below, which marks a service error and removes the link.
                ServerConfig serverConfig = GatewayConfig.HandleServerConnectionWithRetry(link.Type, connection.Id);

                var client = new WebsocketClient(new Uri(BuildUri(link.Type, serverConfig)))
                {
                    // Silence is not a failure: only a lost or refused link reconnects.
                    ReconnectTimeout = null,
                    ErrorReconnectTimeout = TimeSpan.FromSeconds(GatewayConst.ErrorReconnectTimeout)
                };
                // The first connection shows the connected status and later ones show the
                // reconnection message. Both set the status to true.
                client.ReconnectionHappened.Subscribe(info =>
                {
                    LogManager.Info(connection.ServerLogPart + "Connected: " + info.Type, typeof(GatewayProcess));
                    AddMessage(link, info.Type == ReconnectionType.Initial ? Resource.GatewayUI_ConnectedStatus : Resource.Gateway_MessageReconnectionHappened, GatewayConst.SuccessColor, true);
                });
                // Runs on every loss of the link. After Stop, the reconnection is cancelled and
                // nothing is logged or reported.
                client.DisconnectionHappened.Subscribe(info =>
                {
                    if (connection.CancelReconnection)
                    {
                        info.CancelReconnection = true;
                        return;
                    }
                    LogManager.Error(connection.ServerLogPart + "Disconnected: " + info.Type, typeof(GatewayProcess), info.Exception);
                    AddMessage(link, Resource.Gateway_ReconnectionMessage, GatewayConst.ErrColor, false);
                    if (link.Type == ServerType.Portal)
                    {
                        // The Portal token is part of the address: take a new one for the next attempt.
                        try
                        {
                            // If renewal fails, the error is only logged and the client retries
                            // with the address it already has.
                            serverConfig.Token = DMSHelper.GetToken(serverConfig, GatewayConfig.GatewayConfigInstance.ProxyConfig);
                            client.Url = new Uri(BuildUri(link.Type, serverConfig));
                        }
                        catch (Exception ex)
                        {
                            LogManager.Error(connection.ServerLogPart + "Error while renewing the token", typeof(GatewayProcess), ex);
                        }
                    }
                });
                // Each request runs on the thread pool, so a slow one does not hold up the
                // messages that follow. The semaphore in ProcessMessage limits how many run at
                // once.
                client.MessageReceived.Subscribe(message =>
                {
                    if (message.Text != GatewayConst.KeepAliveRequest)
                    {
                        Task.Run(() => ProcessMessage(link, message.Text));
                    }
                });

                // AutoReset stays at its default, so this timer repeats. It sends only while the
                // client is running, for example not between a loss and a reconnection.
                connection.WebSocketTimer = new System.Timers.Timer(KeepAliveInterval);
                connection.WebSocketTimer.Elapsed += (s, e) =>
                {
                    if (client.IsRunning)
                    {
                        client.Send(GatewayConst.KeepAliveRequest);
                    }
                };
                if (link.Type == ServerType.Capture)
                {
                    // The wait time is the timer interval, in milliseconds. Ticks can arrive while
                    // a pass still runs; ExecuteProcessFolders guards against that.
                    connection.RefreshTimer = new System.Timers.Timer(((CaptureConfig)serverConfig).ProcessFoldersWaitTime);
                    connection.RefreshTimer.Elapsed += (s, e) => ProcessFolders(link);
                }

                // This lock pairs with the one in Stop, so a link stopped before this point is
                // never started.
                lock (link)
                {
                    if (connection.CancelReconnection)
                    {
                        client.Dispose();
                        return;
                    }
                    link.Client = client;
                    client.Start();
                    connection.WebSocketTimer.Start();
                    connection.RefreshTimer?.Start();
                }

                // The thread blocks here until Stop sets ExitEvent, then disposes the client Stop
                // has already closed.
                connection.ExitEvent.WaitOne();
                client.Dispose();
            }
            catch (Exception ex)
            {
                LogManager.Error(connection.ServerLogPart + "Error on the link", typeof(GatewayProcess), ex);
                // AddMessage below saves the details with ServiceError set. Removing the link lets
                // a later Start or ReloadConfig action try this id again.
                connection.GatewayDetails.ServiceError = true;
                AddMessage(link, ex.Message, GatewayConst.ErrColor, false);
                links.TryRemove(connection.Id, out _);
            }
        }

        private static string BuildUri(ServerType serverType, ServerConfig serverConfig)
        {
            string gatewayId = Uri.EscapeDataString(GatewayConfig.GatewayConfigInstance.GatewayId);
            if (serverType == ServerType.Portal)
            {
                // Portal joins address and port with ':' and puts the escaped token into the
                // address. EscapeDataString keeps characters such as '+' or '/' in a token or id
                // from breaking the URI.
                return string.Format(GatewayConst.GatewayPortalUri, serverConfig.Address + ":" + serverConfig.Port, gatewayId, Uri.EscapeDataString(serverConfig.Token));
            }
            // Capture chooses ws or wss from UseSSL, falls back to DefaultCapturePortHttp when no
            // port is set, escapes the API key and adds this assembly's version.
            return string.Format(GatewayConst.GatewayCaptureApiKeyUri, serverConfig.UseSSL ? GatewayConst.wssProtocol : GatewayConst.wsProtocol, serverConfig.Address,
                serverConfig.Port ?? GatewayConst.DefaultCapturePortHttp, gatewayId, Uri.EscapeDataString(serverConfig.ApiKey), typeof(GatewayProcess).Assembly.GetName().Version);
        }

        /// <summary>
        /// One pass over the watched folders of a Capture configuration, every
        /// ProcessFoldersWaitTime. ExecuteProcessFolders is off while a pass runs and after Stop.
        /// </summary>
        private static void ProcessFolders(Link link)
        {
            GatewayConnection connection = link.Connection;
            // ExecuteProcessFolders serves as a busy flag: a tick that arrives while a pass runs
            // returns at once.
            if (!connection.ExecuteProcessFolders)
            {
                return;
            }
            connection.ExecuteProcessFolders = false;
            try
            {
                SendFolderDocuments(link);
            }
            catch (Exception ex)
            {
                LogManager.Error(connection.ServerLogPart + "Error while processing the folders", typeof(GatewayProcess), ex);
            }
            finally
            {
                // The flag is turned back on only when the link has not been stopped during the
                // pass, so after a Stop later ticks stay idle.
                connection.ExecuteProcessFolders = !connection.CancelReconnection;
            }
        }

        /// <summary>
        /// Adds a message to the link's details, sets its status and saves the file.
        /// </summary>
        private static void AddMessage(Link link, string message, string color, bool status)
        {
            GatewayDetails details = link.Connection.GatewayDetails;
            // The Sage requests lock the same details object, so messages from concurrent requests
            // and the file saves do not interleave.
            lock (details)
            {
                details.GatewayStatus = status;
                details.AddGatewayMessage(new GatewayMessage(message, color));
                details.Save(link.Type, link.Connection.Id);
            }
        }

        #region Asked actions

        /// <summary>
        /// Carries out, then deletes, the action files written by the settings window; the
        /// configuration reload comes last so that it follows the stops asked with it.
        /// </summary>
        private static void CheckAskedActions()
        {
            try
            {
                if (!Directory.Exists(GatewayConst.GatewayAskedActionsFolder))
                {
                    return;
                }
                // OrderBy on a bool puts false before true, so the reload file comes last. OrderBy
                // is stable, so the other files keep the order GetFiles returned.
                foreach (string file in Directory.GetFiles(GatewayConst.GatewayAskedActionsFolder, GatewayConst.JsonFilePattern).OrderBy(f => Path.GetFileName(f) == Path.GetFileName(GatewayConst.ReloadConfigAskedActionFile)))
                {
                    GatewayAction action = GatewayAction.Load(file);
                    // The file name without its extension is the configuration id the action
                    // targets.
                    string idConfig = Path.GetFileNameWithoutExtension(file);
                    LogManager.Info($"Asked action {action?.AskedAction} - IdConfig = {idConfig}", typeof(GatewayProcess));
                    // If Load gives null, no case matches and the file is still deleted below.
                    switch (action?.AskedAction)
                    {
                        case AskedAction.Start:
                            // The configuration is reloaded first so that a newly added id is
                            // found. A Portal id is tried before a Capture one, and the On flags
                            // are not checked here.
                            GatewayConfig.ReLoad();
                            if (GatewayUtility.GetPortalConfigById(idConfig) != null)
                            {
                                StartInstance(ServerType.Portal, idConfig);
                            }
                            else if (GatewayUtility.GetCaptureConfigById(idConfig) != null)
                            {
                                StartInstance(ServerType.Capture, idConfig);
                            }
                            break;
                        case AskedAction.Stop:
                        // Deleting a configuration only stops its link. The type to stop comes
                        // from the running link, and an id that is not running is ignored.
                        case AskedAction.DeleteConfiguration:
                            if (links.TryGetValue(idConfig, out Link link))
                            {
                                Stop(link.Type, idConfig);
                            }
                            break;
                        case AskedAction.ReloadConfig:
                            GatewayConfig.ReLoad();
                            // Links that are no longer enabled are stopped, and then every enabled
                            // one is started. Because StartInstance skips running ids, links that
                            // stay enabled keep their current connection and settings.
                            var enabled = EnabledConfigs(GatewayConfig.GatewayConfigInstance).ToList();
                            foreach (var running in links.Values.Where(l => !enabled.Contains((l.Type, l.Connection.Id))).ToList())
                            {
                                Stop(running.Type, running.Connection.Id);
                            }
                            foreach (var config in enabled)
                            {
                                StartInstance(config.Type, config.Id);
                            }
                            break;
                    }
                    // The file is deleted only after its action has been handled. If an action
                    // throws, the loop ends, and this file and the ones after it are retried on
                    // the next pass.
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("Error while handling the asked actions", typeof(GatewayProcess), ex);
            }
        }

        #endregion

        #region Requests

        /// <summary>
        /// Reads one request, runs it (at most MaxParallelTasks at a time) and sends its answer.
        /// </summary>
        private static async Task ProcessMessage(Link link, string message)
        {
            GatewayConnection connection = link.Connection;
            SemaphoreSlim semaphore = parallelTasks;
            await semaphore.WaitAsync();
            try
            {
                Request request;
                bool invalidRequest;
                try
                {
                    // A message that cannot be parsed becomes an UNDEFINED request carrying the
                    // exception, so it still gets an answer, an UndefinedResponse built by
                    // BuildResponse.
                    request = Validations.Validations.ValidateRequest(ResponseMessage.TextMessage(message), link.Type, out invalidRequest);
                }
                catch (Exception ex)
                {
                    request = new Request { Type = RequestType.UNDEFINED, Exception = ex };
                    invalidRequest = true;
                }
                request.GatewayConnection = connection;
                LogManager.Info(connection.ServerLogPart + $"[{request.Id}] - Received: {Truncate(message)}", typeof(GatewayProcess));

                // DESTINATION_NOT_FOUND is only recorded in the details; no response is sent for
                // it.
                if (request.Type == RequestType.DESTINATION_NOT_FOUND)
                {
                    AddMessage(link, request.Id + " : " + Resource.Gateway_PortalClientNotFound, GatewayConst.ErrColor, true);
                    return;
                }
                // Sage import and export are reported with the operation wording; every other type
                // uses the request wording.
                bool operation = request.Type == RequestType.OMSageImport || request.Type == RequestType.OMSageExport;
                AddMessage(link, request.Id + " : " + (operation ? Resource.Gateway_MessageReceivedOperation : Resource.Gateway_MessageReceivedRequest), GatewayConst.DefaultColor, true);

                // An invalid request is answered with the invalid-request text followed by the
                // validation exception's message, without being executed.
                Response response = invalidRequest
                    ? BuildResponse(request, Resource.Gateway_invalidRequestmessage + " " + request.Exception?.Message)
                    : ExecuteRequest(request, link);

                try
                {
                    string json = JsonConvert.SerializeObject(response);
                    // The error is read from the serialized JSON, so it is found whatever the
                    // response class is. The response is still sent after the error is recorded.
                    string error = (string)JObject.Parse(json).SelectToken("body.error");
                    if (!string.IsNullOrEmpty(error))
                    {
                        AddMessage(link, request.Id + " : " + error, GatewayConst.ErrColor, true);
                    }
                    link.Client.Send(json);
                    LogManager.Info(connection.ServerLogPart + $"[{request.Id}] - Sent: {Truncate(json)}", typeof(GatewayProcess));
                    AddMessage(link, request.Id + " : " + Resource.Gateway_SendResponse, GatewayConst.SuccessColor, true);
                }
                catch (Exception ex)
                {
                    LogManager.Error(connection.ServerLogPart + $"[{request.Id}] - Error while sending the response", typeof(GatewayProcess), ex);
                    AddMessage(link, request.Id + " : " + Resource.Gateway_SendError, GatewayConst.ErrColor, true);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(connection.ServerLogPart + "Error while processing a request", typeof(GatewayProcess), ex);
            }
            finally
            {
                // The release runs in finally, so it also happens on the early return for
                // DESTINATION_NOT_FOUND and when sending fails.
                semaphore.Release();
            }
        }

        private static string Truncate(string text)
        {
            // Used only for logging. With a limit of 100, a 150-character message would log its
            // first 100 characters followed by "...".
            return text != null && text.Length > GatewayConst.MaxResultLength ? text.Substring(0, GatewayConst.MaxResultLength) + "..." : text;
        }

        private static Response ExecuteRequest(Request request, Link link)
        {
            // The casts rely on validation having produced the request subclass that matches the
            // type. Any other type, UNDEFINED included, gets an error naming the type.
            switch (request.Type)
            {
                case RequestType.SQL:
                case RequestType.SQL_CHECK_CONNECTION:
                    return ExecuteSql((SqlRequest)request);
                case RequestType.FileDownload:
                    return ExecuteFileDownload((FileDownloadRequest)request);
                case RequestType.OMSageImport:
                    return ExecuteSageImport((SageImportRequest)request, link);
                case RequestType.OMSageExport:
                    return ExecuteSageExport((SageExportRequest)request, link);
                case RequestType.JScript:
                    return ExecuteJScript((JscriptRequest)request, link);
                case RequestType.JScriptV2:
                    return ExecuteJScriptV2((JScriptV2Request)request, link);
                default:
                    return BuildResponse(request, string.Format(Resource.Gatewway_Exception_RequestUndefinedType, request.Type));
            }
        }

        /// <summary>
        /// The response matching the request's type: same id and type, sender and receiver
        /// swapped, the given error in its body.
        /// </summary>
        private static Response BuildResponse(Request request, string error)
        {
            Response response;
            // These cases mirror ExecuteRequest, so each Execute method can cast the result to its
            // own response type.
            switch (request.Type)
            {
                case RequestType.SQL:
                case RequestType.SQL_CHECK_CONNECTION:
                    response = new SqlResponse { Body = new Body { Error = error } };
                    break;
                case RequestType.OMSageImport:
                    response = new SageImportResponse { Body = new SageImportResponseBody { Error = error } };
                    break;
                case RequestType.OMSageExport:
                    response = new SageExportResponse { Body = new SageExportResponseBody { Error = error } };
                    break;
                case RequestType.JScript:
                    response = new JscriptResponse { Body = new JscriptResponseBody { Error = error } };
                    break;
                case RequestType.JScriptV2:
                    response = new JScriptV2Response { Body = new JScriptV2ResponseBody { Error = error } };
                    break;
                case RequestType.FileDownload:
                    response = new FileDownloadResponse { Body = new FileDownloadResponseBody { Error = error } };
                    break;
                default:
                    response = new UndefinedResponse { Body = new Body { Error = error } };
                    break;
            }
            response.Id = request.Id;
            // Swapping From and To routes the answer back to whoever sent the request.
            response.From = request.To;
            response.To = request.From;
            response.Type = request.Type;
            return response;
        }

        /// <summary>
        /// SQL: the rows as string maps. SQL_CHECK_CONNECTION: opens and closes the connection.
        /// Both through ODBC.
        /// </summary>
        private static Response ExecuteSql(SqlRequest request)
        {
            var response = (SqlResponse)BuildResponse(request, null);
            bool checkConnection = request.Type == RequestType.SQL_CHECK_CONNECTION;
            try
            {
                if (checkConnection)
                {
                    using (var connection = new OdbcConnection(request.Body.Connection_string))
                    {
                        connection.Open();
                    }
                }
                else
                {
                    foreach (Dictionary<string, object> row in JSE_Database.ExecuteOdbcRequest(request.Body.Connection_string, request.Body.Sql))
                    {
                        // A null value stays null, and a DateTime is written with
                        // GatewayConst.DateFormat. Other values use the invariant culture, so 3.5
                        // gives "3.5" and not "3,5" under French.
                        response.Body.Result.Add(row.ToDictionary(c => c.Key, c => c.Value == null ? null : c.Value is DateTime date ? date.ToString(GatewayConst.DateFormat) : Convert.ToString(c.Value, CultureInfo.InvariantCulture)));
                    }
                }
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost message. If reading fails partway, the rows
                // already added stay in Result next to the error.
                response.Body.Error = (checkConnection ? Resource.Gateway_ExecuteOpenConnectionError : Resource.Gateway_ExecuteRequestError) + ex.GetBaseException().Message;
            }
            return response;
        }

        private static Response ExecuteFileDownload(FileDownloadRequest request)
        {
            var response = (FileDownloadResponse)BuildResponse(request, null);
            try
            {
                // The response carries the success text, or the error text with the innermost
                // exception message.
                CaptureHelper.RequestDownloadFile(request.Body.DownloadURL, request.Body.DownloadHeaders, request.Body.OutputPath);
                response.Body.Result = Resource.Gateway_Message_FileDownload_ResponseSuccess;
            }
            catch (Exception ex)
            {
                response.Body.Error = Resource.Gateway_Message_FileDownload_ResponseError + " " + ex.GetBaseException().Message;
            }
            return response;
        }

        /// <summary>
        /// Sage import and export run through SageOM, which adds its messages to the link's
        /// details; the details are saved once it is done.
        /// </summary>
        private static Response ExecuteSageImport(SageImportRequest request, Link link)
        {
            var response = (SageImportResponse)BuildResponse(request, null);
            lock (link.Connection.GatewayDetails)
            {
                // SageOM's body replaces the one BuildResponse made, so the error field is
                // whatever SageOM sets. The save happens under the lock that AddMessage also uses.
                response.Body = SageOM.SageOM.ProcessingSageImport(request.Body, request.Id, link.Connection.ServerLogPart, link.Connection.GatewayDetails);
                link.Connection.GatewayDetails.Save(link.Type, link.Connection.Id);
            }
            return response;
        }

        private static Response ExecuteSageExport(SageExportRequest request, Link link)
        {
            var response = (SageExportResponse)BuildResponse(request, null);
            lock (link.Connection.GatewayDetails)
            {
                response.Body = SageOM.SageOM.ProcessingSageExport(request.Body, request.Id, link.Connection.ServerLogPart, link.Connection.GatewayDetails);
                link.Connection.GatewayDetails.Save(link.Type, link.Connection.Id);
            }
            return response;
        }

        /// <summary>
        /// Script (first version): the script's result, or its error, with its logs.
        /// </summary>
        private static Response ExecuteJScript(JscriptRequest request, Link link)
        {
            var response = (JscriptResponse)BuildResponse(request, null);
            // The engine's body replaces the empty one; the request id and log prefix are passed
            // for its logging.
            response.Body = OBJSEngine.ExecuteScript(request.Body, request.Id, link.Connection.ServerLogPart);
            return response;
        }

        /// <summary>
        /// Script (second version): the result is read into the class named by the body's Type.
        /// </summary>
        private static Response ExecuteJScriptV2(JScriptV2Request request, Link link)
        {
            var response = (JScriptV2Response)BuildResponse(request, null);
            // As with the first version, the engine's body replaces the empty one built above.
            response.Body = OBJSEngine.ExecuteScriptV2(request.Body, request.Id, link.Connection.ServerLogPart);
            return response;
        }

        #endregion
    }
}
