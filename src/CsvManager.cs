/*
 * Moves data between CSV files and SQL Server tables. GetDataTableByCsvFile reads a whole file,
 * cuts it into lines by hand and passes each line to SplitCsvString for its fields, building a
 * DataTable whose first line sets the columns. InsertCsvData reads a file that way and inserts its
 * rows into an existing table, asking the server for the table's columns and types with sp_help.
 * OutputCsvFromTable goes the other way, appending a header from the same sp_help column list and
 * every row of the table to a file that must already exist. The class has no fields, so the calls
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace DataBaseExtractWizard
{
    class CsvManager
    {
        #region パブリック メソッド

        /// <summary>
        /// CSVファイルを読込みDataTableに登録
        /// </summary>
        /// <param name="filepath">出力先ファイルパス</param>
        public DataTable GetDataTableByCsvFile(string filepath, bool IsHeaderExist, int encodingCodePage)
        {
            DataTable dataTable = new DataTable();
            List<string> records = new List<string>();
            string[] lines = null;

            // An empty path skips reading and returns a DataTable with no columns and no rows.
            if (filepath.Length > 0)
            {
                try
                {
                    // TextFieldParser only opens the file in the given code page and reads it
                    // whole; none of its field parsing is used, and the splitting below is done by
                    // hand.
                    TextFieldParser parser = new TextFieldParser(filepath, System.Text.Encoding.GetEncoding(encodingCodePage));
                    string csvText = parser.ReadToEnd();
                    parser.Close();

                    // When the text starts with a quote and ends with quote plus CRLF, only a CRLF
                    // right after a quote ends a line, so a CRLF inside a quoted field stays in
                    // its line. The split eats that closing quote, so it is put back on every
                    // piece but the last: "a","b" CRLF "c","d" CRLF gives the pieces "a","b and
                    // "c","d and an empty one, and the loop turns them into "a","b" and "c","d".
                    if (csvText.StartsWith("\"") && csvText.EndsWith("\"\r\n"))
                    {
                        lines = csvText.Replace("\"\r\n", "\b").Split('\b');
                        for (int idx = 0; idx < lines.Length - 1; idx++)
                        {
                            lines[idx] += "\"";
                        }
                    }
                    else
                    {
                        // Otherwise every CRLF ends a line, inside quotes or not, while a bare LF
                        // stays inside its line.
                        lines = csvText.Replace("\r\n", "\b").Split('\b');
                    }
                    // The last piece is skipped only when it is empty, that is when the text ends
                    // with CRLF.
                    for (int strLine = 0; strLine < lines.Length - (lines[lines.Length - 1].Length == 0 ? 1 : 0); strLine++)
                    {
                        // An unterminated quoted field makes SplitCsvString read past the end of
                        // the line, and the IndexOutOfRangeException this raises is reported by
                        // the format-error catch below.
                        records = SplitCsvString(lines[strLine]);

                        // The first line sets the field count that every later line is measured
                        // against. Only a header gives the column names; without one the DataTable
                        // names them itself (Column1, Column2...).
                        if (strLine == 0)
                        {
                            for (int count = 0; count < records.Count; count++)
                            {
                                dataTable.Columns.Add(IsHeaderExist ? records[count] : string.Empty);
                            }
                        }
                        // Without a header the first line is also the first data row.
                        if (strLine != 0 || !IsHeaderExist)
                        {
                            DataRow dataRow = dataTable.NewRow();
                            for (int count = 0; count < records.Count; count++)
                            {
                                // Fields go in by position: a line with fewer fields than the
                                // first leaves the remaining cells DBNull, while one with more
                                // fields indexes past the last column and raises
                                // IndexOutOfRangeException.
                                dataRow[count] = records[count];

                            }

                            dataTable.Rows.Add(dataRow);
                        }
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    throw new Exception("csvファイルのフォーマットに誤りがあります。");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            return dataTable;
        }

        public void InsertCsvData(string connectionString, string tableName, string filepath, bool IsHeaderExist, int EncodingCodePage)
        {
            DataTable dt = new DataTable();
            try
            {
                // The whole file is parsed before a connection is opened, so a malformed file
                // fails without touching the database.
                dt = GetDataTableByCsvFile(filepath, IsHeaderExist, EncodingCodePage);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Data.SqlClient.SqlConnection dbcon = new System.Data.SqlClient.SqlConnection(connectionString);
            System.Data.SqlClient.SqlCommand dbCommand = new System.Data.SqlClient.SqlCommand();
            dbCommand.Connection = dbcon;

            try
            {
                dbcon.Open();
                // Looks the name up among user tables (TYPE 'U') in sysobjects, with the name
                // passed as a parameter; no match stops the import with NotSupportedException
                // before any row is inserted.
                string sq = "SELECT " +
                            "NAME AS TABLE_NAME " +
                        "FROM " +
                            "sysobjects WITH (NOLOCK) " +
                        "WHERE " +
                            "NAME = @tableName " +
					        "AND" +
                            " TYPE = 'U' " +
					        "AND" +
                            " STATUS >= 0";
                System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sq, dbcon);
                myCommand.Parameters.AddWithValue("@tableName", tableName);
                System.Data.SqlClient.SqlDataAdapter myAdapter = new System.Data.SqlClient.SqlDataAdapter(myCommand);
                DataSet myDataSet0 = new DataSet();
                myAdapter.Fill(myDataSet0);

                if (myDataSet0.Tables[0].Rows.Count == 0)
                {
                    throw new NotSupportedException("テーブル定義が存在しません。");
                }

                DataSet myDataSet = new DataSet();
                // sp_help returns several result sets; Tables[1] is its column list, one row per
                // column, with the column name in item 0, the type name in item 1 and the nullable
                // flag, yes or no, in item 6.
                System.Data.SqlClient.SqlCommand myCommand2 = new System.Data.SqlClient.SqlCommand("EXEC sp_help @objname", dbcon);
                myCommand2.Parameters.AddWithValue("@objname", tableName);
                System.Data.SqlClient.SqlDataAdapter myAdapter2 = new System.Data.SqlClient.SqlDataAdapter(myCommand2);
                myAdapter2.Fill(myDataSet);

                string fields = string.Empty;

                // The table name goes into the statement as given, and every table column is
                // listed: a table T with columns id and name gives INSERT INTO T(id, name) VALUES
                // ( once the trailing comma is cut.
                fields = "INSERT INTO " + tableName + "(";

                foreach (DataRow dr in myDataSet.Tables[1].Rows)
                {
                    fields = fields + dr[0].ToString() + ", ";
                }
                fields = fields.Substring(0, fields.Length - 2);
                fields += ") " +
                    "VALUES (";
                string insertHead = fields;
                // Each CSV row becomes its own INSERT, executed at once and with no transaction,
                // so rows before a failing one stay in the table. CSV column i is paired with
                // table column i by position, so the file needs as many columns as the table.
                for (int count = 0; count < dt.Rows.Count; count++)
                {
                    fields = insertHead;
                    // The one command object is reused for every row, so the previous row's @p0,
                    // @p1 and so on are removed before the same names are added again.
                    dbCommand.Parameters.Clear();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        string paramName = "@p" + i.ToString();
                        // Numeric columns always get a parameter, even for an empty field; the
                        // value is sent as a string and converted by the server.
                        switch (myDataSet.Tables[1].Rows[i][1].ToString())
                        {
                            case "int":
                            case "float":
                            case "real":
                            case "smallint":
                            case "smallmoney":
                            case "tinyint":
                            case "money":
                            case "decimal":
                            case "bit":
                            case "bigint":
                                fields = fields + paramName + ", ";
                                dbCommand.Parameters.AddWithValue(paramName, dt.Rows[count][i].ToString());
                                break;
                            default:
                                // Other types get a literal null in place of a parameter when the
                                // column is nullable and the field is empty; a NOT NULL column
                                // gets the empty string. Fields a, empty and c in nullable text
                                // columns give VALUES (@p0, null, @p2).
                                if (myDataSet.Tables[1].Rows[i][6].Equals("yes") && dt.Rows[count][i].ToString().Length == 0)
                                {
                                    fields += "null, ";
                                    break;
                                }

                                fields = fields + paramName + ", ";
                                dbCommand.Parameters.AddWithValue(paramName, dt.Rows[count][i].ToString());
                                break;
                        }
                    }
                    fields = fields.Substring(0, fields.Length - 2);
                    fields += ")";

                    dbCommand.CommandText = fields;
                    dbCommand.ExecuteNonQuery();
                }
            }
            catch (NotSupportedException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dbcon.Close();
            }
        }

        public void OutputCsvFromTable(string connectionString, string tableName, string filepath, bool IsDoubleQuote, int EncodingCodePage)
        {
            // The file has to exist already: it is opened for appending, never created or
            // truncated, so the header and rows land after what it holds.
            if (!System.IO.File.Exists(filepath))
            {
                // csvファイルが存在しません。
                throw new Exception("csvファイルが存在しません。");
            }

            System.IO.StreamWriter sw = new System.IO.StreamWriter(new System.IO.FileStream(filepath, System.IO.FileMode.Append), System.Text.Encoding.GetEncoding(EncodingCodePage));
            string headerRecord = string.Empty;
            string rowRecord = string.Empty;
            System.Data.SqlClient.SqlConnection dbcon = new System.Data.SqlClient.SqlConnection(connectionString);

            try
            {
                dbcon.Open();

                DataSet myDataSet = new DataSet();
                System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand("EXEC sp_help @objname", dbcon);
                myCommand.Parameters.AddWithValue("@objname", tableName);
                System.Data.SqlClient.SqlDataAdapter myAdapter = new System.Data.SqlClient.SqlDataAdapter(myCommand);
                myAdapter.Fill(myDataSet);

                // Header names come from sp_help's column list, name in item 0. With IsDoubleQuote
                // each is wrapped in quotes; names are joined by commas and the line ends with
                // CRLF, so columns id and name give "id","name" and CRLF.
                foreach (DataRow dr in myDataSet.Tables[1].Rows)
                {
                    if (IsDoubleQuote)
                        headerRecord += "\"";

                    headerRecord += dr[0].ToString();

                    if (IsDoubleQuote)
                        headerRecord += "\"";

                    headerRecord += ",";
                }
                if (headerRecord.Length > 0)
                {
                    headerRecord = headerRecord.Substring(0, headerRecord.Length - 1);
                }
                headerRecord += "\r\n";

                sw.Write(headerRecord);

                DataSet myDataSet2 = new DataSet();
                System.Data.SqlClient.SqlCommand myCommand2 = new System.Data.SqlClient.SqlCommand("SELECT * FROM " + tableName + " WITH (NOLOCK) ", dbcon);
                System.Data.SqlClient.SqlDataAdapter myAdapter2 = new System.Data.SqlClient.SqlDataAdapter(myCommand2);
                myAdapter2.Fill(myDataSet2);

                foreach (DataRow dr in myDataSet2.Tables[0].Rows)
                {
                    rowRecord = string.Empty;
                    // With IsDoubleQuote every data line, like the header, starts with a quote and
                    // ends with quote plus CRLF, the shape that the quoted branch of
                    // GetDataTableByCsvFile splits on.
                    for (int i = 0; i < myDataSet2.Tables[0].Columns.Count; i++)
                    {
                        if (IsDoubleQuote)
                            rowRecord += "\"";

                        // Each value is written as its ToString text, so DBNull gives an empty
                        // field.
                        rowRecord += dr[i].ToString();

                        if (IsDoubleQuote)
                            rowRecord += "\"";

                        rowRecord += ",";
                    }

                    if (rowRecord.Length > 0)
                    {
                        rowRecord = rowRecord.Substring(0, rowRecord.Length - 1);
                    }
                    rowRecord += "\r\n";

                    sw.Write(rowRecord);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sw.Close();
                dbcon.Close();
            }
        }

        #endregion

        #region プライベート メソッド

        /// <summary>
        /// １行分の文字列を分割
        /// </summary>
        /// <param name="csvLine">１行分の文字列</param>
        /// <returns>分割した文字列</returns>
        private List<string> SplitCsvString(string csvLine)
        {
            if (csvLine == null)
            {
                throw new System.ArgumentNullException("csvデータ");
            }

            // csvLineをsplitするとおかしくなるので独自で作る...
            int start = 0;
            char stringChar = '\0';                   // 比較する文字
            bool IsInQuotes = false;    // 文字列の括り「"」の中にいる場合「true」
            bool IsQuoteClosed = true;  // 文字列の括り「"」が閉じている場合「true」
            bool IsSkip = false;

            // 戻り値用
            List<string> resultArray = new List<string>();
            string str = string.Empty;

            // 最後の文字の後にも「,」が入っていると解釈するので付け足す
            csvLine = csvLine + ",";

            // Trace for "a,b",c: the quote at index 0 opens a quoted field, the comma inside is
            // passed over, the quote followed by a comma closes it, the next comma cuts "a,b"
            // which is peeled to a,b, and the appended comma cuts c.
            for (int i = 0; i < csvLine.Length; i++)
            {
                stringChar = csvLine[i];

                // 文字列の括り外で，[,]が見つかった場合，[,]で区切る
                if (!IsInQuotes && stringChar == ',')
                {
                    str = csvLine.Substring(start, i - start);
                    // Only one outer pair of quotes is peeled; a doubled quote inside stays as two
                    // characters, so "x""y" comes out as x""y.
                    if (str.StartsWith("\"") && str.EndsWith("\""))
                    {
                        str = str.Substring(1, str.Length - 2);
                    }
                    resultArray.Add(str);
                    // start moves to the character after the comma, the first of the next field,
                    // which is what the i == start test below compares with.
                    start = i + 1;

                }
                else if (stringChar == '"' && IsQuoteClosed != false && !IsSkip && i == start)
                {
                    // [,]以外が見つかった場合・・・
                    // 置換文字列の始まりだったら...
                    // A quote opens a quoted field only as the first character of the field;
                    // elsewhere it is part of an unquoted field.
                    IsInQuotes = !IsInQuotes;
                    IsQuoteClosed = false;
                    IsSkip = true;

                }
                else if (IsInQuotes && (stringChar.ToString() + csvLine[i + 1]).Equals("\"\""))
                {
                    // A doubled quote inside a quoted field is an escaped quote: the second one is
                    // passed over, so neither closes the field, even before a comma.
                    i++;
                }
                else if ((stringChar.ToString() + csvLine[i + 1]).Equals("\",") && !IsQuoteClosed)
                {
                    // 置換文字列の終わりだったら...
                    if (IsSkip)
                    {
                        // A quote closes the quoted field only when a comma follows it; any other
                        // quote inside the field is kept as text.
                        IsInQuotes = !IsInQuotes;
                        IsQuoteClosed = true;
                        IsSkip = false;

                    }
                }
            }
            // One field per comma outside quotes, plus one for the appended comma: a,,b gives a,
            // an empty field and b, and an empty line gives a single empty field.
            return resultArray;
        }

        #endregion
    }
}
