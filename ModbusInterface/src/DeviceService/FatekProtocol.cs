/*
 * Reads runs of bits or registers from a Fatek PLC over TCP and reports them through
 * ReadSeriesDataComplete on a thread-pool thread. ReadSeriesData queues the work, Read builds the
 * command body and splits the reply into values keyed by address, and Exchange owns the single
 * cached TcpClient, frames the body, collects the reply up to ETX and checks its checksum. One
 * lock makes exchanges from overlapping reads run one at a time. Dispose closes the connection and
 * stops further callbacks.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FilesOperation;

namespace DeviceService.NetWork
{
    public class ReceiveEvent
    {
        /// <summary>
        /// 读取完成：PLC 地址 → 值(位为 "0"/"1"，寄存器为十六进制文本)；通讯失败时为空
        /// </summary>
        public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);
    }
}

namespace DeviceService
{
    /// <summary>
    /// 永宏(Fatek)PLC 命令
    /// </summary>
    public enum CommandCode
    {
        /// <summary>
        /// 读连续位(命令 44)，起始地址如 M0000
        /// </summary>
        M读,
        /// <summary>
        /// 读连续寄存器(命令 46)，起始地址如 D00000(16 位)或 DD00000(32 位)
        /// </summary>
        D读
    }

    /// <summary>
    /// 永宏 PLC 通讯协议(TCP 上的串口帧)：STX、站号、命令、数据、校验和(前面各字节之和的低字节)、ETX，
    /// 除 STX/ETX 外均为 ASCII 十六进制。读取在后台线程上完成并触发 ReadSeriesDataComplete；
    /// 通讯失败时记日志，一秒后以空结果通知。
    /// </summary>
    public class FatekProtocolYH : IDisposable
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;

        public event NetWork.ReceiveEvent.PLCRespondHandler ReadSeriesDataComplete;

        private TcpClient client;
        private string endPoint;
        private readonly object locker = new object();
        private bool disposed;

        public void ReadSeriesData(string ip, int port, string stationNo, CommandCode cmd, string startAddress, int count)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                // Any failure, including a non-numeric stationNo, leaves values empty, and the
                // one-second sleep delays that empty notice.
                try
                {
                    values = Read(ip, port, int.Parse(stationNo), cmd, startAddress, count);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Serial);
                    Thread.Sleep(1000);
                }
                // Checked after the read, so a Dispose that happens during the exchange suppresses
                // the callback.
                if (!disposed)
                {
                    ReadSeriesDataComplete?.Invoke(this, values);
                }
            });
        }

        private Dictionary<string, string> Read(string ip, int port, int station, CommandCode cmd, string startAddress, int count)
        {
            // The body is the station as two hex digits, then 44 or 46, the count as two hex
            // digits and the address; station 1 reading 16 bits from M0000 sends 014410M0000.
            string reply = Exchange(ip, port, station.ToString("X2") + (cmd == CommandCode.M读 ? "44" : "46") + count.ToString("X2") + startAddress);
            // Index 4 holds the error code, with '0' meaning success, and the data begins at index
            // 5.
            if (reply[4] != '0')
            {
                throw new InvalidOperationException("Fatek PLC error " + reply[4] + " for " + startAddress);
            }
            string data = reply.Substring(5);
            // Splits the address: DD00010 gives the prefix DD, five digits and a start of 10.
            string prefix = startAddress.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            int digits = startAddress.Length - prefix.Length;
            int start = int.Parse(startAddress.Substring(prefix.Length));
            // Characters per value: one for a bit, eight for a register with a two-letter (32-bit)
            // prefix, and four otherwise.
            int width = cmd == CommandCode.M读 ? 1 : prefix.Length == 2 ? 8 : 4;
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 0; i < count; i++)
            {
                // A 32-bit register spans two addresses, so the keys step by two: DD00010 with a
                // count of 2 yields DD00010 and DD00012, each with eight hex characters, and the
                // keys keep the original digit count.
                values[prefix + (start + i * (width == 8 ? 2 : 1)).ToString("D" + digits)] = data.Substring(i * width, width);
            }
            return values;
        }

        /// <summary>
        /// 发送一帧并收回应答，返回应答中 STX 与校验和之间的文本
        /// </summary>
        private string Exchange(string ip, int port, string body)
        {
            lock (locker)
            {
                try
                {
                    // Reconnects when there is no connection or the target has changed; a reply
                    // slower than three seconds makes the read fail.
                    if (client == null || endPoint != ip + ":" + port)
                    {
                        client?.Close();
                        client = new TcpClient(ip, port) { ReceiveTimeout = 3000 };
                        endPoint = ip + ":" + port;
                    }
                    NetworkStream stream = client.GetStream();
                    byte[] frame = Frame(body);
                    stream.Write(frame, 0, frame.Length);
                    List<byte> reply = new List<byte>();
                    int b;
                    // Collects every byte up to ETX; a closed stream (-1) fails as a connection
                    // reset.
                    while ((b = stream.ReadByte()) != ETX)
                    {
                        if (b < 0)
                        {
                            throw new SocketException((int)SocketError.ConnectionReset);
                        }
                        reply.Add((byte)b);
                    }
                    // Drops the leading STX byte; the last two characters are the checksum, which
                    // is recomputed over STX plus the payload.
                    string text = Encoding.ASCII.GetString(reply.ToArray(), 1, reply.Count - 1);
                    string payload = text.Substring(0, text.Length - 2);
                    if (Checksum((char)STX + payload) != text.Substring(text.Length - 2))
                    {
                        throw new InvalidOperationException("Fatek PLC checksum error");
                    }
                    return payload;
                }
                catch
                {
                    // Any failure discards the connection, so the next exchange opens a new one.
                    client?.Close();
                    client = null;
                    throw;
                }
            }
        }

        private static string Checksum(string text)
        {
            int sum = 0;
            foreach (char c in text)
            {
                sum += c;
            }
            // The low byte of the sum of character codes, as two uppercase hex digits: STX plus 01
            // sums to 2+48+49=99, giving 63.
            return (sum & 0xFF).ToString("X2");
        }

        private static byte[] Frame(string body)
        {
            return Encoding.ASCII.GetBytes((char)STX + body + Checksum((char)STX + body) + (char)ETX);
        }

        public void Dispose()
        {
            // Set before taking the lock, so callbacks are suppressed even while an exchange still
            // holds it.
            disposed = true;
            lock (locker)
            {
                client?.Close();
                client = null;
            }
        }
    }

    /// <summary>
    /// 永宏 PLC 扫描用的协议对象
    /// </summary>
    public class FatekProtocol : FatekProtocolYH
    {
    }
}

namespace DeviceServiceEx
{
    /// <summary>
    /// OPC 服务(通讯方式非 0 时使用，本程序未接入)
    /// </summary>
    public interface IOPCServer
    {
    }
}

namespace DeviceServiceEx.Device
{
    /// <summary>
    /// OPC 通道、组与项(本程序未接入)
    /// </summary>
    public class Channel<T>
    {
    }

    public class Group<T>
    {
    }

    public class Item
    {
    }
}
