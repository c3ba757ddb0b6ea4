/*
 * Service installer that tolerates installing over an existing service and starts the service
 * after commit when it is set to start automatically. Install ignores only the Win32 error whose
 * code equals ERROR_SERVICE_EXISTS and rethrows any other. The Committed handler, attached in the
 * constructor, starts the service if it is stopped.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ELR_Service
{
    public class MyServiceInstaller : ServiceInstaller
    {
        private int ERROR_SERVICE_EXISTS = 1073;  // 0x00000431

        public MyServiceInstaller()
            : base()
        {
            Committed +=new InstallEventHandler(MyServiceInstaller_Committed);
        }


        public override void Install(IDictionary savedState)
        {
            try
            {
                base.Install(savedState);
            }
            catch(Win32Exception ex)
            {
                if (ex.NativeErrorCode != ERROR_SERVICE_EXISTS)
                {
                    throw ex;
                }
            }
        }

        //
        // Start service if StartType is Automatic
        //
        void MyServiceInstaller_Committed(object sender, InstallEventArgs e)
        {
            ServiceInstaller installer = (ServiceInstaller)sender;
            if (installer.StartType == ServiceStartMode.Automatic)
            {
                ServiceController controller = new ServiceController();
                controller.ServiceName = installer.ServiceName;
                // A start is attempted only from Stopped, and any failure to start is ignored, so
                // the commit still completes.
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    try
                    {
                        controller.Start();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
