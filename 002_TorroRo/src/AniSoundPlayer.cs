/*
 * Unity component with a public sound-play method taking a name; the method body does nothing.
 */
using UnityEngine;

namespace TorroRo{
[AddComponentMenu("category_LW/Animation/AniSoundPlayer")]
public class AniSoundPlayer : MonoBehaviour {

	public void soundPlayer(string playSoundName){
		
	}
}
}
