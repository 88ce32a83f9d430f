using System.Collections;
using ZalviTo;
using Xunit;

namespace ZalviTo.Tests
{
    /// <summary> J10-J12 against the SQL Server stand-in (stubs/SqlServer). </summary>
    [Collection("SqlServer")]
    public class SqlTests
    {
        readonly SqlServerFixture db;

        public SqlTests(SqlServerFixture db)
        {
            this.db = db;
            NLSql.ConnectionString = db.ConnectionString;
        }

        [Fact]
        public void J10_QueriesProceduresAndNewIds()
        {
            NLSql.Update("CREATE TABLE J10 ([Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY CLUSTERED, [Name] [nvarchar](50) NULL, [Price] [decimal](18,2) NULL)");
            NLSql.RETURN_SELECT_IDENTITY = true;
            try
            {
                Assert.Equal(1m, NLSql.UpdateAndResult("INSERT J10 ([Name],[Price]) VALUES ('{0}', {1})", "O''Neil", "1.50"));
                Assert.Equal(2m, NLSql.UpdateAndResult("INSERT J10 ([Name],[Price]) VALUES ('b', 2.75)"));
            }
            finally { NLSql.RETURN_SELECT_IDENTITY = false; }
            Assert.Equal(1m, NLSql.Update("UPDATE J10 SET [Price]=3 WHERE [Id]={0}", 2));

            ArrayList rows = NLSql.Select("SELECT [Name],[Price] FROM J10 ORDER BY [Id]");
            Assert.Equal(2, rows.Count);
            Assert.Equal("O'Neil", ((ArrayList)rows[0])[0]);
            Assert.Equal(3m, ((ArrayList)rows[1])[1]);
            Assert.Equal(2, NLSql.Select_Int("SELECT COUNT(*) FROM J10"));
            Assert.Equal("b", NLSql.Select_OneRowCol("SELECT TOP 1 [Name] FROM J10 ORDER BY [Id] DESC"));

            NLSql.Update("CREATE PROCEDURE P_J10_ADD @Name nvarchar(50), @Price decimal(18,2) AS SET NOCOUNT ON INSERT J10 ([Name],[Price]) VALUES (@Name, @Price) SELECT MAX([Id]) FROM J10");
            NLSql.Update("CREATE PROCEDURE P_J10_LIST @MinPrice decimal(18,2) AS SELECT [Name] FROM J10 WHERE [Price] >= @MinPrice ORDER BY [Id]");
            var pars = new NLSqlParameters();
            pars.AddParam("@Name", "c");
            pars.AddParam("@Price", 4.25m);
            Assert.Equal(3m, NLSql.UpdateSPAndResult("P_J10_ADD", pars.ToArray()));
            pars = new NLSqlParameters();
            pars.AddParam("@MinPrice", 3m);
            ArrayList list = NLSql.SelectSP("P_J10_LIST", pars.ToArray());
            Assert.Equal(new[] { "b", "c" }, new[] { ((ArrayList)list[0])[0], ((ArrayList)list[1])[0] });
        }
    }
}
