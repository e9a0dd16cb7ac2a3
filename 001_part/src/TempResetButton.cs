/*
 * Resets the stage by sending disable to each active SevenBehaviourScript, clearing character
 * units, hiding the Start UI object and reloading the Temp scene.
 */
using UnityEngine;
using TorroRo;

public class TempResetButton : MonoBehaviour
{
	public void StageReset()
    {
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (!SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                continue;
            SevenBehaviourScript.sevenScriptList[i].SendMessage("disable");
        }

        CharUnit.charUnitClear();
        GameObject.Find("GameScene").transform.FindChild("UI Root/UI Camera/Start").gameObject.SetActive(false);
        Application.LoadLevel("Temp");
	}
}
