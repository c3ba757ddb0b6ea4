/*
 * Reads the INSITE2_HOME environment variable and builds the path of InstallOption.xml beneath it.
 * Both the service and its installer read their settings from that file.
 */
using System;

namespace ELR_Service
{
    public class CommonAPI
    {
        private static string insite2Home = null;

        public static string Insite2Home
        {
            get
            {
                // Only a non-null lookup is cached. When the variable is unset or the lookup
                // throws, the lookup is tried again on each later read.
                if( insite2Home == null )
                {
                    try
                    {
                        insite2Home = System.Environment.GetEnvironmentVariable("INSITE2_HOME");
                    }
                    catch
                    {
                        insite2Home = null;
                    }
                }
                return insite2Home;
            }
        }


        public static string InstallOptionXmlPath
        {
            get
            {
                if (Insite2Home != null)
                {
                    // Example: a home of C:\Insite2 gives C:\Insite2\InstallOption.xml, while a
                    // null home yields null.
                    return Insite2Home + @"\InstallOption.xml";
                }
                return null;
            }
        }

    }

}
