/*
 * Abstract base for battle behaviours that carry buff effects and share one static registry of
 * live instances. Start creates the buff dictionary and key list, then has the subclass set
 * className. Only instances whose className is CharBattle or BossChar are added to the registry.
 * OnDestroy removes the instance again.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SevenBehaviourScript : MonoBehaviour
{
    protected string className;
    public Dictionary<string, BuffEffect> buffEffectDic;
    public List<string> buffKeyList;

    public static List<SevenBehaviourScript> sevenScriptList = null;

    /// <summary>
    /// Creates the list on first access, so adding and removing work before any instance has
    /// registered.
    /// </summary>
    public static List<SevenBehaviourScript> SevenScriptList
    {
        get
        {
            if (sevenScriptList == null)
            {
                sevenScriptList = new List<SevenBehaviourScript>();
            }
            return sevenScriptList;
        }

    }

    public string getClassName()
    {
        return className;
    }

    public abstract void buffEffectUpdate(BuffEffect effect = null);

    public abstract void setClassName();

    public abstract float getRes();

    protected void OnDestroy()
    {
        scriptListRemove();
    }

    protected void Start()
    {
        buffEffectDic = new Dictionary<string, BuffEffect>();
        buffKeyList = new List<string>();
        setClassName();
        // setClassName must run before this check because the check reads className, which is null
        // until a subclass sets it.
        if (className == "CharBattle" || className == "BossChar") scriptListAdd();
    }

    protected void scriptListRemove()
    {
        SevenScriptList.Remove(this);
    }

    protected void scriptListAdd()
    {
        SevenScriptList.Add(this);
    }
}
