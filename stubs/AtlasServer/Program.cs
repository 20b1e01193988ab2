// Stand-in for the Atlas server (stubs/AtlasServer): the console entry point.
// Usage: AtlasServer.exe PORT [DATAFILE]; the data file defaults to atlas-data.xml beside the program.
using System;
using System.IO;

namespace AtlasServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "atlas-data.xml");
            using (var server = new Server(port, dataFile))
            {
                Console.WriteLine("Atlas server stand-in listening on " + server.Uri + " (Enter stops it)");
                Console.ReadLine();
            }
        }
    }
}
