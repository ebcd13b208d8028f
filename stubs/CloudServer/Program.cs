// Stands in for the cloud storage server: the program that runs CloudServer.Server.
// Usage: mono CloudServer.exe [port=8093] [dataFolder=./clouddata]
using System;
using System.Threading;

namespace CloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8093;
            string dataFolder = args.Length > 1 ? args[1] : "./clouddata";
            Server server = new Server(dataFolder, port);
            server.Start();
            new ManualResetEvent(false).WaitOne();
        }
    }
}
