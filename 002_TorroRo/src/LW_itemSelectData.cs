/*
 * Holds one selected item name for each of four classes, plus per class a table of limitItem
 * entries keyed by level. setItemName and setLimitItem fill the data. getItemName with a character
 * level returns the selection, or a lower entry's name when the matched entry's LimitLevel exceeds
 * the character level.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
public class LW_itemSelectData : MonoBehaviour {
	
	public static LW_itemSelectData my;
	string[] item;
	List<Dictionary<int,limitItem>> limitItemList;
	void Awake(){
		my = this;
		item = new string[4];
		limitItemList = new List<Dictionary<int, limitItem>>();
		// One table per class, matching the four item slots, so classIndex must be 0–3.
		for(int i = 0; i < 4;i++)limitItemList.Add(new Dictionary<int, limitItem>());
	}
	
	public limitItem getLimitItem(int classIndex,int itemLevel){
		Dictionary<int,limitItem> limitDivList = limitItemList[classIndex] as Dictionary<int, limitItem>;
		
		// A level that was never set throws KeyNotFoundException.
		return limitDivList[itemLevel];
	}
	public void setLimitItem(int classIndex,int itemLevel,string itemName){
		// Setting the same level twice for a class throws.
		limitItemList[classIndex].Add(itemLevel,new limitItem(itemLevel,itemName));
	}
	
	public string getItemName(int classIndex){
		return item[classIndex];
	}
	
	public string getItemName(int classIndex,int curCharLevel){
		Dictionary<int,limitItem> limitDivList = limitItemList[classIndex] as Dictionary<int, limitItem>;
		limitItem mLimitItem = null;
		// Reads keys 1 to Count−1, so the keys must run contiguously from 1. The selection and the
		// entry names must parse as integers. The first entry whose number is below the
		// selection's number is matched.
		for(int i = 1; i < limitDivList.Count; i++){
			if(int.Parse(item[classIndex]) > int.Parse(limitDivList[i].Name)){
				mLimitItem = limitDivList[i] as limitItem;
				break;
			}
		}
		if(mLimitItem == null)return item[classIndex];
		else if(mLimitItem.LimitLevel <= curCharLevel)return item[classIndex];
		else{
			// Steps one level below the matched LimitLevel, with a floor of 1, and returns that
			// entry's name.
			int divLimit = mLimitItem.LimitLevel - 1;
			if(divLimit < 1)divLimit = 1;
			
			return limitDivList[divLimit].Name;
		}
	}
	
	public void setItemName(int classIndex,string itemName){
		item[classIndex] = itemName;
	}
	public int getItemCount(){
		return item.Length;
	}
}
}
