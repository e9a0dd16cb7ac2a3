// Stands in for uPLibrary.Networking.M2Mqtt.MqttClient: a synchronous MQTT client handing on to MQTTnet.
using System;
using System.Buffers;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        private readonly string host;
        private readonly int port;
        private readonly IMqttClient client = new MqttClientFactory().CreateMqttClient();

        public event EventHandler<MqttMsgPublishEventArgs> MqttMsgPublishReceived;

        /// <summary>
        /// secure and caCert are ignored, so the connection is always plain TCP, unlike M2Mqtt,
        /// which uses TLS when secure is true.
        /// </summary>
        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert)
        {
            host = brokerHostName;
            port = brokerPort;
            // 받은 메시지는 엔진의 메인 루프에서 게임의 핸들러로 넘긴다
            client.ApplicationMessageReceivedAsync += e =>
            {
                MqttMsgPublishEventArgs args = new MqttMsgPublishEventArgs(e.ApplicationMessage.Payload.ToArray());
                UnityEngine.Engine.Post(() =>
                {
                    // M2Mqtt itself raises this event on its own dispatch thread, not on the
                    // game's loop.
                    if (MqttMsgPublishReceived != null)
                    {
                        MqttMsgPublishReceived(this, args);
                    }
                });
                return Task.CompletedTask;
            };
        }

        public void Connect(string clientId)
        {
            client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer(host, port).WithClientId(clientId).Build()).GetAwaiter().GetResult();
        }

        public void Subscribe(string[] topics, byte[] qosLevels)
        {
            MqttClientSubscribeOptionsBuilder options = new MqttClientSubscribeOptionsBuilder();
            for (int i = 0; i < topics.Length; i++)
            {
                options.WithTopicFilter(topics[i], (MqttQualityOfServiceLevel)qosLevels[i]);
            }
            client.SubscribeAsync(options.Build()).GetAwaiter().GetResult();
        }

        public void Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            client.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(message)
                .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qosLevel).WithRetainFlag(retain).Build()).GetAwaiter().GetResult();
        }
    }
}
