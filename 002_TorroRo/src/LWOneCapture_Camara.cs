/*
 * Pressing 's' waits for the end of the frame, then saves one screenshot named by a counter and
 * logs a message in the editor. The update coroutine starts itself again every frame.
 */
using UnityEngine;
using System.Collections;

namespace TorroRo
{
	[AddComponentMenu("category_LW/LWOneCapture_Camara")]
	public class LWOneCapture_Camara : MonoBehaviour {
		public string fileName = "";
		public string fileName2 = ".png";
		public int superSize  = 1;
		
		private int i = 0;
		void Start()
		{
			StartCoroutine("update");
		}
		
		IEnumerator update()
		{
			if(Input.GetKeyDown("s"))
			{
				yield return new WaitForEndOfFrame();
				Application.CaptureScreenshot(fileName+i.ToString()+fileName2,superSize);
				if( Application.platform == RuntimePlatform.OSXEditor || 
						Application.platform == RuntimePlatform.WindowsEditor )
					Debug.Log("One Capture Complite");
				i++;
			}
			yield return null;
			StartCoroutine("update");
		}
	}
}
