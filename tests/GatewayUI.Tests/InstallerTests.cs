/*
 * Checks the installer's commit step against a throwaway distribution folder that holds an older
 * single-capture config and an old capture details file. The test copies its own output into
 * dist/bin and runs the installer's Commit in a separate domain rooted there. It then reads back
 * what Commit left under dist: the history database, the reshaped config and the relocated details
 * file.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Linq;
using GatewayCommon.Details;
using Xunit;

namespace GatewayUI.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void SetupCreatesHistoryAndMovesOldCaptureConfig()
        {
            // A fresh dist/ laid out as the build leaves it, with files of an older version.
            string dist = Path.Combine(Path.GetTempPath(), "gwui-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(dist, "bin");
            Directory.CreateDirectory(bin);
            // Every file from the test's output directory goes into bin, so the domain created
            // below can resolve the GatewayUI assembly from there.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            string configFile = Path.Combine(dist, "Configuration", "OBGateway.config");
            Directory.CreateDirectory(Path.GetDirectoryName(configFile));
            File.WriteAllText(configFile, "<GatewayConfig><CaptureConfig><Address>capture.local</Address><Login>cl</Login>" +
                "<ServiceAccount><Login>svc</Login></ServiceAccount></CaptureConfig></GatewayConfig>");
            string oldDetails = Path.Combine(dist, "GatewayDetails", "CaptureDetails.json");
            Directory.CreateDirectory(Path.GetDirectoryName(oldDetails));
            File.WriteAllText(oldDetails, "{\"GatewayMessages\":[{\"Message\":\"2024-05-06 07:08:09 a.pdf sent\",\"Color\":\"Green\"}]}#EOF");

            // What the setup command does: the installer runs in a domain based on dist/bin.
            AppDomain setup = AppDomain.CreateDomain("setup", null, new AppDomainSetup { ApplicationBase = bin });
            ((System.Configuration.Install.Installer)setup.CreateInstanceAndUnwrap("GatewayUI", "GatewayUI.Installer")).Commit(new Hashtable());
            // Unloading releases the assemblies the domain loaded from dist/bin, which the
            // Directory.Delete at the end needs in order to remove them.
            AppDomain.Unload(setup);

            Assert.True(File.Exists(Path.Combine(dist, "HistoricDB", "GatewayDb.db")));
            XElement config = XElement.Load(configFile);
            XElement capture = config.Element("CaptureConfigs").Element("CaptureConfig");
            Assert.Null(config.Element("CaptureConfig"));
            // The single CaptureConfig is expected under a CaptureConfigs list and switched on,
            // with its ServiceAccount lifted to the root element.
            Assert.Equal(new[] { "capture.local", "true", "svc" },
                new[] { capture.Element("Address").Value, capture.Element("On").Value, config.Element("ServiceAccount").Element("Login").Value });
            // The old details file is expected under CaptureDetails, renamed after the capture's
            // new Id. Each message's leading timestamp becomes DateMessage, and the rest of the
            // text stays in Message, including its leading space.
            var details = GatewayDetails.Load(Path.Combine(dist, "GatewayDetails", "CaptureDetails", capture.Element("Id").Value + ".json"));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), details.GatewayMessages[0].DateMessage);
            Assert.Equal(" a.pdf sent", details.GatewayMessages[0].Message);
            Assert.False(File.Exists(oldDetails));
            Directory.Delete(dist, true);
        }
    }
}
