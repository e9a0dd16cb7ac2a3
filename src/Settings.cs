/*
 * Lazily created single instance naming the game server and MQTT broker; environment variables,
 * when set, replace the host and port defaults.
 */
using UnityEngine;

// 서버 주소 설정: 이 기기(127.0.0.1)의 게임 서버와 MQTT 브로커를 가리킨다
public class Settings
{
    private static Settings _instance;
    public static Settings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Settings();
            }
            return _instance;
        }
    }

    public string Host = System.Environment.GetEnvironmentVariable("GAME_HOST") ?? "http://127.0.0.1:18480/";
    public string MqttHost = "127.0.0.1";
    /// <summary>
    /// A GAME_MQTT_PORT that is not an integer makes int.Parse throw while the instance is built.
    /// </summary>
    public int MqttPort = int.Parse(System.Environment.GetEnvironmentVariable("GAME_MQTT_PORT") ?? "18483");
}
