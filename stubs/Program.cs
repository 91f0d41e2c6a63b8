// Stand-in of the field-service REST service: runs it until the process is stopped.
// Usage: ServiceStandIn.exe PORT CLIENTID KEY [CONNECTOR_TARGET_VERSION CONNECTOR_ZIP_FILE]
using System;
using System.IO;
using System.Threading;

namespace ServiceStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            StandIn service = new StandIn(int.Parse(args[1]), args[2]);
            if (args.Length > 4)
            {
                service.ConnectorTargetVersion = args[3];
                service.ConnectorZip = File.ReadAllBytes(args[4]);
            }
            Console.WriteLine("Stand-in listening on " + service.Start(int.Parse(args[0])));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
