/*
 * Checks that the service installer takes its start type from the StartMode in InstallOption.xml
 * under INSITE2_HOME, and that it names the service ELRService. The static constructor creates a
 * fresh temporary home and points the variable at it, once for the class. Each case then rewrites
 * the file in that home and builds a ProjectInstaller.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Xunit;

namespace ELR_Service.Tests
{
    public class InstallerTests
    {
        // CommonAPI reads INSITE2_HOME once per process: it is set once, and the file changes between cases.
        static readonly string home = Path.Combine(Path.GetTempPath(), "elr-install-" + Guid.NewGuid().ToString("N"));

        static InstallerTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("INSITE2_HOME", home);
        }

        [Theory]
        [InlineData("AutoService", true)]
        [InlineData("Manual", false)]
        public void StartModeSetsTheStartType(string startMode, bool automatic)
        {
            // The file is written before the installer is built, so each case sees its own
            // StartMode.
            File.WriteAllText(Path.Combine(home, "InstallOption.xml"),
                "<ComponentConfig><EventLogReader><StartMode>" + startMode + "</StartMode></EventLogReader></ComponentConfig>");

            // Single() fails the case unless exactly one MyServiceInstaller is among the
            // installers.
            MyServiceInstaller installer = new ProjectInstaller().Installers.OfType<MyServiceInstaller>().Single();

            Assert.Equal("ELRService", installer.ServiceName);
            Assert.Equal(automatic, installer.StartType == ServiceStartMode.Automatic);
        }
    }
}
