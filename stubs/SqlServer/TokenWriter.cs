// SQL Server の代替 (スタブ) の一部: TDS の応答トークンを組み立てます (リトルエンディアン)。
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// 応答トークンの並び
    /// </summary>
    class TokenWriter
    {
        /// <summary>
        /// 列の照合順序 SQL_Latin1_General_CP1_CI_AS
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter w;

        public TokenWriter()
        {
            this.w = new BinaryWriter(this.buffer);
        }

        public byte[] ToArray()
        {
            return this.buffer.ToArray();
        }

        /// <summary>
        /// 1バイトの文字数に続く UCS-2 の文字列
        /// </summary>
        public static byte[] BVarChar(string s)
        {
            var bytes = new byte[1 + s.Length * 2];
            bytes[0] = (byte)s.Length;
            Encoding.Unicode.GetBytes(s, 0, s.Length, bytes, 1);
            return bytes;
        }

        /// <summary>
        /// トークン、2バイトの長さ、本体
        /// </summary>
        void Sized(byte token, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            body(new BinaryWriter(ms));
            this.w.Write(token);
            this.w.Write((ushort)ms.Length);
            this.w.Write(ms.ToArray());
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Sized(0xE3, b => { b.Write(type); b.Write(newValue); b.Write(oldValue); });
        }

        /// <summary>
        /// LOGINACK: T-SQL、TDS 7.4、版 11.0
        /// </summary>
        public void LoginAck()
        {
            Sized(0xAD, b =>
            {
                b.Write((byte)1);
                // TDS 7.4 is always acknowledged, whatever version the client asked for, while SQL
                // Server answers with the version it agrees on with that client.
                b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                b.Write(BVarChar("SQL Server stand-in"));
                b.Write(new byte[] { 11, 0, 0, 0 });
            });
        }

        public void Error(int number, byte severity, string message)
        {
            Sized(0xAA, b =>
            {
                b.Write(number);
                b.Write((byte)1);
                b.Write(severity);
                b.Write((ushort)message.Length);
                b.Write(Encoding.Unicode.GetBytes(message));
                // The server name in every ERROR token is fixed as localhost, the procedure name
                // is left empty and the line number is 1, while SQL Server fills in real values.
                b.Write(BVarChar("localhost"));
                b.Write((byte)0);
                b.Write(1);
            });
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            this.w.Write(token);
            this.w.Write(status);
            this.w.Write(command);
            this.w.Write(count);
        }

        public void ReturnStatus(int value)
        {
            this.w.Write((byte)0x79);
            this.w.Write(value);
        }

        /// <summary>
        /// COLMETADATA: 整数は INTN、real と float は FLTN、bit は BITN、ほかは NVARCHAR(MAX)
        /// </summary>
        public void ColMetadata(ResultSet rs)
        {
            this.w.Write((byte)0x81);
            this.w.Write((ushort)rs.Names.Count);
            for (int i = 0; i < rs.Names.Count; i++)
            {
                // Every column is sent with user type 0 and only the nullable flag set, whatever
                // its real nullability.
                this.w.Write(0);
                this.w.Write((ushort)0x0001);
                int size = Size(rs.Types[i]);
                switch (rs.Types[i])
                {
                    case "bit":
                        this.w.Write((byte)0x68);
                        this.w.Write((byte)size);
                        break;
                    case "real":
                    case "float":
                        this.w.Write((byte)0x6D);
                        this.w.Write((byte)size);
                        break;
                    case "nvarchar":
                        // Every string column is described as NVARCHAR(MAX) with a fixed
                        // collation, so its declared length is lost, while SQL Server sends the
                        // declared length of each column.
                        this.w.Write((byte)0xE7);
                        this.w.Write((ushort)0xFFFF);
                        this.w.Write(Collation);
                        break;
                    default:
                        this.w.Write((byte)0x26);
                        this.w.Write((byte)size);
                        break;
                }
                this.w.Write(BVarChar(rs.Names[i]));
            }
        }

        static int Size(string type)
        {
            switch (type)
            {
                case "bigint": case "float": return 8;
                case "int": case "real": return 4;
                case "smallint": return 2;
                default: return 1;
            }
        }

        /// <summary>
        /// ROW: NULL は長さ0 (NVARCHAR(MAX) は PLP の NULL)
        /// </summary>
        public void Row(ResultSet rs, object[] row)
        {
            this.w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object value = row[i] is DBNull ? null : row[i];
                string type = rs.Types[i];
                if (type == "nvarchar")
                {
                    if (value == null)
                    {
                        this.w.Write(ulong.MaxValue);
                        continue;
                    }
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    this.w.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        this.w.Write(text.Length);
                        this.w.Write(text);
                    }
                    this.w.Write(0);
                    continue;
                }
                if (value == null)
                {
                    this.w.Write((byte)0);
                    continue;
                }
                int size = Size(type);
                this.w.Write((byte)size);
                if (type == "real")
                {
                    this.w.Write((float)Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }
                else if (type == "float")
                {
                    this.w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }
                else
                {
                    long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    this.w.Write(BitConverter.GetBytes(type == "bit" ? (number != 0 ? 1L : 0L) : number), 0, size);
                }
            }
        }
    }
}
