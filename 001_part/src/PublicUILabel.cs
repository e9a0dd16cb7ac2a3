/*
 * Runs a pooled floating text label: text is set, then the object fades and slides toward a
 * target, and on arrival it returns itself to the pool. The private methods are reached by name
 * through SendMessage or iTween callbacks; iTween calls labelAlphaSet on every update and despawn
 * when the move completes.
 */
using UnityEngine;
using PathologicalGames;

public class PublicUILabel : MonoBehaviour
{
	private UILabel label;
	
	public PublicUILabel ()
	{
	}
		
	public UILabel Label {
		get {
			if (label == null) {
				label = transform.FindChild("Label").gameObject.GetComponent<UILabel>();
			}
			
			return label;
		}
	}
	
	private void setLabelText(string text)
	{
		Label.gameObject.SetActive(true);
		Label.text = text;
		Label.gameObject.layer = base.gameObject.layer;
		label.depth = 100000;
	}
	
	public void move(PublicLabeMovelInfo moveInfo)
	{
			iTween.ValueTo (
				gameObject,
				iTween.Hash (
					"from", 1.0f,
					"to", 0.0f,
					"time", moveInfo.MoveTime,
					"onupdate", "labelAlphaSet",
					"easetype", iTween.EaseType.easeOutQuad
				)
			);

			iTween.MoveTo (
				gameObject,
				iTween.Hash (
					"position", moveInfo.MovePoint,
					"time", moveInfo.MoveTime,
					"oncomplete", "despawn"
				)
			);
	}	
	
	private void labelAlphaSet(float alpha)
	{
		Label.alpha = alpha;
	}
	
	private void despawn()
	{
		// Tweens are stopped and alpha is reset to 1 before despawning, so a respawned label
		// starts fully opaque.
		base.transform.parent = PoolManager.Pools["PoolManager"].transform;
		iTween.Stop(base.gameObject);
		this.labelAlphaSet(1.0f);
		Label.gameObject.SetActive(false);	
		PoolManager.Pools["PoolManager"].Despawn(base.transform);
	}
}
