using UnityEngine;

// 조화집 팝업이 보일 때 나타나는 팝업 중
// 닫기, 다시 조합하는 버튼을 활성화한다.
public class MixResult : MonoBehaviour {
	/// <summary>
	/// The close and repeat buttons show and hide with this popup. Both children must exist, or
	/// FindChild returns null and throws.
	/// </summary>
	private void OnEnable () {
		this.transform.FindChild("CloseMixResult").gameObject.SetActive(true);
		this.transform.FindChild("RepeatMixResult").gameObject.SetActive(true);
	}
	
	private void OnDisable () {
		this.transform.FindChild("CloseMixResult").gameObject.SetActive(false);
		this.transform.FindChild("RepeatMixResult").gameObject.SetActive(false);
	}
}
