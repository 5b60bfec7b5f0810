// System.Data.Sql.SqlDataSourceEnumerator の代替 (スタブ) です。Mono の System.Data では GetDataSources が
// NotImplementedException になるため、Windows 以外のビルドでだけプログラムに組み込みます (警告 CS0436: この型が
// System.Data の型より優先されます)。SQL Server Browser (UDP 1434) に列挙の要求を送り、しばらくの間に届いた
// 応答のインスタンスを1行ずつ返します。LAN へのブロードキャストの代わりに、環境変数 SQL_BROWSER_HOST の
// ホスト (未設定なら localhost) に尋ねます。
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace System.Data.Sql
{
    /// <summary>
    /// SQL Server Browser に尋ねてインスタンスを列挙します。
    /// </summary>
    internal sealed class SqlDataSourceEnumerator
    {
        public static SqlDataSourceEnumerator Instance { get; } = new SqlDataSourceEnumerator();

        /// <summary>
        /// ServerName と InstanceName (既定のインスタンス MSSQLSERVER は空) の表
        /// </summary>
        public DataTable GetDataSources()
        {
            var table = new DataTable();
            table.Columns.Add("ServerName");
            // Only the ServerName and InstanceName columns are made in this stub, while the
            // System.Data table also has IsClustered and Version columns.
            table.Columns.Add("InstanceName");

            string host = Environment.GetEnvironmentVariable("SQL_BROWSER_HOST") ?? "localhost";
            IPAddress address = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            using (var udp = new UdpClient(AddressFamily.InterNetwork))
            {
                // CLNT_UCAST_EX: 1台のホストの全インスタンスを尋ねます。
                udp.Send(new byte[] { 0x03 }, 1, new IPEndPoint(address, 1434));
                DateTime deadline = DateTime.UtcNow.AddSeconds(1);
                while (udp.Client.Poll((int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds) * 1000, SelectMode.SelectRead))
                {
                    IPEndPoint from = null;
                    byte[] answer = udp.Receive(ref from);
                    // SVR_RESP: 0x05、2バイトの長さ、"ServerName;名前;InstanceName;名前;…;;" の並び
                    if (answer.Length < 3 || answer[0] != 0x05)
                    {
                        continue;
                    }
                    string text = Encoding.ASCII.GetString(answer, 3, Math.Min(answer.Length - 3, answer[1] | (answer[2] << 8)));
                    foreach (string instance in text.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] fields = instance.Split(';');
                        string serverName = string.Empty;
                        string instanceName = string.Empty;
                        for (int i = 0; i + 1 < fields.Length; i += 2)
                        {
                            if (fields[i] == "ServerName")
                            {
                                serverName = fields[i + 1];
                            }
                            else if (fields[i] == "InstanceName" && fields[i + 1] != "MSSQLSERVER")
                            {
                                instanceName = fields[i + 1];
                            }
                        }
                        table.Rows.Add(serverName, instanceName);
                    }
                }
            }
            return table;
        }
    }
}
