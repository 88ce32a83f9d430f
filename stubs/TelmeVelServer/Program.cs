// TelmeVelServer: stand-in for the TelmeVel server (zenteza.aspx). Start: mono TelmeVelServer.exe PORT DATA_FOLDER [SQL_CONNECTION_STRING]
using System;
using System.Threading;

namespace TelmeVelServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono TelmeVelServer.exe PORT DATA_FOLDER [SQL_CONNECTION_STRING]");
                return 2;
            }
            TelmeVelStandIn server = new TelmeVelStandIn(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null);
            server.Start();
            Console.WriteLine("TelmeVel stand-in on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
