/*
 * Tower selection popup for one tile. When enabled, it shows a 3D preview of the selected tower,
 * builds one icon per row of the "ecastleweapon" sheet, and fills the name, stats, level, gold
 * price and build cost from the row at a base index plus nSelectedTower. Picking an icon swaps the
 * preview and the texts. Building checks build points and gold, puts the deck into DragNewTower
 * with a placement tower on the tile given to setSeletctedTile, and hands off to DefenceDeckUI's
 * Build Confirm and Cancel buttons.
 */
using UnityEngine;

public class Tower_Popup : MonoBehaviour {

    /// <summary>
    /// Zero-based tower index. It keeps its value between openings, so the popup reopens on the
    /// last tower picked.
    /// </summary>
    private int nSelectedTower;
    /// <summary>
    /// Tile set by DefenceIcon after the popup is enabled; only BuildButtonTouch reads it.
    /// </summary>
    private Transform transSelectedTile;
    private DefenceDeckMap deck;
    private DefenceDeckUI deckUI;
    private int nGoldCost;
    /// <summary>
    /// Build cost of the selected tower. ResetPopupText sets it and BuildButtonTouch checks it.
    /// </summary>
    private int nBuildPointCost;

	void OnEnable () {
        deck = GameObject.FindWithTag("Territory").GetComponent<DefenceDeckMap>();
        deckUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").GetComponent<DefenceDeckUI>();

        CreateTower(transform, nSelectedTower);
        
        string strTowerName = AutoXmlParser.Instance.getAttributeFind( "ecastleweapon", "idataindex", (99090001 + nSelectedTower).ToString(), LanguageMgr._Instance.getSheetLanguageString( "sstatusname" ) );
        transform.FindChild("TowerName").GetComponent<UILabel>().text = strTowerName;
        scrollItemSet();
        ResetPopupText();
	}


    private void scrollItemSet()
    {
        // 미리 겍체가 생성되어 있다면 무시
        Transform tfTowerIconRoot = transform.FindChild("Tower_Icon");
        if (tfTowerIconRoot.childCount > 1)
        {
            return;
        }

        // The template is the root's first child and serves row 0. Later copies sit 90 units apart
        // and are named from Tower_Icon2 on, so i = 3 gives "Tower_Icon4" at +270 on x; row i is
        // looked up at base + i.
        Transform tfTowerIcon = tfTowerIconRoot.GetChild(0);
        AutoXmlParser axpIns = AutoXmlParser.Instance;

        for (int nIndex = AutoXmlParser.Instance.getSheetAttributeCount("ecastleweapon"), i = 0; i < nIndex; ++i)
        {
            Transform tfElement = tfTowerIcon;

            if (i > 0)
            {
                tfElement = ((GameObject)Instantiate(tfTowerIcon.gameObject)).transform;
                tfElement.parent = tfTowerIconRoot;
                tfElement.localScale = tfTowerIcon.localScale;
                tfElement.localEulerAngles = tfTowerIcon.localEulerAngles;
                tfElement.localPosition = tfTowerIcon.localPosition + i * (Vector3.right * 90.0f);
                tfElement.name = "Tower_Icon" + (i + 1);
            }
            
            string strIndex = "" + (99090001 + i);
            Transform tfElementChild = tfElement.GetChild(0);
            string strTowerName = axpIns.getAttributeFind( "ecastleweapon", "idataindex", strIndex, LanguageMgr._Instance.getSheetLanguageString( "sstatusname" ) );
            tfElementChild.GetComponent<UILabel>().text = strTowerName;

            // The row's iiconindex value is used directly as the sprite name.
            string strIconName = axpIns.getAttributeFind("ecastleweapon", "idataindex", strIndex, "iiconindex");
            tfElement.GetComponent<UISprite>().spriteName = strIconName;
        }
    }

    /// <summary>
    /// Must run again whenever nSelectedTower changes, because BuildButtonTouch relies on the
    /// nBuildPointCost set here.
    /// </summary>
    private void ResetPopupText()
    {
        // 파싱
        setStatTextForSheet("StatIcon/Icon_1/Label", LanguageMgr._Instance.getInCodeLanguageString("내구력"), "ihp");
        setStatTextForSheet("StatIcon/Icon_2/Label", "공격력", "iatt");
        setStatTextForSheet("StatIcon/Icon_3/Label", LanguageMgr._Instance.getInCodeLanguageString("방어력"), "idef");
        setStatTextForSheet("StatIcon/Icon_4/Label", LanguageMgr._Instance.getInCodeLanguageString("쿨타임"), "icooldown");
        setStatTextForSheet("StatIcon/Icon_5/Label", LanguageMgr._Instance.getInCodeLanguageString("공격거리"), "iattrange");
        setStatTextForSheet("StatIcon/Icon_6/Label", LanguageMgr._Instance.getInCodeLanguageString("데미지범위"), "iattscale");
        setStatTextForSheet("StatIcon/Icon_7/Label", LanguageMgr._Instance.getInCodeLanguageString("공격각도"), "iattangle");

        string strLV = AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", (99090001 + nSelectedTower).ToString(), "ilv");
        transform.FindChild("LVText").GetComponent<UILabel>().text = "LV" + strLV;

        string strPrice = AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", (99090001 + nSelectedTower).ToString(), "igold");
        transform.FindChild("PriceText").GetComponent<UILabel>().text = strPrice;

        string strCost = AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", (99090001 + nSelectedTower).ToString(), "icost");
        transform.FindChild("CostText").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("코스트:") + strCost;
        nBuildPointCost = int.Parse(strCost);
    } 

    /// <summary>
    /// Writes "head value" into the label at strObj, taking the value from column strType of the
    /// selected tower's row.
    /// </summary>
    private void setStatTextForSheet(string strObj, string strHead, string strType)
    {
        string strValue = AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", (99090001 + nSelectedTower).ToString(), strType);
        transform.FindChild(strObj).GetComponent<UILabel>().text = strHead + " " + strValue; 
    }

    /// <summary>
    /// Writes the head followed by the strType2 value, or a localized "none" text when that value
    /// is -1. strType1 is parsed, which throws if it is not a number.
    /// </summary>
    private void setBuffTextForSheet(string strObj, string strHead, string strType1, string strType2 )
    {
        string strValue = AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", (99090001 + nSelectedTower).ToString(), strType1);
        int nRate = int.Parse(strValue);
        string strBuffValue = AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", (99090001 + nSelectedTower).ToString(), strType2);
        if (int.Parse( strBuffValue ) == -1)
        {
            transform.FindChild(strObj).GetComponent<UILabel>().text = strHead + LanguageMgr._Instance.getInCodeLanguageString(":없음");
        }
        else
        {
            transform.FindChild(strObj).GetComponent<UILabel>().text = strHead + strBuffValue;
        }
    }



    /// <summary>
    /// Removes the preview so that the next OnEnable can create a new "Tower_Obj".
    /// </summary>
    void OnDisable()
    {
        Destroy(transform.FindChild("Tower_Obj").gameObject);
    }

    #region Popup Button Tocuh
    private void BackButtonTouch( GameObject obj )
    {
        Destroy(transform.FindChild("Tower_Obj").gameObject);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The tower number is the icon name after its "Tower_Icon" prefix, so "Tower_Icon3" gives 3
    /// and nSelectedTower 2. The old preview is destroyed before the new one is made.
    /// </summary>
    private void TowerButtonTouch( GameObject obj )
    {
        string strTowerIcon = "Tower_Icon";
        string strTowerNo = obj.name.Remove( 0, strTowerIcon.Length );
        int nTowerNo = int.Parse( strTowerNo );
        Destroy(transform.FindChild("Tower_Obj").gameObject);
        nSelectedTower = nTowerNo - 1;
        CreateTower(transform, nTowerNo - 1);

        string strTowerName = AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex",
            (99090001 + nSelectedTower).ToString(), LanguageMgr._Instance.getSheetLanguageString( "sstatusname" ));
        transform.FindChild("TowerName").GetComponent<UILabel>().text = strTowerName;
        ResetPopupText();
    }
    #endregion

    /// <summary>
    /// The preview is instantiated from prefabDic using the key base plus nType.
    /// </summary>
    private void CreateTower(Transform parent, int nType)
    {
        // 15090001 : 타워 인덱스 1번 -> 15090005 : 타워 인덱스 5번
		string strTowerIndex = (15090001 + nType).ToString();
		Transform tfCopy = 
			((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[strTowerIndex] ))
				.transform;

		// The copy stays inactive while its battle, state machine and NavMeshAgent components are
		// removed, and is then reactivated.
		tfCopy.gameObject.SetActive(false);
        // dll에 있는 경우 런타임으로 제거해야 한다.
        Destroy(tfCopy.gameObject.GetComponent<CharBattle>());
        Destroy(tfCopy.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        Destroy(tfCopy.gameObject.GetComponent<NavMeshAgent>());
		tfCopy.gameObject.SetActive(true);

        // The preview gets a fixed local pose and a scale of 100, moves to the "UI" layer and
        // plays clip "01".
        tfCopy.parent = parent;
        tfCopy.localPosition = new Vector3(-167.0f, -46.0f, -123.0f);
        tfCopy.localEulerAngles = new Vector3(23.5f, 213.0f, 14.5f);
        tfCopy.localScale = new Vector3(100, 100, 100);
        tfCopy.name = "Tower_Obj";
        SelsaTra.setLayer(tfCopy, LayerMask.NameToLayer("UI"));
        tfCopy.gameObject.animation.Play("01");
    }

    public void setSeletctedTile(Transform tile)
    {
        transSelectedTile = tile;
    }

    /// <summary>
    /// Build points are checked before gold, so a player short of both sees the build-cost message.
    /// </summary>
    private void BuildButtonTouch( GameObject obj )
    {
        if (!deckUI.IsEnoughPoint(nBuildPointCost))
        {
            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("빌드코스트가 부족합니다."));
            return;
        }
        
        // 골드가 부족할 경우 처리
        int nGold = int.Parse(transform.FindChild("PriceText").GetComponent<UILabel>().text);
		int nGoldPackage = UserData.userInfo.resourcesGet(ResourcesName.gold);

		if (nGoldPackage < nGold)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("골드가 부족합니다."));
			return;
		}

        Transform towerTile = transSelectedTile;
        Transform parentUI = deck.transform.FindChild("Arrangement/SelectBox/Weapon");
        deck.SceneMode = DefenceDeckMap._SceneMode.DragNewTower;

        // The placement tower is created at the selected tile's local position. The popup then
        // hides, and DefenceDeckUI's Build Confirm and Cancel buttons take over.
        deck.CreateAlphaTower(parentUI, nSelectedTower, nGold, nBuildPointCost, towerTile.localPosition);

       gameObject.SetActive(false);
       deckUI.transform.FindChild("BuildConfirmButton").gameObject.SetActive(true);
       deckUI.transform.FindChild("CancelButton").gameObject.SetActive(true);

       deck.setHeroAreaRed("Arrangement/Arrangement/Pos/My", true);
    }
}
