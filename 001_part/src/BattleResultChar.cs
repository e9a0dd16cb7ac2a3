/*
 * Plays a result-screen character's animations: on start it moves the object to local position
 * (0.7, 0.7, 0.7), plays the appear clip forward, then queues victory or losing clips according to
 * BattleResult.My.Type. Clip keys are mapped to clip names through YMManager.my.aniDic. When a
 * KingdomCharacters component is present, each child of its animationgroup is animated instead of
 * this object's own Animation component.
 */
using UnityEngine;
using TorroRo;

public class BattleResultChar : MonoBehaviour {

	public bool isVictory;

	void Start () {
		transform.localPosition = Vector3.one * 0.7f;
		// Appear01 must be playing before the PlayQueued calls below, so the result clips wait and
		// start after it.
		appearAni(false);

		// Every type other than Victory takes the losing branch.
		if(BattleResult.My.Type == ResultType.Victory)
		{
			if(GetComponent<KingdomCharacters>() != null)
			{
				for(int i=0; i<GetComponent<KingdomCharacters>().animationgroup.childCount; i++)
					GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation.PlayQueued(YMManager.my.aniDic["Victory01"]);
			}
			else
				animation.PlayQueued(YMManager.my.aniDic["Victory01"]);
		}
		else
		{
			if(GetComponent<KingdomCharacters>() != null)
			{
				for(int i=0; i<GetComponent<KingdomCharacters>().animationgroup.childCount; i++)
				{
					// Lose01 is queued before Lose02 on each child, so they play in that order.
					GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation.PlayQueued(YMManager.my.aniDic["Lose01"]);
					GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation.PlayQueued(YMManager.my.aniDic["Lose02"]);
				}
			}
			else
			{			
				animation.PlayQueued(YMManager.my.aniDic["Lose01"]);
				animation.PlayQueued(YMManager.my.aniDic["Lose02"]);
			}
		}
	}

	void appearAni(bool isBack)
	{
		// Backward means the clip starts one second in and runs at speed -1; forward resets it to
		// 0 at speed 1.
		if(isBack)
		{
			if(GetComponent<KingdomCharacters>() != null)
			{
				for(int i=0; i<GetComponent<KingdomCharacters>().animationgroup.childCount; i++)
				{
					GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation[YMManager.my.aniDic["Appear01"]].time = 1f;
					GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation[YMManager.my.aniDic["Appear01"]].speed = -1;
				}
			}
			else
			{
				animation[YMManager.my.aniDic["Appear01"]].time = 1f;
				animation[YMManager.my.aniDic["Appear01"]].speed = -1;
			}
		}
		else
		{
			if(GetComponent<KingdomCharacters>() != null)
			{
				for(int i=0; i<GetComponent<KingdomCharacters>().animationgroup.childCount; i++)
				{
					GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation[YMManager.my.aniDic["Appear01"]].time = 0;
					GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation[YMManager.my.aniDic["Appear01"]].speed = 1;
				}
			}
			else
			{
				animation[YMManager.my.aniDic["Appear01"]].time = 0;
				animation[YMManager.my.aniDic["Appear01"]].speed = 1;
			}
		}

		// The KingdomCharacters path passes the raw key "Appear01", while the fallback plays the
		// name looked up in aniDic.
		if(GetComponent<KingdomCharacters>() != null)
			GetComponent<KingdomCharacters>().animationPlay("Appear01");
		else
			animation.Play(YMManager.my.aniDic["Appear01"]);
	}
}
