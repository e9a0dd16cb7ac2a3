/*
 * Applies one sheet buff to a random subset of the given targets. Each target is tested on its
 * own, and a target whose test passes gets the effect stored under the buff's unique effect ID and
 * is told to refresh. buffEnd removes that ID from every stored target, refreshes them and drops
 * all references.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Buff {

	private BuffInfo buffInfo;	
	
	private List<SevenBehaviourScript> buffEffectTarget;
		
	public Buff (string buffindex, List<SevenBehaviourScript> targets) {
		buffInfo = new BuffInfo (buffindex);
		buffEffectTarget = new List<SevenBehaviourScript> ();
		for(int i=0;i<targets.Count;i++){
			// A new random value per target, e.g. rate 0.3 picks about 30% of targets and rate 1
			// picks all.
			if(buffInfo.Effectrate >= UnityEngine.Random.value){
				buffEffectTarget.Add(targets[i]);
				buffAdd(targets[i]);
			}
		}
	}
	
	public void buffAdd(SevenBehaviourScript target){
		try {
			if(target.buffEffectDic.ContainsKey(buffInfo.EffectID)){
				target.buffEffectDic[buffInfo.EffectID] = buffInfo.Effect;
			} else {
				target.buffEffectDic.Add (buffInfo.EffectID, buffInfo.Effect);
				target.buffKeyList.Add(buffInfo.EffectID);
			}
			target.buffEffectUpdate (null);
		} catch (Exception) {
			if(target.buffEffectDic == null){
				return;
			}
			if(target.buffEffectDic.ContainsKey(buffInfo.EffectID)){
				target.buffEffectDic.Remove(buffInfo.EffectID);
			}
		}
	}
	
	public void buffEnd(){
		try{
			for (int i=0; i<buffEffectTarget.Count; i++) {
				buffEffectTarget [i].buffEffectDic.Remove (buffInfo.EffectID);
				buffEffectTarget [i].buffKeyList.Remove (buffInfo.EffectID);
				buffEffectTarget[i].buffEffectUpdate(null);
			}
			buffEffectTarget.Clear ();
			buffEffectTarget = null;
			buffInfo = null;
		} catch (Exception){
		}
	}
	
	public BuffInfo BuffInfo
	{
		get{return buffInfo;}
	}
	
	public List<SevenBehaviourScript> BuffEffectTarget
	{
		get { return buffEffectTarget; }
	}
}
