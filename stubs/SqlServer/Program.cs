// SQL Server の代替 (スタブ) です。本物の SQL Server の代わりに 127.0.0.1 で TDS を話し、
// ウィザードが送る文を SQLite (Microsoft.Data.Sqlite) のデータベースファイルで実行します。
// SQL Server Browser の代わりに UDP 1434 で列挙の要求に答え、既定のインスタンスとその TCP ポートを返します。
// 起動: dotnet SqlServer.dll --user USER --password PASS --data DIR [--port 1433] [--server-name localhost] [--database NAME]...
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
            string serverName = "localhost";
            string user = null;
            string password = null;
            string dataFolder = null;
            var databases = new List<string> { "master" };

            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--server-name": serverName = args[i + 1]; break;
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--data": dataFolder = args[i + 1]; break;
                    case "--database": databases.Add(args[i + 1]); break;
                    default: Console.Error.WriteLine("不明な引数: " + args[i]); return 2;
                }
            }
            if (user == null || password == null || dataFolder == null)
            {
                Console.Error.WriteLine("使い方: SqlServer --user USER --password PASS --data DIR [--port 1433] [--server-name localhost] [--database NAME]...");
                return 2;
            }

            var engine = new SqlEngine(dataFolder);
            foreach (string name in databases)
            {
                engine.CreateDatabase(name);
            }

            // Only the loopback address is listened on here, so only clients on this machine can
            // connect, while SQL Server listens on the addresses it is set up for.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            new Thread(() => AnswerBrowserRequests(serverName, port)) { IsBackground = true }.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new TdsSession(client, engine, user, password);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// SQL Server Browser の代わり: 列挙の要求 (CLNT_BCAST_EX 0x02, CLNT_UCAST_EX 0x03) に
        /// SVR_RESP (0x05、2バイトの長さ、インスタンスの説明) で答えます。
        /// </summary>
        static void AnswerBrowserRequests(string serverName, int port)
        {
            UdpClient udp;
            try
            {
                udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine("UDP 1434 を使えないため、列挙の要求には答えません: " + e.Message);
                return;
            }
            byte[] text = Encoding.ASCII.GetBytes("ServerName;" + serverName + ";InstanceName;MSSQLSERVER;IsClustered;No;Version;11.0.0.0;tcp;" + port + ";;");
            var response = new byte[3 + text.Length];
            response[0] = 0x05;
            response[1] = (byte)text.Length;
            response[2] = (byte)(text.Length >> 8);
            text.CopyTo(response, 3);
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request = udp.Receive(ref from);
                // Only the enumeration requests 0x02 and 0x03 are answered here, and every other
                // request is dropped without a reply; SQL Server Browser also answers a request
                // for one named instance (0x04) and for the dedicated admin port (0x0F).
                if (request.Length > 0 && (request[0] == 0x02 || request[0] == 0x03))
                {
                    udp.Send(response, response.Length, from);
                }
            }
        }
    }
}
