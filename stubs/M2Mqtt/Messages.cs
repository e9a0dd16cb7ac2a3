// Stands in for uPLibrary.Networking.M2Mqtt.Messages: the QoS constant and the received-message arguments.
namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public abstract class MqttMsgBase
    {
        public const byte QOS_LEVEL_AT_LEAST_ONCE = 0x01;
    }

    public class MqttMsgPublishEventArgs : System.EventArgs
    {
        public byte[] Message { get; private set; }

        public MqttMsgPublishEventArgs(byte[] message)
        {
            Message = message;
        }
    }
}
