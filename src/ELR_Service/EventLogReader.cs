/*
 * Windows service that runs EventLogReader.exe on a timer, every hour by default or at a polling
 * interval in minutes read from InstallOption.xml. OnStart sets the interval and enables the
 * timer. Each Elapsed event disables the timer, runs the program, waits for it to exit, and
 * re-enables the timer only if bStarted is still true. OnStop clears bStarted and disables the
 * timer, so a run already in progress finishes but does not restart polling.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Timers;
using System.ServiceProcess;
using System.Xml;

namespace ELR_Service
{
    public class EventLogReader : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Set by OnStart and cleared by OnStop. timer_Elapsed checks it before re-enabling the
        /// timer.
        /// </summary>
        private bool bStarted = false;
        private System.Timers.Timer timer;
        private System.ComponentModel.IContainer components = null;

        public EventLogReader()
            : base()
        {
            InitializeComponent();
        }


        private void InitializeComponent()
        {
            this.timer = new System.Timers.Timer();
            this.timer.BeginInit();

            this.timer.Interval = 3600000;
            this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);

            this.ServiceName = "ELRService";
            this.timer.EndInit();

        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Set things in motion so your service can do its work.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // The default is 3600000 ms, which is 60 minutes. It is kept when the file or node is
            // missing or its text does not convert, because the catch below ignores every failure.
            timer.Interval = 3600000;

            // Build status string
            StringBuilder status = new StringBuilder("Starting Event Log Reader Service...");

            try
            {
                //
                // Check Config for user interval
                //
                XmlDocument doc = new XmlDocument();
                doc.Load(CommonAPI.InstallOptionXmlPath);
                XmlNode node = doc.SelectSingleNode("//ComponentConfig/EventLogReader/PollingInterval");
                if (node != null)
                {
                    // The config value is in minutes: "15" gives 15 * 60 * 1000 = 900000 ms.
                    timer.Interval = Convert.ToDouble(node.InnerText) * 60 * 1000;
                   
                }
            }
            catch
            {
            }

            // Add polling interval to status
            status.AppendFormat("\nThe polling interval is '{0}' milliseconds.", timer.Interval.ToString());
            EventLog.WriteEntry(status.ToString());

            // Allow polling to begin
            bStarted = true;
            timer.Enabled = true;

        }

        /// <summary>
        /// Stop this service.
        /// </summary>
        protected override void OnStop()
        {
            timer.Enabled = false;
            bStarted = false;
        }

        /// <summary>
        /// Run the EventLogReader when the timer elapses
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Disabling first stops further ticks during a long run, so the next interval is
            // counted from when the timer is re-enabled after the program exits.
            timer.Enabled = false;
            try
            {
                EventLog.WriteEntry("Running EventLogReader.exe...");

                // Start the EventLogReader processes
                Process eventLogReaderProcess = Process.Start("EventLogReader.exe");

                // Wait for the processes to terminate
                eventLogReaderProcess.WaitForExit();

                eventLogReaderProcess.Close();

            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Error running EventLogReader.exe: " + ex.ToString(), EventLogEntryType.Error);
            }
            finally
            {
                // A run that failed and was logged still re-enables the timer. After OnStop the
                // flag is false, so polling stays off.
                if (bStarted)
                {
                    timer.Enabled = true;
                }
            }

        }                
    }
} 
