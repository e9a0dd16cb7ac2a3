/*
 * Records screenshots by key: 'a' captures every frame, 'b' captures every ftime seconds, and 'c'
 * stops. Files are named fileName + counter + fileName2, at superSize scale.
 */
using UnityEngine;
using System.Collections;

namespace TorroRo
{
	[AddComponentMenu("category_LW/LWCaptureScreenshot_Camara")]
	public class LWCaptureScreenshot_Camara : MonoBehaviour {
		public string fileName = "";
		public string fileName2 = ".png";
		public int superSize  = 1;
		
		private int i;
		private float nextTime;
		public float ftime;
		
		private enum capturemode{
			no,frame,n
		};
		private capturemode mode;
				
		void Start()
		{
			i = 0;
			// An ftime of 0 becomes 1 second.
			if( ftime == 0.0f )
				ftime = 1.0f;
			
			mode = capturemode.no;
			
			StartCoroutine("update");
		}
		
		IEnumerator update()
		{
			if(Input.GetKeyDown("a"))
			{
				mode = capturemode.frame;
			}else if(Input.GetKeyDown("b")){
				mode = capturemode.n;
				nextTime = Time.time + ftime;
			}else if(Input.GetKeyDown("c")){
				mode = capturemode.no;
			}
			
			if( mode == capturemode.frame )
			{
				Application.CaptureScreenshot(fileName+i.ToString()+fileName2,superSize);
				i++;
			}else if( mode == capturemode.n && Time.time >= nextTime ){
				nextTime = Time.time + ftime;
				Application.CaptureScreenshot(fileName+i.ToString()+fileName2,superSize);
				i++;
			}
			
			yield return null;
			// Runs once a frame by starting itself again after each yield.
			StartCoroutine("update");
		}
			

	}
}
