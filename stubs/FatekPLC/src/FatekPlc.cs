// Stand-in for the Fatek PLC that 006's FatekProtocolYH polls; the PLC is a device that can't be had
// here. It listens on 127.0.0.1 and answers the two read commands the program sends, from its own
// memory: 44 (continuous discretes, M0000..M9999) and 46 (continuous registers, 16-bit D00000.. or
// 32-bit DD00000.., a 32-bit value being D[n] low word and D[n+1] high word). SetM, SetD and SetDD
// change that memory; the program reads lines such as "M3=1", "D10=1234" or "DD20=100000" from its
// input and does the same.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FatekPLC
{
    public class FatekPlc : IDisposable
    {
        private readonly TcpListener listener;
        private readonly int station;
        private readonly bool[] m = new bool[10000];
        private readonly ushort[] d = new ushort[10000];

        public FatekPlc(int port, int station)
        {
            this.station = station;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void SetM(int address, bool value)
        {
            m[address] = value;
        }

        public void SetD(int address, short value)
        {
            d[address] = (ushort)value;
        }

        public void SetDD(int address, int value)
        {
            d[address] = (ushort)value;
            d[address + 1] = (ushort)(value >> 16);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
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

        private static string Checksum(string text)
        {
            int sum = 0;
            foreach (char c in text)
            {
                sum += c;
            }
            return (sum & 0xFF).ToString("X2");
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder frame = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b != 0x03)
                        {
                            frame.Append((char)b);
                            continue;
                        }
                        string text = frame.ToString();
                        frame.Clear();
                        string body = text.Substring(1, text.Length - 3);
                        if (text[0] != 0x02 || Checksum(text.Substring(0, text.Length - 2)) != text.Substring(text.Length - 2) || Convert.ToInt32(body.Substring(0, 2), 16) != station)
                        {
                            continue;
                        }
                        string reply = "\u0002" + body.Substring(0, 4) + Answer(body.Substring(2, 2), body.Substring(4));
                        byte[] bytes = Encoding.ASCII.GetBytes(reply + Checksum(reply) + "\u0003");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Error code ("0" none, "4" illegal format, "A" illegal address) and the values read.
        /// </summary>
        private string Answer(string command, string data)
        {
            try
            {
                int count = Convert.ToInt32(data.Substring(0, 2), 16);
                string address = data.Substring(2);
                StringBuilder values = new StringBuilder("0");
                if (command == "44" && address.StartsWith("M") && address.Length == 5)
                {
                    int start = int.Parse(address.Substring(1));
                    for (int i = 0; i < count; i++)
                    {
                        values.Append(m[start + i] ? '1' : '0');
                    }
                }
                else if (command == "46" && address.StartsWith("DD") && address.Length == 7)
                {
                    int start = int.Parse(address.Substring(2));
                    for (int i = 0; i < count; i++)
                    {
                        values.Append(d[start + 2 * i + 1].ToString("X4") + d[start + 2 * i].ToString("X4"));
                    }
                }
                else if (command == "46" && address.StartsWith("D") && address.Length == 6)
                {
                    int start = int.Parse(address.Substring(1));
                    for (int i = 0; i < count; i++)
                    {
                        values.Append(d[start + i].ToString("X4"));
                    }
                }
                else
                {
                    // Every command but 44 and 46 gets error code 4 here, while a real Fatek PLC
                    // also carries out others, such as the continuous writes 45 and 47.
                    return "4";
                }
                return values.ToString();
            }
            catch (IndexOutOfRangeException)
            {
                return "A";
            }
            catch (FormatException)
            {
                return "4";
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    public static class Program
    {
        /// <summary>
        /// mono FatekPLC.exe [port] [station]; then lines like "M3=1", "D10=-5", "DD20=100000".
        /// </summary>
        public static void Main(string[] args)
        {
            using (FatekPlc plc = new FatekPlc(args.Length > 0 ? int.Parse(args[0]) : 500, args.Length > 1 ? int.Parse(args[1]) : 1))
            {
                Console.WriteLine("Fatek PLC stand-in listening");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] parts = line.Split('=');
                    if (parts.Length != 2)
                    {
                        continue;
                    }
                    string name = parts[0].Trim().ToUpperInvariant();
                    if (name.StartsWith("DD"))
                    {
                        plc.SetDD(int.Parse(name.Substring(2)), int.Parse(parts[1]));
                    }
                    else if (name.StartsWith("D"))
                    {
                        plc.SetD(int.Parse(name.Substring(1)), short.Parse(parts[1]));
                    }
                    else if (name.StartsWith("M"))
                    {
                        plc.SetM(int.Parse(name.Substring(1)), parts[1].Trim() == "1");
                    }
                }
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
