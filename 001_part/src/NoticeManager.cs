/*
 * Connects once to an MQTT broker and keeps a shared static list of notice texts for display.
 * Start polls MQTTRecv every second. Nothing happens until init() sets the static flag and
 * UserData.UserSaveData exists. The client then connects with the user's Id, subscribes to topic,
 * creates listMqttMsg, fills it from the notice sheet and stops polling. Incoming messages are
 * appended, with the list capped at 50 entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;




public class NoticeManager : MonoBehaviour {
	static MqttClient mqtt_client;
	public static List<string> listMqttMsg;
	int nCountedIndex = 0;


	/// <summary>
	/// 구독채널이다
	/// </summary>
	private static string topic ="/";

	private static bool isInit = false;
	public static bool IsInit
	{
		get
		{
			return isInit;
		}
	}

	public static void init()
	{
		isInit = true;
	}

	void Start () {
		SI_Mgr.SystemLog("Start NoticeManager");
		InvokeRepeating("MQTTRecv", 0f, 1f);
	}

	void setNoticeMessage()
	{

		long time = SelsaTra.getNowTimeYYMMDD();

		int nCnt = AutoXmlParser.Instance.getSheetAttributeList("notice", "index").Count;
		// Assumes the notice rows are indexed 1 to count. A row is kept when the current value
		// lies within iopentime and iclosetime, with both ends inclusive.
		for(int idx = 1; idx <= nCnt; idx++)
		{
			string iopentime = AutoXmlParser.Instance.getAttributeFind("notice", "index", idx.ToString(), "iopentime");
			string iclosetime = AutoXmlParser.Instance.getAttributeFind("notice", "index", idx.ToString(), "iclosetime");
			
			if(time >= long.Parse(iopentime) && time <= long.Parse(iclosetime))
			{
				string noticetitle = AutoXmlParser.Instance.getAttributeFind("notice", "index", idx.ToString(), "noticetitle");
				listMqttMsg.Add(noticetitle);
			}
		}
	}

	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}

	/// <summary>
	/// MQTT SEND
	/// </summary>
	/// <param name="strMsg">String message.</param>
	public static void MQTTSend(string strMsg)
	{
		// Does nothing until MQTTRecv has created the client.
		if(mqtt_client != null)
			mqtt_client.Publish(topic, System.Text.Encoding.UTF8.GetBytes(strMsg), MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE, false);
	}


	void MQTTRecv()
	{
		if (isInit == false) return;

		if (null == mqtt_client && null != UserData.UserSaveData)
		{
			mqtt_client = new MqttClient(Settings.Instance.MqttHost, Settings.Instance.MqttPort, false, null );
			mqtt_client.Connect(UserData.UserSaveData.Id);
			
			byte[] qosLevel = {MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE}; 
				
			mqtt_client.MqttMsgPublishReceived += client_MqttMsgPublishReceived;
			mqtt_client.Subscribe(new string[] { topic }, qosLevel);

			// Created before setNoticeMessage, because that method adds to the list.
			listMqttMsg = new List<string>();

			setNoticeMessage();
			CancelInvoke("MQTTRecv");
		}


		
	}
	
	private void client_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
	{
		string msg = System.Text.Encoding.UTF8.GetString(e.Message);
		listMqttMsg.Add(msg);

		// The cap drops the oldest entry: adding the 51st message removes index 0, leaving 50.
		if(listMqttMsg.Count > 50)
		{
			listMqttMsg.RemoveAt(0);
		}
	}
	
}
