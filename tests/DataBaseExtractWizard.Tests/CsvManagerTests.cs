/*
 * Tests for CsvManager.GetDataTableByCsvFile that need no database: each test writes a temp CSV in
 * a chosen encoding and checks the column names, row count and field values of the returned
 * DataTable. WriteCsv is also used by the database-backed tests to create input and output files.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace DataBaseExtractWizard.Tests
{
    /// <summary>
    /// プレビューの元になるCSV読込 (CsvManager.GetDataTableByCsvFile) のテスト
    /// </summary>
    public class CsvManagerTests
    {
        /// <summary>
        /// Writes encoding.GetBytes output directly, so no byte order mark is added; the "N" GUID
        /// format gives a unique name of hex digits only, and the file is not deleted afterwards.
        /// </summary>
        internal static string WriteCsv(string text, Encoding encoding)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllBytes(path, encoding.GetBytes(text));
            return path;
        }

        [Fact]
        public void ReadsHeaderAsColumnNamesAndQuotedCommaAsOneField()
        {
            // Five lines with a header give four data rows: the quoted "a,b" is one field, and
            // "5"inch" keeps its quote because that field does not start with one.
            string path = WriteCsv("id,name\r\n1,\"a,b\"\r\n2,c\r\n3,\"x\"\",y\"\r\n4,5\"inch\r\n", Encoding.UTF8);
            DataTable dt = new CsvManager().GetDataTableByCsvFile(path, true, 65001);

            Assert.Equal(new[] { "id", "name" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
            Assert.Equal(4, dt.Rows.Count);
            Assert.Equal("a,b", dt.Rows[0][1]);
            Assert.Equal("c", dt.Rows[1][1]);
            // 「""」の後のカンマは括りの中、括りの無い欄の「"」は欄の文字です。
            Assert.Equal("x\"\",y", dt.Rows[2][1]);
            Assert.Equal("5\"inch", dt.Rows[3][1]);
        }

        [Fact]
        public void KeepsTheLastRecordWhenTheTextDoesNotEndWithCrLf()
        {
            // The final record "2,b" has no CRLF after it and must still become a row.
            string path = WriteCsv("id,name\r\n1,a\r\n2,b", Encoding.UTF8);
            DataTable dt = new CsvManager().GetDataTableByCsvFile(path, true, 65001);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("b", dt.Rows[1][1]);
        }

        [Fact]
        public void WithoutHeaderRepeatedValuesInTheFirstLineAreRead()
        {
            // With no header, the first line "1,1,x" is data, so its repeated value "1" must not
            // get in the way of building the three columns.
            string path = WriteCsv("1,1,x\r\n2,2,y\r\n", Encoding.UTF8);
            DataTable dt = new CsvManager().GetDataTableByCsvFile(path, false, 65001);

            Assert.Equal(3, dt.Columns.Count);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("1", dt.Rows[0][1]);
            Assert.Equal("y", dt.Rows[1][2]);
        }

        [Fact]
        public void ReadsShiftJisWithCodePage932()
        {
            Encoding sjis = Encoding.GetEncoding(932);
            string path = WriteCsv("コード,名称\r\n1,日本語\r\n", sjis);
            DataTable dt = new CsvManager().GetDataTableByCsvFile(path, true, 932);

            Assert.Equal("名称", dt.Columns[1].ColumnName);
            Assert.Equal("日本語", dt.Rows[0][1]);
        }

        [Fact]
        public void LineWithMoreFieldsThanTheFirstIsAFormatError()
        {
            // The second line has three fields against the header's two; Assert.Throws needs the
            // exact type Exception, so a derived exception type would fail this test.
            string path = WriteCsv("a,b\r\n1,2,3\r\n", Encoding.UTF8);
            Exception ex = Assert.Throws<Exception>(() => new CsvManager().GetDataTableByCsvFile(path, true, 65001));
            Assert.Equal("csvファイルのフォーマットに誤りがあります。", ex.Message);
        }
    }
}
