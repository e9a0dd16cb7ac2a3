/*
 * Spawns a "PublicLabel" from the pool, places it under the camera's parent at a viewport position
 * of that camera, and sets its text by message. The five-argument form also starts a fade-and-move
 * toward a second viewport position over moveTime and returns null. The three-argument form starts
 * no movement and returns the spawned label object.
 */
using UnityEngine;
using PathologicalGames;

public class PublicUILabelView : MonoBehaviour
{
	public PublicUILabelView()
	{
		
	}
	
	public static GameObject publicLabelView(string labelText, Camera viewCamera, Vector2 labelPos, Vector2 movePos, float moveTime)
	{
		Transform publicLabel = PoolManager.Pools["PoolManager"].Spawn("PublicLabel");
	
		publicLabel.parent = viewCamera.transform.parent;
		// Viewport coordinates run from 0 to 1 across the camera view, so (0.5, 0.5) puts the
		// label at screen centre; a z of 0 places it at the camera's depth.
		publicLabel.position = viewCamera.ViewportToWorldPoint(new Vector3(labelPos.x, labelPos.y, 0.0f));
		publicLabel.localEulerAngles = Vector3.zero;
		publicLabel.localScale = Vector3.one;
		publicLabel.gameObject.SetActive(true);
		publicLabel.gameObject.layer = LayerMask.NameToLayer("UI");
	
		publicLabel.gameObject.SendMessage("setLabelText", labelText);
		publicLabel.gameObject.SendMessage("move", new PublicLabeMovelInfo(viewCamera.ViewportToWorldPoint(new Vector3(movePos.x, movePos.y, 0.0f)), moveTime));
	
		return null;
	}
	
	public static GameObject publicLabelView(string labelText, Camera viewCamera, Vector2 labelPos)
	{
		Transform publicLabel = PoolManager.Pools["PoolManager"].Spawn("PublicLabel");
	
		publicLabel.parent = viewCamera.transform.parent;
		publicLabel.position = viewCamera.ViewportToWorldPoint(new Vector3(labelPos.x, labelPos.y, 0.0f));
		publicLabel.localEulerAngles = Vector3.zero;
		publicLabel.localScale = Vector3.one;
		publicLabel.gameObject.SetActive(true);
		publicLabel.gameObject.layer = LayerMask.NameToLayer("UI");
	
		publicLabel.gameObject.SendMessage("setLabelText", labelText);
		
		return publicLabel.gameObject;
	}	
}
