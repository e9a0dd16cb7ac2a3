/*
 * Holds identity and timing for one applied buff. It reads level, rate and duration from the
 * buffextrardinary sheet by index, builds the BuffEffect, stamps the start time in ticks, and from
 * that derives the end time and an effect ID.
 */
using UnityEngine;
using System;
using System.Text;

public class BuffInfo {
	
	private string buffIndex;
	
	private int lv;
	
	private string effectID;
		
	private BuffEffect effect;
		
	private float effectrate;
		
	private long startTime;
	
	private long nextEffectTime;
	
	private long endTime;
	
	public long NextEffectTime {
		get {
			return nextEffectTime;
		}
		set {
			nextEffectTime = value;
		}
	}

	public BuffEffect Effect{
		get { return effect; }
	}

	public string EffectID {
		get {
			return effectID;
		}
	}

	public long StartTime {
		get {
			return startTime;
		}
	}

	public string BuffIndex {
		get {
			return buffIndex;
		}
	}

	public int Lv {
		get {
			return lv;
		}
	}

	public float Effectrate {
		get {
			return effectrate;
		}
	}

	public long EndTime {
		get {
			return endTime;
		}
	}

	public BuffInfo(string buffindex){
		buffIndex = buffindex;
		lv = int.Parse(AutoXmlParser.Instance.getAttributeFind("buffextrardinary","iindex",buffindex,"ilv"));
		effect = new BuffEffect(buffindex);
		effectrate = float.Parse(AutoXmlParser.Instance.getAttributeFind("buffextrardinary","iindex",buffindex,"prate"));
		startTime = DateTime.Now.Ticks;
		// itime is in seconds and a tick is 100 ns, so e.g. itime 5 adds 50,000,000 ticks.
		endTime = startTime + (long.Parse(AutoXmlParser.Instance.getAttributeFind("buffextrardinary","iindex",buffindex,"itime")) * 10000000L);
		StringBuilder sb = new StringBuilder ();
		sb.Append (buffindex);
		sb.Append ("_");
		// The start ticks make two applications of the same index get separate keys on a target,
		// unless they start in the same tick.
		sb.Append (startTime.ToString ());
		effectID = sb.ToString ();
	}
}
