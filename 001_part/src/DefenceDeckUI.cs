/*
 * Drives the defence-deck editing screen over the territory map held by DefenceDeckMap. Tower
 * placement works as a small state machine. A popup or a tile icon puts the deck into DragNewTower
 * or DragOldTower mode and creates a placement tower, and the confirm or cancel handlers here
 * finish the step and return the mode to Normal. nBuildPoint tracks the build cost in use and is
 * checked against a per-field-level maximum read from the "fieldbuild" sheet. Leaving the screen
 * saves UserData.userInfo.defensePosition to the server, then restores the map, hero units and
 * camera, waiting for the camera's reverse animation when there is one.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;

public class DefenceDeckUI : UIBase {
    /// <summary>
    /// Map component on the object tagged "Territory". It is set in OnEnable, which must run before
    /// any handler here.
    /// </summary>
    private DefenceDeckMap deck;
    /// <summary>
    /// Tower being moved. MoveButtonTouch records it so that MoveConfirmButtonTouch can clear its
    /// old tile and destroy it once the copy is placed.
    /// </summary>
    private Transform transOldTower;
    private Transform territory;
    private Camera mainCamera;
    /// <summary>
    /// Build cost in use as tracked here. A confirmed purchase raises it and a removal lowers it.
    /// </summary>
    private int nBuildPoint;

    public int BuildPoint
    {
        get { return nBuildPoint; }
        set 
        {
            nBuildPoint = value;
        }
    }

	/// <summary>
	/// Sends the deck as JSON, so positions "3","-1","5" become {"deck":[3,-1,5]}. The screen
	/// closes only when the server accepts the deck; on failure a retry message appears and the
	/// screen stays open.
	/// </summary>
	private void BackButtonTouch( GameObject go ) {
        StringBuilder sb = new StringBuilder();

        sb.Append("{\"deck\":[");
        sb.Append(string.Join(",", UserData.userInfo.defensePosition));
        sb.Append("]}");

        CyvotorRequests.JsonApi(
            "user/defence/deck/" + UserData.UserSaveData.Uuid,
            sb.ToString(),
            (int code1, string strText1) => {
                GoBackDefenceDeck();
            },
            (int code1, string strText1) => {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("방어덱 저장에 실패했습니다. 잠시후 다시 시도해 주십시오."));
            }
        );
    }

    /// <summary>
    /// Order matters here. Tile states are written back into defensePosition, and the edit icons
    /// and selections are cleared, before the camera returns to the territory view.
    /// </summary>
    private void GoBackDefenceDeck()
    {
        deck.ResetSelectMark();
        GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").gameObject.SetActive(false);
        GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(false);

        Transform heroStatue = deck.transform.FindChild("HeroStatue");
        if (heroStatue != null)
        {
            heroStatue.gameObject.SetActive(true);
        }

        territory.GetComponent<MainScene>().ActiveUnits(true);

        
        deck.setDefensePositionFromTileState();
        deck.RemoveAllHeroMoveAndDelIcon();
        deck.RemoveAllMoveAndDeleteIcon();

        deck.ResetBuildIcon();
        deck.ResetSelectMark();
        ResetHeroIconSelect();

        // When the camera has an animation, the reverse clip is rewound to its start and played,
        // and InvokeCameraZoomOut polls every 0.05 seconds until the clip ends. Without an
        // animation, the zoom-out state is applied at once.
        if (mainCamera.animation)
        {
            mainCamera.animation.enabled = true;
            string reverseTerrytoryCameraAniName = SelsaTra.getTerritoryCameraAniName(mainCamera.animation, "DC_002");
            mainCamera.animation.Stop(reverseTerrytoryCameraAniName);
            mainCamera.animation[reverseTerrytoryCameraAniName].normalizedTime = 0.0f;
			mainCamera.animation.Play(reverseTerrytoryCameraAniName);

            InvokeRepeating("InvokeCameraZoomOut", 0.0f, 0.05f);
        }
        else
        {
            CameraZoomOut();
        }
    }

    /// <summary>
    /// Polling target of InvokeRepeating. Once the clip stops playing, it applies the zoom-out and
    /// stops and disables the animation. CancelInvoke then cancels every pending invoke on this
    /// component, which ends the poll.
    /// </summary>
    private void InvokeCameraZoomOut()
    {
        if (!mainCamera.animation.isPlaying)
        {
            CameraZoomOut();
            if (mainCamera.animation)
            {
				mainCamera.animation.Stop( SelsaTra.getTerritoryCameraAniName(mainCamera.animation, "DC_002") );
                mainCamera.animation.enabled = false;
            }

            CancelInvoke();
        }
    }
    
    /// <summary>
    /// Returns the screen to normal territory play: the main UI is shown, the deck UI is hidden,
    /// the deck mode becomes None and every red highlight area is switched off.
    /// </summary>
    private void CameraZoomOut()
    {
        territory.FindChild("Arrangement/SettingLine").gameObject.SetActive(false);
        
        GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI").gameObject.SetActive(true);

        GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").gameObject.SetActive(false);
        
        deck.SceneMode = DefenceDeckMap._SceneMode.None;
        deck.setImpossibleAreaRed("Arrangement/SelectBox/Impossible", false);
        deck.setTowerAreaRed("Arrangement/SelectBox/Weapon", false);
        deck.setHeroAreaRed("Arrangement/Arrangement/Pos/My", false);

        territory.FindChild("Arrangement/Arrangement").gameObject.SetActive(false);

        deck.SetHeroIdleMode();
    }


    #region AutoFucntion
    /// <summary>
    /// Caches the territory, its camera and its map, builds the hero icons and initializes the
    /// deck. The three confirm and cancel buttons start hidden because no placement is in progress.
    /// </summary>
    private void OnEnable()
    {
        territory = GameObject.FindWithTag("Territory").transform;
        mainCamera = territory.FindChild("Main Camera").GetComponent<Camera>();
        transOldTower = null;
        deck = territory.GetComponent<DefenceDeckMap>();

        Transform heroIconRoot = transform.FindChild("HeroIcon");
		Transform heroIcon = heroIconRoot.GetChild(0);
		// 캐릭터 갯수만큼 아이콘 생성

        Transform heroIconObj = heroIcon;

        // Icons are built only while the root holds just the template, so enabling the screen
        // again does not duplicate them. The template serves character 0, and each later icon is a
        // copy shifted 130 units right per index, so the third character (i = 2) gets "Hero3" at
        // +260 on x.
        if (heroIconRoot.childCount <= 1)
        {
            for (int i = 0; i < UserData.userInfo.charList.Count; ++i)
            {
                if (i > 0)
                {
                    heroIconObj = ((GameObject)Instantiate(heroIcon.gameObject)).transform;
                    heroIconObj.parent = heroIconRoot;
                    heroIconObj.localScale = heroIcon.localScale;
                    heroIconObj.localEulerAngles = heroIcon.localEulerAngles;
                    heroIconObj.localPosition = heroIcon.localPosition + Vector3.right * 130.0f * i;
                    heroIconObj.name = "Hero" + (i + 1);
                }
                
                Char chData = UserData.userInfo.charList[i];
                // chnage Icon
                UISprite iconSprite = heroIconObj.GetChild(0).GetComponent<UISprite>();
                iconSprite.spriteName = chData.getElIconName("Icon");
                // change character token
                UISprite tokenSprite = heroIconObj.GetChild(1).GetComponent<UISprite>();
                // The token sprite name is a fixed base number plus CharIndex * 100.
                tokenSprite.spriteName = (17090001 + chData.CharIndex * 100).ToString();
            }
        }

        deck.InitDefenceDeck();
        
        transform.FindChild("BuildConfirmButton").gameObject.SetActive(false);
        transform.FindChild("MoveConfirmButton").gameObject.SetActive(false);
        transform.FindChild("CancelButton").gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys the copies by the names OnEnable gave them, Hero2 to HeroN, and keeps the template.
    /// It relies on charList having the same count as when the icons were built.
    /// </summary>
    private void OnRelease()
    {   // 생성한 캐릭터 아이콘 삭제
        for (int i = 0; i < UserData.userInfo.charList.Count; ++i)
        {
            Char chData = (Char)UserData.userInfo.charList[i];
            if (i > 0)
            {
                GameObject.Destroy(transform.FindChild("HeroIcon/Hero" + (i + 1)).gameObject);
            }
        }
    }
	#endregion

	/// <summary>
	/// Shows "used/max" in the cost label, for example "7/12". int.Parse throws if the sheet lookup
	/// does not return a number.
	/// </summary>
	public void UpdateUI()
	{
        int territoryIndex = SelsaTra.getTerritoryIndex();

        if (3 >= territoryIndex)
        {
            territoryIndex = 1;
        }

        // The maximum comes from the "fieldbuild" row whose idataindex is a base number plus the
        // user's field level.
        string strMaxPoint = AutoXmlParser.Instance.getAttributeFind("fieldbuild", "idataindex", (99011000 + UserData.userInfo.fieldLevel).ToString(), "icastleweaponcost");
        int nMaxPoint = int.Parse(strMaxPoint);

		transform.FindChild("CostFrame/CostText").GetComponent<UILabel>().text = "" + nBuildPoint.ToString() + "/" + nMaxPoint;
        SelsaTra.ResetPublicResource();
	}

	/// <summary>
	/// Does nothing unless the deck is in Normal mode, so the tower popup cannot open during a
	/// drag.
	/// </summary>
	private void PopupButtonTouch() {
        if (deck.SceneMode != DefenceDeckMap._SceneMode.Normal)
        {
            return;
        }
        
        Transform towerPopupRoot = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI/Tower_Popup");
        towerPopupRoot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts a move of the tower in deck.dragTower. The deck switches to DragOldTower, and a
    /// placement copy with the same type, price and cost is created at the tower's current tile,
    /// which is the tower's parent.
    /// </summary>
    public void MoveButtonTouch( GameObject obj ) {
        transOldTower = deck.dragTower;
        Transform towerTile = deck.dragTower.parent;
        deck.SceneMode = DefenceDeckMap._SceneMode.DragOldTower;
        TowerObject towerData = deck.dragTower.GetComponent<TowerObject>();

        Transform parentUI = deck.transform.FindChild("Arrangement/SelectBox/Weapon");
        
        // 기존 목적지의 이동 및 삭제 아이콘을 제거 한다.
        deck.RemoveMoveAndDeleteIcon(obj.transform.parent.parent);
        deck.CreateAlphaTower(parentUI, towerData.TowerType, towerData.BuildPrice, towerData.BuildCost, towerTile.localPosition);

        // Move Confirm and Cancel are shown, and Build Confirm stays hidden because a move
        // involves no purchase.
        transform.FindChild("BuildConfirmButton").gameObject.SetActive(false);
        transform.FindChild("MoveConfirmButton").gameObject.SetActive(true);
        transform.FindChild("CancelButton").gameObject.SetActive(true);

        deck.setHeroAreaRed("Arrangement/Arrangement/Pos/My", true);
    }

    /// <summary>
    /// Completes a new-tower placement started by Tower_Popup.BuildButtonTouch and reports the
    /// purchase to the server.
    /// </summary>
    private void BuildConfirmButtonTouch(GameObject obj)
    {
        // Type and cost are read before CreateTowerToDragTower runs, because that call deletes the
        // dragged tower.
        int nType = deck.dragTower.GetComponent<TowerObject>().TowerType;
        int nCost = deck.dragTower.GetComponent<TowerObject>().BuildCost;
        
        // 다이아타일에 싱크를 맞추고 드래그했던 타워는 삭제한다.
        if (deck.CreateTowerToDragTower())
        {
            // The item id is a base number plus the type, so type 2 gives i_idx 99090003. It is
            // sent together with the whole defensePosition list.
            StringBuilder sb = new StringBuilder();

            sb.Append("{\"i_idx\":");
            sb.Append(99090001 + nType);
            sb.Append(",\"deck\":[");
            sb.Append(string.Join(",", UserData.userInfo.defensePosition));
            sb.Append("]}");

            CyvotorRequests.JsonApi(
                "user/defence/buyItem/" + UserData.UserSaveData.Uuid,
                sb.ToString(),
                (int code, string strText) =>
                {
                    Debug.Log("user/defence/buyItem/ success!!");
                    deck.SceneMode = DefenceDeckMap._SceneMode.Normal;
                    deck.setHeroAreaRed("Arrangement/Arrangement/Pos/My", false);
                    // Build points rise only after the server accepts the purchase, and the label
                    // is then refreshed.
                    nBuildPoint += nCost;
                    UpdateUI();
                },
                (code, jsonString) => {
                    // Codes 1026 and 1029 get their own localized messages; any other code shows
                    // the raw response text.
                    switch (code)
                    {
                        case 1026:
                            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("야전레벨에 따른 최대 COST 범위를\\n 벗어난 요청입니다."));
                            break;
                        case 1029:
                            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("구매한 수성병기가 방어덱에 \\n포함되어 있지 않습니다."));
                            break;
                        default:
                            PublicPopup.okPopupOpen(jsonString);
                            break;
                    }
                }
            );
            // Refreshes the label right away, before the server answers, while the points are
            // still unchanged.
            UpdateUI();
        }
    }

    /// <summary>
    /// Discards the dragged copy of either a new build or a move and leaves the deck in Normal
    /// mode. For a move, the original tower is untouched because only the copy is destroyed.
    /// </summary>
    private void CancelButtonTouch( GameObject obj )
    {
        Destroy(deck.dragTower.gameObject);
        deck.SceneMode = DefenceDeckMap._SceneMode.Normal;
        transform.FindChild("BuildConfirmButton").gameObject.SetActive(false);
        transform.FindChild("MoveConfirmButton").gameObject.SetActive(false);
        transform.FindChild("CancelButton").gameObject.SetActive(false);

        deck.setHeroAreaRed("Arrangement/Arrangement/Pos/My", false);
    }

    /// <summary>
    /// If placement fails, the deck stays in drag mode. On success, the old tile is set to None
    /// using getTileIndex minus 1, and the original tower is destroyed.
    /// </summary>
    private void MoveConfirmButtonTouch(GameObject obj)
    {
        if (deck.CreateTowerToDragTower())
        {
            deck.SceneMode = DefenceDeckMap._SceneMode.Normal;

            if (transOldTower != null)
            {
                int nTile = deck.getTileIndex(transOldTower.parent);
                deck.setTileState(nTile - 1, DefenceDeckMap.TileState.None);
                Destroy(transOldTower.gameObject);
                transOldTower = null;
            }

            deck.setHeroAreaRed("Arrangement/Arrangement/Pos/My", false);
        }
        
    }

    /// <summary>
    /// Destroys the object after one second, which leaves time for the animation that
    /// RemoveButtonTouch plays.
    /// </summary>
    IEnumerator DestroyTower(GameObject obj)
    {
		yield return new WaitForSeconds(1.0f);
		Destroy(obj);
	}

    /// <summary>
    /// Removes the tower in deck.dragTower in this order: its BuildCost comes off the points first,
    /// it plays clip "08" at quarter scale, its tile becomes None and its defensePosition slot
    /// becomes "-1". It is destroyed one second later.
    /// </summary>
    public void RemoveButtonTouch(GameObject obj)
    {
        nBuildPoint -= deck.dragTower.GetComponent<TowerObject>().BuildCost;
        UpdateUI();
        deck.dragTower.animation.Play("08");
		deck.dragTower.localScale = Vector3.one * 0.25f;
        // One is subtracted from getTileIndex before the result indexes setTileState and
        // defensePosition, the same adjustment MoveConfirmButtonTouch makes.
        int nTile = deck.getTileIndex(deck.dragTower.parent) - 1;
        deck.setTileState(nTile, DefenceDeckMap.TileState.None);
        UserData.userInfo.defensePosition[nTile] = "-1";
        StartCoroutine("DestroyTower", deck.dragTower.gameObject);
        deck.RemoveMoveAndDeleteIcon(obj.transform.parent.parent);

        deck.SceneMode = DefenceDeckMap._SceneMode.Normal;
        transform.FindChild("BuildConfirmButton").gameObject.SetActive(false);
        transform.FindChild("MoveConfirmButton").gameObject.SetActive(false);
        transform.FindChild("CancelButton").gameObject.SetActive(false);

        deck.setHeroAreaRed("Arrangement/Arrangement/Pos/My", false);
        // Clearing LastOverdTile drops the reference to the removed tile.
        deck.LastOverdTile = null;
    }

    public void HeroIconTouch(GameObject go)
    {
        deck.HeroIconTouch( go );
    }

    /// <summary>
    /// Hides the "select" child on every icon, the template included.
    /// </summary>
    public void ResetHeroIconSelect()
    {
        Transform heroIconRoot = transform.FindChild("HeroIcon");
        for (int i = 0; i < heroIconRoot.childCount; ++i)
        {
            heroIconRoot.GetChild(i).FindChild("select").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns true when the cost fits under the field-level maximum. With 8 used, a cost of 3 and
    /// a maximum of 10, the sum 11 gives false; a sum equal to the maximum is allowed.
    /// </summary>
    public bool IsEnoughPoint(int nCost)
    {
        int territoryIndex = SelsaTra.getTerritoryIndex();

        if (3 >= territoryIndex)
        {
            territoryIndex = 1;
        }
                
        int nMaxPoint = int.Parse(AutoXmlParser.Instance.getAttributeFind("fieldbuild", "idataindex", (99011000 + UserData.userInfo.fieldLevel).ToString(), "icastleweaponcost"));

        if (nBuildPoint + nCost > nMaxPoint)
        {
            return false;
        }

        return true;
    }
}
