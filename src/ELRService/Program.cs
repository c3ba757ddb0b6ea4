using System.ServiceProcess;

namespace ELR_Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new EventLogReader() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
