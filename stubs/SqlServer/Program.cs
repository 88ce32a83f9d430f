// Stand-in for SQL Server for this project's tests (not a SQL Server): listens on 127.0.0.1 and runs the
// T-SQL this project's code sends on SQLite (Mono.Data.Sqlite), one database file per database name.
// Start: mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe PORT DATADIR
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
            string dir = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "sqlserver-standin");
            var server = new TdsServer(port, dir);
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, data in {1}", server.Port, dir);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
