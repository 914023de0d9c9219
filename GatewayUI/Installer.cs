/*
 * Runs as the installer class that installation tools find through RunInstaller, and does its own
 * work only in Commit, after the base commit has succeeded. Commit first sets up logging from the
 * UI config file in the bin folder, then creates the database if its file is missing, then moves
 * the saved gateway configuration from a single capture entry to a list of capture entries. That
 * move hands a new capture id to UpdateCaptureDetails, which rewrites the old capture details
 * under that id and deletes the old file. The database and migration steps each catch and log
 * their own errors, so a failure in one does not stop the next or fail the install.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Data;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using GatewayCommon.Utility;
using System.IO;

namespace GatewayUI
{
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        private IContainer components;

        public Installer()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

            // Logging is set up first because both later steps write to LogManager, including from
            // their catch blocks.
            GatewayUtility.InitLog4net(GatewayConst.BinFolder + GatewayConst.GatewayUIConfigFile);
            CreateDatabase();
            UpdateFiles();
        }

        private void CreateDatabase()
        {
            try
            {
                // Only the file's presence is checked, so an existing database is kept as it is;
                // the folder is created first when absent so the new database file has somewhere
                // to go.
                if (!File.Exists(GatewayConst.DatabaseFolder + "\\GatewayDb.db"))
                {
                    if (!Directory.Exists(GatewayConst.DatabaseFolder))
                    {
                        Directory.CreateDirectory(GatewayConst.DatabaseFolder);
                    }

                    new DbAccess().CreateDataBase();
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred while creating the database ", typeof(Installer), ex);
            }
        }


        private void UpdateFiles()
        {
            try
            {
                if (File.Exists(GatewayConst.ConfigFile))
                {
                    LogManager.Info(
                        string.Format("Start update configuration file : {0}", GatewayConst.ConfigFile),
                        typeof(Installer));
                    // The whole config is read, changed in memory and saved back to the same path
                    // only when a single CaptureConfig is present; otherwise the file is left
                    // untouched.
                    var gatewayConfig = ObjectXMLSerializer<GatewayConfig>.Load(GatewayConst.ConfigFile);
                    if (gatewayConfig != null)
                    {
                        if (gatewayConfig.CaptureConfig != null)
                        {
                            var address = gatewayConfig.CaptureConfig?.Address;
                            LogManager.Info(
                                $"Start migrate capture configuration Address : {address}",
                                typeof(Installer));
                            gatewayConfig.ServiceAccount = new RemoteFolderParams();
                            // The service account moves from the capture entry to the top level of
                            // the config and is cleared on the capture entry, so it is stored in
                            // one place.
                            gatewayConfig.ServiceAccount = gatewayConfig.CaptureConfig.ServiceAccount;
                            gatewayConfig.CaptureConfig.ServiceAccount = null;
                            var captureConfigId = string.Empty;
                            // Only a capture entry with an address is kept: it gets a fresh GUID,
                            // is switched on and becomes the only item of a new CaptureConfigs
                            // list, replacing any list that was loaded. With no address,
                            // captureConfigId stays empty and the entry is dropped.
                            if (!string.IsNullOrEmpty(address))
                            {
                                captureConfigId = Guid.NewGuid().ToString();
                                gatewayConfig.CaptureConfig.Id = captureConfigId;
                                gatewayConfig.CaptureConfig.On = true;
                                gatewayConfig.CaptureConfigs = new List<CaptureConfig>();
                                gatewayConfig.CaptureConfigs.Add(gatewayConfig.CaptureConfig);
                            }

                            // With the single entry cleared, a later run finds no CaptureConfig
                            // and skips this migration.
                            gatewayConfig.CaptureConfig = null;

                            ObjectXMLSerializer<GatewayConfig>.Save(gatewayConfig,
                                GatewayConst.ConfigFile);
                            LogManager.Info(
                                $"End migrate capture configuration Address : {address}",
                                typeof(Installer));

                            // Called after the save so the details end up under the same id that
                            // is now in the config.
                            UpdateCaptureDetails(captureConfigId);
                        }
                    }

                    LogManager.Info(
                        $"End update configuration file : {GatewayConst.ConfigFile}",
                        typeof(Installer));
                }
                else
                {
                    LogManager.Info(
                        $"No Configuration file found to Migrate : {GatewayConst.ConfigFile}",
                        typeof(Installer));
                }
            }
            catch (Exception e)
            {
                LogManager.Error(string.Format("Error update configuration file : {0}", GatewayConst.ConfigFile),
                    typeof(Installer), e);
            }
        }

        private void UpdateCaptureDetails(string captureConfigId)
        {
            var oldCaptureDetailsFile =
                Path.Combine(GatewayConst.GatewayDetailsFolder, "CaptureDetails.json");
            try
            {
                LogManager.Info(
                    string.Format("Start update Capture Details file : {0}", oldCaptureDetailsFile), typeof(Installer));
                // With an empty id the old details are not carried over, but the old file is still
                // deleted below.
                if (!string.IsNullOrEmpty(captureConfigId))
                {
                    var serverDetails = GatewayDetails.Load(oldCaptureDetailsFile);
                    foreach (var message in serverDetails.GatewayMessages)
                    {
                        // Each message text is expected to start with a 19-character timestamp
                        // that DateTime.Parse can read; for a 30-character message, characters 0
                        // to 18 become DateMessage and the other 11 stay as Message. A shorter
                        // text makes Substring throw, which jumps to the catch before the delete,
                        // leaving the old file in place.
                        message.DateMessage = DateTime.Parse(message.Message.Substring(0, 19));
                        message.Message = message.Message.Remove(0, 19);
                    }

                    serverDetails.Save(GatewayEnum.ServerType.Capture, captureConfigId);
                    LogManager.Info(string.Format("End save new Capture Details file Id : {0}", captureConfigId),
                        typeof(Installer));
                }

                GatewayUtility.DeleteFile(oldCaptureDetailsFile);
                LogManager.Info(
                    string.Format("End update Capture Details file : {0}", oldCaptureDetailsFile), typeof(Installer));
            }
            catch (Exception ex)
            {
                LogManager.Error(
                    string.Format("Error update Capture Details file : {0}", oldCaptureDetailsFile), typeof(Installer),
                    ex);
            }
        }
        /// <summary>
        /// Releases the designer container made in InitializeComponent, then lets the base class
        /// clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
