using UnityEngine;
using System.Collections.Generic;

namespace TorroRo
{
    /// <summary>
    /// Process-wide holder for a string map and a bool map. Instance stays null until create is
    /// called.
    /// </summary>
    public class SevenDllTool
    {
        /// <summary>
        /// The instance.
        /// </summary>
        public static SevenDllTool Instance;

        /// <summary>
        /// The string dic.
        /// </summary>
        private Dictionary<string, string> stringDic;
        /// <summary>
        /// The flag dic.
        /// </summary>
        private Dictionary<string, bool> flagDic;

        /// <summary>
        /// Prevents a default instance of the <see cref="TorroRo.SevenDllTool"/> class from being created.
        /// </summary>
        private SevenDllTool()
        {

        }

        /// <summary>
        /// 생성
        /// </summary>
        public static void create()
        {
            // Calling again keeps the existing instance and all of its entries.
            if (Instance != null) return;

            Instance = new SevenDllTool();
            Instance.stringDic = new Dictionary<string, string>();
            Instance.flagDic = new Dictionary<string, bool>();
        }
        /// <summary>
        /// Sends the massage.
        /// </summary>
        /// <param name='go'>
        /// Go.
        /// </param>
        /// <param name='methodName'>
        /// Method name.
        /// </param>
        /// <param name='value'>
        /// Value.
        /// </param>
        public void sendMassage(GameObject go, string methodName, object value)
        {
            // With no options, SendMessage requires a receiver and reports an error if none
            // handles methodName.
            go.SendMessage(methodName, value);
        }
        /// <summary>
        /// Sends the massage.
        /// </summary>
        /// <param name='go'>
        /// Go.
        /// </param>
        /// <param name='methodName'>
        /// Method name.
        /// </param>
        public void sendMassage(GameObject go, string methodName)
        {
            go.SendMessage(methodName);
        }
        /// <summary>
        /// Gets the string dic.
        /// </summary>
        /// <returns>
        /// The string dic.
        /// </returns>
        /// <param name='stringkey'>
        /// Stringkey.
        /// </param>
        public string getStringDic(string stringkey)
        {
            // Throws KeyNotFoundException for an absent key, so check stringDicContainsKey first.
            return stringDic[stringkey];
        }

        /// <summary>
        /// Sets the stringt dic.
        /// </summary>
        /// <param name='stringKey'>
        /// String key.
        /// </param>
        /// <param name='stringValue'>
        /// String value.
        /// </param>
        public void setStringtDic(string stringKey, string stringValue)
        {
            // Add throws on an existing key; to overwrite, call stringDicRemove first.
            stringDic.Add(stringKey, stringValue);
        }

        /// <summary>
        /// Strings the dic contains key.
        /// </summary>
        /// <returns>
        /// The dic contains key.
        /// </returns>
        /// <param name='stringKey'>
        /// String key.
        /// </param>
        public bool stringDicContainsKey(string stringKey)
        {
            return stringDic.ContainsKey(stringKey);
        }

        /// <summary>
        /// Strings the dic remove.
        /// </summary>
        /// <param name='stringKey'>
        /// String key.
        /// </param>
        public void stringDicRemove(string stringKey)
        {
            // Removing a key that is absent does nothing.
            stringDic.Remove(stringKey);
        }

        /// <summary>
        /// Gets the flag dic.
        /// </summary>
        /// <returns>
        /// The flag dic.
        /// </returns>
        /// <param name='flagKey'>
        /// Flag key.
        /// </param>
        public bool getFlagDic(string flagKey)
        {
            // Throws KeyNotFoundException for an absent key, so check flagDicContainsKey first.
            return flagDic[flagKey];
        }

        /// <summary>
        /// Sets the flag key.
        /// </summary>
        /// <param name='flagKey'>
        /// Flag key.
        /// </param>
        /// <param name='value'>
        /// Value.
        /// </param>
        public void setFlagKey(string flagKey, bool value)
        {
            // Add throws on an existing key; to change a flag, call flagDicRevome first.
            flagDic.Add(flagKey, value);
        }

        /// <summary>
        /// Flags the dic contains key.
        /// </summary>
        /// <returns>
        /// The dic contains key.
        /// </returns>
        /// <param name='flagKey'>
        /// Flag key.
        /// </param>
        public bool flagDicContainsKey(string flagKey)
        {
            return flagDic.ContainsKey(flagKey);
        }

        /// <summary>
        /// Flags the dic revome.
        /// </summary>
        /// <param name='flagKey'>
        /// Flag key.
        /// </param>
        public void flagDicRevome(string flagKey)
        {
            flagDic.Remove(flagKey);
        }
    }
}
