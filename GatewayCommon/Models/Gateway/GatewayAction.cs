/*
 * Stores one requested action per configuration as a JSON file in GatewayAskedActionsFolder and
 * reads it back. Save names the file after the configuration id, not the action Id, so saving
 * again for the same configuration overwrites the earlier request. Both methods log and swallow
 * their exceptions. Save's caller never learns that a write failed, and Load returns null for a
 * missing, unreadable or invalid file.
 */
using static GatewayCommon.Utility.GatewayEnum;
using Newtonsoft.Json;
using System;
using System.IO;

namespace GatewayCommon.Models.Gateway
{
    public class GatewayAction
    {
        public string Id { get; set; }

        public AskedAction AskedAction { get; set; }

        /// <summary>
        /// Used by Json.NET in Load, which prefers a public parameterless constructor and then sets
        /// the properties.
        /// </summary>
        public GatewayAction()
        {
        }

        public GatewayAction(string id, AskedAction askedAction)
        {
            Id = id;
            AskedAction = askedAction;
        }

        public void Save(string idConfig)
        {
            try
            {
                Directory.CreateDirectory(GatewayConst.GatewayAskedActionsFolder);
                using (StreamWriter sw = File.CreateText(Path.Combine(GatewayConst.GatewayAskedActionsFolder, idConfig + GatewayConst.jsonExtension)))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // With default settings, AskedAction is written as its number, so reordering
                    // the enum changes what older files load as.
                    serializer.Serialize(sw, this);
                }
            }
            catch (Exception ex)
            {
                Helper.LogManager.Error("", GetType(), ex);
            }
        }

        public static GatewayAction Load(string jsonFile)
        {
            try
            {
                if (File.Exists(jsonFile))
                {
                    // FileShare.ReadWrite lets the read open the file even while another handle
                    // has it open for writing.
                    using (var fs = new FileStream(jsonFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            return JsonConvert.DeserializeObject<GatewayAction>(sr.ReadToEnd());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.LogManager.Error("Error loading file " + jsonFile, typeof(GatewayAction), ex);
            }

            return null;
        }
    }
}
