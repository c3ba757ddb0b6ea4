/*
 * Installer picked up through RunInstaller that registers ELRService to run as LocalSystem, using
 * a ServiceProcessInstaller and a MyServiceInstaller. Its start type comes from InstallOption.xml.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;
using System.Xml;

namespace ELR_Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;
        private MyServiceInstaller serviceInstaller;

        private System.ComponentModel.Container components = null;

        public ProjectInstaller()
        {
            InitializeComponent();

            try
            {
                //
                // Check Config for auto/manual
                //
                XmlDocument doc = new XmlDocument();
                doc.Load(CommonAPI.InstallOptionXmlPath);
                XmlNode node = doc.SelectSingleNode("//ComponentConfig/EventLogReader/StartMode");
                if (node != null)
                {
                    // Only the exact text AutoService sets the start type to Automatic, which also
                    // lets MyServiceInstaller start the service after commit. Any other text, a
                    // missing node or a failed load leaves the default Manual start type.
                    if (node.InnerText == "AutoService")
                    {
                        serviceInstaller.StartType = ServiceStartMode.Automatic;
                    }
                }
            }
            catch
            {
            }
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller = new MyServiceInstaller();

            //
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;

            //
            // serviceInstaller
            // 
            this.serviceInstaller.Description = "Monitor the system Event Log for RFS events.";
            this.serviceInstaller.DisplayName = "ELR Service";
            this.serviceInstaller.ServiceName = "ELRService";

            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});

        }

    }
}
