using System;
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
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        public const string User = "wizard";
        public const string Password = "Wiz@rd-pass";
        public const string Database = "Sales";

        private readonly Process process;
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N"));

        public int Port { get; }

        /// <summary>
        /// ウィザードの「SQL Server」欄に入れるサーバー名 (127.0.0.1,ポート)
        /// </summary>
        public string Server => "127.0.0.1," + this.Port;

        public string ConnectionString => "Data Source=" + this.Server + ";Initial Catalog=" + Database + ";User ID=" + User + ";Password=" + Password + ";";

        public SqlServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // テストのビルド出力 (tests/…/bin/構成/net48) から、同じ構成のスタブの出力を探します。
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            DirectoryInfo root = output;
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
            {
                root = root.Parent;
            }
            string dll = Path.Combine(root.FullName, "stubs", "SqlServer", "bin", output.Parent.Name, "net10.0", "SqlServer.dll");
            this.process = Process.Start(new ProcessStartInfo("dotnet",
                "\"" + dll + "\" --port " + this.Port + " --user " + User + " --password " + Password + " --data \"" + this.dataFolder + "\" --database " + Database)
            {
                UseShellExecute = false,
            });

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
        /// テストの準備と確認のための文をそのまま実行し、結果の先頭の表を返します。
        /// </summary>
        public DataTable Query(string sql)
        {
            var dt = new DataTable();
            using (var conn = new SqlConnection(this.ConnectionString))
            {
                new SqlDataAdapter(new SqlCommand(sql, conn)).Fill(dt);
            }
            return dt;
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            this.process.Kill();
            this.process.WaitForExit();
            Directory.Delete(this.dataFolder, true);
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
