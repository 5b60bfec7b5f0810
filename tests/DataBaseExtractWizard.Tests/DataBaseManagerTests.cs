/*
 * Tests for DataBaseManager against the fixture's server: server discovery, database listing with
 * SQL Server authentication and with Windows authentication through the fixture's Kerberos realm,
 * the checks GetConnectionString makes on its inputs, and table listing with the connection string
 * it returns. The table each test creates is made through the fixture after the connection string
 * is obtained, so the listing has to read the live database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Xunit;

namespace DataBaseExtractWizard.Tests
{
    /// <summary>
    /// データベースの一覧、接続の確認、テーブルの一覧のテスト
    /// </summary>
    [Collection("SqlServer")]
    public class DataBaseManagerTests
    {
        private readonly SqlServerFixture server;

        public DataBaseManagerTests(SqlServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void FindsTheServerThroughTheSqlServerBrowser()
        {
            // Passes only if the SQL Server Browser lookup returns an entry containing
            // "localhost".
            Assert.Contains("localhost", new DataBaseManager().GetSqlServerAboveLAN());
        }

        [Fact]
        public void ListsDatabasesWithUserAndPasswordAndRefusesAWrongPassword()
        {
            var dbMngr = new DataBaseManager();

            // The last argument true selects user ID and password authentication; the Windows
            // authentication test passes false with empty credentials.
            List<string> databases = dbMngr.GetDatabaseByServerName(this.server.Server, SqlServerFixture.User, SqlServerFixture.Password, true);

            Assert.Contains("master", databases);
            Assert.Contains(SqlServerFixture.Database, databases);
            // A wrong password is expected to surface as the server's own SqlException, not as a
            // wrapped one.
            SqlException ex = Assert.Throws<SqlException>(() => dbMngr.GetDatabaseByServerName(this.server.Server, SqlServerFixture.User, "wrong", true));
            Assert.Contains("Login failed for user 'wizard'.", ex.Message);
        }

        [Fact]
        public void ConfirmsADatabaseThenListsItsTables()
        {
            var dbMngr = new DataBaseManager();
            string cnnStr;
            string user = SqlServerFixture.User;
            string password = SqlServerFixture.Password;

            // Each call leaves exactly one input empty, in the order server, database, user ID,
            // password, and checks that input's own message.
            Assert.Equal("SQL Serverが選択されておりません。", Assert.Throws<Exception>(() => dbMngr.GetConnectionString("", "Sales", user, password, true, out cnnStr)).Message);
            Assert.Equal("データベースが選択されておりません。", Assert.Throws<Exception>(() => dbMngr.GetConnectionString(this.server.Server, "", user, password, true, out cnnStr)).Message);
            Assert.Equal("ユーザーIDが入力されておりません。", Assert.Throws<Exception>(() => dbMngr.GetConnectionString(this.server.Server, "Sales", "", password, true, out cnnStr)).Message);
            Assert.Equal("パスワードが入力されておりません。", Assert.Throws<Exception>(() => dbMngr.GetConnectionString(this.server.Server, "Sales", user, "", true, out cnnStr)).Message);

            // On success GetConnectionString returns true and fills cnnStr, which the listing
            // below reuses; "Sales" is the same name as SqlServerFixture.Database.
            Assert.True(dbMngr.GetConnectionString(this.server.Server, "Sales", user, password, true, out cnnStr));
            this.server.Query("CREATE TABLE [Listed]([a] [int]) ");

            Assert.Contains("Listed", dbMngr.GetTableListByConnetionString(cnnStr));
        }

        [Fact]
        public void ListsDatabasesConfirmsADatabaseAndListsItsTablesWithWindowsAuthentication()
        {
            // Points this test process at the realm's configuration and credential cache; these
            // are process-wide variables and stay set for later tests.
            Environment.SetEnvironmentVariable("KRB5_CONFIG", this.server.Kerberos["KRB5_CONFIG"]);
            Environment.SetEnvironmentVariable("KRB5CCNAME", this.server.Kerberos["KRB5CCNAME"]);
            var dbMngr = new DataBaseManager();
            string cnnStr;

            Assert.Contains(SqlServerFixture.Database, dbMngr.GetDatabaseByServerName(this.server.Server, "", "", false));
            Assert.True(dbMngr.GetConnectionString(this.server.Server, SqlServerFixture.Database, "", "", false, out cnnStr));
            this.server.Query("CREATE TABLE [Kerberos]([a] [int]) ");

            Assert.Contains("Kerberos", dbMngr.GetTableListByConnetionString(cnnStr));
        }
    }
}
