using System;
using System.Data.SqlClient;
using System.IO;
using SqlServerStandIn;
using Xunit;

namespace ZalviTo.Tests
{
    /// <summary>
    /// Tests that need SQL Server put [Collection("SqlServer")] on their class and take a SqlServerFixture in
    /// the constructor: one stand-in (stubs/SqlServer) runs in this process on a free loopback port for the
    /// whole collection, so the library's static connection strings and pooled NLSqlClass instances stay valid
    /// (pooled instances keep the connection string they were made with: use ConnectionString with them).
    /// </summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture> { }

    public sealed class SqlServerFixture : IDisposable
    {
        readonly TdsServer server;
        readonly string dir = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));

        public SqlServerFixture()
        {
            server = new TdsServer(0, dir);
            server.Start();
        }

        public int Port { get { return server.Port; } }

        /// <summary> server=127.0.0.1,PORT;database=zalvito;user id=...;password=... </summary>
        public string ConnectionString { get { return ConnectionStringFor("zalvito"); } }

        public string ConnectionStringFor(string database)
        {
            return "server=127.0.0.1," + Port + ";database=" + database + ";user id=tester;password=secret;Connect Timeout=10";
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            server.Stop();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
