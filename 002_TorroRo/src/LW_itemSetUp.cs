/*
 * On enable, attaches item prefabs from ItemGOManager under up to two parent transforms, choosing
 * them from the object's six-character name. The third character gives a 1-based class and the
 * sixth a level, and both are passed to LW_itemSelectData.getItemName. Otherwise an empty name
 * selects a default key derived from the object's own number. On disable, the first child under
 * each parent is destroyed.
 */
using UnityEngine;
namespace TorroRo{
public class LW_itemSetUp : MonoBehaviour {
	
	public Transform item1_parent;
	public Transform item2_parent;
	
	void OnEnable(){
		if(this.name.Replace("(Clone)","").Length == 6 && LW_itemSelectData.my != null && this.name[2] != '0'){
		// For the name "031204", the class index is 1−1=0 and the level is 4.
		itemSet(LW_itemSelectData.my.getItemName(int.Parse(this.name[2].ToString()) -1,int.Parse(gameObject.name[5].ToString())));
		}else{
			itemSet("");
		}
	}
	
	void OnDisable(){
		if(item1_parent != null){
		// item2_parent is only cleared when item1_parent is assigned.
		if(item1_parent.childCount > 0)Destroy(item1_parent.GetChild(0).gameObject);
		
			if(item2_parent != null){
		if(item2_parent.childCount > 0)Destroy(item2_parent.GetChild(0).gameObject);
			}
		}
	}
	
	//직업번호인덱심어줌
	public void itemSet(string itemName){
		char job = gameObject.name[2];
		
		if(item1_parent != null){
			// An empty name builds the key from the object's number plus 10000, padded to six
			// digits, so "031204" gives "041204". The key must exist in itemDic.
			Transform newItem = ((GameObject)Instantiate(ItemGOManager.my.itemDic[itemName == "" ? (int.Parse(gameObject.name.Replace("(Clone)","")) + 10000).ToString("000000") : itemName])).transform;
			newItem.parent = item1_parent;
			newItem.localPosition = Vector3.zero;
			newItem.localEulerAngles = Vector3.zero;
			newItem.localScale = Vector3.one;
		}
		
		// Class '1' also gets a second item. Its key is the item number plus 4000, so "041204"
		// becomes "045204"; with an empty name, "0" plus (31204+14000) gives the same "045204".
		if(job == '1' && item2_parent != null){
			Transform newItem = ((GameObject)Instantiate(ItemGOManager.my.itemDic[itemName == "" ? "0" + (int.Parse(gameObject.name.Replace("(Clone)","")) + 14000).ToString() : (int.Parse (itemName) + 4000).ToString("000000")])).transform;
			newItem.parent = item2_parent;
			newItem.localPosition = Vector3.zero;
			newItem.localEulerAngles = Vector3.zero;
			// Scaling by −1 on all axes mirrors the second item.
			newItem.localScale = Vector3.one * -1;
		}
		
	}
}
}
