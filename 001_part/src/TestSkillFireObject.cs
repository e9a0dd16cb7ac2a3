/*
 * Logs a line when it receives the fireObjectEnd message.
 */
using UnityEngine;
using TorroRo;

public class TestSkillFireObject : MonoBehaviour
{
	void fireObjectEnd()
    {
        Debug.Log("addObjectEnd");
    }
}
