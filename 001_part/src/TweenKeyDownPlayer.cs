/*
 * Holds a key code and lazily caches every UITweener on this object; Start only sets isInit.
 */
using UnityEngine;

public class TweenKeyDownPlayer : MonoBehaviour
{
    private UITweener[] mTweener;

    private UITweener[] Tweener
    {
        get
        {
            if (mTweener == null)
            {
                mTweener = GetComponents<UITweener>();
            }
            return mTweener;
        }
    }

    public KeyCode key;

    bool isInit;

    void Start()
    {
        isInit = true;
    }
}
