// Stand-in for the remote PMSI web service (see DruidesServer). Arguments: [port (5080)] [data file].
using System;
using System.IO;
using System.Threading;

namespace DruidesService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "druides-data.json");
            var server = new DruidesServer(data);
            server.Start(port);
            Console.WriteLine("DruidesService: " + server.Url + " (data: " + data + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
