/*
 * Integration tests that run CsvManager's CSV import and export against the shared SQL Server
 * fixture, and then check the rows with the fixture's own queries. Each test creates its own table
 * because the fixture's database is shared by every class in the "SqlServer" collection and keeps
 * its tables between tests.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using Xunit;

namespace DataBaseExtractWizard.Tests
{
    /// <summary>
    /// CSV のインポートとエクスポートのテスト
    /// </summary>
    [Collection("SqlServer")]
    public class CsvManagerDataBaseTests
    {
        /// <summary>
        /// Shared server supplied by xUnit through the "SqlServer" collection fixture, so one
        /// server process serves all these tests.
        /// </summary>
        private readonly SqlServerFixture server;

        public CsvManagerDataBaseTests(SqlServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// The table name is also used as the primary key constraint name "&lt;table&gt;_P", so
        /// each table name can be created only once per server run.
        /// </summary>
        private void CreateItems(string table)
        {
            this.server.Query("CREATE TABLE [" + table + "]([Id] [int]NOT NULL , [Name] [nvarchar](50) , CONSTRAINT [" + table +
                "_P] PRIMARY KEY CLUSTERED ( [Id] ASC ) WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY] ) ON [PRIMARY] ");
        }

        [Fact]
        public void ImportsWithAndWithoutHeaderAndRefusesAnUnconvertibleValue()
        {
            CreateItems("ImportItems");
            var csvMngr = new CsvManager();

            // The header flag true makes the "Id,Name" line be skipped, and 65001 is UTF-8,
            // matching the bytes WriteCsv wrote; the empty field in "2," is expected to be stored
            // as NULL.
            csvMngr.InsertCsvData(this.server.ConnectionString, "ImportItems", CsvManagerTests.WriteCsv("Id,Name\r\n1,りんご\r\n2,\r\n", Encoding.UTF8), true, 65001);
            csvMngr.InsertCsvData(this.server.ConnectionString, "ImportItems", CsvManagerTests.WriteCsv("3,みかん\r\n", Encoding.UTF8), false, 65001);

            DataTable rows = this.server.Query("SELECT * FROM ImportItems ORDER BY Id");
            Assert.Equal(3, rows.Rows.Count);
            Assert.Equal(1, rows.Rows[0]["Id"]);
            Assert.Equal("りんご", rows.Rows[0]["Name"]);
            Assert.Equal(DBNull.Value, rows.Rows[1]["Name"]);
            Assert.Equal("みかん", rows.Rows[2]["Name"]);
            // "x" cannot be converted for the int Id column, so the insert is expected to fail
            // with the server's SqlException.
            Assert.Throws<SqlException>(() => csvMngr.InsertCsvData(this.server.ConnectionString, "ImportItems", CsvManagerTests.WriteCsv("x,a\r\n", Encoding.UTF8), false, 65001));
        }

        [Fact]
        public void ExportsWithAndWithoutDoubleQuotesInTheChosenEncoding()
        {
            CreateItems("ExportItems");
            var csvMngr = new CsvManager();
            csvMngr.InsertCsvData(this.server.ConnectionString, "ExportItems", CsvManagerTests.WriteCsv("1,りんご\r\n2,\r\n", Encoding.UTF8), false, 65001);
            // WriteCsv with empty text only creates fresh empty temp files whose paths receive the
            // exports.
            string quoted = CsvManagerTests.WriteCsv(string.Empty, Encoding.UTF8);
            string plain = CsvManagerTests.WriteCsv(string.Empty, Encoding.UTF8);

            // With quoting on, every field is wrapped, including the header and the empty Name of
            // row 2, which becomes "" rather than nothing; 932 is Shift_JIS, so the files are read
            // back with that encoding.
            csvMngr.OutputCsvFromTable(this.server.ConnectionString, "ExportItems", quoted, true, 932);
            csvMngr.OutputCsvFromTable(this.server.ConnectionString, "ExportItems", plain, false, 932);

            Encoding sjis = Encoding.GetEncoding(932);
            Assert.Equal("\"Id\",\"Name\"\r\n\"1\",\"りんご\"\r\n\"2\",\"\"\r\n", File.ReadAllText(quoted, sjis));
            Assert.Equal("Id,Name\r\n1,りんご\r\n2,\r\n", File.ReadAllText(plain, sjis));
        }

        [Fact]
        public void ImportIntoAMissingTableThrowsNotSupported()
        {
            // A target table that does not exist is expected to raise NotSupportedException rather
            // than a SqlException.
            Assert.Throws<NotSupportedException>(() => new CsvManager().InsertCsvData(
                this.server.ConnectionString, "NoSuchTable", CsvManagerTests.WriteCsv("Id\r\n1\r\n", Encoding.UTF8), true, 65001));
        }
    }
}
