/*
 * Serves the point tables over Modbus TCP. RunSocketServer starts a listener and a background
 * accept thread. Each connection gets its own background thread, which reads a request frame,
 * builds the reply with Answer and writes it back until the peer disconnects. The tables are read
 * on every request, so changes to them appear on the next poll. Dispose stops the listener and
 * closes every tracked connection, which ends those threads.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ModbusTCP.DTC
{
    /// <summary>
    /// Modbus TCP 服务：端口为配置 appSettings 的 ModbusPort(默认 502)。读线圈(01)、离散输入(02)、
    /// 保持寄存器(03)、输入寄存器(04)来自 RealTimeValueClass 的四张表，表中没有的地址读作 0；
    /// 自定义功能码 65 通知刷新工单。
    /// </summary>
    public class mbtServer : IDisposable
    {
        /// <summary>
        /// Lies outside the standard function codes; the reply just echoes the code.
        /// </summary>
        public const byte RefreshWOFunctionCode = 65;

        public delegate void ParamEventArgs3();
        public event ParamEventArgs3 CustomFunCodeRefreshWOEvent;

        private TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public void RunSocketServer()
        {
            // A non-numeric ModbusPort throws a FormatException here.
            listener = new TcpListener(IPAddress.Any, int.Parse(ConfigurationManager.AppSettings["ModbusPort"] ?? "502"));
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                // Ends when Dispose stops the listener, which makes AcceptTcpClient throw.
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                // Read may return fewer bytes than asked for, so it loops; zero means the peer
                // closed, reported as an EndOfStreamException, which is an IOException that Serve
                // treats as a normal end.
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        // The MBAP header holds the transaction id, protocol id, length and unit
                        // id; the length counts the unit id, so the PDU is one byte shorter, and a
                        // length of 6 means a 5-byte PDU.
                        byte[] header = ReadExactly(stream, 7);
                        byte[] pdu = ReadExactly(stream, (header[4] << 8 | header[5]) - 1);
                        byte[] answer = Answer(pdu);
                        byte[] frame = new byte[7 + answer.Length];
                        // Echoes the transaction id, protocol id and unit id, with the length
                        // recomputed for the answer.
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((answer.Length + 1) >> 8);
                        frame[5] = (byte)(answer.Length + 1);
                        frame[6] = header[6];
                        Array.Copy(answer, 0, frame, 7, answer.Length);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }
            }
        }

        private byte[] Answer(byte[] pdu)
        {
            byte code = pdu[0];
            if (code == RefreshWOFunctionCode)
            {
                CustomFunCodeRefreshWOEvent?.Invoke();
                return new byte[] { code };
            }
            // Unknown codes, and PDUs too short to hold a start and count, get exception code 1
            // with the high bit set: code 5 returns 0x85, 0x01.
            if (code < 1 || code > 4 || pdu.Length < 5)
            {
                return new byte[] { (byte)(code | 0x80), 1 };
            }
            int start = pdu[1] << 8 | pdu[2];
            int count = pdu[3] << 8 | pdu[4];
            if (code <= 2)
            {
                // Each address may appear only once per bit table, because ToDictionary rejects
                // duplicates; addresses missing from the table read as 0.
                Dictionary<int, bool> bits = (code == 1 ? RealTimeValueClass.blCoilStatus : RealTimeValueClass.blInputStatus).ToDictionary(m => int.Parse(m.IOAddress), m => m.BitValue);
                byte[] answer = new byte[2 + (count + 7) / 8];
                answer[0] = code;
                answer[1] = (byte)(answer.Length - 2);
                for (int i = 0; i < count; i++)
                {
                    if (bits.ContainsKey(start + i) && bits[start + i])
                    {
                        // Bits are packed least significant first: ten coils need two bytes, and
                        // the tenth lands in bit 1 of the second byte.
                        answer[2 + i / 8] |= (byte)(1 << (i % 8));
                    }
                }
                return answer;
            }
            Dictionary<int, ushort> words = new Dictionary<int, ushort>();
            foreach (IOModel model in code == 3 ? RealTimeValueClass.blHoldingReg : RealTimeValueClass.blInputReg)
            {
                for (int i = 0; i < model.Registers.Length; i++)
                {
                    // Each point spreads its Registers over consecutive addresses, and a later
                    // overlapping point overwrites earlier words; a float at address 100 fills 100
                    // and 101, and any address left unfilled reads as 0.
                    words[int.Parse(model.IOAddress) + i] = model.Registers[i];
                }
            }
            byte[] registers = new byte[2 + count * 2];
            registers[0] = code;
            registers[1] = (byte)(count * 2);
            for (int i = 0; i < count; i++)
            {
                ushort word;
                words.TryGetValue(start + i, out word);
                registers[2 + i * 2] = (byte)(word >> 8);
                registers[3 + i * 2] = (byte)word;
            }
            return registers;
        }

        public void Dispose()
        {
            listener?.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }
    }
}
