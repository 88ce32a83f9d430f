using System;
using System.Collections;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using ZalviTo;
using ZalviTo.SQL;
using ZalviTo.TelmeVel;
using Xunit;

namespace ZalviTo.Tests
{
    /// <summary> Queries, entities and the table builder against the SQL Server stand-in (stubs/SqlServer). </summary>
    [Collection("SqlServer")]
    public class SqlTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so this holds the culture from
        /// before the switch to invariant, and Dispose puts it back.
        /// </summary>
        readonly SqlServerFixture db;
        readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public SqlTests(SqlServerFixture db)
        {
            this.db = db;
            // ConnectionString is static and other tests change it (66). Setting it again for each
            // test keeps one test's pool settings out of the next.
            NLSql.ConnectionString = db.ConnectionString;
            // the library writes dates into its SQL text in the current culture's format
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose() { CultureInfo.CurrentCulture = culture; }

        [Fact]
        public void QueriesProceduresAndNewIds()
        {
            NLSql.Update("CREATE TABLE Goods ([Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY CLUSTERED, [Name] [nvarchar](50) NULL, [Price] [decimal](18,2) NULL)");
            // The flag is static, so the finally clears it even if an assertion fails and leaves
            // no other test running with it set.
            NLSql.RETURN_SELECT_IDENTITY = true;
            try
            {
                // The doubled quote is the SQL escape inside the '{0}' literal, and 46 reads back
                // O'Neil. The price goes in as the string "1.50", so its text does not depend on
                // how the culture formats numbers.
                Assert.Equal(1m, NLSql.UpdateAndResult("INSERT Goods ([Name],[Price]) VALUES ('{0}', {1})", "O''Neil", "1.50"));
                Assert.Equal(2m, NLSql.UpdateAndResult("INSERT Goods ([Name],[Price]) VALUES ('b', 2.75)"));
            }
            finally { NLSql.RETURN_SELECT_IDENTITY = false; }
            // Update returns the affected row count, here 1.
            Assert.Equal(1m, NLSql.Update("UPDATE Goods SET [Price]=3 WHERE [Id]={0}", 2));

            ArrayList rows = NLSql.Select("SELECT [Name],[Price] FROM Goods ORDER BY [Id]");
            Assert.Equal(2, rows.Count);
            Assert.Equal("O'Neil", ((ArrayList)rows[0])[0]);
            // decimal(18,2) comes back as a decimal, and 3.00m equals 3m under decimal equality.
            Assert.Equal(3m, ((ArrayList)rows[1])[1]);
            Assert.Equal(2, NLSql.Select_Int("SELECT COUNT(*) FROM Goods"));
            Assert.Equal("b", NLSql.Select_OneRowCol("SELECT TOP 1 [Name] FROM Goods ORDER BY [Id] DESC"));

            // SET NOCOUNT ON stops the insert's row count from coming before the SELECT, so the
            // result is the new id 3.
            NLSql.Update("CREATE PROCEDURE P_GOODS_ADD @Name nvarchar(50), @Price decimal(18,2) AS SET NOCOUNT ON INSERT Goods ([Name],[Price]) VALUES (@Name, @Price) SELECT MAX([Id]) FROM Goods");
            NLSql.Update("CREATE PROCEDURE P_GOODS_LIST @MinPrice decimal(18,2) AS SELECT [Name] FROM Goods WHERE [Price] >= @MinPrice ORDER BY [Id]");
            var pars = new NLSqlParameters();
            pars.AddParam("@Name", "c");
            pars.AddParam("@Price", 4.25m);
            Assert.Equal(3m, NLSql.UpdateSPAndResult("P_GOODS_ADD", pars.ToArray()));
            pars = new NLSqlParameters();
            pars.AddParam("@MinPrice", 3m);
            ArrayList list = NLSql.SelectSP("P_GOODS_LIST", pars.ToArray());
            // With @MinPrice 3, O'Neil (1.50) is left out, while b (updated to 3) and c (4.25)
            // remain.
            Assert.Equal(new[] { "b", "c" }, new[] { ((ArrayList)list[0])[0], ((ArrayList)list[1])[0] });
        }

        [Fact]
        public void FailedStatementsGiveTheirConnectionBack_LanguageHandedOn()
        {
            // With a pool of one, any failed statement that keeps its connection makes the next
            // Select_Int wait. The 3-second timeout turns that wait into a quick failure instead
            // of a hang.
            NLSql.ConnectionString = db.ConnectionString + ";Max Pool Size=1;Connect Timeout=3";
            var ctx = new NLSqlClass(NLSql.ConnectionString);
            var none = new SqlParameter[0];
            // Both text and procedure forms of ExecuteScalar and ExecuteNonQuery are covered. Each
            // must give the single pooled connection back before 73.
            foreach (Action failing in new Action[] { () => ctx.ExecuteScalar("SELECT 1 FROM NoneTable"), () => ctx.ExecuteScalar("P_NONE", none),
                () => ctx.ExecuteNonQuery("P_NONE", none), () => ctx.ExecuteNonQuery("DELETE NoneTable") })
            {
                Assert.ThrowsAny<SqlException>(failing);
                Assert.Equal(1, NLSql.Select_Int("SELECT 1"));
            }

            // Both settings are static, and the finally restores the values shown there.
            NLSql.UseCzech = true;
            NLSql.Language = "english";
            try
            {
                Assert.Equal(1, NLSql.Select_Int("SELECT 1"));
                // LAST_SQL_OPERATION holds the text as sent, so it includes the SET LANGUAGE
                // prefix.
                Assert.StartsWith("SET LANGUAGE 'english' ", NLSql.LAST_SQL_OPERATION);
            }
            finally { NLSql.UseCzech = false; NLSql.Language = "czech"; }
        }

        const string usersTable = "CREATE TABLE ZenteZa_Users ([ZenteZa_Users] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY CLUSTERED, "
            + "[App] [nvarchar](50) NOT NULL, [AppVer] [int] NOT NULL, [Panel] [tinyint] NOT NULL, [AppSpace] [int] NOT NULL, "
            + "[UserLevel] [tinyint] NOT NULL, [UserMode] [tinyint] NOT NULL, [Login] [nvarchar](50) NOT NULL, [Pass] [nvarchar](50) NOT NULL, "
            + "[Lang] [nvarchar](10) NOT NULL, [UserNick] [nvarchar](50) NULL, [UserInfo] [nvarchar](max) NULL, [DateChanged] [datetime] NOT NULL, "
            + "[DateCreated] [datetime] NOT NULL, [DateLogin] [datetime] NULL, [DateLoginLast] [datetime] NULL, [Cfg] [nvarchar](max) NULL, "
            + "[UserData] [nvarchar](max) NULL, [UserDataText] [nvarchar](max) NULL, [NextId1] [int] NULL, [NextId2] [int] NULL)";

        /// <summary> ZenteZa_Users with alice (Manager, id 1) and bob (Executor, id 2). </summary>
        void users()
        {
            NLSqlEntityEngine.SetConnectionString(db.ConnectionString);
            // The table is dropped and recreated on every call, so the identities start at 1
            // again. Several tests expect alice = 1, bob = 2 and a third user = 3.
            NLSql.Update("IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='ZenteZa_Users') DROP TABLE ZenteZa_Users " + usersTable);
            var alice = new ZenteZaUser("app", 3, "alice", "pw", ZenteZaUserLevel.Manager) { Lang = "cs", DateCreated = new DateTime(2024, 5, 16, 7, 8, 9) };
            Assert.True(alice.ENTITY_InsertMe());
            // ID is filled in from the new identity after the insert.
            Assert.Equal(1, alice.ID);
            Assert.True(ZenteZaUser.CreateExecutor("app", "bob", "pw2").ENTITY_InsertMe());
        }

        [Fact]
        public void EntitiesInsertedLoadedListedUpdated()
        {
            users();
            var u = new ZenteZaUser();
            Assert.True(u.ENTITY_LoadMe(1));
            Assert.Equal("alice", u.Login);
            Assert.Equal(ZenteZaUserLevel.Manager, u.GetUserLevel);
            // The time has whole seconds, so it survives datetime's coarser precision unchanged.
            Assert.Equal(new DateTime(2024, 5, 16, 7, 8, 9), u.DateCreated);
            u.Login = "alice2";
            Assert.True(u.ENTITY_UpdateMe());

            var list = new ZenteZaUserList();
            // Load takes the WHERE condition with an optional ORDER BY. A leading WHERE keyword is
            // also accepted (268).
            list.Load("App='app' ORDER BY [Login]");
            Assert.Equal(new[] { "alice2", "bob" }, new[] { list[0].Login, list[1].Login });
            Assert.Equal(ZenteZaUserLevel.Executor, list[1].GetUserLevel);
            Assert.Equal(2, list[1].ID);
        }

        [Fact]
        public void TableBuiltAndHelperSqlRun()
        {
            var tb = new NLSqlTableBuilder(db.ConnectionString);
            Assert.False(tb.IsTableExists("Built"));
            // An empty string means success. Failures come back as text starting with ERR# (234).
            Assert.Equal("", tb.CreateTableStart("Built"));
            tb.AddColumnUnique("Built");
            tb.AddColumn("Name", DataSqlTypes.NVarChar, 50, false, defaultValue: "none");
            tb.AddColumn("Qty", DataSqlTypes.Int, 0, false, defaultValue: 1);
            tb.AddColumn("Created", DataSqlTypes.DateTime, 0, false);
            tb.AddColumn("Note", DataSqlTypes.NVarChar, 100);
            Assert.Equal("", tb.CreateTableFinalize(true));
            Assert.True(tb.IsTableExists("Built"));

            var h = new NLSqlHelper("Built", NLSqlHelper.TypeSql.INSERT);
            h.AddColumn("Built", null, NLSqlHelper.TypeApostrophUsing.Autodetect, true);
            h.AddColumn("Name", "pen");
            h.AddColumn("Qty", 3);
            // An INSERT cannot carry this clause, so it only affects the UPDATE, SELECT and DELETE
            // built from the same helper at 145, 147 and 150.
            h.AddWhere("[Name]='{0}'", "pen");
            h.AddSelectIdentity();
            // AddSelectIdentity makes the result the new identity, 1, not the row count.
            Assert.Equal(1m, NLSql.UpdateAndResult(h.GetSql()));
            h.SetColumn("Qty", 5);
            Assert.Equal(1m, NLSql.Update(h.GetThisSql(NLSqlHelper.TypeSql.UPDATE)));
            h.AddTop(1);
            ArrayList row = NLSql.Select_OneRow(h.GetThisSql(NLSqlHelper.TypeSql.SELECT));
            // Only the columns added to the helper are selected: the key, Name, and Qty as changed
            // by SetColumn.
            Assert.Equal(new object[] { 1, "pen", 5 }, row.ToArray());
            // Created got no value in the insert, yet the NOT NULL column holds 1900-01-01.
            Assert.Equal(new DateTime(1900, 1, 1), NLSql.Select_OneRow("SELECT [Created] FROM Built")[0]);
            Assert.Equal(1m, NLSql.Update(h.GetThisSql(NLSqlHelper.TypeSql.DELETE)));
            Assert.Equal(0, NLSql.Select_Int("SELECT COUNT(*) FROM Built"));
        }

        [NLSqlEntity("MissingTable:Id")]
        public class MissingEntity : NLSqlEntityObject
        {
            [NLSqlEntity("Id", false, false)] public int Id;
            [NLSqlEntity("Name")] public string Name;
        }

        [NLSqlEntity("Levels:Id")]
        public class LevelEntity : NLSqlEntityObject
        {
            [NLSqlEntity("Id", false, false)] public int Id;
            [NLSqlEntity("Level", true)] public ZenteZaUserLevel Level;
        }

        [Fact]
        public void NullEnumColumnLoads()
        {
            NLSqlEntityEngine.SetConnectionString(db.ConnectionString);
            // The entity starts as Manager so the test can show that a NULL column overwrites it
            // with _NONE rather than leaving it alone.
            NLSql.Update("CREATE TABLE Levels ([Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY CLUSTERED, [Level] [tinyint] NULL) INSERT Levels ([Level]) VALUES (NULL)");
            var e = new LevelEntity { Level = ZenteZaUserLevel.Manager };
            Assert.True(e.ENTITY_LoadMe(1));
            Assert.Equal(ZenteZaUserLevel._NONE, e.Level);
        }

        [NLSqlEntity("Books:Id;LastUpdate:Changed")]
        public class Book : NLSqlEntityObject
        {
            [NLSqlEntity("Id", false, false)] public int Id;
            [NLSqlEntity("Title")] public string Title;
            [NLSqlEntity("Price")] public decimal Price;
            [NLSqlEntity("Weight")] public double Weight;
            [NLSqlEntity("InStock")] public bool InStock;
        }

        [Fact]
        public void OwnTable_HelperAndEntitiesUnderCzechCulture()
        {
            // the library's own culture (decimal comma); Dispose restores the culture
            CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");
            NLSqlEntityEngine.SetConnectionString(db.ConnectionString);
            NLSql.Update("CREATE TABLE Books ([Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY CLUSTERED, [Title] [nvarchar](50) NULL, [Vendor] [nvarchar](50) NULL, "
                + "[Price] [decimal](18,2) NULL, [Weight] [float] NULL, [InStock] [bit] NULL, [Changed] [datetime] NULL)");
            var h = new NLSqlHelper("Books", NLSqlHelper.TypeSql.INSERT);
            h.AddColumn("Title", "Walden");
            h.AddColumn("Vendor", "Ticknor");
            // Under cs-CZ, 12.5 and 2.75 would be written with a decimal comma. Reading them back
            // at 217 shows the numbers reach the SQL text in a form the server parses.
            h.AddColumn("Price", 12.5m);
            h.AddColumn("Weight", 0.5);
            h.AddColumn("InStock", 0);
            Assert.Equal(1m, NLSql.Update(h.GetSql()));
            h.SetColumn("Weight", 2.75);
            // The condition is added after the INSERT ran, so only the UPDATE uses it.
            h.AddWhere("[Id]={0}", 1);
            Assert.Equal(1m, NLSql.Update(h.GetThisSql(NLSqlHelper.TypeSql.UPDATE)));
            var select = new NLSqlHelper("Books", NLSqlHelper.TypeSql.SELECT);
            select.AddColumn("Vendor", columnAlias: "Seller");
            // ORDER BY can follow the condition in the same AddWhere text.
            select.AddWhere("[Price]>{0} ORDER BY Vendor", 1);
            using (SqlDataReader reader = NLSql.ExecuteReader(null, select.GetSql()))
            {
                Assert.True(reader.Read());
                // The alias, not the column name, is what the reader reports.
                Assert.Equal(new object[] { "Seller", "Ticknor" }, new[] { reader.GetName(0), reader[0] });
            }

            var book = new Book();
            Assert.True(book.ENTITY_LoadMe(1));
            Assert.Equal(new object[] { "Walden", 12.5m, 2.75, false }, new object[] { book.Title, book.Price, book.Weight, book.InStock });
            // UpdateMe returns false when nothing changed since the load, and the same holds at
            // 241. Changing the title back at 221 still counts as a change against the last
            // update.
            Assert.False(book.ENTITY_UpdateMe());
            book.Title = "Walden Pond";
            Assert.True(book.ENTITY_UpdateMe());
            book.Title = "Walden";
            Assert.True(book.ENTITY_UpdateMe());
            Assert.Equal("Walden", NLSql.Select_OneRowCol("SELECT [Title] FROM Books WHERE [Id]=1"));
            Assert.True(new Book { Title = "Cape Cod", Price = 9.99m, Weight = 0.25, InStock = true }.ENTITY_InsertMe());
            Assert.Equal(2, NLSql.Select_Int("SELECT [Id] FROM Books WHERE [InStock]=1"));
        }

        [Fact]
        public void FailingStatements_RaiseAndFreeThePoolSlot()
        {
            users();
            // These are the server's error numbers for an unknown table (208) and an unknown
            // procedure (2812), passed through unchanged.
            Assert.Equal(208, Assert.Throws<SqlException>(() => NLSql.Update("INSERT MissingTable ([Name]) VALUES ('x')")).Number);
            Assert.Equal(2812, Assert.Throws<SqlException>(() => NLSql.UpdateSP("P_NONE", new SqlParameter[0])).Number);
            // With false as the second argument, an existing table is reported as an ERR# string
            // instead of raising an exception.
            Assert.StartsWith("ERR#321", new NLSqlTableBuilder(db.ConnectionString, false).CreateTableStart("ZenteZa_Users"));

            // The allocation count must match before and after a failed insert and a no-op update,
            // so neither path keeps a connection.
            int used = NLSql.GetAllocateUsed();
            Assert.ThrowsAny<Exception>(() => new MissingEntity { Name = "x" }.ENTITY_InsertMe());
            Assert.Equal(used, NLSql.GetAllocateUsed());
            var u = new ZenteZaUser();
            Assert.True(u.ENTITY_LoadMe(2));
            Assert.False(u.ENTITY_UpdateMe());
            Assert.Equal(used, NLSql.GetAllocateUsed());
        }

        [Fact]
        public void MissingRows_GiveEmptyResults()
        {
            users();
            const string none = "SELECT [Login] FROM ZenteZa_Users WHERE [ZenteZa_Users]=99";
            // Each accessor has its own empty form: "" for one value, an empty row, and null for
            // the scalar and binary reads.
            Assert.Equal("", NLSql.Select_OneRowCol(none));
            Assert.Empty(NLSql.Select_OneRow(none));
            Assert.Null(NLSql.ExecuteScalar(null, none));
            Assert.Null(new NLSqlClass(db.ConnectionString).MySqlQuery_Binary(none));
            var u = new ZenteZaUser();
            Assert.False(u.ENTITY_LoadMe(99));
            Assert.False(u.ENTITY_IsLoaded);
            var list = new ZenteZaUserList();
            list.Load("[Login]='nobody'");
            Assert.Empty(list);
        }

        [Fact]
        public void EntityEngine_WhereOrderTopColumnsAndSubstitution()
        {
            users();
            Assert.True(new ZenteZaUser("app", 3, "somewhere", "pw").ENTITY_InsertMe());
            var list = new ZenteZaUserList();
            list.Load("WHERE [App]='app'");
            Assert.Equal(3, list.Count);
            list = new ZenteZaUserList();
            list.Load("[Login]='somewhere'");
            Assert.Equal(3, Assert.Single(list).ID);
            list = new ZenteZaUserList();
            // The second argument caps the rows at 1. The ordering alone, with no condition, is
            // accepted.
            list.Load("ORDER BY [Login] DESC", 1);
            Assert.Equal("somewhere", Assert.Single(list).Login);
            list = new ZenteZaUserList();
            // Only the named column plus the key is loaded, so Password stays null.
            list.Load("[Login]='alice'", 0, null, "Login");
            Assert.Equal(new object[] { 1, "alice", null }, new object[] { list[0].ID, list[0].Login, list[0].Password });
            var generic = new NLSqlEntityList<ZenteZaUser>();
            generic.Load("[UserLevel]=" + (int)ZenteZaUserLevel.Executor);
            Assert.Equal("bob", ((ZenteZaUser)generic.Single()).Login);

            var subs = new NLSqlEntitySubstitution();
            // The substitution replaces UserNick in the SELECT with the expression, aliased back
            // to the same name.
            subs.AddSubstitution("UserNick", "upper([Login]) AS [UserNick]");
            var u = new ZenteZaUser();
            u.ENTITY_ColumnsSubstitution(subs);
            Assert.True(u.ENTITY_LoadMe(1));
            Assert.Equal("ALICE", u.UserNick);
        }
    }
}
