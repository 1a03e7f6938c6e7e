/*
 * Runs as a Windows service that creates a SheduleWorker when the service starts, passes custom
 * commands to it, and stops it when the service stops. The worker is kept in one field that only
 * OnStart sets, so the stop and command handlers do nothing while it is null. Disposal also
 * unregisters every remoting channel in the process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using OBMETRO.SharedInterfaces.Realization;
using System.Runtime.Remoting.Channels;
using System.Reflection;
namespace OBMETRO.Sheduler
{
    public class obmetro_Service : ServiceBase
    {
        #region Public Props

        private SheduleWorker m_SheduleWorker;
        public SheduleWorker SheduleWorker { get { return m_SheduleWorker; } }

        #endregion Public Props

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.IO.FileSystemWatcher fileSystemWatcher;

        #region Public Methods

        public obmetro_Service()
        {
            InitializeComponent();
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Sets the working directory to the executable's folder, against which relative
            // paths are resolved.
            Environment.CurrentDirectory = dir;
        }

        #endregion Public Methods

        #region Service Members

        protected override void OnStart(string[] args)
        {
            try
            {
                // The worker receives the service's own event log.
                m_SheduleWorker = new SheduleWorker(this.EventLog);
                m_SheduleWorker.StartWork();
            }
            catch (Exception ex)
            {
                // The failure is written to the event log with a resource-based prefix and then
                // rethrown, so the service control manager sees that the start failed.
                Sheduler.SheduleWorker.WriteToEventLog(ResourcesManager.Instance().GetMember("brasaLix", "Error", true) + ex.Message, EventLogEntryType.Error);
                throw;
            }
        }

        protected override void OnStop()
        {
            // The worker is null if OnStart was never reached or if the worker's constructor
            // threw.
            if (m_SheduleWorker != null)
                m_SheduleWorker.StopWork();
        }


        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
            // The number is cast directly to CustomCommands, so values that the enum does not name
            // are passed on unchanged.
            if (m_SheduleWorker != null)
                m_SheduleWorker.CustomCommand((CustomCommands)command);
        }

        #endregion Service Members

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            //Unregister Channels
            if (disposing)
                foreach (IChannel eachChannel in ChannelServices.RegisteredChannels)
                    ChannelServices.UnregisterChannel(eachChannel);
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets up a file watcher that reports only last-write changes, and gives the service its
        /// name.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // fileSystemWatcher
            // 
            this.fileSystemWatcher = new System.IO.FileSystemWatcher();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
            this.fileSystemWatcher.EnableRaisingEvents = true;
            this.fileSystemWatcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
            // 
            // obmetro_Service
            // 
            this.ServiceName = "brasaLix";
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();

        }

        #endregion Private Methods
    }
}
