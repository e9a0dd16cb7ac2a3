/*
 * Wraps the engine's scene loading in a lazily created singleton. ao holds the pending
 * asynchronous load and is cleared by a synchronous load, so callers polling it then see no
 * operation.
 */
using UnityEngine;

// 씬 읽기: 엔진의 Application.LoadLevel / LoadLevelAsync를 부르고, 비동기 진행(ao)을 들고 있는다
public class LevelLoader
{
    private static LevelLoader my;
    public static LevelLoader My
    {
        get
        {
            if (my == null)
                my = new LevelLoader();
            return my;
        }
    }

    public AsyncOperation ao;

    public void LoadLevel(string strLevelName)
    {
        ao = null;
        Application.LoadLevel(strLevelName);
    }

    public void LoadLevelAsync(string strLevelName)
    {
        ao = Application.LoadLevelAsync(strLevelName);
    }
}
