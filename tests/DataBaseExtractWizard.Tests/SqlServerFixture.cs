/*
 * Starts a Kerberos realm and a server process for the tests, then tears both down afterwards. The
 * constructor runs realm.sh with a fresh data folder and two ports, keeps the KEY=VALUE lines it
 * prints, starts SqlServer.dll with those Kerberos variables and fixed credentials, and then waits
 * until the server's port accepts TCP connections. Tests connect through Server and
 * ConnectionString or run setup SQL with Query. Dispose clears pooled connections, kills the
 * server and the KDC, and deletes the data folder, so all three resources depend on the
 * constructor having completed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace DataBaseExtractWizard.Tests
{
    /// <summary>
    /// stubs/SqlServer のビルド出力を、専用のデータフォルダと資格情報で起動し、テストの後で止めます。
    /// 統合Windows認証のために、stubs/Kerberos/realm.sh でデータフォルダの中にレルムを作り、KDC も同じく止めます。
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        public const string User = "wizard";
        /// <summary>
        /// 接続文字列の区切り文字 (;) を含むパスワード
        /// </summary>
        public const string Password = "Wiz@rd;pass";
        public const string Database = "Sales";

        private readonly Process process;
        /// <summary>
        /// A new GUID per fixture keeps each run's data and realm files apart.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N"));

        public int Port { get; }

        /// <summary>
        /// realm.sh が表示した環境変数 (KRB5_CONFIG, KRB5_KTNAME, KRB5CCNAME)
        /// </summary>
        public Dictionary<string, string> Kerberos { get; } = new Dictionary<string, string>();

        /// <summary>
        /// ウィザードの「SQL Server」欄に入れるサーバー名 (127.0.0.1,ポート)
        /// </summary>
        public string Server => "127.0.0.1," + this.Port;

        /// <summary>
        /// SqlConnectionStringBuilder quotes the password, so its ';' is kept inside the value and
        /// does not end it.
        /// </summary>
        public string ConnectionString => new SqlConnectionStringBuilder { DataSource = this.Server, InitialCatalog = Database, UserID = User, Password = Password }.ConnectionString;

        public SqlServerFixture()
        {
            this.Port = FreePort();

            // テストのビルド出力 (tests/…/bin/構成/net48) から、同じ構成のスタブの出力を探します。
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            DirectoryInfo root = output;
            // Walks up from the test output folder until a folder contains "stubs", which gives
            // the repository root.
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
            {
                root = root.Parent;
            }
            // realm.sh receives the Kerberos folder, a second free port and the server port.
            Process realm = Process.Start(new ProcessStartInfo("bash",
                "\"" + Path.Combine(root.FullName, "stubs", "Kerberos", "realm.sh") + "\" \"" + Path.Combine(this.dataFolder, "kerberos") + "\" " + FreePort() + " " + this.Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string line;
            while ((line = realm.StandardOutput.ReadLine()) != null)
            {
                // Every printed line must contain '='; the text before the first '=' is the key
                // and everything after it is the value, so a value may itself contain '='.
                this.Kerberos[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            }
            realm.WaitForExit();

            // output.Parent.Name is the configuration folder, so the stub is taken from the build
            // of the same configuration.
            string dll = Path.Combine(root.FullName, "stubs", "SqlServer", "bin", output.Parent.Name, "net10.0", "SqlServer.dll");
            // The password has no spaces, and with UseShellExecute off no shell sees its ';', so
            // it reaches the server as a single argument without quotes.
            var start = new ProcessStartInfo("dotnet",
                "\"" + dll + "\" --port " + this.Port + " --user " + User + " --password " + Password + " --data \"" + this.dataFolder + "\" --database " + Database)
            {
                UseShellExecute = false,
            };
            start.EnvironmentVariables["KRB5_CONFIG"] = this.Kerberos["KRB5_CONFIG"];
            start.EnvironmentVariables["KRB5_KTNAME"] = this.Kerberos["KRB5_KTNAME"];
            this.process = Process.Start(start);

            // Retries the TCP connect every 100 ms; once i reaches 300 the filter no longer
            // catches, so after about 30 seconds of waiting the SocketException ends the
            // constructor.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", this.Port))
                    {
                        break;
                    }
                }
                catch (SocketException) when (i < 300)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused loopback port; the listener is stopped so
        /// that the child process can bind that port.
        /// </summary>
        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// テストの準備と確認のための文をそのまま実行し、結果の先頭の表を返します。
        /// </summary>
        public DataTable Query(string sql)
        {
            var dt = new DataTable();
            using (var conn = new SqlConnection(this.ConnectionString))
            {
                // SqlDataAdapter.Fill opens and closes the connection itself, and only the first
                // result set is kept.
                new SqlDataAdapter(new SqlCommand(sql, conn)).Fill(dt);
            }
            return dt;
        }

        public void Dispose()
        {
            // Closes pooled connections left by the tests before the server process is killed.
            SqlConnection.ClearAllPools();
            this.process.Kill();
            this.process.WaitForExit();
            // The KDC is found through the pid file in the kerberos folder, and the data folder is
            // deleted only after both processes have stopped.
            Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(this.dataFolder, "kerberos", "krb5kdc.pid")).Trim())).Kill();
            Directory.Delete(this.dataFolder, true);
        }
    }

    /// <summary>
    /// Binds the name "SqlServer" to the fixture, so every class marked with that collection shares
    /// one instance.
    /// </summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
