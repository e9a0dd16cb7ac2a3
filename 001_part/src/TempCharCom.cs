/*
 * Receives messages that drive the camera, game speed and range skill projectiles. Camera calls go
 * to CameraTween.My and are skipped when it is absent. Projectiles are copies of testRangeObject,
 * tweened from this object to target over their SkillObjectSupport Time.
 */
using UnityEngine;
using TorroRo;

public class TempCharCom : MonoBehaviour
{
    void messageCameraShake(ShakeLevel shakelevel)
    {
        CameraTween ct = CameraTween.My;
        if (ct != null)
            ct.shake(gameObject, shakelevel);
    }

    void messageCameraMove(cameraMoveInfo moveInfo)
    {
        CameraTween ct = CameraTween.My;
        if (ct != null)
            ct.move(gameObject, moveInfo);
    }

    /// <summary>
    /// Sets the global time scale, so it affects every object; a value of 0 pauses time-based
    /// motion.
    /// </summary>
    void messageSpeedControl(float ff)
    {
        Time.timeScale = ff;
    }

    void messageCameraReset()
    {
        CameraTween ct = CameraTween.My;

        if (ct != null)
            ct.reset();
    }

    public GameObject testRangeObject;
    public Vector3 target;

    GameObject curFireObject;

    /// <summary>
    /// Only one tracked projectile flies at a time; on arrival fireObjectEnd on this object
    /// forwards the end message and frees the slot.
    /// </summary>
    void rangeSkillObjectFire_Target()
    {
        if (curFireObject == null)
        {

            curFireObject = Instantiate(testRangeObject) as GameObject;
            curFireObject.transform.position = transform.position;
            iTween.MoveTo(curFireObject, iTween.Hash("looktarget", target, "position", target, "time", curFireObject.GetComponent<SkillObjectSupport>().Time, "oncomplete", "fireObjectEnd", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeInQuad));
        }
    }

    void rangeSkillObjectFire_Add()
    {
        GameObject g = Instantiate(testRangeObject) as GameObject;
        g.transform.position = transform.position;
        // No oncompletetarget is given, so iTween calls fireSkillObjectEnd on the projectile
        // itself, and any number of these may fly at once.
        iTween.MoveTo(g, iTween.Hash("looktarget", target, "position", target, "time", g.GetComponent<SkillObjectSupport>().Time, "oncomplete", "fireSkillObjectEnd", "easetype", iTween.EaseType.easeInQuad));
    }

    void rangeSkillObjectMoveEvent(cameraMoveInfo moveinfo)
    {
        if (curFireObject != null)
        {
            CameraTween ct = CameraTween.My;

            if (ct != null)
                ct.move(curFireObject, moveinfo);
        }
    }

    void fireObjectEnd()
    {
        Debug.Log("objectEnd");
        curFireObject.SendMessage("fireSkillObjectEnd");
        curFireObject = null;
    }
}
