/*
 * Holds the world-space target position and duration that PublicUILabelView sends to a label's
 * move method through SendMessage.
 */
using UnityEngine;

public class PublicLabeMovelInfo
{
	private Vector3 movePoint;
	private float moveTime;
	
	public PublicLabeMovelInfo (Vector3 movePoint, float moveTime)
	{
		this.movePoint = movePoint;
		this.moveTime = moveTime;
	}
	
	public Vector3 MovePoint {
		get {
			return movePoint;
		}
		
		set {
			movePoint = value;
		}
	}	
	
	public float MoveTime {
		get {
			return this.moveTime;
		}
		set {
			this.moveTime = value;
		}
	}
}
