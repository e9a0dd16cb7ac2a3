/*
 * Singleton that maps sprite names to the atlases under Resources/Yj/seven/Atlas and loads atlases
 * on demand. Awake builds the map from every atlas there and releases the loaded atlases. After 1
 * second it clears atlas references on inactive GameScene UI sprites, and after 3.5 seconds it
 * unloads unused assets. Lookups go through getSpriteAtlasName and getAtlas, and
 * spriteEnableGetAtlas adds a three-entry cache.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TorroRo;

[AddComponentMenu("category_LW/SevenKingdom/UIAtlasManager")]

public class UIAtlasManager : MonoBehaviour
{
    public static UIAtlasManager my;

    private List<string> resourcesSpriteList;

    private Dictionary<string, string> uiSpriteDic;

    private UIAtlas[] cachingUiatlas;

    // Use this for initialization
    void Awake()
    {
        my = this;
        UIAtlas[] aa = Resources.LoadAll<UIAtlas>("Yj/seven/Atlas");

        resourcesSpriteList = new List<string>();
        uiSpriteDic = new Dictionary<string, string>();

        cachingUiatlas = new UIAtlas[3];

        for (int i = 0; i < aa.Length; i++)
        {
            for (int j = 0; j < aa[i].spriteList.Count; j++)
            {
                // The first atlas listing a sprite name keeps it; later duplicates are skipped.
                if (uiSpriteDic.ContainsKey(aa[i].spriteList[j].name))
                    continue;

                // Records the atlas name once per added sprite, so an atlas name repeats.
                resourcesSpriteList.Add(aa[i].name);
                uiSpriteDic.Add(aa[i].spriteList[j].name, aa[i].name);
            }
            aa[i] = null;
        }

        Invoke("gameSceneSpriteAtlasRemove", 1);
        Invoke("gc", 3.5f);

        aa = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

    }

    void gameSceneSpriteAtlasRemove()
    {
        childSpriteRemove(GameObject.Find("GameScene").transform.FindChild("UI Root"), false);
    }

    void childSpriteRemove(Transform tra, bool isNull, bool isNotNull = false)
    {
        // A node is processed if it is inactive, under an inactive ancestor, or named StageSelect.
        // For example, under an active UI Root, an inactive sprite A loses its atlas with
        // isDisable false, and A's child sprite B loses its atlas with isDisable true.
        if (!tra.gameObject.activeSelf || isNull || tra.name.Equals("StageSelect"))
        {
            UISprite tempSprite = tra.GetComponent<UISprite>();
            if (tra.name.Equals("StageSelect"))
            {
                // StageSelect keeps its own atlas, and processed sprites below it are only marked
                // isNotAtlasNull and keep theirs.
                isNotNull = true;

            }
            else if (tempSprite != null)
            {
                if(isNotNull == true)
                {
                    tempSprite.isNotAtlasNull = true;

                }
                else
                {
                    tempSprite.isDisable = isNull;

                    // An endFilter sprite gets isDisable but keeps its atlas, and returning here
                    // skips its children.
                    if (tra.name.Equals("endFilter"))
                        return;
                    tempSprite.atlas = null;
                }
            }
        }

        for (int i = 0; i < tra.childCount; i++)
        {
            childSpriteRemove(tra.GetChild(i), !tra.gameObject.activeSelf || isNull, isNotNull);
        }
    }

    void gc()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public UIAtlas spriteEnableGetAtlas(string spriteName)
    {
        string atlasName = getSpriteAtlasName(spriteName);
        // Three-slot cache with the most recent in slot 2; a miss shifts slots left, dropping slot
        // 0, and loads the new atlas into slot 2.
        for (int i = 0; i < 3; i++)
        {
            if (cachingUiatlas[i] != null && cachingUiatlas[i].name == atlasName)
                return cachingUiatlas[i];
        }

        cachingUiatlas[0] = cachingUiatlas[1];
        cachingUiatlas[1] = cachingUiatlas[2];
        cachingUiatlas[2] = getAtlas(atlasName);

        return cachingUiatlas[2];
    }

    public UIAtlas getAtlas(string atlasName)
    {
        System.Text.StringBuilder path = new System.Text.StringBuilder();
        // The path is the atlas folder followed by a file of the same name; for example, Main
        // gives Yj/seven/Atlas/Main/Main.
        path.Append("Yj/seven/Atlas/");
        path.Append(atlasName);
        path.Append("/");
        path.Append(atlasName);

        UIAtlas atlas = Resources.Load<UIAtlas>(path.ToString());
        
        return atlas;
    }

    public string getSpriteAtlasName(string spriteName)
    {
        if (spriteName == null)
            return null;

        // Returns null for a null or unregistered sprite name.
        if (!uiSpriteDic.ContainsKey(spriteName))
            return null;
        
        return uiSpriteDic[spriteName];
    }

    public List<UISpriteData> getSpriteDataList(string atlasName)
    {
        if (getAtlas(atlasName) == null)
            return null;

        return getAtlas(atlasName).spriteList;
    }

    public bool isSpriteContains(string spriteName)
    {
        return uiSpriteDic.ContainsKey(spriteName);
    }

    public void spriteNameToSet(UISprite sprite, string setSpriteName)
    {
        sprite.atlas = getAtlas(getSpriteAtlasName(setSpriteName));
        sprite.spriteName = setSpriteName;
    }
}
