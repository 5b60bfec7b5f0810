// SQL Server の代替 (スタブ) の一部: 1つの接続で TDS (PRELOGIN, LOGIN7, SQL バッチ, sp_executesql の RPC) を受け、
// 結果をトークン (COLMETADATA, ROW, DONE, ERROR など) で返します。暗号化は扱いません。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// 1つのクライアント接続
    /// </summary>
    class TdsSession
    {
        const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
        const byte DoneToken = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly SqlEngine engine;
        readonly string user;
        readonly string password;
        int packetSize = 4096;
        byte packetId;
        SqliteConnection database;

        public TdsSession(TcpClient client, SqlEngine engine, string user, string password)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.engine = engine;
            this.user = user;
            this.password = password;
        }

        public void Run()
        {
            try
            {
                byte[] payload;
                byte type;
                while ((payload = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        case PreLogin:
                            SendPreLoginResponse();
                            break;
                        case Login7:
                            if (!Login(payload))
                            {
                                return;
                            }
                            break;
                        case SqlBatch:
                            int headers = BitConverter.ToInt32(payload, 0);
                            Execute(() => Encoding.Unicode.GetString(payload, headers, payload.Length - headers), null, false);
                            break;
                        case Rpc:
                            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                            Execute(() => ReadRpc(payload, parameters), parameters, true);
                            break;
                        case Attention:
                            var w = new TokenWriter();
                            w.Done(DoneToken, DoneAttention, 0, 0);
                            Send(w.ToArray());
                            break;
                        default:
                            // Any other message type, such as a transaction manager request
                            // (0x0E), closes the connection here, while SQL Server handles those
                            // messages.
                            return;
                    }
                }
            }
            catch (IOException)
            {
                // 接続が切れました。
            }
            finally
            {
                this.database?.Dispose();
                this.client.Dispose();
            }
        }

        /// <summary>
        /// 1つのメッセージ (EOM までのパケット) を読みます。接続が閉じられたときは null です。
        /// </summary>
        byte[] ReadMessage(out byte type)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = 0;
            while (true)
            {
                if (this.stream.ReadAtLeast(header, 8, false) < 8)
                {
                    return null;
                }
                type = header[0];
                var part = new byte[((header[2] << 8) | header[3]) - 8];
                this.stream.ReadExactly(part);
                body.Write(part);
                if ((header[1] & 0x01) != 0)
                {
                    return body.ToArray();
                }
            }
        }

        /// <summary>
        /// 応答をパケットサイズごとに分けて送ります。
        /// </summary>
        void Send(byte[] data)
        {
            int offset = 0;
            do
            {
                int n = Math.Min(this.packetSize - 8, data.Length - offset);
                bool last = offset + n == data.Length;
                this.stream.Write(new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, this.packetId++, 0 });
                this.stream.Write(data, offset, n);
                offset += n;
            } while (offset < data.Length);
            this.stream.Flush();
        }

        /// <summary>
        /// PRELOGIN の応答: 版、暗号化は未対応 (NOT_SUP)、インスタンスは一致、MARS なし
        /// </summary>
        void SendPreLoginResponse()
        {
            byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            var ms = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                ms.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
                offset += options[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (byte[] option in options)
            {
                ms.Write(option);
            }
            Send(ms.ToArray());
        }

        /// <summary>
        /// LOGIN7: 起動時のユーザーとパスワード (統合Windows認証では Kerberos のチケット)、ログインのデータベースを確かめます。
        /// </summary>
        bool Login(byte[] payload)
        {
            string Field(int at)
            {
                return Encoding.Unicode.GetString(payload, BitConverter.ToUInt16(payload, at), BitConverter.ToUInt16(payload, at + 2) * 2);
            }
            // パスワードは各バイトが XOR 0xA5 のあと上下4ビットを入れ替えてあります。
            var secret = new byte[BitConverter.ToUInt16(payload, 46) * 2];
            for (int i = 0; i < secret.Length; i++)
            {
                int b = payload[BitConverter.ToUInt16(payload, 44) + i] ^ 0xA5;
                secret[i] = (byte)((b >> 4) | ((b & 0x0F) << 4));
            }
            string userName = Field(40);
            string databaseName = Field(68).Length == 0 ? "master" : Field(68);
            int requestedPacketSize = BitConverter.ToInt32(payload, 8);

            bool authenticated = userName == this.user && Encoding.Unicode.GetString(secret) == this.password;
            if ((payload[25] & 0x80) != 0)
            {
                // 統合Windows認証 (fIntSecurity): SSPI の欄の Kerberos のチケットを KRB5_KTNAME のキータブで確かめます。
                using (var negotiate = new NegotiateAuthentication(new NegotiateAuthenticationServerOptions()))
                {
                    negotiate.GetOutgoingBlob(new ReadOnlySpan<byte>(payload, BitConverter.ToUInt16(payload, 78), BitConverter.ToUInt16(payload, 80)), out NegotiateAuthenticationStatusCode status);
                    authenticated = status == NegotiateAuthenticationStatusCode.Completed && negotiate.IsAuthenticated;
                    Console.WriteLine(authenticated ? "統合Windows認証: " + negotiate.RemoteIdentity.Name : "統合Windows認証に失敗しました: " + status);
                }
            }
            var w = new TokenWriter();
            if (!authenticated || !this.engine.Exists(databaseName))
            {
                if (authenticated)
                {
                    w.Error(4060, 11, "Cannot open database \"" + databaseName + "\" requested by the login. The login failed.");
                }
                w.Error(18456, 14, "Login failed for user '" + userName + "'.");
                w.Done(DoneToken, DoneError, 0, 0);
                Send(w.ToArray());
                return false;
            }

            this.database = this.engine.Open(databaseName);
            w.EnvChange(1, TokenWriter.BVarChar(databaseName), TokenWriter.BVarChar("master"));
            // The collation sent at login is always SQL_Latin1_General_CP1_CI_AS, and the old
            // database in the database change is always given as master.
            w.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            w.LoginAck();
            w.EnvChange(4, TokenWriter.BVarChar(requestedPacketSize.ToString(CultureInfo.InvariantCulture)),
                TokenWriter.BVarChar(this.packetSize.ToString(CultureInfo.InvariantCulture)));
            w.Done(DoneToken, 0, 0, 0);
            Send(w.ToArray());
            // The packet size the client asks for is taken as is, with no limit applied, while SQL
            // Server keeps it between 512 and 32767 bytes.
            this.packetSize = requestedPacketSize;
            return true;
        }

        /// <summary>
        /// sp_executesql の RPC を読み、文を返して、パラメータを parameters に入れます。
        /// 値は NVARCHAR (長さ付き、または PLP のチャンク) だけを扱います。
        /// </summary>
        static string ReadRpc(byte[] payload, Dictionary<string, object> parameters)
        {
            int pos = BitConverter.ToInt32(payload, 0);
            int nameLength = BitConverter.ToUInt16(payload, pos);
            pos += 2;
            // A procedure sent by name, or any ProcID other than 10 (sp_executesql), fails here
            // with error 2812, while SQL Server runs any stored procedure.
            string procedure = nameLength == 0xFFFF && BitConverter.ToUInt16(payload, pos) == 10 ? "sp_executesql" : string.Empty;
            pos += nameLength == 0xFFFF ? 2 : nameLength * 2;
            if (procedure.Length == 0)
            {
                throw new SqlServerError(2812, "Could not find stored procedure.");
            }
            pos += 2;

            var values = new List<KeyValuePair<string, object>>();
            while (pos < payload.Length)
            {
                string name = Encoding.Unicode.GetString(payload, pos + 1, payload[pos] * 2);
                pos += 1 + payload[pos] * 2 + 1;
                // Only NVARCHAR parameters are read, and any other type gives error 8016; SQL
                // Server accepts every parameter type.
                if (payload[pos] != 0xE7)
                {
                    throw new SqlServerError(8016, "Parameter " + name + " has a type that the stand-in does not take.");
                }
                int maxLength = BitConverter.ToUInt16(payload, pos + 1);
                pos += 1 + 2 + 5;
                string value = null;
                if (maxLength == 0xFFFF)
                {
                    ulong total = BitConverter.ToUInt64(payload, pos);
                    pos += 8;
                    if (total != ulong.MaxValue)
                    {
                        var text = new MemoryStream();
                        int chunk;
                        while ((chunk = BitConverter.ToInt32(payload, pos)) != 0)
                        {
                            text.Write(payload, pos + 4, chunk);
                            pos += 4 + chunk;
                        }
                        pos += 4;
                        value = Encoding.Unicode.GetString(text.ToArray());
                    }
                }
                else
                {
                    int length = BitConverter.ToUInt16(payload, pos);
                    pos += 2;
                    if (length != 0xFFFF)
                    {
                        value = Encoding.Unicode.GetString(payload, pos, length);
                        pos += length;
                    }
                }
                values.Add(new KeyValuePair<string, object>(name, value));
            }
            // 1つ目が文、2つ目がパラメータ宣言、残りがパラメータの値です。
            for (int i = 2; i < values.Count; i++)
            {
                parameters[values[i].Key] = values[i].Value;
            }
            return (string)values[0].Value;
        }

        /// <summary>
        /// 文を実行して結果を返します。RPC では DONEINPROC, RETURNSTATUS, DONEPROC で閉じます。
        /// 失敗は ERROR トークンで返します。
        /// </summary>
        void Execute(Func<string> read, IDictionary<string, object> parameters, bool rpc)
        {
            var w = new TokenWriter();
            try
            {
                int affected;
                List<ResultSet> results = this.engine.Execute(this.database, read(), parameters ?? new Dictionary<string, object>(), out affected);
                byte done = rpc ? DoneInProc : DoneToken;
                for (int i = 0; i < results.Count; i++)
                {
                    w.ColMetadata(results[i]);
                    foreach (object[] row in results[i].Rows)
                    {
                        w.Row(results[i], row);
                    }
                    w.Done(done, (ushort)(DoneCount | (rpc || i < results.Count - 1 ? DoneMore : 0)), 0xC1, results[i].Rows.Count);
                }
                if (results.Count == 0)
                {
                    w.Done(done, (ushort)((affected >= 0 ? DoneCount : 0) | (rpc ? DoneMore : 0)), 0, Math.Max(affected, 0));
                }
                if (rpc)
                {
                    w.ReturnStatus(0);
                    w.Done(DoneProc, 0, 0, 0);
                }
            }
            catch (Exception e) when (e is SqlServerError || e is SqliteException || e is KeyNotFoundException)
            {
                w = new TokenWriter();
                // SQLite errors and parameters that are not found both get error number 50000
                // here, instead of the error numbers SQL Server itself would use.
                w.Error(e is SqlServerError error ? error.Number : 50000, 16, e.Message);
                w.Done(rpc ? DoneProc : DoneToken, DoneError, 0, 0);
            }
            Send(w.ToArray());
        }
    }
}
