/*
 * A plain data holder for one mail entry, with no behavior of its own. Each of its nine private
 * fields is exposed through a get/set property that stores and returns the value unchanged. No
 * setter validates or converts its input, so any value, including null strings, is kept as given.
 */
using UnityEngine;
using System;


public class MailPartsInfo
{
	private string _strM_Key;
	private string _strKey;
	private int _nType;
	private string _strSubject;
	private string _strContent;
	private int _nReceiveType;
	private int _nReceiveIndex;
	private int _nReceiveCount;
	/// <summary>
	/// Stored as a raw long; nothing here converts it to a date or checks its unit.
	/// </summary>
	private long _lRegDate;

	public string M_Key{ set 	{ _strM_Key = value; } get	{ return _strM_Key; }}
	public string Key{ set 		{ _strKey = value; } get	{ return _strKey; }}
	public int Type{ set 		{ _nType = value; } get		{ return _nType; }}
	public string Subject{ set 	{ _strSubject = value; } get{ return _strSubject; }}
	public string Content{ set 	{ _strContent = value; } get{ return _strContent; }}
	public int ReceiveType{ set { _nReceiveType = value; } get { return _nReceiveType; }}
	public int ReceiveIndex{ set { _nReceiveIndex = value; } get { return _nReceiveIndex; }}
	public int ReceiveCount{ set { _nReceiveCount = value; } get { return _nReceiveCount; }}
	public long RegDate{ set 	{ _lRegDate = value; } get	{ return _lRegDate; }}
}
