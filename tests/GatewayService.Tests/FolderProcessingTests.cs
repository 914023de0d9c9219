/*
 * Checks the folder watching of the running Capture link "capture-t" started by the shared Gateway
 * fixture: a file dropped in a watched folder is sent to the Capture server in the stubs process
 * and recorded in the history database. Tests drop files whose content is a fresh GUID, keep the
 * file's SHA-256 checksum, and poll the history until the row with that checksum reaches the
 * expected status. They change the live capture settings (folders, KeepSuccessFiles, port) and
 * restore them, and also cover archiving of old Success folders and old log files and the message
 * for a missing folder.
 */
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Configuration.Capture;
using GatewayCommon.Data;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static GatewayCommon.Utility.GatewayEnum;

// The links and the configuration are static: the test classes take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GatewayService.Tests
{
    /// <summary>The watched folders of the running Capture link, a new folder for each test.</summary>
    public class FolderProcessingTests : IClassFixture<Gateway>, IDisposable
    {
        readonly Gateway gw;
        /// <summary>
        /// Looked up in each test instance; the tests change its Folders, KeepSuccessFiles and
        /// Port, and put Folders and Port back afterwards.
        /// </summary>
        readonly CaptureConfig capture = GatewayUtility.GetCaptureConfigById("capture-t");
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public FolderProcessingTests(Gateway gateway)
        {
            gw = gateway;
            // The database is created only when missing, so rows from earlier tests stay; lookups
            // go by checksum, so those rows do not get in the way.
            if (!File.Exists(Path.Combine(GatewayConst.DatabaseFolder, "GatewayDb.db")))
            {
                Directory.CreateDirectory(GatewayConst.DatabaseFolder);
                new DbAccess().CreateDataBase();
            }
            // The pass reads the live configuration: the list is replaced, never changed.
            capture.Folders = new List<Folder> { new Folder { Path = folder, Buyers = new List<string> { "buyer-1", "buyer-2" } } };
            // Waits until the Capture link's details report it as running before a file is
            // dropped.
            Gateway.WaitFor(() => Details().GatewayStatus);
        }

        public void Dispose()
        {
            // The folder list is emptied before the folder is deleted so the link stops using it.
            capture.Folders = new List<Folder>();
            Directory.Delete(folder, true);
        }

        static GatewayDetails Details() => Gateway.Details(ServerType.Capture, "capture-t");

        /// <summary>
        /// GUID content gives every dropped file a new checksum, and the hash is taken the way the
        /// gateway logs it, which is the value the history rows carry.
        /// </summary>
        string Drop(string name)
        {
            File.WriteAllText(Path.Combine(folder, name), Guid.NewGuid().ToString());
            return Encryption.LogSHA256HashFromFile(Path.Combine(folder, name));
        }

        /// <summary>
        /// Reads up to 1000 unfiltered rows of page 1 and keeps those with the checksum, since no
        /// filter in FilterObject goes by checksum.
        /// </summary>
        static List<Historic> Rows(string checksum) => new DbAccess().GetHistoryItems(1000, 1, null).Where(h => h.Checksum == checksum).ToList();

        /// <summary>
        /// Polls until a row for the file has the status, then Single asserts there is exactly one
        /// row for that file, not one per attempt.
        /// </summary>
        static Historic Row(string checksum, int status)
        {
            Gateway.WaitFor(() => Rows(checksum).Any(h => h.Status == status));
            return Rows(checksum).Single();
        }

        [Fact]
        public void DroppedFilesReachCaptureWithBuyersAndChecksum()
        {
            // With KeepSuccessFiles on, a sent file is moved to
            // InProgress/capture-t/Success/<36-character folder>/<name>.
            capture.KeepSuccessFiles = true;
            foreach (string checksum in new[] { Drop("a.pdf"), Drop("b.pdf") })
            {
                Historic row = Row(checksum, 1);
                Assert.Matches(@"[\\/]InProgress[\\/]capture-t[\\/]Success[\\/].{36}[\\/][ab]\.pdf$", row.DocumentPath);
                // Nothing holds the file once it is sent.
                new FileStream(row.DocumentPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
                // The history holds the buyer names joined by ", ", while the server's record of
                // the document keeps the configured ids plus sourceProduct and sourceId.
                Assert.Equal("North Supplies, South Trading", row.CaptureBuyers);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", row.Date);
                // The stubs server lists the documents it received; the one with this checksum is
                // picked out.
                var doc = JArray.Parse(gw.Get("capture/documents")).Single(d => (string)d["checksum"] == checksum);
                Assert.Equal("buyer-1 buyer-2 GATEWAY gw-test", string.Join(" ", doc["buyers"].Values<string>()) + $" {doc["sourceProduct"]} {doc["sourceId"]}");
            }

            // With KeepSuccessFiles off, the row keeps the original path and the file is gone from
            // the whole folder tree.
            capture.KeepSuccessFiles = false;
            Assert.Equal(Path.Combine(folder, "c.pdf"), Row(Drop("c.pdf"), 1).DocumentPath);
            Assert.DoesNotContain(Directory.GetFiles(folder, "*", SearchOption.AllDirectories), f => f.EndsWith("c.pdf"));
        }

        [Fact]
        public void RefusedFileGoesToErrorAndBack()
        {
            // The request to capture/refuse makes the stubs server refuse what is sent next, so
            // the row is written with status 0.
            gw.Post("capture/refuse", "");
            string checksum = Drop("r.pdf");
            Historic row = Row(checksum, 0);
            // The history's resend cuts InProgress\...\Error\<36 characters>\ to find the watched folder.
            Assert.Matches(@"[\\/]InProgress[\\/]capture-t[\\/]Error[\\/].{36}[\\/]r\.pdf$", row.DocumentPath);
            Assert.NotEmpty(row.Error);
            Assert.StartsWith(Resource.Gateway_FolderCapture_ErrorSendDocument, Details().GatewayMessages.Last().Message);

            // Putting the file back into the watched folder lets a later pass pick it up; the wait
            // ends once a row for this checksum reaches status 1.
            File.Move(row.DocumentPath, Path.Combine(folder, "r.pdf"));
            Gateway.WaitFor(() => Rows(checksum).Any(h => h.Status == 1));
        }

        [Fact]
        public void ReadOnlyFileHasOneRowUntilItGoesThrough()
        {
            // A read-only file is recorded with status 0 and stays where it is.
            string checksum = Drop("ro.pdf"), file = Path.Combine(folder, "ro.pdf");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            long id = Row(checksum, 0).HistoricId;
            // After this wait, still exactly one row holds the read-only error, and the file has
            // not been moved.
            Thread.Sleep(6000);
            Assert.Equal(Resource.HistoricUI_ReadOnlyError, Rows(checksum).Single().Error);
            Assert.True(File.Exists(file));

            File.SetAttributes(file, FileAttributes.Normal);
            // Once the attribute is cleared, the same row, with the same HistoricId, reaches
            // status 1 instead of a new row being added.
            Assert.Equal(id, Row(checksum, 1).HistoricId);
        }

        [Fact]
        public void OldSuccessFilesAndOldLogsAreArchived()
        {
            // Two Success folders differ only in age: old gets a last write time one day past
            // NbDaysKeepDocs, and recent keeps the current time.
            string old = Path.Combine(folder, "InProgress", "x", "Success", Guid.NewGuid().ToString()), recent = old + "1";
            foreach (string dir in new[] { old, recent })
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(dir).FullName, "d.pdf"), "");
            // The time is set after the file is written, since writing a file into the folder
            // would change the folder's write time again.
            Directory.SetLastWriteTime(old, DateTime.Now.AddDays(-GatewayConfig.GatewayConfigInstance.NbDaysKeepDocs - 1));
            GatewayUtility.DeleteSuccessDocuments();
            Assert.False(Directory.Exists(old));
            Assert.True(Directory.Exists(recent));

            // The log file's name carries a date suffix and its write time is set in the past, so
            // it counts as an old log.
            string log = Path.Combine(folder, "Gateway.log.2020-01-31");
            File.WriteAllText(log, "old");
            File.SetLastWriteTime(log, new DateTime(2020, 1, 31));
            // The appender writes into the test folder, which is where the old log must be removed
            // and the Archive zip is expected.
            var appender = new log4net.Appender.FileAppender { File = Path.Combine(folder, "Gateway.log"), Layout = new log4net.Layout.SimpleLayout() };
            appender.ActivateOptions();
            // LogManager here is the gateway's own class, so its assembly's log4net repository is
            // the one configured and then reset, leaving later tests' logging unchanged.
            var repository = log4net.LogManager.GetRepository(typeof(LogManager).Assembly);
            log4net.Config.BasicConfigurator.Configure(repository, appender);
            LogManager.ZipAndDeleteOldLogFiles();
            repository.ResetConfiguration();
            Assert.False(File.Exists(log));
            // The archive is named by the month of the old log.
            Assert.True(File.Exists(Path.Combine(folder, "Archive", "logs-gateway-2020-01.zip")));
        }

        [Fact]
        public void InaccessibleFolderIsReportedOnce()
        {
            // The expected message is the not-found text, a space, then the missing path.
            string missing = folder + "-missing", message = Resource.GatewayUI_Absorption_FolderNotFound + " " + missing;
            capture.Folders = new List<Folder> { new Folder { Path = missing } };
            Gateway.WaitFor(() => Details().GatewayMessages.Any(m => m.Message == message));
            // After this wait, the message must still appear only once: the missing folder is
            // reported once rather than on every pass.
            Thread.Sleep(6000);
            Assert.Single(Details().GatewayMessages, m => m.Message == message);
        }

        [Fact]
        public void UnreachableServerPutsTheFileInError()
        {
            // The port is kept as a nullable int and put back in finally so later tests can reach
            // the server again.
            int? port = capture.Port;
            capture.Port = 1;
            try
            {
                Historic row = Row(Drop("u.pdf"), 0);
                Assert.Contains("Error", row.DocumentPath);
                // The sent file fails, so the row has status 0 and an Error path, and
                // CaptureBuyers holds the configured ids joined by ", " rather than buyer names.
                Assert.Equal("buyer-1, buyer-2", row.CaptureBuyers);
            }
            finally
            {
                capture.Port = port;
            }
        }
    }
}
