// Stands in for the MQTT broker that the game's server runs: MQTTnet's server on 127.0.0.1.
using System.Net;
using MQTTnet.Server;

public static class MqttBroker
{
    private static MqttServer server;

    public static void Start(int port)
    {
        lock (typeof(MqttBroker))
        {
            if (server != null)
            {
                return;
            }
            MqttServerOptions options = new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointBoundIPV6Address(IPAddress.IPv6Loopback).WithDefaultEndpointPort(port).Build();
            server = new MqttServerFactory().CreateMqttServer(options);
            server.StartAsync().GetAwaiter().GetResult();
        }
    }
}
