using UnityEngine;

namespace TorroRo {
[AddComponentMenu("category_LW/SpermWars3/filterGo")]
/// <summary>
/// 필터에 관한 컴포넌트.
/// </summary>
public class GameFilter : MonoBehaviour {
	public static GameFilter filter;
	
	/// <summary>
	/// 시작 작업.
	/// </summary>
	void Start () {
		filter = this;
		this.transform.FindChild("Back Filter").localScale = new Vector3(200,0,100);
		GameSkillcComponent.skillFoucsGO = null;
		// The static reference is set first, so callers can still reach this object after it hides
		// itself.
		gameObject.SetActive(false);
	}
}

}
