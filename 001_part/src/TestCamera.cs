/*
 * Camera half of a test loop with TestChar. look moves the camera toward the arriving character
 * and, 2.5 seconds later, starts its second walk. The end of that walk calls stageReStart, which
 * resets both and walks again. The OnGUI buttons pick how look frames the character.
 */
using UnityEngine;
using System.Collections;

public class TestCamera : MonoBehaviour
{
    public enum CameraState
    {
        forward = 0,
        right = 1
    }

    CameraState cameraState;
    Vector3 startPos;

    float widthSize;
    float heightSize;

	void Start()
    {
        startPos = transform.localPosition;
        widthSize = Screen.width;
        heightSize = Screen.height;
	}

    public IEnumerator look(Transform targetTra)
    {
        yield return null;
        
        if (cameraState == CameraState.forward)
        {
            // Forward mode moves 10 units along the camera's own forward while turning to the
            // spine bone over 1.5 seconds.
            iTween.MoveTo(gameObject, iTween.Hash("looktime", 0.03f, "position", transform.localPosition + transform.forward * 10, "time", 1.5, "looktarget", targetTra.FindChild("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1")));
        }
        else
        {
            // Right mode moves to 5 units in front of the character and 0.5 up.
            iTween.MoveTo(gameObject, iTween.Hash("looktime", 0.03f, "position", targetTra.position + (targetTra.forward * 5) + (targetTra.up * 0.5f), "time", 1.5, "looktarget", targetTra.FindChild("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1")));
        }
        yield return new WaitForSeconds(2.5f);
        targetTra.gameObject.GetComponent<TestChar>().StartCoroutine("move2");
    }

    public void stageReStart()
    {
        GameObject p = GameObject.Find("Player");

        p.GetComponent<TestChar>().setStartPos();
        transform.localPosition = startPos;
        transform.localEulerAngles = new Vector3(20, 0, 0);
        GameObject.Find("BattleMapRoot").transform.FindChild("MapTexture").gameObject.SetActive(true);

        p.GetComponent<TestChar>().StartCoroutine("move");

    }

    void OnGUI()
    {
        // Buttons are an eighth of the width and a tenth of the height captured at Start; at
        // 1280x720 each is 160x72, and the second sits at y 72.
        if (GUI.Button(new Rect(0, 0, widthSize / 8, heightSize / 10), "forward"))
        {
            cameraState = CameraState.forward;
        }
        else if (GUI.Button(new Rect(0, heightSize / 10, widthSize / 8, heightSize / 10), "right"))
        {
            cameraState = CameraState.right;
        }
    }
}
