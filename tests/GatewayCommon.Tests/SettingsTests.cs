/*
 * Checks that saved settings keep no secret in plain text and load back decrypted, that every
 * translated resource set has every neutral text with the same placeholders, and how Capture API
 * keys are encrypted and decrypted. The save test writes the shared configuration file and then
 * replaces the static GatewayConfigInstance through ReLoad, so what it asserts on is what was read
 * from disk. The key test mixes Encryption helpers with the CaptureConfig ApiKey property to show
 * that a value written one way reads back through the others.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Configuration.Capture;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using Xunit;

// Every test shares the one configuration file of the output folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GatewayCommon.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsHoldNoPlainPasswordAndLoadBack()
        {
            var config = new GatewayConfig { PortalConfigOn = true, ProxyConfig = new ProxyConfig(2, "proxy.local", 3128, true, "pu", "proxy-secret"),
                ServiceAccount = new RemoteFolderParams { Domain = "D", Login = "svc", Password = "service-secret" } };
            config.PortalConfigs.Add(new PortalConfig { Id = "p1", Address = "portal.local", Port = 443, Login = "pl", Password = "portal-secret" });
            var capture = new CaptureConfig { Id = "c1", Address = "capture.local", Port = 8090, Login = "cl", Password = "capture-secret" };
            // SetApiKeyAndEncryptIt stores the key encrypted; the ApiKey getter later returns it
            // in plain text, as the load assertions show.
            capture.SetApiKeyAndEncryptIt("api-key-123");
            capture.Folders.Add(new Folder { Path = "/in", UseRemoteFolder = true, Buyers = { "b1" },
                RemoteFolderParams = new RemoteFolderParams { Login = "r", Password = "remote-secret" } });
            config.CaptureConfigs.Add(capture);

            // A save that cannot write leaves the passwords as they were for the next one.
            Directory.CreateDirectory(GatewayConst.ConfigurationFolder);
            // FileShare.None on an open handle makes the first Save fail with an IOException; the
            // using covers only that assertion, so the handle is closed before the second Save,
            // which must then succeed.
            using (new FileStream(GatewayConst.ConfigFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.None))
                Assert.ThrowsAny<IOException>(() => config.Save());
            config.Save();

            string xml = File.ReadAllText(GatewayConst.ConfigFile);
            // None of the six secrets may appear anywhere in the written XML, not even the API key
            // set through its own encrypting method.
            foreach (string secret in new[] { "proxy-secret", "service-secret", "portal-secret", "capture-secret", "remote-secret", "api-key-123" })
                Assert.DoesNotContain(secret, xml);
            // Saving encrypts only what is written: the object in memory still holds the plain
            // password afterwards.
            Assert.Equal("capture-secret", config.CaptureConfigs[0].Password);

            GatewayConfig.ReLoad();
            var loaded = GatewayConfig.GatewayConfigInstance;
            var loadedCapture = loaded.CaptureConfigs[0];
            Assert.True(loaded.PortalConfigOn);
            Assert.Equal("portal-secret", loaded.PortalConfigs[0].Password);
            // Comparing arrays instead of four separate asserts shows all four loaded values at
            // once when one of them differs.
            Assert.Equal(new[] { "capture-secret", "api-key-123", "remote-secret", "b1" },
                new[] { loadedCapture.Password, loadedCapture.ApiKey, loadedCapture.Folders[0].RemoteFolderParams.Password, loadedCapture.Folders[0].Buyers[0] });
            Assert.Equal(new[] { "proxy-secret", "service-secret" }, new[] { loaded.ProxyConfig.Password, loaded.ServiceAccount.Password });
            Assert.Equal(3128, loaded.ProxyConfig.Port);
        }

        [Fact]
        public void EveryLanguageHasEveryTextWithItsPlaceholders()
        {
            // createIfNotExists true loads the set, and tryParents false keeps it to the neutral
            // resources alone.
            var neutral = Resource.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            foreach (string language in new[] { GatewayConst.LangFr, GatewayConst.LangIt, GatewayConst.LangDe, GatewayConst.LangEs, GatewayConst.LangPt })
            {
                // tryParents false keeps a missing translation as null instead of falling back to
                // the neutral text, which the null check below relies on.
                var translated = Resource.ResourceManager.GetResourceSet(new CultureInfo(language).Parent, true, false);
                foreach (DictionaryEntry text in neutral)
                {
                    string value = translated.GetString((string)text.Key);
                    // The language and key in the message name the text that is missing or whose
                    // placeholders differ.
                    Assert.True(value != null && Placeholders(value) == Placeholders((string)text.Value), language + ": " + text.Key);
                }
            }
        }

        /// <summary>
        /// Collects the {n} and %UPPER CASE% tokens, sorts and joins them, so a translation may
        /// move the tokens around but must keep the same ones the same number of times: "{1} x {0}"
        /// and "{0} y {1}" give the same string.
        /// </summary>
        static string Placeholders(string text) => string.Concat(Regex.Matches(text, @"\{\d+\}|%[A-Z ]+%").Cast<Match>().Select(m => m.Value).OrderBy(v => v));

        [Fact]
        public void CaptureKeyWrittenUnderOneKeyNameReadsBackEverywhere()
        {
            // The cipher is made directly with Encryption, outside CaptureConfig, and carried as
            // Base64 text as a stored key would be.
            string cipher = System.Convert.ToBase64String(Encryption.Encrypt("k-42", "CAPTURE_SYMMETRIC_KEY_PLACEHOLDER"));

            // Assigning a cipher to ApiKey and reading the property back yields the plain key.
            Assert.Equal("k-42", new CaptureConfig { ApiKey = cipher }.ApiKey);
            var capture = new CaptureConfig();
            capture.SetApiKeyAndEncryptIt("k-1");
            Assert.Equal("k-1", capture.ApiKey);
            // A second call replaces the first key rather than keeping both.
            capture.SetApiKeyAndEncryptIt("k-2");
            Assert.Equal("k-2", capture.ApiKey);
            // The same cipher also decrypts through DecryptApiKey with the key argument given
            // here.
            Assert.Equal("k-42", Encryption.DecryptApiKey(cipher, "<api-key-encryption-key>"));
            // An already decrypted value (as held in memory) passes through unchanged.
            Assert.Equal("k-42", Encryption.DecryptApiKey("k-42", "<api-key-encryption-key>"));
            // DecryptPassword leaves a value that is not encrypted unchanged.
            Assert.Equal("plain pwd", "plain pwd".DecryptPassword());
        }
    }
}
