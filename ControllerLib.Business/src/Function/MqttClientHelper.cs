/*
 * Wraps an MQTTnet client: the constructor builds the connection options and hooks its events,
 * Start connects in the background, and each successful connection subscribes to the one topic
 * given at construction. Incoming payloads are passed on as strings through MessageReceived.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Protocol;

namespace ControllerLib.Business.Function
{
    /// <summary>
    /// MQTT 客户端：连接后订阅一个主题，收到的消息以文本通知；发布文本
    /// </summary>
    public class MqttClientHelper
    {
        public event Action Connected;
        public event Action Disconnected;
        public event Action<string> MessageReceived;

        private readonly IMqttClient client = new MqttFactory().CreateMqttClient();
        private readonly MqttClientOptions options;

        public MqttClientHelper(string server, int port, string clientId, string subscribeTopic)
        {
            options = new MqttClientOptionsBuilder().WithTcpServer(server, port).WithClientId(clientId).Build();
            client.ConnectedAsync += async e =>
            {
                // Subscribing in the connected handler repeats the subscription on every
                // connection, with QoS at most once.
                await client.SubscribeAsync(subscribeTopic, MqttQualityOfServiceLevel.AtMostOnce);
                Connected?.Invoke();
            };
            client.DisconnectedAsync += e =>
            {
                Disconnected?.Invoke();
                return Task.CompletedTask;
            };
            client.ApplicationMessageReceivedAsync += e =>
            {
                MessageReceived?.Invoke(e.ApplicationMessage.ConvertPayloadToString());
                return Task.CompletedTask;
            };
        }

        /// <summary>
        /// 在后台连接；连接失败时通知 Disconnected
        /// </summary>
        public void Start()
        {
            // Start returns at once; a faulted connection attempt is reported as Disconnected
            // rather than thrown.
            client.ConnectAsync(options, CancellationToken.None).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Disconnected?.Invoke();
                }
            });
        }

        public void Publish(string topic, string payload, MqttQualityOfServiceLevel qos)
        {
            // Wait blocks the caller until the send completes; a failure surfaces as an
            // AggregateException.
            client.PublishStringAsync(topic, payload, qos).Wait();
        }
    }
}
