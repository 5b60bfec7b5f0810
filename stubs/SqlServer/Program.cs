// SQL Server の代替 (スタブ) です。本物の SQL Server の代わりに 127.0.0.1 で TDS を話し、
// ウィザードが送る文を SQLite (Microsoft.Data.Sqlite) のデータベースファイルで実行します。
// 起動: dotnet SqlServer.dll --user USER --password PASS --data DIR [--port 1433] [--database NAME]...
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// 起動引数を読み、データフォルダを用意して、接続ごとに TdsSession を動かします。
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 1433;
            string user = null;
            string password = null;
            string dataFolder = null;
            var databases = new List<string> { "master" };

            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--data": dataFolder = args[i + 1]; break;
                    case "--database": databases.Add(args[i + 1]); break;
                    default: Console.Error.WriteLine("不明な引数: " + args[i]); return 2;
                }
            }
            if (user == null || password == null || dataFolder == null)
            {
                Console.Error.WriteLine("使い方: SqlServer --user USER --password PASS --data DIR [--port 1433] [--database NAME]...");
                return 2;
            }

            var engine = new SqlEngine(dataFolder);
            foreach (string name in databases)
            {
                engine.CreateDatabase(name);
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new TdsSession(client, engine, user, password);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
