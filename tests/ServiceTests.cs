/*
 * Runs the built service as a separate process and judges it only by what it leaves behind:
 * entries in its folder-local event log and lines in EventLogReader.log. Start configures and
 * launches it, WaitFor polls the log until a condition holds, and Stop signals it through the
 * process id in the lock file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ELR_Service.Tests
{
    // Runs the built ELRService.exe under mono-service, as the README does, each test in a folder of its own
    // that is the service's working folder, its INSITE2_HOME and its local event log.
    public class ServiceTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "elr-test-" + Guid.NewGuid().ToString("N"));
        readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
        Process service;

        public ServiceTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            if (!service.HasExited)
            {
                service.Kill();
            }
            Directory.Delete(dir, true);
        }

        void Start(string pollingInterval, bool withReader = true)
        {
            // A null interval writes no InstallOption.xml, which the fallback case relies on.
            if (pollingInterval != null)
            {
                File.WriteAllText(Path.Combine(dir, "InstallOption.xml"),
                    "<ComponentConfig><EventLogReader><PollingInterval>" + pollingInterval + "</PollingInterval></EventLogReader></ComponentConfig>");
            }
            if (withReader)
            {
                File.Copy(Path.Combine(bin, "EventLogReader.exe"), Path.Combine(dir, "EventLogReader.exe"));
            }
            ProcessStartInfo info = new ProcessStartInfo("mono-service",
                "--no-daemon -l:" + dir + "/elr.lock -d:" + dir + " " + Path.Combine(bin, "ELRService.exe"));
            info.UseShellExecute = false;
            info.EnvironmentVariables["INSITE2_HOME"] = dir;
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + dir + "/log";
            service = Process.Start(info);
        }

        void Stop()
        {
            // mono-service writes the service's process id to the lock file; SIGTERM asks the
            // service to stop, and it then has ten seconds to exit.
            Process.Start("kill", "-TERM " + File.ReadAllText(dir + "/elr.lock").Trim()).WaitForExit();
            Assert.True(service.WaitForExit(10000), "the service did not end after the stop signal");
        }

        int Runs()
        {
            string log = Path.Combine(dir, "EventLogReader.log");
            // EventLogReader.exe appends one line per run, so the line count is the run count, and
            // it is zero until the first run creates the file.
            return File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        }

        // Reads the service's event log until done holds, for 20 seconds at most.
        void WaitFor(Func<EventLogEntry[], bool> done)
        {
            // Setting the same variable as in Start, in this process, makes EventLog read the
            // service's folder-local store.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir + "/log");
            DateTime deadline = DateTime.Now.AddSeconds(20);
            EventLogEntry[] entries = new EventLogEntry[0];
            while (DateTime.Now < deadline)
            {
                try
                {
                    // The whole log is read again on every pass, so done sees every entry written
                    // so far.
                    entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray();
                    if (done(entries))
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    // the log is not there yet, or an entry is being written
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("Entries so far:\n" + string.Join("\n", entries.Select(e => e.EntryType + ": " + e.Message)));
        }

        static int Count(EventLogEntry[] entries, string start, EventLogEntryType type)
        {
            return entries.Count(e => e.Message.StartsWith(start) && e.EntryType == type);
        }

        [Fact]
        public void StartWritesThePollingIntervalFromInstallOption()
        {
            Start("0.01");
            // The test expects 0.01 to become 600 ms, that is 0.01 × 60 000, so the value is taken
            // as minutes.
            WaitFor(e => e.Any(x => x.Message.Contains("The polling interval is '600' milliseconds.")));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("often")]
        public void StartFallsBackToAnHourWithoutAUsableInterval(string pollingInterval)
        {
            Start(pollingInterval);
            // 3 600 000 ms is one hour, expected both when InstallOption.xml is absent and when
            // the value is not a number.
            WaitFor(e => e.Any(x => x.Message.Contains("The polling interval is '3600000' milliseconds.")));
        }

        [Fact]
        public void PollRunsEventLogReaderOnEveryTick()
        {
            Start("0.01");
            WaitFor(e => Count(e, "Running EventLogReader.exe...", EventLogEntryType.Information) >= 2 && Runs() >= 2);
        }

        [Fact]
        public void PollLogsAnErrorAndGoesOnWhenEventLogReaderIsMissing()
        {
            Start("0.01", false);
            // No exe is copied, so every tick fails; two or more errors show that polling went on
            // after the first failure.
            WaitFor(e => Count(e, "Error running EventLogReader.exe: ", EventLogEntryType.Error) >= 2);
        }

        [Fact]
        public void StopEndsPolling()
        {
            Start("0.01");
            WaitFor(e => Runs() >= 1);
            Stop();
            int runs = Runs();
            // 1.5 s spans more than two 600 ms ticks, so an unchanged count shows that no tick ran
            // after Stop.
            Thread.Sleep(1500);
            Assert.Equal(runs, Runs());
        }
    }
}
