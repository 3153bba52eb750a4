// Stand-in for the MQTTnet client library, which is served only for net8+ and can't load on net48.
// It holds just the members 002's MqttClientHelper calls and speaks MQTT 3.1.1 over TCP for real:
// CONNECT/CONNACK, SUBSCRIBE, PUBLISH at QoS 0 both ways, PINGREQ every half keep-alive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Client;
using MQTTnet.Protocol;

namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel
    {
        AtMostOnce = 0
    }
}

namespace MQTTnet
{
    public class MqttApplicationMessage
    {
        /// <summary>
        /// This is a plain byte array here; in MQTTnet, PayloadSegment is an
        /// ArraySegment&lt;byte&gt;.
        /// </summary>
        public byte[] PayloadSegment { get; set; }

        public string ConvertPayloadToString()
        {
            return Encoding.UTF8.GetString(PayloadSegment);
        }
    }

    public class MqttFactory
    {
        public IMqttClient CreateMqttClient()
        {
            return new MqttClient();
        }
    }
}

namespace MQTTnet.Client
{
    public class MqttClientOptions
    {
        public string Server { get; set; }
        public int Port { get; set; } = 1883;
        public string ClientId { get; set; } = Guid.NewGuid().ToString("N");
        public TimeSpan KeepAlivePeriod { get; set; } = TimeSpan.FromSeconds(60);
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions options = new MqttClientOptions();

        public MqttClientOptionsBuilder WithTcpServer(string server, int? port = null)
        {
            options.Server = server;
            options.Port = port ?? 1883;
            return this;
        }

        public MqttClientOptionsBuilder WithClientId(string clientId)
        {
            options.ClientId = clientId;
            return this;
        }

        public MqttClientOptions Build()
        {
            return options;
        }
    }

    public class MqttClientConnectedEventArgs : EventArgs
    {
    }

    public class MqttClientDisconnectedEventArgs : EventArgs
    {
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessage ApplicationMessage { get; set; }
    }

    public interface IMqttClient
    {
        event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        Task ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken);

        Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel);

        Task PublishStringAsync(string topic, string payload, MqttQualityOfServiceLevel qualityOfServiceLevel);
    }

    internal class MqttClient : IMqttClient
    {
        public event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        private TcpClient tcp;
        private Stream stream;
        private Timer keepAlive;
        private readonly object writeLock = new object();
        private int packetId;

        public Task ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken)
        {
            // The token only keeps Task.Run from starting; unlike MQTTnet, it does not abort a
            // connect that is already under way.
            return Task.Run(() =>
            {
                tcp = new TcpClient(options.Server, options.Port);
                stream = tcp.GetStream();
                int keepAliveSeconds = (int)options.KeepAlivePeriod.TotalSeconds;
                List<byte> body = new List<byte>();
                body.AddRange(Utf8("MQTT"));
                body.Add(4);                                    // protocol level 3.1.1
                body.Add(0x02);                                 // clean session
                body.Add((byte)(keepAliveSeconds >> 8));
                body.Add((byte)keepAliveSeconds);
                body.AddRange(Utf8(options.ClientId));
                Send(0x10, body);

                byte[] ack = ReadPacket(out byte type);
                if (type >> 4 != 2 || ack.Length < 2 || ack[1] != 0)
                {
                    tcp.Close();
                    // MQTTnet throws MqttConnectingFailedException for a refused CONNACK; this
                    // stub throws IOException.
                    throw new IOException("MQTT connection refused" + (ack.Length > 1 ? ", return code " + ack[1] : ""));
                }
                keepAlive = new Timer(s => Ping(), null, keepAliveSeconds * 500, keepAliveSeconds * 500);
                new Thread(ReadLoop) { IsBackground = true }.Start();
                // The handler's Task is neither awaited nor observed here, unlike MQTTnet, which
                // awaits its event handlers.
                ConnectedAsync?.Invoke(new MqttClientConnectedEventArgs());
            }, cancellationToken);
        }

        public Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel)
        {
            List<byte> body = new List<byte>();
            int id = Interlocked.Increment(ref packetId) & 0xFFFF;
            body.Add((byte)(id >> 8));
            body.Add((byte)id);
            body.AddRange(Utf8(topic));
            body.Add((byte)qualityOfServiceLevel);
            Send(0x82, body);
            // This returns as soon as SUBSCRIBE is written, and ReadLoop discards the SUBACK;
            // MQTTnet's SubscribeAsync completes only when the broker's SUBACK arrives.
            return Task.CompletedTask;
        }

        public Task PublishStringAsync(string topic, string payload, MqttQualityOfServiceLevel qualityOfServiceLevel)
        {
            List<byte> body = new List<byte>(Utf8(topic));
            body.AddRange(Encoding.UTF8.GetBytes(payload ?? string.Empty));
            // The QoS argument is ignored and the header always marks QoS 0, whereas MQTTnet
            // publishes at the level asked.
            Send(0x30, body);
            return Task.CompletedTask;
        }

        private void Ping()
        {
            try
            {
                Send(0xC0, new List<byte>());
            }
            catch (Exception)
            {
            }
        }

        private static byte[] Utf8(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            byte[] result = new byte[bytes.Length + 2];
            result[0] = (byte)(bytes.Length >> 8);
            result[1] = (byte)bytes.Length;
            Array.Copy(bytes, 0, result, 2, bytes.Length);
            return result;
        }

        private void Send(byte header, List<byte> body)
        {
            List<byte> packet = new List<byte> { header };
            int length = body.Count;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.Add(length > 0 ? (byte)(digit | 0x80) : digit);
            }
            while (length > 0);
            packet.AddRange(body);
            lock (writeLock)
            {
                if (stream == null)
                {
                    throw new IOException("MQTT client is not connected");
                }
                stream.Write(packet.ToArray(), 0, packet.Count);
            }
        }

        private byte[] ReadPacket(out byte type)
        {
            int first = stream.ReadByte();
            if (first < 0)
            {
                throw new EndOfStreamException();
            }
            type = (byte)first;
            int length = 0, multiplier = 1, digit;
            do
            {
                digit = stream.ReadByte();
                if (digit < 0)
                {
                    throw new EndOfStreamException();
                }
                length += (digit & 0x7F) * multiplier;
                multiplier *= 128;
            }
            while ((digit & 0x80) != 0);
            byte[] body = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = stream.Read(body, read, length - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return body;
        }

        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    byte[] body = ReadPacket(out byte type);
                    // Only PUBLISH packets are handled, so PINGRESP never gets checked, and a
                    // broker that stops answering pings is noticed only when a read or write
                    // fails, unlike MQTTnet's keep-alive, which disconnects on a missed response.
                    if (type >> 4 == 3)
                    {
                        int topicLength = body[0] << 8 | body[1];
                        byte[] payload = new byte[body.Length - 2 - topicLength];
                        Array.Copy(body, 2 + topicLength, payload, 0, payload.Length);
                        MqttApplicationMessage message = new MqttApplicationMessage { PayloadSegment = payload };
                        ApplicationMessageReceivedAsync?.Invoke(new MqttApplicationMessageReceivedEventArgs { ApplicationMessage = message });
                    }
                }
            }
            catch (Exception)
            {
            }
            keepAlive.Dispose();
            lock (writeLock)
            {
                stream = null;
            }
            tcp.Close();
            DisconnectedAsync?.Invoke(new MqttClientDisconnectedEventArgs());
        }
    }
}
