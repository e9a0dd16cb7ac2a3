/*
 * Window base that, when uiAllWindowClose is raised, deactivates itself, then collects garbage and
 * unloads unused assets.
 */
using UnityEngine;
using TorroRo;
using System;

public class UIBase : MonoBehaviour
{
    protected void Start()
    {
        DelegateWizard.uiAllWindowClose += close;
    }

    private void close()
    {
        gameObject.SetActive(false);

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
