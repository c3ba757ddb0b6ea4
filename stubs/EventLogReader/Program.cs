// Stand-in for the product's separate EventLogReader.exe, which is not in this repository.
// The ELR service starts it by name on every tick and waits for it; this one only records
// that it ran: it appends one line with the time to EventLogReader.log in its working folder.
using System;
using System.IO;

namespace EventLogReader
{
    static class Program
    {
        static int Main()
        {
            File.AppendAllText("EventLogReader.log", DateTime.Now.ToString("o") + " EventLogReader ran\n");
            return 0;
        }
    }
}
