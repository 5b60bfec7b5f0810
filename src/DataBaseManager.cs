/*
 * Finds SQL Server instances announced on the network, lists the databases on a chosen server,
 * builds and test-opens a connection string for one database, and reads that database's user
 * tables and data types. It also supplies a fixed table of text encodings and a check on whether
 * the entered credentials are enough to list databases. Nothing is kept between calls: each query
 * method opens its own SqlConnection, reads every row into a list and closes the connection in a
 * finally block. The string from GetConnectionString names a database with Initial Catalog, which
 * the table and type queries need, because sysobjects and systypes are read from the connection's
 * current database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using SqlClient = System.Data.SqlClient;

namespace DataBaseExtractWizard
{
    /// <summary>
    /// Holds no fields, so one instance serves any number of calls; failures reach the caller as
    /// exceptions, with Japanese messages for missing input and for an empty database list.
    /// </summary>
    class DataBaseManager
    {
        /// <summary>
        /// "SQL Browser "経由のSQL Server取得
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetSqlServerAboveLAN()
        {
            var lstSqlServer = new System.Collections.Generic.List<string>();
            var sb = new StringBuilder();

            System.Data.Sql.SqlDataSourceEnumerator dataSourceInstance = System.Data.Sql.SqlDataSourceEnumerator.Instance;
            // GetDataSources returns only the instances that answered the SQL Browser query, so
            // the list can be empty or lack servers whose browser service cannot be reached.
            System.Data.DataTable dataTable = dataSourceInstance.GetDataSources();
            // An empty filter keeps every row and the sort orders them by ServerName; duplicate
            // entries are not removed.
            DataRow[] rows = dataTable.Select(string.Empty, "ServerName ASC");
            foreach (var row in rows)
            {
                sb.Append(row["ServerName"].ToString());

                // A default instance has no instance name, and DBNull.ToString also gives an empty
                // string, so the entry is the bare server name. Example: DB01 with SQLEXPRESS
                // gives DB01\SQLEXPRESS, while DB01 alone gives DB01.
                if (row["InstanceName"].ToString().Length != 0)
                {
                    sb.Append(@"\");
                    sb.Append(row["InstanceName"].ToString());
                }

                lstSqlServer.Add(sb.ToString());
                // Emptying the shared buffer keeps one server's text from running into the next
                // entry.
                sb.Remove(0, sb.Length);
            }
            return lstSqlServer;
        }


        /// <summary>
        /// データベース一覧が利用可能かどうか
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="passwd"></param>
        /// <param name="IsWindowsAuth"></param>
        /// <returns></returns>
        public bool IsDatabaseListActive(string userId, string passwd, bool IsWindowsAuth)
        {
            bool rtn = false;
            // && binds tighter than ||, so this is (userId and passwd both non-empty) or Windows
            // authentication. userId is read before the flag, so it must not be null even under
            // Windows authentication. Example: empty userId with IsWindowsAuth true gives true;
            // user1 with an empty password and false gives false.
            if ((userId.Length > 0) && (passwd.Length > 0) || IsWindowsAuth == true)
            {
                rtn = true;
            }
            return rtn;
        }


        /// <summary>
        /// エンコード一覧の取得
        /// </summary>
        /// <returns></returns>
        public DataTable GetEncodingName()
        {
            DataTable dtResult = new DataTable();
            // INDEX holds the code page as text, so sorting a view on it is textual: "1200" sorts
            // before "437". Rows are added in ascending numeric order.
            dtResult.Columns.Add("INDEX", System.Type.GetType("System.String"));
            dtResult.Columns.Add("WEB_NAME", System.Type.GetType("System.String"));
            dtResult.Columns.Add("ENCODING_NAME", System.Type.GetType("System.String"));

            // WEB_NAME is not unique (iso-2022-jp appears for 50220 and 50222, and EUC-JP and
            // euc-jp differ only in case), so INDEX is the column that tells rows apart.
            dtResult.Rows.Add("37", "IBM037", "IBM EBCDIC (米国 - カナダ)");
            dtResult.Rows.Add("437", "IBM437", "OEM 米国");
            dtResult.Rows.Add("500", "IBM500", "IBM EBCDIC (インターナショナル)");
            dtResult.Rows.Add("737", "ibm737", "ギリシャ語 (DOS)");
            dtResult.Rows.Add("775", "ibm775", "バルト言語 (DOS)");
            dtResult.Rows.Add("850", "ibm850", "西ヨーロッパ語 (DOS)");
            dtResult.Rows.Add("852", "ibm852", "中央ヨーロッパ言語 (DOS)");
            dtResult.Rows.Add("855", "IBM855", "OEM キリル語");
            dtResult.Rows.Add("857", "ibm857", "トルコ語 (DOS)");
            dtResult.Rows.Add("860", "IBM860", "ポルトガル語 (DOS)");
            dtResult.Rows.Add("861", "ibm861", "アイスランド語 (DOS)");
            dtResult.Rows.Add("863", "IBM863", "フランス語 (カナダ)(DOS)");
            dtResult.Rows.Add("865", "IBM865", "ノルウェー語 (DOS)");
            dtResult.Rows.Add("866", "cp866", "キリル語 (DOS)");
            dtResult.Rows.Add("869", "ibm869", "ギリシャ語 モダン (DOS)");
            dtResult.Rows.Add("874", "windows-874", "タイ語 (Windows)");
            dtResult.Rows.Add("875", "cp875", "IBM EBCDIC (ギリシャ語 モダン)");
            dtResult.Rows.Add("932", "shift_jis", "日本語 (シフト JIS)");
            dtResult.Rows.Add("936", "gb2312", "簡体字中国語 (GB2312)");
            dtResult.Rows.Add("949", "ks_c_5601-1987", "韓国語");
            dtResult.Rows.Add("950", "big5", "繁体字中国語 (Big5)");
            dtResult.Rows.Add("1026", "IBM1026", "IBM EBCDIC (トルコ語 Latin-5)");
            dtResult.Rows.Add("1200", "utf-16", "Unicode");
            dtResult.Rows.Add("1201", "unicodeFFFE", "Unicode (Big-Endian)");
            dtResult.Rows.Add("1250", "windows-1250", "中央ヨーロッパ言語 (Windows)");
            dtResult.Rows.Add("1251", "windows-1251", "キリル語 (Windows)");
            dtResult.Rows.Add("1252", "Windows-1252", "西ヨーロッパ言語 (Windows)");
            dtResult.Rows.Add("1253", "windows-1253", "ギリシャ語 (Windows)");
            dtResult.Rows.Add("1254", "windows-1254", "トルコ語 (Windows)");
            dtResult.Rows.Add("1255", "windows-1255", "ヘブライ語 (Windows)");
            dtResult.Rows.Add("1256", "windows-1256", "アラビア語 (Windows)");
            dtResult.Rows.Add("1257", "windows-1257", "バルト語 (Windows)");
            dtResult.Rows.Add("1258", "windows-1258", "ベトナム語 (Windows)");
            dtResult.Rows.Add("1361", "Johab", "韓国語 (Johab)");
            dtResult.Rows.Add("10000", "macintosh", "西ヨーロッパ言語 (Mac)");
            dtResult.Rows.Add("10001", "x-mac-japanese", "日本語 (Mac)");
            dtResult.Rows.Add("10002", "x-mac-chinesetrad", "繁体字中国語 (Mac)");
            dtResult.Rows.Add("10003", "x-mac-korean", "韓国語 (Mac)");
            dtResult.Rows.Add("10006", "x-mac-greek", "ギリシャ語 (Mac)");
            dtResult.Rows.Add("10007", "x-mac-cyrillic", "キリル語 (Mac)");
            dtResult.Rows.Add("10008", "x-mac-chinesesimp", "簡体字中国語 (Mac)");
            dtResult.Rows.Add("10010", "x-mac-romanian", "ルーマニア語 (Mac)");
            dtResult.Rows.Add("10017", "x-mac-ukrainian", "ウクライナ語 (Mac)");
            dtResult.Rows.Add("10029", "x-mac-ce", "中央ヨーロッパ語 (Mac)");
            dtResult.Rows.Add("10079", "x-mac-icelandic", "アイスランド語 (Mac)");
            dtResult.Rows.Add("10081", "x-mac-turkish", "トルコ語 (Mac)");
            dtResult.Rows.Add("10082", "x-mac-croatian", "クロアチア語 (Mac)");
            dtResult.Rows.Add("20000", "x-Chinese-CNS", "繁体字中国語 (CNS)");
            dtResult.Rows.Add("20127", "us-ascii", "US-ASCII");
            dtResult.Rows.Add("20261", "x-cp20261", "T.61");
            dtResult.Rows.Add("20290", "IBM290", "IBM EBCDIC (日本語カタカナ)");
            dtResult.Rows.Add("20866", "koi8-r", "キリル語 (KOI8-R)");
            dtResult.Rows.Add("20932", "EUC-JP", "日本語 (JIS 0208-1990 and 0212-1990)");
            dtResult.Rows.Add("20936", "x-cp20936", "簡体字中国語 (GB2312-80)");
            dtResult.Rows.Add("20949", "x-cp20949", "韓国語 Wansung");
            dtResult.Rows.Add("21027", "x-cp21027", "Ext Alpha Lowercase");
            dtResult.Rows.Add("21866", "koi8-u", "キリル語 (KOI8-U)");
            dtResult.Rows.Add("28591", "iso-8859-1", "西ヨーロッパ言語 (ISO)");
            dtResult.Rows.Add("28592", "iso-8859-2", "中央ヨーロッパ言語 (ISO)");
            dtResult.Rows.Add("28594", "iso-8859-4", "バルト語 (ISO)");
            dtResult.Rows.Add("28595", "iso-8859-5", "キリル語 (ISO)");
            dtResult.Rows.Add("28597", "iso-8859-7", "ギリシャ語 (ISO)");
            dtResult.Rows.Add("28599", "iso-8859-9", "トルコ語 (ISO)");
            dtResult.Rows.Add("28603", "iso-8859-13", "エストニア語 (ISO)");
            dtResult.Rows.Add("28605", "iso-8859-15", "ラテン語 9 (ISO)");
            dtResult.Rows.Add("50220", "iso-2022-jp", "日本語 (JIS)");
            dtResult.Rows.Add("50221", "csISO2022JP", "日本語 (JIS-Allow 1 byte Kana)");
            dtResult.Rows.Add("50222", "iso-2022-jp", "日本語 (JIS-Allow 1 byte Kana - SO/SI)");
            dtResult.Rows.Add("50225", "iso-2022-kr", "韓国語 (ISO)");
            dtResult.Rows.Add("50227", "x-cp50227", "簡体字中国語 (ISO-2022)");
            dtResult.Rows.Add("51932", "euc-jp", "日本語 (EUC)");
            dtResult.Rows.Add("51936", "EUC-CN", "簡体字中国語 (EUC)");
            dtResult.Rows.Add("51949", "euc-kr", "韓国語 (EUC)");
            dtResult.Rows.Add("52936", "hz-gb-2312", "簡体字中国語 (HZ)");
            dtResult.Rows.Add("54936", "GB18030", "簡体字中国語 (GB18030)");
            dtResult.Rows.Add("65000", "utf-7", "Unicode (UTF-7)");
            dtResult.Rows.Add("65001", "utf-8", "Unicode (UTF-8)");
            
           
            return dtResult;
        }


        /// <summary>
        /// 指定したSQLServerのデータベースを取得する
        /// </summary>
        /// <param name="ServerName"></param>
        /// <param name="UserId"></param>
        /// <param name="PassWord"></param>
        /// <param name="IsSQLServerAuth"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetDatabaseByServerName(string ServerName, string UserId, string PassWord, bool IsSQLServerAuth)
        {
            var lstDb = new System.Collections.Generic.List<string>();
            SqlClient.SqlConnection conn = null;
            SqlClient.SqlDataReader rdr = null;
            try
            {
                conn = new SqlClient.SqlConnection();
                // The tcp: prefix forces TCP for this listing connection only. Persist Security
                // Info=True leaves the password readable in ConnectionString after Open.
                string ConnectionString = "Data Source=tcp:" + ServerName + ";Persist Security Info=True;";
                SqlClient.SqlCommand sql;

                // Example with server DB01, user user1 and password p;w: the result is Data
                // Source=tcp:DB01;Persist Security Info=True;User ID=user1;Password="p;w";
                if (IsSQLServerAuth)
                {
                    // The builder quotes a value that holds a separator such as ";".
                    ConnectionString += (new SqlClient.SqlConnectionStringBuilder { UserID = UserId, Password = PassWord }.ConnectionString + ";");
                }
                else
                {
                    ConnectionString += "Trusted_Connection=Yes;";
                }

                conn.ConnectionString = ConnectionString;
                conn.Open();
                // The command keeps the default CommandType.Text, and a batch that is just a
                // procedure name runs as a call; sp_databases returns the database name in its
                // first column, read with GetString(0).
                sql = new SqlClient.SqlCommand("sp_databases", conn);
                rdr = sql.ExecuteReader();
                while (rdr.Read())
                {
                    lstDb.Add(rdr.GetString(0));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike: the reader is closed first, then the
                // connection if it was opened.
                if (rdr != null)
                {
                    rdr.Close();
                }
                if (conn != null && conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            // An empty result is raised as an error saying the database list could not be
            // obtained, so this method never returns an empty list.
            if (lstDb.Count == 0)
            {
                throw new Exception("データベースの一覧を取得できませんでした。");
            }

            return lstDb;
        }


        /// <summary>
        /// 接続文字列からテーブル一覧を取得する。
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetTableListByConnetionString(string ConnectionString)
        {
            var lstTable = new System.Collections.Generic.List<string>();
            SqlClient.SqlConnection conn = null;
            try
            {
                conn = new SqlClient.SqlConnection(ConnectionString);
                DataTable dt = new DataTable();
                // Lists user tables (type 'U') whose STATUS is not negative, with an owner name
                // from sysusers. NOLOCK reads without shared locks, so a table being created or
                // dropped at that moment may or may not appear. Ordering by TYPE has no effect
                // with one type, so rows come back by name.
                SqlClient.SqlCommand sql = new SqlClient.SqlCommand(@"SELECT 
                        A.NAME AS TABLE_NAME, B.NAME AS OWNER
                    FROM 
                        sysobjects AS A WITH (NOLOCK)
                    INNER JOIN 
                        sysusers AS B WITH (NOLOCK)
                    ON 
                        A.UID = B.UID 
                    WHERE 
                        A.TYPE = 'U' 
					AND 
                        A.STATUS >= 0 
                    ORDER BY 
                        A.TYPE, A.NAME", conn);
                // Fill leaves an already open connection open, which is why the finally block
                // closes it.
                conn.Open();
                SqlClient.SqlDataAdapter adp = new SqlClient.SqlDataAdapter(sql);
                adp.Fill(dt);
                for (int cnt = 0; cnt < dt.Rows.Count; cnt++)
                {
                    // Only column 0 is kept and OWNER is dropped, so same-named tables under
                    // different owners yield identical entries.
                    lstTable.Add(dt.Rows[cnt].ItemArray[0].ToString());
                }

            }
            finally
            {
                if (conn != null && conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return lstTable;
        }


        /// <summary>
        /// 接続文字列の取得
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="dbName"></param>
        /// <param name="userId"></param>
        /// <param name="passwd"></param>
        /// <param name="IsSqlServerAuth"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public bool GetConnectionString(
            string serverName
          , string dbName
          , string userId
          , string passwd
          , bool IsSqlServerAuth
          , out string connectionString)
        {

            connectionString = string.Empty;
            SqlClient.SqlConnection conn = null;

            // Checks run in a fixed order, server, database, user ID, password, and the first
            // failure ends the call, so its message names the first missing input.
            if (serverName == null || serverName.Length == 0)
            {
                throw new Exception("SQL Serverが選択されておりません。");
            }

            if (dbName == null || dbName.Length == 0)
            {
                throw new Exception("データベースが選択されておりません。");
            }

            // userId and passwd must not be null: their Length is read even under Windows
            // authentication, where an empty value is accepted and ignored.
            if (userId.Length == 0)
            {
                if (IsSqlServerAuth)
                {
                    throw new Exception("ユーザーIDが入力されておりません。");
                }
            }

            if (passwd.Length == 0)
            {
                if (IsSqlServerAuth)
                {
                    throw new Exception("パスワードが入力されておりません。");
                }
            }

            // Unlike GetDatabaseByServerName, Data Source has no tcp: prefix, so the client picks
            // the protocol. Example with Windows authentication, server DB01 and database Sales:
            // Data Source=DB01;Initial Catalog=Sales;Trusted_Connection=Yes;
            connectionString = "Data Source=" + serverName + ";Initial Catalog=" + dbName + ";";

            if (IsSqlServerAuth)
            {
                connectionString += "Persist Security Info=True;";
                // Connection Timeout is in seconds and bounds only how long Open waits. With user1
                // and pw the string ends Persist Security Info=True;User
                // ID=user1;Password=pw;Connection Timeout=1200
                connectionString += new SqlClient.SqlConnectionStringBuilder { UserID = userId, Password = passwd }.ConnectionString + ";Connection Timeout=1200";
            }
            else
            {
                connectionString += "Trusted_Connection=Yes;";
            }

            //接続テスト
            try
            {
                // Opening and closing at once only proves that server, database and credentials
                // are accepted; a failure propagates, so the method returns true only after a
                // successful open and never returns false.
                conn = new SqlClient.SqlConnection(connectionString);
                conn.Open();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null && conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            // ConnectionStringの取得
            return true;
        }


        /// <summary>
        /// SQL Serverで使用されているデータ型を取得する
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetSQLServerDataTypes(string ConnectionString)
        {
            var lst = new System.Collections.Generic.List<string>();
            SqlClient.SqlConnection conn = null;
            try
            {
                conn = new SqlClient.SqlConnection(ConnectionString);
                DataTable dt = new DataTable();
                // UNION merges a blank row with the type names, system and user-defined, and drops
                // duplicates; ORDER BY applies to the whole union, so the empty string sorts first
                // and index 0 of the list always holds "".
                SqlClient.SqlCommand sql = new SqlClient.SqlCommand(@"
                            SELECT '' AS name
                            UNION
                            SELECT name FROM systypes WITH (NOLOCK) 
                            ORDER BY name ASC", conn);
                conn.Open();
                SqlClient.SqlDataAdapter adp = new SqlClient.SqlDataAdapter(sql);
                adp.Fill(dt);
                for (int cnt = 0; cnt < dt.Rows.Count; cnt++)
                {
                    lst.Add(dt.Rows[cnt].ItemArray[0].ToString());
                }
            }
            finally
            {
                if (conn != null && conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return lst;
        }

    }


}
