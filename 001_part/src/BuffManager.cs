/*
 * Keeps the running buffs and checks them every 0.1 seconds from a coroutine that restarts itself.
 * A buff with a positive increase rate fires at most once per second, and then each target gets a
 * random chance to receive the effect. Buffs past their end time are taken off the list and ended.
 * buffTimeStop halts the loop and clears the list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BuffManager : MonoBehaviour {
	
	private static BuffManager my;
		
	public static BuffManager My {
		get {
			if (my == null) {
				try {
					// If the lookup throws, My returns null and the next access tries again.
					my = GameObject.Find ("GameScene").transform.FindChild ("SingletonObject/BuffManager").gameObject.GetComponent<BuffManager>();
				} catch (Exception) { 
					my = null;
				}
			}
			return my;
		}
	}
	
	private List<Buff> buffList;
	
	void Start () {
		buffList = new List<Buff> ();
	}
	
	public void newBuffAdd(Buff newBuff){
		buffList.Add(newBuff);
	}
	
	public void buffTimeStart(){
		StartCoroutine ("buffTimer");
	}
	
	IEnumerator buffTimer(){
		yield return new WaitForSeconds (0.1f);
		List<Buff> endBuffList = new List<Buff> ();
		// NextEffectTime starts at 0, so a new buff fires on its first tick.
		long nextEffectTime = DateTime.Now.AddSeconds(1).Ticks;
		long nowTime = DateTime.Now.Ticks;
		
		for(int i=0;i<buffList.Count;i++){
			if(buffList[i].BuffInfo.Effect.EffectIncreaseRate > 0 && buffList[i].BuffInfo.NextEffectTime < nowTime){
				buffList[i].BuffInfo.NextEffectTime = nextEffectTime;
				for(int j=0;j<buffList[i].BuffEffectTarget.Count;j++){
					if(buffList[i].BuffInfo.Effect.EffectIncreaseRate > UnityEngine.Random.value){
						buffList[i].BuffEffectTarget[j].buffEffectUpdate(buffList[i].BuffInfo.Effect);						
					}
				}
			}
		}
		
		for(int i=0;i<buffList.Count;i++){
			if(DateTime.Now.Ticks >= buffList[i].BuffInfo.EndTime){
				endBuffList.Add(buffList[i]);
			}
		}
		
		// Ended buffs are collected first and removed here so the list is not changed while it is
		// being indexed.
		for(int i=0;i<endBuffList.Count;i++){
			buffList.Remove(endBuffList[i]);
			endBuffList[i].buffEnd();
		}
		StartCoroutine ("buffTimer");
	}
	
	public void buffTimeStop(){
		StopCoroutine ("buffTimer");
		if (buffList.Count > 0) {
			buffList.Clear();
		}
	}
}
