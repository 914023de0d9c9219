/*
 * Runs the gateway's links against a local stubs server and checks their answers, actions and
 * details files. Gateway is an xUnit class fixture built once for each test class that uses it: it
 * finds the solution folder, builds the stubs project when its dll is missing, starts it on two
 * free ports, waits for its READY line, fills a SQLite database reached through ODBC, writes a
 * configuration with one Portal and one Capture link, and starts the links; Dispose stops them and
 * kills the server. GatewayProcessTests sends requests through the server's send endpoints, drives
 * the service through asked-action files and saved configuration, and reads each link's details
 * JSON for its status and messages, polling with WaitFor.
 */
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using GatewayProcessing;
using Newtonsoft.Json.Linq;
using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using static GatewayCommon.Utility.GatewayEnum;

namespace GatewayService.Tests
{
    /// <summary>The stand-in servers on free ports, an ODBC database, and the links started as the service starts them.</summary>
    public class Gateway : IDisposable
    {
        public readonly int PortalPort = FreePort(), CapturePort = FreePort();
        public readonly string Db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        public string ConnectionString => "Driver=SQLite3;Database=" + Db;
        readonly Process server;
        readonly HttpClient http = new HttpClient();

        public Gateway()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Gateway.sln"))) root = Path.GetDirectoryName(root);
            string stub = Path.Combine(root, "stubs", "Servers"), dll = Path.Combine(stub, "bin", "Debug", "net10.0", "Servers.dll");
            // The build is awaited so the dll exists before it is started.
            if (!File.Exists(dll)) Run($"build \"{stub}\"").WaitForExit();
            server = Run($"\"{dll}\" --portal-port {PortalPort} --capture-port {CapturePort} --cert \"{Path.Combine(stub, "portal.crt")}\"");
            var ready = new ManualResetEventSlim();
            // The handler is attached before BeginOutputReadLine so the READY line cannot be
            // missed; the wait gives the server up to 60 seconds.
            server.OutputDataReceived += (s, e) => { if (e.Data?.StartsWith("READY") == true) ready.Set(); };
            server.BeginOutputReadLine();
            Assert.True(ready.Wait(60000), "stand-in servers did not start");

            // The customers table with two rows is what the SQL tests query.
            using (var connection = new OdbcConnection(ConnectionString))
            {
                connection.Open();
                foreach (string sql in new[] { "CREATE TABLE customers(id INTEGER, name TEXT)", "INSERT INTO customers VALUES (1, 'Alice'), (2, 'Bob')" })
                    new OdbcCommand(sql, connection).ExecuteNonQuery();
            }

            // Old details and asked-action folders are removed so the waits cannot read a status
            // or action left by an earlier run.
            foreach (string folder in new[] { GatewayConst.GatewayDetailsFolder, GatewayConst.GatewayAskedActionsFolder })
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            var config = new GatewayConfig { GatewayId = "gw-test", PortalConfigOn = true };
            config.PortalConfigs.Add(Portal("portal-t", "admin-pass"));
            config.CaptureConfigs.Add(new CaptureConfig { Id = "capture-t", Address = "localhost", Port = CapturePort, Login = "capture", Password = "capture-pass", On = true });
            // Saving and then reloading makes the static instance the one read from the file,
            // which is what StartMultiInstancesProcess is given.
            config.Save();
            GatewayConfig.ReLoad();
            GatewayProcess.StartMultiInstancesProcess(GatewayConfig.GatewayConfigInstance);
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and then released for the
            // stubs server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// UseShellExecute must be false for standard output to be redirected, and the redirect is
        /// what the READY check reads.
        /// </summary>
        static Process Run(string arguments) => Process.Start(new ProcessStartInfo("dotnet", arguments) { UseShellExecute = false, RedirectStandardOutput = true });

        /// <summary>
        /// The password is a parameter so a test can add a portal with the wrong one; the API key
        /// is set the same way for all.
        /// </summary>
        public PortalConfig Portal(string id, string password)
        {
            var portal = new PortalConfig { Id = id, Address = "localhost", Port = PortalPort, UseSSL = true, Login = "admin", Password = password, On = true };
            portal.SetApiKeyAndEncryptIt("portal-key-1");
            return portal;
        }

        /// <summary>
        /// Control and send endpoints of the stubs server are reached over plain http on the
        /// Capture port.
        /// </summary>
        string Stub(string path) => $"http://127.0.0.1:{CapturePort}/stub/{path}";
        public string Get(string path) => http.GetStringAsync(Stub(path)).Result;
        public string Post(string path, string content) => http.PostAsync(Stub(path), new StringContent(content)).Result.Content.ReadAsStringAsync().Result;
        /// <summary>
        /// The answer is JSON with a type and a body holding result or error.
        /// </summary>
        public JObject Ask(string side, string type, object body) => JObject.Parse(Post(side + "/send", Request(side, type, body)));

        /// <summary>
        /// Builds the message envelope from "&lt;side&gt;-user" to gateway "gw-test"; a null body
        /// is written as JSON null, as the invalid-request test sends it.
        /// </summary>
        public static string Request(string side, string type, object body) => new JObject
        {
            ["from"] = new JObject { ["id"] = side + "-user", ["type"] = side },
            ["to"] = new JObject { ["id"] = "gw-test", ["type"] = "gateway" },
            ["type"] = type,
            ["body"] = body == null ? null : JToken.FromObject(body)
        }.ToString();

        /// <summary>
        /// Portal reads from the Portal details folder; every other type reads from the Capture
        /// folder.
        /// </summary>
        public static GatewayDetails Details(ServerType type, string id) =>
            GatewayDetails.Load(Path.Combine(type == ServerType.Portal ? GatewayConst.PortalDetailsFolder : GatewayConst.CaptureDetailsFolder, id + ".json"));

        /// <summary>
        /// Checks the condition every 200 ms and fails with "timed out" once the given number of
        /// seconds has passed while it is still false.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(200))
                Assert.True(DateTime.Now < end, "timed out");
        }

        public void Dispose()
        {
            // The links are stopped before the server is killed and the database file deleted.
            GatewayProcess.Stop(ServerType.SERVICE, null);
            server.Kill();
            File.Delete(Db);
        }
    }

    public class GatewayProcessTests : IClassFixture<Gateway>
    {
        readonly Gateway gw;

        public GatewayProcessTests(Gateway gateway)
        {
            gw = gateway;
            // Runs before each test, so a test that stopped or restarted a link starts only once
            // both links are back up.
            Gateway.WaitFor(() => Up(ServerType.Portal, "portal-t") && Up(ServerType.Capture, "capture-t"));
        }

        static bool Up(ServerType type, string id) => Gateway.Details(type, id).GatewayStatus;
        static string Last(ServerType type, string id) => Gateway.Details(type, id).GatewayMessages.LastOrDefault()?.Message;
        static string Error(JObject answer) => (string)answer["body"]["error"];

        [Fact]
        public void SqlReturnsRowsOrTheError()
        {
            var rows = gw.Ask("portal", "SQL", new { sql = "SELECT id, name FROM customers ORDER BY id", connection_string = gw.ConnectionString });
            // Values come back as strings, and the rows are compared as compact JSON.
            Assert.Equal("[{\"id\":\"1\",\"name\":\"Alice\"},{\"id\":\"2\",\"name\":\"Bob\"}]", rows["body"]["result"].ToString(Newtonsoft.Json.Formatting.None));
            // The error carries the driver's message, which names the missing table.
            Assert.Contains("no such table", Error(gw.Ask("portal", "SQL", new { sql = "SELECT * FROM missing_table", connection_string = gw.ConnectionString })));
            // The details file is still being rewritten after the answer: a read may catch it half written.
            Gateway.WaitFor(() => Up(ServerType.Portal, "portal-t"));
        }

        [Fact]
        public void SqlCheckConnection()
        {
            // A null error means the connection opened; a driver that does not exist is named in
            // the error text.
            Assert.Null(Error(gw.Ask("portal", "SQL_CHECK_CONNECTION", new { connection_string = gw.ConnectionString })));
            Assert.Contains("NoDriver", Error(gw.Ask("portal", "SQL_CHECK_CONNECTION", new { connection_string = "Driver=NoDriver" })));
        }

        [Fact]
        public void FileDownloadSavesTheServedFile()
        {
            // The token comes from the Capture configuration and is passed as a Bearer header for
            // the link to use on the download; the file must then hold the served text.
            string token = CaptureWsHelper.GetToken(GatewayUtility.GetCaptureConfigById("capture-t"));
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var answer = gw.Ask("capture", "FileDownload", new { outputPath = output, downloadURL = $"http://localhost:{gw.CapturePort}/ws/document/welcome/file", downloadHeaders = new { Authorization = "Bearer " + token } });
            Assert.Equal(Resource.Gateway_Message_FileDownload_ResponseSuccess, (string)answer["body"]["result"]);
            Assert.Equal("Welcome to the document store.\n", File.ReadAllText(output));
            File.Delete(output);
        }

        [Fact]
        public void InvalidRequestsGetAnErrorAnswer()
        {
            // An unknown type and a body that is not JSON are answered with type UNDEFINED, while
            // SQL with a null body keeps its type; all three errors start with the invalid-request
            // text.
            var answers = new[] { gw.Ask("portal", "NOPE", new { }), JObject.Parse(gw.Post("portal/sendraw", "not json")), gw.Ask("portal", "SQL", null) };
            Assert.Equal(new[] { "UNDEFINED", "UNDEFINED", "SQL" }, answers.Select(a => (string)a["type"]));
            Assert.All(answers, a => Assert.StartsWith(Resource.Gateway_invalidRequestmessage, Error(a)));

            // timeout=1 in the query is passed to the stubs server; the portal link's last message
            // must end with the client-not-found text.
            gw.Post("portal/send?timeout=1", Gateway.Request("portal", "DESTINATION_NOT_FOUND", null));
            Assert.EndsWith(Resource.Gateway_PortalClientNotFound, Last(ServerType.Portal, "portal-t"));
        }

        [Fact]
        public void AskedActionsStopAndStartALink()
        {
            // The service picks up the action file, deletes it and acts on it, so the file's
            // removal marks when the link has been stopped.
            new GatewayAction("capture-t", AskedAction.Stop).Save("capture-t");
            Gateway.WaitFor(() => !File.Exists(Path.Combine(GatewayConst.GatewayAskedActionsFolder, "capture-t.json")));
            Assert.False(Up(ServerType.Capture, "capture-t"));
            Assert.Equal(Resource.Gateway_MessageGatewayStoped, Last(ServerType.Capture, "capture-t"));

            new GatewayAction("capture-t", AskedAction.Start).Save("capture-t");
            Gateway.WaitFor(() => Up(ServerType.Capture, "capture-t"));
        }

        [Fact]
        public void ReloadStartsAnAddedConfigAndRetriesARefusedToken()
        {
            var config = GatewayConfig.GatewayConfigInstance;
            // The late portal has the wrong password, so after the reload its link writes a
            // message but does not come up.
            config.PortalConfigs.Add(gw.Portal("portal-late", "wrong"));
            config.Save();
            new GatewayAction("ReloadConfig", AskedAction.ReloadConfig).Save("ReloadConfig");
            Gateway.WaitFor(() => Gateway.Details(ServerType.Portal, "portal-late").GatewayMessages.Any());
            Thread.Sleep(2000);
            Assert.False(Up(ServerType.Portal, "portal-late"));

            // Only the password in the live configuration is changed and saved, with no new reload
            // action, and the link must come up within 30 seconds.
            GatewayUtility.GetPortalConfigById("portal-late").Password = "admin-pass";
            GatewayConfig.GatewayConfigInstance.Save();
            Gateway.WaitFor(() => Up(ServerType.Portal, "portal-late"), 30);

            // The late portal is removed and stopped so later tests see only the fixture's two
            // links.
            GatewayConfig.GatewayConfigInstance.PortalConfigs.RemoveAll(c => c.Id == "portal-late");
            GatewayConfig.GatewayConfigInstance.Save();
            GatewayProcess.Stop(ServerType.Portal, "portal-late");
        }

        [Fact]
        public void CaptureSwitchReachesTheRunningService()
        {
            // The switch is saved and a reload is asked; the reload file's removal shows the
            // service has read it.
            GatewayUtility.SaveOnOffConfig("CaptureConfigOn", false);
            GatewayUtility.AskReloadConfig();
            Gateway.WaitFor(() => !File.Exists(GatewayConst.ReloadConfigAskedActionFile));
            Assert.False(Up(ServerType.Capture, "capture-t"));

            GatewayUtility.SaveOnOffConfig("CaptureConfigOn", true);
            GatewayUtility.AskReloadConfig();
            Gateway.WaitFor(() => Up(ServerType.Capture, "capture-t"));
        }

        [Fact]
        public void DroppedLinkReconnects()
        {
            // The stubs server drops the connection; the link must report the reconnection and,
            // before that, the reconnection message.
            gw.Post("capture/drop", "");
            Gateway.WaitFor(() => Last(ServerType.Capture, "capture-t") == Resource.Gateway_MessageReconnectionHappened);
            Assert.Contains(Gateway.Details(ServerType.Capture, "capture-t").GatewayMessages, m => m.Message == Resource.Gateway_ReconnectionMessage);
        }

        [Fact]
        public void ServiceStopEndsEachLinkWithTheStoppedMessage()
        {
            // The links are checked right after Stop returns, then started again so later tests in
            // the class still find them running.
            GatewayProcess.Stop(ServerType.SERVICE, null);
            Assert.False(Up(ServerType.Portal, "portal-t") || Up(ServerType.Capture, "capture-t"));
            Assert.Equal(Resource.Gateway_MessageGatewayStoped, Last(ServerType.Portal, "portal-t"));
            Assert.Equal(Resource.Gateway_MessageGatewayStoped, Last(ServerType.Capture, "capture-t"));
            GatewayProcess.StartMultiInstancesProcess(GatewayConfig.GatewayConfigInstance);
        }

        [Fact]
        public void PortalApiKeyAndCaptureBuyers()
        {
            var proxy = GatewayConfig.GatewayConfigInstance.ProxyConfig;
            var portal = new PortalConfig { Address = "localhost", Port = gw.PortalPort, UseSSL = true, Login = "admin", Password = "admin-pass" };
            // The API key is fetched from the portal with login and password and then stored
            // encrypted on the same config, which must then pass the connection check.
            portal.SetApiKeyAndEncryptIt(DMSHelper.GetApiKey(portal, proxy));
            Assert.True(GatewayConfig.IsPortalConnectionValid(portal));
            Assert.NotEmpty(DMSHelper.GetToken(portal, proxy));
            Assert.Equal(2, CaptureHelper.GetCaptureBuyers(GatewayUtility.GetCaptureConfigById("capture-t"), proxy).Count);
        }
    }
}
