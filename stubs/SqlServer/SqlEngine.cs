// SQL Server の代替 (スタブ) の一部: ウィザードが送る T-SQL を、データベースごとの SQLite ファイルで実行します。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// 結果セット。Types は列ごとの SQL Server の型 (int, bigint, smallint, tinyint, bit, real, float, nvarchar) です。
    /// </summary>
    class ResultSet
    {
        public List<string> Names = new List<string>();
        public List<string> Types = new List<string>();
        public List<object[]> Rows = new List<object[]>();

        public ResultSet(params string[] namesAndTypes)
        {
            for (int i = 0; i + 1 < namesAndTypes.Length; i += 2)
            {
                this.Names.Add(namesAndTypes[i]);
                this.Types.Add(namesAndTypes[i + 1]);
            }
        }
    }

    /// <summary>
    /// SQL Server のエラー番号を持つ例外
    /// </summary>
    class SqlServerError : Exception
    {
        public int Number;

        public SqlServerError(int number, string message) : base(message)
        {
            this.Number = number;
        }
    }

    /// <summary>
    /// データフォルダのデータベース (名前.db) と、そこで実行する文
    /// </summary>
    class SqlEngine
    {
        /// <summary>
        /// 保存できる型 (systypes の内容)。数値型はその型で保存し、ほかは文字列で保存します。
        /// </summary>
        static readonly string[] StoredTypes = { "bigint", "bit", "char", "float", "int", "nchar", "nvarchar", "real", "smallint", "sysname", "tinyint", "varchar" };

        /// <summary>
        /// 型ごとの sp_help の Length, Prec, Scale
        /// </summary>
        static readonly Dictionary<string, (int Length, string Prec, string Scale)> FixedTypes = new Dictionary<string, (int, string, string)>
        {
            { "bigint", (8, "19", "0") }, { "int", (4, "10", "0") }, { "smallint", (2, "5", "0") }, { "tinyint", (1, "3", "0") },
            { "bit", (1, "", "") }, { "real", (4, "24", "") }, { "float", (8, "53", "") },
        };

        const RegexOptions Ignore = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        readonly string dataFolder;

        public SqlEngine(string dataFolder)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(this.dataFolder);
        }

        string PathOf(string database)
        {
            return Path.Combine(this.dataFolder, database + ".db");
        }

        public bool Exists(string database)
        {
            return File.Exists(PathOf(database));
        }

        public void CreateDatabase(string database)
        {
            Open(database).Dispose();
        }

        /// <summary>
        /// データベースを開き、この接続だけの一時ビュー sysobjects, sysusers, systypes を作ります。
        /// </summary>
        public SqliteConnection Open(string database)
        {
            var conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = PathOf(database), Pooling = false }.ToString());
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                // The sysobjects view here lists only user tables, all as type 'U' with uid 1 and
                // status 0, and systypes has only names, whereas SQL Server's views list every
                // object and carry many more columns.
                cmd.CommandText =
                    "CREATE TEMP VIEW sysobjects AS SELECT m.name AS name, 1 AS uid, 'U' AS type, 0 AS status " +
                    "FROM main.sqlite_master AS m WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite!_%' ESCAPE '!';" +
                    "CREATE TEMP VIEW sysusers AS SELECT 1 AS uid, 'dbo' AS name;" +
                    "CREATE TEMP VIEW systypes AS " + string.Join(" UNION ALL ", StoredTypes.Select(t => "SELECT '" + t + "' AS name")) + ";";
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        /// <summary>
        /// 文を実行し、結果セットと更新件数 (無いときは -1) を返します。
        /// </summary>
        public List<ResultSet> Execute(SqliteConnection conn, string sql, IDictionary<string, object> parameters, out int recordsAffected)
        {
            string text = sql.Trim().TrimEnd(';').Trim();
            recordsAffected = -1;
            if (Regex.IsMatch(text, @"^(EXEC(UTE)?\s+)?sp_databases$", Ignore))
            {
                return new List<ResultSet> { Databases() };
            }
            Match help = Regex.Match(text, @"^(EXEC(UTE)?\s+)?sp_help\s+(\S+)$", Ignore);
            if (help.Success)
            {
                string name = help.Groups[3].Value;
                name = name.StartsWith("@") ? Convert.ToString(parameters[name]) : Regex.Replace(name, @"^N?'(.*)'$", "$1");
                return Help(conn, name);
            }
            if (Regex.IsMatch(text, @"^CREATE\s+TABLE\b", Ignore))
            {
                text = TranslateCreateTable(text);
            }
            // SQLite にはテーブルヒントが無いので外します。
            text = Regex.Replace(text, @"\bWITH\s*\(\s*NOLOCK\s*\)", " ", Ignore);

            var results = new List<ResultSet>();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = text;
                foreach (var p in parameters)
                {
                    cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                }
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0)
                        {
                            continue;
                        }
                        var rs = new ResultSet();
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rs.Rows.Add(row);
                        }
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            rs.Names.Add(reader.GetName(i));
                            rs.Types.Add(DeclaredType(reader, i));
                        }
                        results.Add(rs);
                    } while (reader.NextResult());
                    recordsAffected = reader.RecordsAffected;
                }
            }
            return results;
        }

        /// <summary>
        /// 列の宣言型から返す型を決めます。数値型とbit以外、宣言の無い列は nvarchar です。
        /// </summary>
        static string DeclaredType(SqliteDataReader reader, int ordinal)
        {
            string name;
            try
            {
                name = reader.GetDataTypeName(ordinal).ToLowerInvariant();
            }
            catch (InvalidOperationException)
            {
                name = string.Empty;
            }
            // A computed column, or any column whose declared type is not a numeric type or bit,
            // is reported as nvarchar here, while SQL Server reports the real type of every result
            // column.
            return FixedTypes.ContainsKey(name) ? name : "nvarchar";
        }

        /// <summary>
        /// sp_databases: データフォルダのデータベースごとに1行
        /// </summary>
        ResultSet Databases()
        {
            var rs = new ResultSet("DATABASE_NAME", "nvarchar", "DATABASE_SIZE", "int", "REMARKS", "nvarchar");
            foreach (string file in Directory.GetFiles(this.dataFolder, "*.db").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                rs.Rows.Add(new object[] { Path.GetFileNameWithoutExtension(file), (int)(new FileInfo(file).Length / 1024), null });
            }
            return rs;
        }

        /// <summary>
        /// sp_help: テーブルの名前の結果セットと、定義順の列の結果セット
        /// </summary>
        List<ResultSet> Help(SqliteConnection conn, string tableName)
        {
            // Only these two result sets are returned, with Created_datetime left empty, while SQL
            // Server's sp_help also returns identity, RowGuidCol, filegroup, index and constraint
            // result sets.
            var table = new ResultSet("Name", "nvarchar", "Owner", "nvarchar", "Type", "nvarchar", "Created_datetime", "nvarchar");
            var columns = new ResultSet("Column_name", "nvarchar", "Type", "nvarchar", "Computed", "nvarchar", "Length", "int",
                "Prec", "nvarchar", "Scale", "nvarchar", "Nullable", "nvarchar");
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT p.name, p.type, p.\"notnull\" FROM main.sqlite_master AS m, pragma_table_info(m.name) AS p " +
                                  "WHERE m.type = 'table' AND m.name = $name ORDER BY p.cid";
                cmd.Parameters.AddWithValue("$name", tableName);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Match declared = Regex.Match(reader.GetString(1), @"^\s*(\w+)\s*(\(\s*(\w+)\s*\))?");
                        string type = declared.Groups[1].Value.ToLowerInvariant();
                        string size = declared.Groups[3].Value;
                        var fixedType = FixedTypes.ContainsKey(type) ? FixedTypes[type] : (0, "", "");
                        int length = fixedType.Item1;
                        if (!FixedTypes.ContainsKey(type))
                        {
                            length = size.Length == 0 ? 1 : size.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(size);
                            length *= (type.StartsWith("n") && length > 0) ? 2 : 1;
                        }
                        // Computed is always "no" here, and the TrimTrailingBlanks,
                        // FixedLenNullInSource and Collation columns of SQL Server's column result
                        // set are not sent.
                        columns.Rows.Add(new object[] { reader.GetString(0), type, "no", length, fixedType.Item2, fixedType.Item3,
                            reader.GetInt64(2) == 0 ? "yes" : "no" });
                    }
                }
            }
            if (columns.Rows.Count == 0)
            {
                throw new SqlServerError(15009, "The object '" + tableName + "' does not exist in database '" +
                    Path.GetFileNameWithoutExtension(conn.DataSource) + "' or is invalid for this operation.");
            }
            table.Rows.Add(new object[] { tableName, "dbo", "user table", string.Empty });
            return new List<ResultSet> { table, columns };
        }

        /// <summary>
        /// テーブルの作成で組み立てた CREATE TABLE を SQLite の文にします。型の括弧を外し、
        /// SQLite に無い句 (CLUSTERED, WITH (...), ON [PRIMARY]) を除き、数値型の列には
        /// その型で保存されたことを確かめる CHECK を付けます。
        /// </summary>
        static string TranslateCreateTable(string text)
        {
            // WITH options, ON [PRIMARY] and CLUSTERED or NONCLUSTERED are accepted and then
            // dropped, so they change nothing here, unlike in SQL Server.
            text = Regex.Replace(text, @"\bWITH\s*\([^)]*\)|\bON\s*\[PRIMARY\]|\b(NON)?CLUSTERED\b", " ", Ignore);
            var checks = new StringBuilder();
            text = Regex.Replace(text, @"(\[(?:[^\]]|\]\])+\])\s*\[(\w+)\]", m =>
            {
                string type = m.Groups[2].Value.ToLowerInvariant();
                if (FixedTypes.ContainsKey(type))
                {
                    string allowed = (type == "real" || type == "float") ? "'integer', 'real', 'null'" : "'integer', 'null'";
                    // A value that cannot be stored as a number breaks this CHECK and gives a
                    // SQLite constraint error, where SQL Server would give a conversion error.
                    checks.Append(", CHECK (typeof(" + m.Groups[1].Value + ") IN (" + allowed + "))");
                }
                return m.Groups[1].Value + " " + m.Groups[2].Value + " ";
            });
            return text.Insert(text.LastIndexOf(')'), checks.ToString());
        }
    }
}
