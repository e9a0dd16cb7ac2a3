/*
 * On enable, sets this object's UILabel to the summoner name of the altar's MyFollower1 (index 2)
 * or MyFollower2 (index 3).
 */
using UnityEngine;

public class AltarSummonerName : MonoBehaviour {
	public int m_nNameIndex;
	
	void OnEnable()
	{
		HeroAltar heroAltar = GameObject.Find("HeroAltar").GetComponent<HeroAltar>();
		switch(m_nNameIndex)
		{
		case 2:
			GetComponent<UILabel>().text = heroAltar.MyFollower1.strSummonerName;
			break;
		case 3:
			GetComponent<UILabel>().text = heroAltar.MyFollower2.strSummonerName;
			break;
		}
	}
}
