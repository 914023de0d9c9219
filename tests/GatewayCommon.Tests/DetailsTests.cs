/*
 * Tests that gateway details saved per server type and id load back with their status and
 * messages, that the configured cap keeps the newest messages, that merged capture messages carry
 * their configuration's address, and that a details file cut off mid-write loads as empty
 * defaults.
 */
using System;
using System.IO;
using System.Linq;
using GatewayCommon.Configuration;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using Xunit;
using static GatewayCommon.Utility.GatewayEnum;

namespace GatewayCommon.Tests
{
    public class DetailsTests
    {
        /// <summary>
        /// Each message is named "m" plus its day and dated that day of January 2024, so a name
        /// shows its age: m7 is newer than m4.
        /// </summary>
        private static GatewayDetails Details(bool status, params int[] days)
        {
            var details = new GatewayDetails { GatewayStatus = status };
            foreach (int day in days)
                details.AddGatewayMessage(new GatewayMessage("m" + day) { DateMessage = new DateTime(2024, 1, day) });
            return details;
        }

        [Fact]
        public void SavedDetailsLoadBackCappedAndStaleFilesAreDropped()
        {
            // With a cap of 3 and only c1 and c2 configured, the details saved below under "gone"
            // belong to no configuration.
            var config = new GatewayConfig { MaxGatewayMessages = 3 };
            config.CaptureConfigs.Add(new CaptureConfig { Id = "c1", Address = "one.local" });
            config.CaptureConfigs.Add(new CaptureConfig { Id = "c2", Address = "two.local" });
            config.Save();
            GatewayConfig.ReLoad();
            Details(false, 9).Save(ServerType.Capture, "gone");

            Details(true, 1, 3, 5).Save(ServerType.Capture, "c1");
            // c2 gets four messages, one over the cap, so loading it keeps the three newest (m4,
            // m6, m7) and drops m2.
            Details(false, 2, 4, 6, 7).Save(ServerType.Capture, "c2");

            Assert.True(GatewayDetails.GetInstance(ServerType.Capture, "c1").GatewayStatus);
            // Portal ids have no configuration here, yet each still loads back its own status and
            // single message.
            Details(true, 1).Save(ServerType.Portal, "p1");
            Details(false, 2).Save(ServerType.Portal, "p2");
            Assert.Equal("True m1 False m2", string.Join(" ", new[] { "p1", "p2" }.Select(id => GatewayDetails.GetInstance(ServerType.Portal, id))
                .Select(d => d.GatewayStatus + " " + d.GatewayMessages.Single().Message)));
            Assert.Equal(new[] { "m4", "m6", "m7" }, GatewayDetails.GetInstance(ServerType.Capture, "c2").GatewayMessages.Select(m => m.Message));
            // Merged across c1 and c2 under the same cap of 3, the newest are m5 from c1 and m6
            // and m7 from c2, each tagged with its configuration's address.
            var all = GatewayDetails.GetAllInstanceMessages(ServerType.Capture);
            Assert.Equal(new[] { "m5 one.local", "m6 two.local", "m7 two.local" }, all.Select(m => m.Message + " " + m.Address));
            // By now the file saved for the unconfigured id "gone" is expected to be removed.
            Assert.False(File.Exists(Path.Combine(GatewayConst.CaptureDetailsFolder, "gone.json")));
        }

        [Fact]
        public void DetailsFileWithoutEndMarkerLoadsEmpty()
        {
            string file = Path.Combine(GatewayConst.CaptureDetailsFolder, "partial.json");
            Directory.CreateDirectory(GatewayConst.CaptureDetailsFolder);
            // The JSON stops inside the message array, as if a write was cut short; loading should
            // give defaults, not the true status in the partial text.
            File.WriteAllText(file, "{\"GatewayStatus\":true,\"GatewayMessages\":[");

            GatewayDetails details = GatewayDetails.Load(file);

            Assert.False(details.GatewayStatus);
            Assert.Empty(details.GatewayMessages);
        }
    }
}
