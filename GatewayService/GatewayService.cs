/*
 * Hosts the gateway as a Windows service. The constructor sets up logging and checks the
 * configuration file, and OnStart reloads the XML config, applies the language setting and starts
 * the gateway processing instances. Two timers then run daily housekeeping: one deletes
 * successfully processed documents and the other zips and deletes old log files. Each first fires
 * a second after start and then resets its own interval to 24 hours. OnStop stops the processing
 * and the timers, while OnShutdown only records a stopped message before the base handling.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Helper;
using GatewayCommon.Utility;
using GatewayProcessing;
using System.Timers;

namespace GatewayService
{
    /// <summary>
    /// ServiceBase concret class for managing the gateway process
    /// </summary>
    public class GatewayService : ServiceBase
    {
        /// <summary>
        /// These fields are shared between OnStart, OnStop and the timer handlers, and the Elapsed
        /// handlers run on thread-pool threads.
        /// </summary>
        Timer deleteSuccessDocsTimer;
        Timer zipLogsTimer;
        /// <summary>
        /// Earliest time the next document cleanup may run; MinValue makes the first tick run it at
        /// once.
        /// </summary>
        DateTime nextDeleteDate;
        private IContainer components;
        
        public GatewayService()
            : base()
        {
            InitializeComponent();

            // Without CanShutdown, the service control manager never calls OnShutdown.
            this.CanShutdown = true;
            // This is the same constant the installer uses, so the running service matches the
            // installed registration.
            this.ServiceName = GatewayConst.GatewayServiceName;

            GatewayCommon.GatewayUtility.InitLog4net(GatewayCommon.GatewayConst.BinFolder + GatewayCommon.GatewayConst.GatewayServiceConfigFile);

            GatewayCommon.GatewayUtility.CheckConfigurationFile();

            LogManager.Debug("Init - GatewayService", typeof(GatewayService));
        }

        /// <summary>
        /// Start all instances in multi threader way
        /// </summary>
        /// <param name="args">not used</param>
        protected override void OnStart(string[] args)
        {
            LogManager.Info("OnStart - GatewayService", typeof(GatewayService));

            try
            {
                // If the load fails, the error is logged and start continues regardless.
                ObjectXMLSerializer<GatewayConfig>.Load(GatewayCommon.GatewayConst.ConfigFile);
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred while deleting old log files", typeof(GatewayService), ex);
            }

            GatewayUtility.SetLanguage();

            GatewayProcess.StartMultiInstancesProcess(GatewayCommon.Configuration.GatewayConfig.GatewayConfigInstance);

            deleteSuccessDocsTimer = new Timer();
            deleteSuccessDocsTimer.Interval = 1000;
            deleteSuccessDocsTimer.Elapsed += DeleteSuccessDocsTimer_Elapsed;
            nextDeleteDate = DateTime.MinValue;
            deleteSuccessDocsTimer.Start();

            zipLogsTimer = new Timer();
            zipLogsTimer.Interval = 1000;
            zipLogsTimer.Elapsed += ZipLogsTimer_Elapsed;
            zipLogsTimer.Start();
        }

        /// <summary>
        /// Stop service
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                LogManager.Info(string.Format("Stopping {0}", ServiceName), typeof(GatewayService));

                GatewayProcess.Stop(GatewayEnum.ServerType.SERVICE, null);

                deleteSuccessDocsTimer.Stop();
                deleteSuccessDocsTimer.Dispose();

                zipLogsTimer.Stop();
                zipLogsTimer.Dispose();
            }
            catch (Exception ex)
            {
                LogManager.Error("Error when stopping Gateway service", typeof(GatewayService), ex);
            }
        }

        protected override void OnShutdown()
        {
            // Records the stop when the machine shuts down, where the service control manager
            // calls OnShutdown rather than OnStop.
            GatewayProcess.AddGatewayStoppedMessage(GatewayEnum.ServerType.SERVICE);
            
            base.OnShutdown();
        }

        private void DeleteSuccessDocsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // This is logged before the date check, so every tick writes this line even when
                // cleanup is skipped.
                LogManager.Info(string.Format("Start DeleteSuccessDocsTimer_Elapsed from {0} - NbDaysToKeepSuccessDocuments = {1}", GatewayConst.SuccessFolder, GatewayConfig.GatewayConfigInstance.NbDaysKeepDocs), typeof(GatewayService));

                if (DateTime.Now < nextDeleteDate)
                {
                    return;
                }

                // Setting Interval on a running System.Timers.Timer restarts its count, so later
                // ticks come 86,400,000 ms apart instead of every second.
                deleteSuccessDocsTimer.Interval = TimeSpan.FromHours(24).TotalMilliseconds;
                nextDeleteDate = DateTime.Now.AddDays(1);

                GatewayUtility.DeleteSuccessDocuments();
            }
            catch (Exception ex)
            {
                LogManager.Error("Error on DeleteSuccessDocsTimer_Elapsed", GetType(), ex);
            }
            finally
            {
                LogManager.Debug(string.Format("End DeleteSuccessDocsTimer_Elapsed from {0}", GatewayConst.SuccessFolder), typeof(GatewayService));
            }
        }

        private void ZipLogsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                LogManager.Info("Start ZipLogsTimer_Elapsed", typeof(GatewayService));

                // This is the same switch to a daily interval as the delete timer, but with no
                // date guard, so log zipping runs on the first tick a second after start and on
                // each tick after.
                zipLogsTimer.Interval = TimeSpan.FromHours(24).TotalMilliseconds;

                LogManager.ZipAndDeleteOldLogFiles();
            }
            catch (Exception ex)
            {
                LogManager.Error("Error on ZipLogsTimer_Elapsed", GetType(), ex);
            }
            finally
            {
                LogManager.Debug("End ZipLogsTimer_Elapsed", typeof(GatewayService));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
