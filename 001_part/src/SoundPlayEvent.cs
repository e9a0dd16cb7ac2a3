/*
 * Forwards effect sound requests to SoundManager.my, dropping the medal sound unless the static
 * isMedal flag is true.
 */
using UnityEngine;

public class SoundPlayEvent : MonoBehaviour
{

	public static bool isMedal = false;
    public void effectSoundPlay(string soundName)
    {
		if(soundName.Equals("medal") && !isMedal) return;
        SoundManager.my.effectSoundPlay(soundName);
    }

    public void effectSoundDelayPlay(string soundName)
    {
		if(soundName.Equals("medal") && !isMedal) return;
        SoundManager.my.effectSoundDelayPlay(soundName);
    }
}
