/*
 * Registers the gateway as an automatically started Windows service that runs as LocalSystem, and
 * clears the way before each install. The constructor adds a service installer and a process
 * installer to Installers and hooks BeforeInstall, which removes any existing registration under
 * the same service name and kills a running gateway process. After install, the handler reads the
 * gateway XML config, if it exists, and switches the service's logon account to the one stored
 * there. After uninstall, the gateway process is killed again.
 */
using GatewayCommon.Configuration;
using GatewayCommon.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

namespace GatewayService
{
    /// <summary>
    /// RunInstaller(true) lets installation tools such as InstallUtil discover and run this
    /// installer.
    /// </summary>
    [RunInstaller(true)]
    /// <summary>
    /// Gateway Installer for Windows Services
    /// </summary>
    public class GatewayInstaller : System.Configuration.Install.Installer
    {
        ServiceInstaller serviceInstaller;

        ServiceProcessInstaller processInstaller;

        private IContainer components;

        public GatewayInstaller()
            : base()
        {
            InitializeComponent();

            // Hooked here so an older registration is removed before the base class installs the
            // child installers added below.
            BeforeInstall += new InstallEventHandler(GatewayInstaller_BeforeInstall);

            processInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            //SET THE PRIVILEGES
            processInstaller.Account = ServiceAccount.LocalSystem;

            //set up the service
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            // Must match the ServiceName set in GatewayService.
            serviceInstaller.ServiceName = GatewayCommon.GatewayConst.GatewayServiceName;
            serviceInstaller.Description = GatewayCommon.GatewayConst.ServiceDescription;

            Installers.Add(serviceInstaller);
            Installers.Add(processInstaller);
        }

        private void GatewayInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            UninstallService();

            KillPrincipalProcess();
        }

        private void UninstallService()
        {
            // Uninstalls only when the lookup returns a non-null result, so a first install skips
            // this step.
            if (GatewayCommon.GatewayUtility.IsServiceInstalled(GatewayCommon.GatewayConst.GatewayServiceName) != null)
            {
                var toUninstall = new ServiceInstaller();
                toUninstall.Context = new InstallContext();
                // Shares this installer's context so the removal writes to the same install log
                // and uses the same parameters.
                toUninstall.Context = Context;

                toUninstall.ServiceName = GatewayCommon.GatewayConst.GatewayServiceName;

                toUninstall.Uninstall(null);
            }
        }

        private void KillPrincipalProcess()
        {
            // Only the first process returned for that name is killed; when none is running, the
            // null-conditional makes this do nothing.
            Process.GetProcessesByName(GatewayCommon.GatewayConst.GatewayProcessName).FirstOrDefault()?.Kill();
        }

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            base.OnAfterUninstall(savedState);

            // Runs after the base uninstall has removed the service, and ends any gateway process
            // still running.
            KillPrincipalProcess();
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            try
            {
                base.OnAfterInstall(savedState);
                // Logging is set up here because the installer runs in the install tool's process,
                // not in the service, whose constructor does its own setup.
                GatewayCommon.GatewayUtility.InitLog4net(GatewayCommon.GatewayConst.BinFolder + GatewayCommon.GatewayConst.GatewayServiceConfigFile);
                LogManager.Info(string.Format("Start on OnAfterInstall - ServiceName : {0}", GatewayCommon.GatewayConst.GatewayServiceName), GetType());

                if(System.IO.File.Exists(GatewayCommon.GatewayConst.ConfigFile))
                {
                    GatewayConfig gatewayConfig = ObjectXMLSerializer<GatewayConfig>.Load(GatewayCommon.GatewayConst.ConfigFile);

                    // A service account under CaptureConfig takes precedence and the top-level
                    // ServiceAccount is the fallback; if both are missing, serviceAccount is null.
                    RemoteFolderParams serviceAccount = gatewayConfig?.CaptureConfig?.ServiceAccount ?? gatewayConfig?.ServiceAccount;

                    if (serviceAccount != null)
                    {
                        // The stored password goes through DecryptPassword before it is passed
                        // on.
                        GatewayCommon.GatewayUtility.ChangeServiceAccount(serviceAccount.Domain, serviceAccount.Login, GatewayCommon.GatewayUtility.DecryptPassword(serviceAccount.Password), GatewayCommon.GatewayConst.GatewayServiceName);
                    }
                    else
                    {
                        LogManager.Info(string.Format("No service account was configured - ServiceName : {0}", GatewayCommon.GatewayConst.GatewayServiceName), GetType());
                    }

                }
                else
                {
                    LogManager.Info(string.Format("ConfigFile not exists - ConfigFile : {0}", GatewayCommon.GatewayConst.ConfigFile), GetType());
                }

                LogManager.Info(string.Format("End on OnAfterInstall - ServiceName : {0}", GatewayCommon.GatewayConst.GatewayServiceName), GetType());
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so it does not propagate out of the install
                // step.
                LogManager.Error(string.Format("An error occured on OnAfterInstall - ServiceName : {0}", GatewayCommon.GatewayConst.GatewayServiceName), GetType(), ex);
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
            components = new Container();
        }
    }
}
