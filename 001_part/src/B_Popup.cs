/*
 * Runs an NGUI popup where the player picks two inventory items for a weapon or armor mix or
 * upgrade. setModeAndInit stores the mode and fills a grid of five-slot rows from
 * UserData.userInfo.hasItem, graying any slot that cannot be picked. Row and slot GameObject names
 * are parsed back into hasItem indices, so that naming scheme is what links the grid to the data.
 * Touch handlers place items into target A or B, and comparing their grades sets the ButtonMix
 * sprite, the altar label and the gold cost. The mix button reads that sprite name and the gold
 * label text to choose its request, and setRelease with initSelected returns the popup to its
 * empty state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

using JsonFx.Json;

public class B_Popup : MonoBehaviour
{
    /// <summary>
    /// The slot GameObjects currently placed into target A and target B, or null when that side is
    /// empty. Every grade, label and cost decision in this class reads them.
    /// </summary>
    private GameObject curSelectedItemA;
    private GameObject curSelectedItemB;
    /// <summary>
    /// The slot most recently given to a target. DetailButtonTouch opens its details, and
    /// initSelected does not clear it.
    /// </summary>
    private Transform curLastSelectedItem;

    private int itemGradeA;
    private int itemGradeB;

    /// <summary>
    /// Whichever of mixTargetA or mixTargetB takes the next touched item. Its Select child is shown
    /// while it is active.
    /// </summary>
    private GameObject curSelectedMixTarget;
    /// <summary>
    /// Target slot objects under this popup, found by name in Start. Their UISprite shows the
    /// chosen item's icon, or ItemIcon_None when the side is empty.
    /// </summary>
    private GameObject mixTargetA;
    private GameObject mixTargetB;
    
    //무기, 방어구 모드
    public enum WeaponArmorMode : int
    {
        none = -1,
        weapon = 0,
        armor = 1
    }
    
    /// <summary>
    /// Decides which item sheet stays selectable: arms in weapon mode and armor in armor mode.
    /// setModeAndInit sets it and then rebuilds the grid.
    /// </summary>
    public WeaponArmorMode nWeaponArmorMode;

    /// <summary>
    /// Both are cached in OnEnable. scrollItemSet reads armoryUI's sort type and asks forge for
    /// each item's sheet name, so the popup must have been enabled before setModeAndInit runs.
    /// </summary>
    ArmoryUI armoryUI = null;
    Forge forge = null;
	
	void Start () 
	{
        // Target A starts as the active target, with its Select marker on and B's off. setRelease
        // calls Start again to restore this state.
        mixTargetA = transform.FindChild("TargetItemA").gameObject;
        mixTargetB = transform.FindChild("TargetItemB").gameObject;

        mixTargetA.transform.FindChild ("Select").gameObject.SetActive (true);
        mixTargetB.transform.FindChild ("Select").gameObject.SetActive (false);
        curSelectedMixTarget = mixTargetA;
	}
    
    /// <summary>
    /// 팝업의 모드정의하고 초기화 한다. 
    /// </summary>
    public void setModeAndInit(WeaponArmorMode nMode)
    {
        // Any other value, such as none, leaves both the mode and the grid untouched.
        if (nMode == WeaponArmorMode.weapon || nMode == WeaponArmorMode.armor)
        {
            this.nWeaponArmorMode = nMode;
            scrollItemSet();
        }
    }
    
    public void OnEnable()
    {
        // Both objects are looked up by scene path every time the popup is enabled; on the first
        // enable this happens before Start.
        armoryUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").GetComponent<ArmoryUI>();
        forge = GameObject.Find("Forge").GetComponent<Forge>();
    }
    
    public void setRelease()
    {
        // Clears the icon, marker and label of every slot in the template row (the first child)
        // and destroys the other rows. The next scrollItemSet then finds a single row and rebuilds
        // the grid.
        Transform itemParent = transform.FindChild ("Scroll View/Scroll ItemParent");
        Transform itemRowOrg = itemParent.GetChild(0);

        for (int i = 0; i < itemRowOrg.childCount; ++i) 
        {									
            Transform itemSlot = itemRowOrg.GetChild(i);
            itemSlot.gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
            itemSlot.gameObject.GetComponent<UISprite>().spriteName = "ItemIcon_None";
            itemSlot.FindChild("E").gameObject.SetActive (false);
            itemSlot.FindChild("SelectItem").gameObject.SetActive (false);
            itemSlot.FindChild("Label").gameObject.SetActive (false);

            UISprite sprite = itemSlot.gameObject.GetComponent<UISprite>();
        }

        // Unity's Destroy removes these rows at the end of the current frame, not at once.
        if (itemParent.childCount > 1) { // PopupRelease시 하나로만 처리해준다.
            for (int i = 1; i < itemParent.childCount; ++i)
                Destroy(itemParent.GetChild(i).gameObject);
        }

        // Start finds the targets again and makes A active; initSelected then clears both
        // selections.
        Start ();
        initSelected ();
    }
    
    public void initSelected()
    {
        // Each marker and label is hidden before the reference is dropped, because afterwards the
        // slot can no longer be reached from here.
        if (curSelectedItemA) {
            curSelectedItemA.transform.FindChild ("SelectItem").gameObject.SetActive (false);
            resetItemSlotLabel (curSelectedItemA);
        }
        if (curSelectedItemB) {
            curSelectedItemB.transform.FindChild ("SelectItem").gameObject.SetActive (false);
            resetItemSlotLabel (curSelectedItemB);
        }


        curSelectedItemA = null;
		curSelectedItemB = null;
		
		// BSButton_A is the idle state. B_PopupMixEvoButtonTouch acts only on the B and C sprites.
		transform.FindChild("ButtonMix").GetComponent<UISprite>().spriteName = "BSButton_A";
		
		// Exactly one of the three altar labels is shown: 07 goes with BSButton_A, 08 with B (mix)
		// and 09 with C (upgrade), everywhere in this class.
		transform.FindChild("Altar_label07").gameObject.SetActive(true);
		transform.FindChild("Altar_label08").gameObject.SetActive(false);
		transform.FindChild("Altar_label09").gameObject.SetActive(false);
		
		mixTargetA.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas ("Public");
		mixTargetA.GetComponent<UISprite>().spriteName = "ItemIcon_None";
		
		mixTargetB.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas ("Public");
		mixTargetB.GetComponent<UISprite>().spriteName = "ItemIcon_None";
		
		// The gold label doubles as the stored price, and B_PopupMixEvoButtonTouch parses it back,
		// so it is reset to a numeric 0.
		transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text = "0";
    }
    
    /// <summary>
    /// 슬롯탭내에 버튼을 비활성화 한다. 
    /// </summary>
    public void disableAllSlotTab(Transform slot)
    {
        // All three tabs are hidden; the callers then show at most one of them, chosen by the
        // current sort type.
        slot.FindChild ("GradeTab").gameObject.SetActive (false);
        slot.FindChild ("EvoTab").gameObject.SetActive (false);
        slot.FindChild ("ETCTab").gameObject.SetActive (false);
    }
    
    /// <summary>
    /// 스크롤 아이템셋
    /// </summary>
    public void scrollItemSet()
    {
    	// hasItem is sorted first, so slot order, and every index later derived from row and slot
    	// names, follows the current sort type.
    	UserData.UserSaveData.sortInvenItem(armoryUI.curItemSortType);
    	
    	Transform itemParent = transform.FindChild ("Scroll View/Scroll ItemParent");
        // Rows are built only when the list holds just the template row, as setRelease leaves it.
        // Otherwise the existing rows are kept as they are.
        if (itemParent.childCount == 1) { // PopupRelease시 하나로만 비교해준다.
            Transform itemRowOrg = itemParent.GetChild(0);

            // Builds one row per five entries, plus one more. With 10 entries, 10 / 5 = 2, so rows
            // j = 0 and j = 1 show indices 0 to 9 and row j = 2 becomes the lock row.
            for (int j = 0; j < (((UserData.userInfo.hasItem.Count / 5)) + 1); j++) {
                Transform itemRow = itemRowOrg;
                if (j > 0) {
                    // Each extra row is a clone of the template, placed 86 units lower per row
                    // index. Row j = 2 therefore sits 172 units below the template.
                    itemRow = ((GameObject)(UnityEngine.Object.Instantiate(itemRowOrg.gameObject))).transform;
                    itemRow.parent = itemParent;
                    itemRow.localScale = itemRowOrg.localScale;
                    itemRow.localEulerAngles = itemRowOrg.localEulerAngles;
                    itemRow.localPosition = itemRowOrg.localPosition + j * (Vector3.down * 86.0f);
                    // The name must be itemRow followed by j + 1, because the touch handlers parse
                    // that number back. For example, itemRow3 with ItemSlot2 gives (3 - 1) * 5 + 2
                    // - 1 = 11. The template row has to be named itemRow1 for the same reason.
                    itemRow.name = "itemRow" + ((int)(j + 1)).ToString();
                }
                // The last row holds only lock icons. Touching one of them offers to expand the
                // inventory rather than selecting an item.
                if (j == (UserData.userInfo.hasItem.Count / 5))
                {//잠금버튼이 나올 로우.
                    for (int i = 0; i < itemRow.childCount; ++i) {
                        itemRow.GetChild(i).gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
                        itemRow.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = "ItemIcon_Lock";
                        itemRow.GetChild(i).FindChild("E").gameObject.SetActive(false);
                        itemRow.GetChild(i).FindChild("GradeTab").gameObject.SetActive(false);
                        itemRow.GetChild(i).FindChild("EvoTab").gameObject.SetActive(false);
                        itemRow.GetChild(i).gameObject.GetComponent<UISprite>().color = Color.white;
                        disableAllSlotTab(itemRow.GetChild(i));
                    }

                    // No row follows the lock row.
                    break;
                }

                for (int i = 0; i < itemRow.childCount; ++i) {					
                    Item item = null;
                    
                    // Index into hasItem for column i of row j, at five slots per row.
                    int itemIdx = j * 5 + i;
                    
                    UISprite sprite = itemRow.GetChild(i).gameObject.GetComponent<UISprite>();
                    
                    if (itemIdx != -1)
                    {
                        item = UserData.userInfo.hasItem[itemIdx];
                    }                

                    // Entries in hasItem can be null, as deletePopupItemForHasItem leaves them.
                    // Such slots get the empty icon in the else branch below.
                    if (item != null)
                    {

                        // The sheet name chooses the data table used for the icon and the stats;
                        // this code compares it against arms, armor and accessary.
                        string itemSheetName = forge.getItemSheetName(UserData.userInfo.hasItem[itemIdx]);

                        // The icon sprite name is read from the sheet row whose iitemdataindex
                        // matches the item, and the atlas is then chosen from that sprite name.
                        string iconIndex = AutoXmlParser.Instance.getAttributeFind(itemSheetName , "iitemdataindex", item.Dataindex.ToString() , "iiconindex");
                        string strAtlas = UIAtlasManager.my.getSpriteAtlasName(iconIndex);

                        sprite.atlas = UIAtlasManager.my.getAtlas(strAtlas);
                        sprite.spriteName = iconIndex;
                        
                        Transform itemTr = sprite.transform;
                        Transform equip = itemTr.FindChild("E");
                        GameObject equipObj = equip.gameObject;

                        // The color is reset to white first. Gray doubles as the not-selectable
                        // flag that B_PopupItemTouch checks, so every rule below can only gray a
                        // slot, never re-enable it.
                        itemTr.gameObject.GetComponent<UISprite>().color = Color.white;
                        
                        // The E marker is shown when UseCharIndex is above zero.
                        if (item.UseCharIndex > 0)
                        {
                            equipObj.SetActive(true);
                        }
                        else
                        {
                            equipObj.SetActive(false);
                        }
                        
                        // Accessories are always gray. Each mode also grays the sheet it does not
                        // use, so only arms can be picked in weapon mode and only armor in armor
                        // mode.
                        if (itemSheetName == "accessary")
                        {
                            itemTr.gameObject.GetComponent<UISprite>().color = Color.gray;
                        }


                        if (nWeaponArmorMode == WeaponArmorMode.weapon && itemSheetName != "arms")
                        {
                            itemTr.gameObject.GetComponent<UISprite>().color = Color.gray;
                        }
                        if (nWeaponArmorMode == WeaponArmorMode.armor && itemSheetName != "armor")
                        {
                            itemTr.gameObject.GetComponent<UISprite>().color = Color.gray;
                        }
                        
                        disableAllSlotTab(sprite.transform);
                        
                        // The slot's tab depends on the sort type: GradeTab for Grade, EvoTab for
                        // Evo, and ETCTab with a caption and an icon for every other type.
                        if (armoryUI.curItemSortType == invenSortItemType.Grade)
                        {
                            sprite.transform.FindChild("GradeTab").gameObject.SetActive(true);

                            // When the grade lookup returns -1, the tab shows 1.
                            int itemGrade = GetItemGrade(itemSheetName, sprite.gameObject);
                            if (itemGrade > -1)
                                sprite.transform.FindChild("GradeTab/Label").GetComponent<UILabel> ().text = itemGrade.ToString();
                            else
                                sprite.transform.FindChild("GradeTab/Label").GetComponent<UILabel> ().text = 1.ToString();
                        }
                        else if (armoryUI.curItemSortType == invenSortItemType.Evo)
                        {
                            sprite.transform.FindChild("EvoTab").gameObject.SetActive(true);
                            
							string maxEvolutionCount = item.MaxEvolutionCount.ToString();
                            // Shown as EvolutionCount/MaxEvolutionCount, for example 2/5.
                            sprite.transform.FindChild("EvoTab/Label").GetComponent<UILabel> ().text = ""+item.EvolutionCount + "/" + maxEvolutionCount;
                            
                        }
                        else
                        {
                            sprite.transform.FindChild("ETCTab").gameObject.SetActive(true);
                            
                            StringBuilder sb = null;
                            // Takes the fourth decimal digit of Dataindex. When that digit is 4,
                            // the Att, Def and Mdef cases read a different stat column.
                            int grade = int.Parse (item.Dataindex.ToString () [3].ToString ());
                            string strCaption = string.Empty;
                            string strImgName = string.Empty;
							
							sprite.transform.FindChild("ETCTab/Sprite").gameObject.SetActive(true);
							sprite.transform.FindChild("ETCTab/Label").GetComponent<UILabel>().color = Color.white;
							// Sets the default caption color and position. The Job case later
							// moves the label to x 0 and changes its color.
							sprite.transform.FindChild("ETCTab/Label").localPosition = new Vector3(15f, -3f, 0f);
							
                            switch (armoryUI.curItemSortType)
                            {
                            case invenSortItemType.Att:
                                {
                                    //공격력
                                    if (grade == 4) {
                                        strCaption = "iabsoluteatt";
                                    } else {
                                        strCaption = "iatt";
                                    }

                                    // Armor shows 0 attack; arms and accessories read the attack
                                    // column from their own sheet.
                                    if(itemSheetName.Equals("armor")){
                                        strCaption = "0";
                                    }
                                    else
                                    {
                                        strCaption = AutoXmlParser.Instance.getAttributeFind( itemSheetName , "iitemdataindex", item.Dataindex.ToString() , strCaption);
                                    }
                                        

                                    // For arms, the base value is scaled by 1 + Evolution and
                                    // truncated to int. A value of 120 with Evolution 0.25 shows
                                    // 150. float.Parse needs the column to hold a number.
                                    if(itemSheetName.Equals("arms")){
                                        int tempV = (int)(float.Parse(strCaption) * (1 + item.Evolution));
                                        strCaption = tempV.ToString();
                                    }

                                    strImgName = "StatIcon_C";
                                }break;
                            case invenSortItemType.Def:
                                {
                                    if (grade == 4) {
                                        strCaption = "iabsolutedef";
                                    } else {
                                        strCaption = "idef";
                                    }

                                    // Mirrors the attack case: arms show 0 defence, and only armor
                                    // is scaled by Evolution.
                                    if(itemSheetName.Equals("arms")){
                                        strCaption = "0";
                                    }else{
                                        strCaption = AutoXmlParser.Instance.getAttributeFind( itemSheetName , "iitemdataindex", item.Dataindex.ToString() , strCaption);
                                    }

                                    if(itemSheetName.Equals("armor")){
                                        int tempV = (int)(float.Parse(strCaption) * (1 + item.Evolution));
                                        strCaption = tempV.ToString();
                                    }
                                    strImgName = "StatIcon_B";
                                }break;
                            case invenSortItemType.Element:
                                {
                                    // Accessories get the same caption and icon as attribute 0.
                                    // Other sheets map iattribute values 0 to 4 onto a localized
                                    // caption and one of EleSEl_1 to EleSEl_5.
                                    if(itemSheetName.Equals("accessary")){
                                        strCaption = LanguageMgr._Instance.getInCodeLanguageString("무속성");
                                        strImgName = "EleSEl_1";
                                    }
                                    else{
                                        strCaption = "iattribute";
                                        strCaption = AutoXmlParser.Instance.getAttributeFind( itemSheetName , "iitemdataindex", item.Dataindex.ToString() , strCaption);
                                        
                                        // Any other attribute value stays as the raw column text,
                                        // with an empty icon name.
                                        switch(strCaption){
                                        case "0":
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("무속성");
                                            strImgName = "EleSEl_1";break;
                                            
                                        case "1":
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("암흑");
                                            strImgName = "EleSEl_2";break;
                                            
                                        case "2":
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("화염");
                                            strImgName = "EleSEl_3";break;
                                            
                                        case "3":
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("신성");
                                            strImgName = "EleSEl_4";break;
                                            
                                        case "4":
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("대지");
                                            strImgName = "EleSEl_5";break;
                                        }
                                    }
                                }break;
                            case invenSortItemType.Evo:
                                {
                                    sb = new StringBuilder();
                                    sb.Append (item.EvolutionCount);
                                    sb.Append ("/");
                                    sb.Append (item.MaxEvolutionCount);
                                    strCaption = sb.ToString ();
									sprite.transform.FindChild("ETCTab/Sprite").gameObject.SetActive(false);
									
									if(item.EvolutionCount == item.MaxEvolutionCount){
										sprite.transform.FindChild("ETCTab/Label").GetComponent<UILabel>().color = new Color(0.66f, 0.98f, 0.13f);
									}
                                }break;
                            case invenSortItemType.Job:
                                {
                                    // For arms and armor, the caption and label color come from
                                    // the itype column. Accessories get one shared caption. The
                                    // label is moved to x 0 for every sheet.
                                    switch(itemSheetName){
                                    case "arms":
                                    case "armor":
                                        {
                                            //00 전사 01 흑법 02 로그 03 신성
                                            string strJobType = AutoXmlParser.Instance.getAttributeFind( itemSheetName , "iitemdataindex", item.Dataindex.ToString() , "itype");
                                            
                                            switch(strJobType){
                                            case "0":
                                                strCaption = LanguageMgr._Instance.getInCodeLanguageString("전사");
                                                sprite.transform.FindChild("ETCTab/Label").GetComponent<UILabel>().color = new Color(0.93f, 0.56f, 0.53f);
                                                break;
                                                
                                            case "1":
                                                strCaption = LanguageMgr._Instance.getInCodeLanguageString("흑법");
                                                sprite.transform.FindChild("ETCTab/Label").GetComponent<UILabel>().color = new Color(0.78f, 0.39f, 0.89f);
                                                break;
                                                
                                            case "2":
                                                strCaption = LanguageMgr._Instance.getInCodeLanguageString("로그");
                                                sprite.transform.FindChild("ETCTab/Label").GetComponent<UILabel>().color = new Color(0.4f, 0.69f, 0.25f);
                                                break;
                                                
                                            case "3":
                                                strCaption = LanguageMgr._Instance.getInCodeLanguageString("신성");
                                                sprite.transform.FindChild("ETCTab/Label").GetComponent<UILabel>().color = new Color(0.54f, 0.94f, 0.84f);
                                                break;
                                            }
                                        }break;
                                    case "accessary"://모두.
                                        {
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("공용");
                                        }break;
                                    }
                                    
									sprite.transform.FindChild("ETCTab/Label").localPosition = new Vector3(0f, -3f, 0f);
                                }break;
                            case invenSortItemType.Mag:
                                {
                                    // Skill amplification applies only to arms: it is read from
                                    // iskillamplify and scaled by 1 + Evolution. Other sheets show
                                    // 0.
                                    strCaption = "iskillamplify";		
                                    if(itemSheetName.Equals("arms")){									
                                        strCaption = AutoXmlParser.Instance.getAttributeFind( itemSheetName , "iitemdataindex", item.Dataindex.ToString() , strCaption);
                                        int tempV = (int)(float.Parse(strCaption) * (1 + item.Evolution));

                                        strCaption = tempV.ToString();
                                    }else{
                                        strCaption = "0";
                                    }
                                    strImgName = "StatIcon_N";
                                }break;
                            case invenSortItemType.Mdef:
                                {
                                    // Follows the Def pattern using the sskilldef or iskilldef
                                    // column: arms show 0, and armor is scaled by Evolution.
                                    if (grade == 4) {
                                        strCaption = "sskilldef";
                                    } else {
                                        strCaption = "iskilldef";
                                    }

                                    if(itemSheetName.Equals("arms")){
                                        strCaption = "0";
                                    }else
                                    {
                                        strCaption = AutoXmlParser.Instance.getAttributeFind( itemSheetName , "iitemdataindex", item.Dataindex.ToString() , strCaption);
                                    }

                                    if(itemSheetName.Equals("armor")){
                                        int tempV = (int)(float.Parse(strCaption) * (1 + item.Evolution));
                                        strCaption = tempV.ToString();
                                    }

                                    strImgName = "StatIcon_E";
                                }break;
                            case invenSortItemType.Type:
                                {
                                    // The caption names the sheet itself, with one Sort_Mark icon
                                    // per sheet.
                                    switch(itemSheetName){
                                    case "arms":
                                        {
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("무기");
                                            strImgName = "Sort_Mark1";
                                            
                                        }break;
                                    case "armor":
                                        {
                                            
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("방어구");
                                            strImgName = "Sort_Mark2";
                                            
                                        }break;
                                    case "accessary":
                                        {
                                            strCaption = LanguageMgr._Instance.getInCodeLanguageString("악세");
                                            strImgName = "Sort_Mark3";
                                            
                                        }break;
                                    }
                                }break;
                            }

                            // The caption and icon are written once, after the switch, from
                            // whichever case filled them.
                            sprite.transform.FindChild ("ETCTab/Label").gameObject.GetComponent<UILabel>().text = strCaption;
                            sprite.transform.FindChild ("ETCTab/Sprite").gameObject.GetComponent<UISprite>().spriteName = strImgName;
                        }
                    }
                    else
                    {
                        // A null entry gets the empty icon, no marker, no tabs, and white so it is
                        // not treated as gray. Touching it finds a null item and changes nothing.
                        sprite.atlas = UIAtlasManager.my.getAtlas("Public");
                        sprite.spriteName = "ItemIcon_None";
                        sprite.transform.FindChild("E").gameObject.SetActive(false);
                        sprite.color = Color.white;
                        
                        disableAllSlotTab(sprite.transform);
                    }					
                }
            }
        }
    }
    
    /// <summary>
    /// 선변 아이템의 효과를 닫는다.
    /// </summary>
    /// <param name="effect">
    /// A <see cref="Transform"/>
    /// </param>
    IEnumerator SlotEffectEnd(Transform effect)
    {
        // Started by name from B_PopupItemTouch with the target's SlotEffect. It hides that effect
        // one second later.
        yield return new WaitForSeconds(1.0f);
        
        effect.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// 인벤 아이템 슬롯의 터치
    /// </summary>
    /// <param name="go">
    /// A <see cref="GameObject"/>
    /// </param>
    private void B_PopupItemTouch(GameObject go)
    {
        // Touching a slot that is already in A or B does nothing.
        if (curSelectedItemA == go || curSelectedItemB == go)
            return;

        // Gray slots ignore touches, and this check is how the graying rules block a choice.
        if (go.GetComponent<UISprite>().color == Color.gray)
            return;
        
        // A lock slot opens a yes/no popup. On yes, buyItemInv runs, and its callback refreshes
        // resources, restarts the Forge's ArmoryMixPopupReset coroutine and shows a confirmation.
        // The lock slot itself is never selected.
        if (go.GetComponent<UISprite>().spriteName == "ItemIcon_Lock") { // 잠금버튼
            PublicPopup.yesAnoPopupOpen (LanguageMgr._Instance.getInCodeLanguageString("아이템 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), () => {
                UserData.userInfo.buyItemInv(()=>{
                    SelsaTra.ResetPublicResource();
                    forge.GetComponent<Forge>().StartCoroutine("ArmoryMixPopupReset");
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템 인벤토리가 확장되었습니다."));
                });
            },null);
            return; // 아무런 효과를 갖지 않음.
        }
        
        // Recovers the hasItem index from the names scrollItemSet gave the row and slot. For
        // example, itemRow2 with ItemSlot4 gives (2 - 1) * 5 + 4 - 1 = 8.
        int itemIdx = int.Parse(go.transform.parent.name.Replace("itemRow", string.Empty))-1;
        itemIdx = itemIdx * 5 + int.Parse(go.name.Replace("ItemSlot", string.Empty))-1;
        
        Item item = null;
        
        if (itemIdx != -1)
        {
            item = UserData.userInfo.hasItem[itemIdx];
        }
        
        if (item != null)
        {
            // The slot being replaced in the active target loses its marker and label first.
            if (curSelectedMixTarget == mixTargetA)
            {
                if (curSelectedItemA != null) {
                    curSelectedItemA.transform.FindChild ("SelectItem").gameObject.SetActive (false);
                    resetItemSlotLabel (curSelectedItemA);
                }
            }
            else if (curSelectedMixTarget == mixTargetB)
            {
                if (curSelectedItemB != null) {
                    curSelectedItemB.transform.FindChild ("SelectItem").gameObject.SetActive (false);
                    resetItemSlotLabel (curSelectedItemB);
                }
            }
                        

            go.transform.FindChild ("SelectItem").gameObject.SetActive (true);
            
            string strAttData = string.Empty;
            string strDefData = string.Empty;
            string strSKilIDef = string.Empty;
            
            string strItemDataIdx = item.Dataindex.ToString();
            // Keeps the first four characters of Dataindex, so Dataindex needs at least eight
            // characters. Prefix 9902 maps to arms, 9903 to armor and 9904 to accessary; any other
            // prefix leaves the sheet name empty.
            string equipValue = strItemDataIdx.Remove(4, 4);
            
            if(equipValue.Equals("9902")){
                strAttData = "arms";
                strDefData = "iatt";
                strSKilIDef = "pskillamplify";
            }else if(equipValue.Equals("9903")){
                strAttData = "armor";
                strDefData = "idef";
                strSKilIDef = "pskilldef";
            }else if(equipValue.Equals("9904")){
                strAttData = "accessary";
                strDefData = string.Empty;
                strSKilIDef = string.Empty;
            }
            
            // The description column name itself comes from LanguageMgr, so the text is read from
            // the language-specific column.
            string strCaption  = AutoXmlParser.Instance.getAttributeFind( strAttData , "iitemdataindex", strItemDataIdx , LanguageMgr._Instance.getSheetLanguageString ("sdescription"));

            // Turns each literal backslash-n pair into a line break. When the text has at least
            // three underscore-separated parts, only the third is kept, so a_b_c becomes c.
            strCaption = strCaption.Replace("\\n", "\n");
            string[] strSplit = strCaption.Split('_');
            if(strSplit.Length >=3){
                strCaption = strSplit[2];
            }else{
                strCaption = strCaption;
            }
            
            // Fills the placeholders: #1 with the attack or defence column, #2 with the item's
            // Evolution, and #3 with the skill column. For accessories, the stat and skill column
            // names are empty.
            string tempStr =AutoXmlParser.Instance.getAttributeFind( strAttData , "iitemdataindex", item.Dataindex.ToString() , strDefData);
            strCaption = strCaption.Replace("#1", tempStr);
            
            tempStr = item.Evolution.ToString();
            strCaption = strCaption.Replace("#2", tempStr);//itemEvo
            
            tempStr = AutoXmlParser.Instance.getAttributeFind( strAttData , "iitemdataindex", item.Dataindex.ToString() , strSKilIDef);
            strCaption = strCaption.Replace("#3", tempStr);//mixEvo
            
            // Going up from slot to row, item parent and scroll view reaches this popup four
            // levels up; its ItemInfo/Label shows the text.
            go.transform.parent.parent.parent.parent.FindChild ("ItemInfo/Label").gameObject.GetComponent<UILabel>().text = strCaption;
            curLastSelectedItem = go.transform;
            
            UISprite targetSprite = null;
            
            // Only the active target takes the item. It plays a one-second SlotEffect and a sound,
            // and gets its icon further down.
            if (curSelectedMixTarget == mixTargetA)
            {
                curSelectedItemA = go;
                
                targetSprite = mixTargetA.GetComponent<UISprite>();
                
                Transform effect = mixTargetA.transform.FindChild("SlotEffect");
                
                effect.gameObject.SetActive(true);
                
                StartCoroutine("SlotEffectEnd", effect);
                SoundManager.my.effectSoundPlay("item_equip");
            }
            if (curSelectedMixTarget == mixTargetB)
            {
                curSelectedItemB = go;
                
                targetSprite = mixTargetB.GetComponent<UISprite>();
                
                Transform effect = mixTargetB.transform.FindChild("SlotEffect");
                
                effect.gameObject.SetActive(true);
                
                StartCoroutine("SlotEffectEnd", effect);
                SoundManager.my.effectSoundPlay("item_equip");
            }
            
            // 합성 버튼
            Transform buttonMix = transform.FindChild("ButtonMix");
            UISprite buttonMixSprite = buttonMix.gameObject.GetComponent<UISprite>();
			buttonMixSprite.spriteName = "BSButton_A";
            
            transform.FindChild("Altar_label07").gameObject.SetActive(true);
            transform.FindChild("Altar_label08").gameObject.SetActive(false);
            transform.FindChild("Altar_label09").gameObject.SetActive(false);

            if (curSelectedItemA != null && curSelectedItemB != null)
            {
                // Both grades are looked up with the sheet name of the slot just touched. The
                // mode-based graying keeps both sides on the same sheet.
                int itemGradeA = GetItemGrade(strAttData, curSelectedItemA);
                int itemGradeB = GetItemGrade(strAttData, curSelectedItemB);
                
                // When both lookups give -1, the pair gets default markers, no labels and a cost
                // of 0, and the button stays on A.
                if (itemGradeA == -1 && itemGradeB == -1) {
                    curSelectedItemA.transform.FindChild ("SelectItem").GetComponent<UISprite> ().spriteName = "Icon_Select_Default";
                    curSelectedItemB.transform.FindChild ("SelectItem").GetComponent<UISprite> ().spriteName = "Icon_Select_Default";

                    resetItemSlotLabel (curSelectedItemA);
                    resetItemSlotLabel (curSelectedItemB);

                    transform.FindChild ("Gold/GLabel").GetComponent<UILabel> ().text = "0";
                }
                else if (itemGradeA == itemGradeB) { // 합성버튼
                    Transform buttonMixB = transform.FindChild ("ButtonMix");
                    UISprite buttonMixSpriteB = buttonMixB.gameObject.GetComponent<UISprite> ();
					buttonMixSpriteB.spriteName = "BSButton_B";//itemMix
                    
                    transform.FindChild ("Altar_label07").gameObject.SetActive (false);
                    transform.FindChild ("Altar_label08").gameObject.SetActive (true);
                    transform.FindChild ("Altar_label09").gameObject.SetActive (false);
                    
                    curSelectedItemA.transform.FindChild ("SelectItem").GetComponent<UISprite> ().spriteName = "Icon_Select_Mix";
                    curSelectedItemB.transform.FindChild ("SelectItem").GetComponent<UISprite> ().spriteName = "Icon_Select_Mix";


                    setItemSlotLabel(curSelectedItemA, LanguageMgr._Instance.getInCodeLanguageString("합성"), new Color(255f, 255f, 0f), true);
                    setItemSlotLabel(curSelectedItemB, LanguageMgr._Instance.getInCodeLanguageString("합성"), new Color(255f, 255f, 0f), true);

                    if (nWeaponArmorMode == WeaponArmorMode.weapon)
                    {
                        // The cost is read from the strengthen sheet, keyed by the sum of the
                        // grades; grades 2 and 2 use imixclass 4. An empty result leaves the gold
                        // label unchanged.
                        string _armsGold = AutoXmlParser.Instance.getAttributeFind("armsstrengthen", "imixclass", (itemGradeA + itemGradeB).ToString(), "iarmscost");
                        if(_armsGold.Length > 0){
                            int tPrice = int.Parse(_armsGold);
                            transform.FindChild ("Gold/GLabel").GetComponent<UILabel> ().text = ""+tPrice;
                        }
                    }
                    else if (nWeaponArmorMode == WeaponArmorMode.armor)
                    {
                        string _armorGold = AutoXmlParser.Instance.getAttributeFind("armorstrengthen", "imixclass", (itemGradeA + itemGradeB).ToString(), "iarmororcost");
                        if(_armorGold.Length > 0){
                            int tPrice = int.Parse(_armorGold);
                            transform.FindChild ("Gold/GLabel").GetComponent<UILabel> ().text = ""+tPrice;
                        }
                    }                    
                }
                else if (itemGradeA != itemGradeB) { // 강화버튼
                    Transform buttonMixB = transform.FindChild ("ButtonMix");
                    UISprite buttonMixSpriteB = buttonMixB.gameObject.GetComponent<UISprite> ();
                    buttonMixSpriteB.spriteName = "BSButton_C";//itemupgrade
                    
                    transform.FindChild ("Altar_label07").gameObject.SetActive (false);
                    transform.FindChild ("Altar_label08").gameObject.SetActive (false);
                    transform.FindChild ("Altar_label09").gameObject.SetActive (true);
                    
                    curSelectedItemA.transform.FindChild ("SelectItem").GetComponent<UISprite> ().spriteName = "Icon_Select_Upgrade";
                    curSelectedItemB.transform.FindChild ("SelectItem").GetComponent<UISprite> ().spriteName = "Icon_Select_Upgrade";
                    
                    string strMixA = null;
                    string strMixB = null;

                    // The higher-grade side gets the upgrade label and the lower-grade side the
                    // material label, matching which item B_PopupMixEvoButtonTouch upgrades.
                    if (itemGradeA > itemGradeB) {
                        setItemSlotLabel(curSelectedItemA, LanguageMgr._Instance.getInCodeLanguageString("강화"), new Color(0f, 255f, 0f), true);
                        setItemSlotLabel(curSelectedItemB, LanguageMgr._Instance.getInCodeLanguageString("재료"), new Color(0f, 255f, 0f), true);
                    } else if (itemGradeA < itemGradeB) {
                        setItemSlotLabel(curSelectedItemA, LanguageMgr._Instance.getInCodeLanguageString("재료"), new Color(0f, 255f, 0f), true);
                        setItemSlotLabel(curSelectedItemB, LanguageMgr._Instance.getInCodeLanguageString("강화"), new Color(0f, 255f, 0f), true);
                    }
						
                    strMixA = "" + itemGradeA;
                    strMixB = "" + itemGradeB;
                    
                    
                    if (strMixA.Length > 0 && strMixB.Length > 0)
                    {
                        if (nWeaponArmorMode == WeaponArmorMode.weapon)
                        {
                            // Uses the same grade-sum key as the mix cost. Grades 3 and 1 use
                            // imixclass 4.
                            string _valueGold = AutoXmlParser.Instance.getAttributeFind("armsstrengthen", "imixclass", (itemGradeA + itemGradeB).ToString(), "iarmscost");
                            int tPrice = int.Parse(_valueGold);
                            transform.FindChild ("Gold/GLabel").GetComponent<UILabel> ().text = "" + tPrice;
                        }
                        else if (nWeaponArmorMode == WeaponArmorMode.armor)
                        {
                            string _valueGold = AutoXmlParser.Instance.getAttributeFind("armorstrengthen", "imixclass", (itemGradeA + itemGradeB).ToString(), "iarmororcost");
                            int tPrice = int.Parse(_valueGold);
                            transform.FindChild ("Gold/GLabel").GetComponent<UILabel> ().text = "" + tPrice;
                        }
                    }
                }
            } else {
                // With only one side filled, the grid is grayed again against the chosen item's
                // grade. If that item's UseCharIndex is above zero, the grid grays every item with
                // UseCharIndex above zero and every item of equal or higher grade. Otherwise it
                // grays only items with UseCharIndex above zero whose grade is at or below the
                // chosen one.
                if (item.UseCharIndex > 0) {
                    string strGrade = SelsaTra.getItemGradeForXmlSheet(item.Dataindex.ToString ());

                    int nGrade = int.Parse (strGrade);

                    SetGrayItemSlotNoEquip (nGrade);
                } else {
                    string strGrade = SelsaTra.getItemGradeForXmlSheet(item.Dataindex.ToString ());

                    int nGrade = int.Parse (strGrade);

                    SetGrayItemSlotEquip (nGrade);
                }
            } 

            // Shows the item's icon on the target that received it.
            string iconIndex = AutoXmlParser.Instance.getAttributeFind(strAttData, "iitemdataindex", item.Dataindex.ToString(), "iiconindex");
            string strAtlas = UIAtlasManager.my.getSpriteAtlasName(iconIndex);
            
            targetSprite.atlas = UIAtlasManager.my.getAtlas(strAtlas);
            targetSprite.spriteName = iconIndex;
            

        }
    }
    
    /// <summary>
    /// ResetGrayItemSlot
    /// </summary>
    private void ResetGrayItemSlot()
    {
        // Restores mode-based graying on every item row. The last row is skipped, because
        // scrollItemSet makes it the lock row. Indices follow the same five-per-row rule.
        Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

        for (int i = 0; i < itemParent.childCount - 1; i++)
        {
            Transform itemRow = itemParent.GetChild(i);

            for (int j = 0; j < itemRow.childCount; j++)
            {
                Transform itemSlot = itemRow.GetChild(j);
                
                int itemIdx = i * 5 + j;
                
                Item item = UserData.userInfo.hasItem[itemIdx];

                // Null entries keep their current look.
                if (item == null)
                    continue;

                string strItemSheet = forge.getItemSheetName(item);
                
                if (strItemSheet == "accessary")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }
                else if (nWeaponArmorMode == WeaponArmorMode.weapon && strItemSheet != "arms")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }
                else if (nWeaponArmorMode == WeaponArmorMode.armor && strItemSheet != "armor")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }           
                else {
                    itemSlot.GetComponent<UISprite>().color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// 입력된 grade 이상의 슬롯의 아이템들을 회색으로 만든다.
    /// </summary>
    private void SetGrayItemSlotNoEquip(int nGrade)
    {
        // Uses the same row loop and index rule as ResetGrayItemSlot.
        Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

        for (int i = 0; i < itemParent.childCount - 1; i++)
        {
            Transform itemRow = itemParent.GetChild(i);

            for (int j = 0; j < itemRow.childCount; j++)
            {
                Transform itemSlot = itemRow.GetChild(j);
                
                int itemIdx = i * 5 + j;
                
                Item item = UserData.userInfo.hasItem[itemIdx];

                if (item == null)
                    continue;
                
                string strItemSheet = forge.getItemSheetName(item);

                // The checks run in order and the first match decides. Grade is compared only for
                // selectable items whose UseCharIndex is zero or less. With nGrade 3, grades 3 and
                // above turn gray and grades 1 and 2 stay white.
                if (item.UseCharIndex > 0) {
                    itemSlot.GetComponent<UISprite> ().color = Color.gray;
                } else if (strItemSheet == "accessary") {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }
                else if (nWeaponArmorMode == WeaponArmorMode.weapon && strItemSheet != "arms")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }
                else if (nWeaponArmorMode == WeaponArmorMode.armor && strItemSheet != "armor")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }           
                else {

                    string strGrade = SelsaTra.getItemGradeForXmlSheet(item.Dataindex.ToString ());

                    int itemGrade = int.Parse (strGrade);

                    if (itemGrade >= nGrade) {
                        itemSlot.GetComponent<UISprite> ().color = Color.gray;
                    } else {
                        itemSlot.GetComponent<UISprite> ().color = Color.white;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 입력된 grade 이하의 슬롯의 아이템들을 회색으로 만든다.
    /// </summary>
    private void SetGrayItemSlotEquip(int nGrade)
    {
        Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

        for (int i = 0; i < itemParent.childCount - 1; i++)
        {
            Transform itemRow = itemParent.GetChild(i);

            for (int j = 0; j < itemRow.childCount; j++)
            {
                Transform itemSlot = itemRow.GetChild(j);
                
                int itemIdx = i * 5 + j;
                
                Item item = UserData.userInfo.hasItem[itemIdx];

                if (item == null)
                    continue;
                
                string strItemSheet = forge.getItemSheetName(item);
                
                if (strItemSheet == "accessary")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }
                else if (nWeaponArmorMode == WeaponArmorMode.weapon && strItemSheet != "arms")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }
                else if (nWeaponArmorMode == WeaponArmorMode.armor && strItemSheet != "armor")
                {
                    itemSlot.GetComponent<UISprite>().color = Color.gray;
                }           
                else if (item.UseCharIndex <= 0) { // 장착아이템이 아니면...
                    itemSlot.GetComponent<UISprite>().color = Color.white;
                }
                else {

                    string strGrade = SelsaTra.getItemGradeForXmlSheet(item.Dataindex.ToString ());

                    int itemGrade = int.Parse (strGrade);

                    if (itemGrade <= nGrade) {
                        itemSlot.GetComponent<UISprite> ().color = Color.gray;
                    } else {
                        itemSlot.GetComponent<UISprite> ().color = Color.white;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the text and color to the slot's Label child and sets its visibility;
    /// resetItemSlotLabel hides it again.
    /// </summary>
    private void setItemSlotLabel(GameObject item, string text, Color color, bool bIsActive)
    {
        UILabel label = item.transform.FindChild ("Label").GetComponent<UILabel> ();

        label.text = text;
        label.color = color;
        label.gameObject.SetActive (bIsActive);
    }

    private void resetItemSlotLabel(GameObject item)
    {
        item.transform.FindChild ("Label").GetComponent<UILabel> ().gameObject.SetActive (false);
    }

    /// <summary>
    /// Derives the hasItem index from the row and slot names and returns the grade that
    /// getItemGradeForXmlSheet gives for that sheet. int.Parse needs that lookup to return a
    /// number.
    /// </summary>
    private int GetItemGrade(string strItemSheet, GameObject item)
    {
        int itemIdx = int.Parse(item.transform.parent.name.Replace("itemRow", string.Empty)) - 1;
        itemIdx = itemIdx * 5 + int.Parse(item.name.Replace("ItemSlot", string.Empty)) - 1;
        
        // This index comes from itemRow1 with ItemSlot0: 0 * 5 + 0 - 1 = -1. It returns 1 without
        // a lookup.
        if (itemIdx == -1) {
            return 1;
        }
        
        Item tempItem = UserData.userInfo.hasItem[itemIdx];

        return int.Parse(SelsaTra.getItemGradeForXmlSheet(strItemSheet, tempItem.Dataindex.ToString ()));
    }
    
    /// <summary>
    /// 버튼아이템자세히 눌렀을 때
    /// </summary>
    /// <param name="go">
    /// A <see cref="GameObject"/>
    /// </param>
    private void DetailButtonTouch(GameObject go)
    {	
        // Uses the last slot that was given to a target. Nothing happens before the first
        // selection.
        if (curLastSelectedItem != null)
        {
            int slotIdx = int.Parse(curLastSelectedItem.name.Replace("ItemSlot", string.Empty));
            int rowIdx = int.Parse(curLastSelectedItem.parent.name.Replace("itemRow", string.Empty));
            int ItemIdx = (rowIdx - 1) * 5 + (slotIdx - 1);
            
            Item item = UserData.userInfo.hasItem[ItemIdx];
            
            PublicPopup.itemPublicPopupOpen (item);
            
            // The item popup opens with all three result markers hidden.
            PublicPopup.My.transform.FindChild("Item_Popup/Fail").gameObject.SetActive(false);
            PublicPopup.My.transform.FindChild("Item_Popup/Success").gameObject.SetActive(false);
            PublicPopup.My.transform.FindChild("Item_Popup/Great").gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// 버튼 정렬모드를 눌렀을 
    /// </summary>
    /// <param name="go">
    /// A <see cref="GameObject"/>
    /// </param>
    private void ModeButtonTouch(GameObject go)
    {
        // Opens the sort popup, marks the current sort entry, then hides this popup.
        armoryUI.transform.FindChild("SortPopup").gameObject.SetActive(true);
        
        Transform el = armoryUI.transform.FindChild("SortPopup/Sort_Item");
        StringBuilder sb = new StringBuilder();
        
        for (int i = 0; i < el.childCount; ++i)
        {
            sb = new StringBuilder();
            
            sb.Append("Item_");
            sb.Append(i.ToString("00"));
            
            Transform target = el.FindChild(sb.ToString());
            UISprite targetSpr = target.gameObject.GetComponent<UISprite> ();
            
            sb = new StringBuilder();
            
            sb.Append("ItemSort_");
            sb.Append(i.ToString("00"));
            
            // Child Item_NN gets sprite ItemSort_NN when NN equals the sort type's integer value,
            // and ItemSort_NN_ otherwise. With sort value 2, Item_02 shows ItemSort_02 and Item_00
            // shows ItemSort_00_.
            if ((int) armoryUI.curItemSortType != i)
            {
                sb.Append("_");
            }
            
            targetSpr.spriteName = sb.ToString();
        }
        
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// MIX타겟을 눌렀을 때
    /// </summary>
    /// <param name="go">
    /// A <see cref="GameObject"/>
    /// </param>
    private void B_PopupMixTargetTouch(GameObject go)
    {
        // Touching the active target while it shows an icon clears that side; touching the other
        // target switches to it. In both cases, the touched target ends up active with its Select
        // shown.
        Transform target = null;
        UISprite targetSpr = null;
        
        if (curSelectedMixTarget != null)
        {
            target = curSelectedMixTarget.transform.FindChild("Select");
            targetSpr = curSelectedMixTarget.GetComponent<UISprite>();
            
            if (curSelectedMixTarget == go)
            {
                if (target.gameObject.activeInHierarchy == true && targetSpr.spriteName != "ItemIcon_None")
                {
                    // 해제 처리 부분
                    Transform tItem = null;
                    Debug.Log("B_Popup.cs 456 go.name="+go.name);
                    // The side is chosen by object name, so the targets must keep the names
                    // TargetItemA and TargetItemB.
                    if (go.name == "TargetItemA") {
                        tItem = curSelectedItemA.transform;
                        curSelectedItemA = null;
                    } else if (go.name == "TargetItemB") {
                        tItem = curSelectedItemB.transform;
                        curSelectedItemB = null;
                    }
                    
                    // Clearing one side also blanks the other side's label text and returns the
                    // button, gold label and altar labels to the A state, because one item alone
                    // has no mix or upgrade.
                    if (tItem != null) {
                        targetSpr.atlas = UIAtlasManager.my.getAtlas ("Public");
                        targetSpr.spriteName = "ItemIcon_None";
                        
                        tItem.transform.FindChild("SelectItem").gameObject.SetActive(false);

                        tItem.transform.FindChild ("Label").GetComponent<UILabel> ().text = string.Empty;

                        if (curSelectedItemA != null)
                            curSelectedItemA.transform.FindChild ("Label").GetComponent<UILabel> ().text = string.Empty;

                        if (curSelectedItemB != null)
                            curSelectedItemB.transform.FindChild ("Label").GetComponent<UILabel> ().text = string.Empty;
                        
                        transform.FindChild("ButtonMix").GetComponent<UISprite>().spriteName = "BSButton_A";
                        
                        transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text = "0";
                        
                        transform.FindChild("Altar_label07").gameObject.SetActive(true);
                        transform.FindChild("Altar_label08").gameObject.SetActive(false);
                        transform.FindChild("Altar_label09").gameObject.SetActive(false);
                    }
                }
                
                // The Select marker is hidden here and shown again at the end, because go stays
                // the active target.
                target.gameObject.SetActive(false);

                // Once both sides are empty, mode-based graying replaces the grade-based graying
                // set by B_PopupItemTouch.
                if (curSelectedItemA == null && curSelectedItemB == null) // 예외처리.
                    ResetGrayItemSlot ();
            }
            else
            {
                target.gameObject.SetActive(false);
                
                curSelectedMixTarget = null;
            }
        }
        
        curSelectedMixTarget = go;
        
        go.transform.FindChild("Select").gameObject.SetActive(true);
    }

    /// <summary>
    /// 게임오브젝트로부터 아이템을 추출한다.
    /// </summary>

    Item getItemFromGameObject(GameObject obj)
    {
        // Uses the same name-to-index rule as the touch handler. The returned entry may be null.
        string rowIdx = obj.transform.parent.name.Replace ("itemRow", string.Empty);
        string slotIdx = obj.name.Replace ("ItemSlot", string.Empty);

        Item tItem = UserData.userInfo.hasItem [((int.Parse (rowIdx) - 1) * 5) + int.Parse (slotIdx) - 1];

        return tItem;
    }
    
    int getHasItemIndexForKey(string i_key)
    {
        List<Item> tItems = UserData.userInfo.hasItem;
        
        // Linear search for the first non-null entry with the given I_key. Returns -1 when nothing
        // matches.
        for (int i = 0; i < tItems.Count; ++i)
        {
            if (tItems[i] != null)
            {
                if (tItems[i].I_key.Equals(i_key))
                {
                    return i;
                }
            }
        }
        
        return -1;
    }

    /// <summary>
    /// 호출되지 않음 GC문제를 일으킬 가능성 완전히 제거해줌.
    /// </summary>
    void boolDelegate(bool b)
    {

    }

    void deletePopupItemForHasItem(GameObject objItem)
    {
        // Drops the slot's item locally. Its key is removed from invenItemIndexDic and its hasItem
        // entry is set to null without shrinking the list, so every other slot keeps its index.
        string rowIdx = objItem.transform.parent.name.Replace("itemRow", string.Empty);
        string slotIdx = objItem.name.Replace("ItemSlot", string.Empty);

        int ItemIdx = ((int.Parse(rowIdx) - 1) * 5) + int.Parse(slotIdx) - 1;
        int itemIdx = ItemIdx;

        if (itemIdx != -1)
        {
            Item item = UserData.userInfo.hasItem[itemIdx];
            
            if (item != null)
            {
                int hasItemIdx = getHasItemIndexForKey(item.I_key); // 아이템을 지우기전 hasItems의 인덱스를 따온다. 아래 코드들에 의해 itemIdx와 차이가 발생할 수 있음. 
                
                if (hasItemIdx != -1)
                {
                    UserData.UserSaveData.invenItemIndexDic.Remove(UserData.userInfo.hasItem[hasItemIdx].I_key);
                    UserData.userInfo.hasItem[hasItemIdx] = null;
                    
                    objItem.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
                    objItem.GetComponent<UISprite>().spriteName = "ItemIcon_None";
                    
                    // Hides every child of the slot, including the marker, the label and the tabs.
                    for (int i = 0; i < objItem.transform.childCount; ++i)
                    {
                        objItem.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
        }


    }

    Item increaseItemEvo(GameObject obj, int nGrade)
    {
        Item item = getItemFromGameObject (obj);
        
        item.EvolutionCount += 1;
        
        float fProb = 0f;
        
        string scon =AutoXmlParser.Instance.getAttributeFind ("mixrate", "imixclass", nGrade.ToString(), "pprobability2");
        scon = scon.Replace("%",string.Empty);

        fProb = float.Parse ((scon)) * 0.01f;
        
        float fRand = UnityEngine.Random.Range(0f, 1f);

        if (fRand <= fProb)
        {
            string strSuccessCon = AutoXmlParser.Instance.getAttributeFind("mixrate", "imixclass", nGrade.ToString(), "fincreasevalue2");
            float fItemSuccessRate = float.Parse (strSuccessCon);

            item.Evolution += 1f - fItemSuccessRate;
        }
        else if (fRand > fProb)
        {
            string strNotItemSuccessCon = AutoXmlParser.Instance.getAttributeFind("mixrate", "imixclass", nGrade.ToString(), "fincreasevalue1");
            float fNotItemSuccessRate = float.Parse (strNotItemSuccessCon);

            item.Evolution += 1f - fNotItemSuccessRate;
        }
        
        return item;
    }

    /// <summary>
    /// 강화/합성 버튼을 눌렀을 
    /// </summary>
    /// <param name="go">
    /// A <see cref="GameObject"/>
    /// </param>
    private void B_PopupMixEvoButtonTouch(GameObject go)
    {
        // The price is whatever B_PopupItemTouch last wrote to the gold label, or 0 after
        // initSelected. It must be numeric for int.Parse.
        int nPrice = int.Parse(transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text);
                
        SI_Mgr.SystemLog("P_Popup.cs 676 nPrice =" + nPrice + " UserData.userInfo.resourcesGet=" + UserData.userInfo.resourcesGet(ResourcesName.gold));

        if (nPrice > UserData.userInfo.resourcesGet(ResourcesName.gold))
        {
            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("소지 골드가 부족합니다."));
            return;
        }
        
        Forge forge = GameObject.Find("Forge").GetComponent<Forge>();
        
        UISprite fromObj = go.GetComponent<UISprite>();

        // The button's sprite name, set by B_PopupItemTouch, chooses the action: B mixes, C
        // upgrades, and A does nothing.
        if (fromObj.spriteName.Equals("BSButton_B"))
        {
            Item itemA = this.getItemFromGameObject (curSelectedItemA);
            Item itemB = this.getItemFromGameObject (curSelectedItemB);
            
            int itemAGrade = GetItemGrade (forge.getItemSheetName (itemA), curSelectedItemA);
            
            // A mix is refused when either item's UseCharIndex is above zero, or when A's grade is
            // 5 or more.
            if (itemA.UseCharIndex > 0 || itemB.UseCharIndex > 0)
            {
                PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString("장비중인 아이템은 합성할 수 없습니다."));
                return;
            }
            else if(itemAGrade >= 5){
				PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString("합성 한계등급을 초과하였습니다."));
				return;
			}
            
            // WaitFilter is shown before the request. The failure branch hides it and restores
            // ArmoryUI and its back button; on success, the parsed JSON goes to
            // forge.startMixAnimation.
            GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(true);
            
            string itemIDA = this.getItemFromGameObject(curSelectedItemA).I_key;
            string itemIDB = this.getItemFromGameObject(curSelectedItemB).I_key;
            
            // Stores A's grade on the Forge before the request.
            forge.nOrgItemGrade = int.Parse(SelsaTra.getItemGradeForXmlSheet(this.getItemFromGameObject(curSelectedItemA).Dataindex.ToString()));

// 합성하는 부분 ---------------
            string result_combine = CLogicClients.Instance.simulate("user/item/combine", REST.HTTPMethod.POST, new Dictionary<string, string>{
					{ "i_keyA", itemIDA},
					{ "i_keyB", itemIDB},
				});

            // A returned string of length 0 or 1 is handled as a failure.
            if (result_combine.Length > 1) {
                Dictionary<string, object> dicRes = JsonParser.jsonReader (result_combine);
                forge.startMixAnimation (dicRes);
            } else {

                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").gameObject.SetActive(true);
                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").transform.FindChild("BackButton").gameObject.SetActive(true);
                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
            }
			

        }
        else if (fromObj.spriteName.Equals("BSButton_C"))
        {
            Item itemA = this.getItemFromGameObject(curSelectedItemA);
            Item itemB = this.getItemFromGameObject(curSelectedItemB);
            Item itemMain = null;
            
            int itemAGrade = GetItemGrade(forge.getItemSheetName(itemA), curSelectedItemA);
            int itemBGrade = GetItemGrade(forge.getItemSheetName(itemB), curSelectedItemB);
            
            // The higher-grade item is the one upgraded. This needs the grades to differ, as they
            // did when the C sprite was set; otherwise itemMain stays null.
            if (itemAGrade > itemBGrade)
            {
                itemMain = itemA;
            }
            else if (itemBGrade > itemAGrade)
            {
                itemMain = itemB;
            }
            
            // At the evolution cap, the upgrade stops with a message and the selection is cleared.
            if (itemMain.EvolutionCount >= itemMain.MaxEvolutionCount)
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("더이상 강화할 수 없습니다."));
                initSelected();
                return;
            }
            
            // Hides every child of BrisaDex before the request. The failure branch turns ArmoryUI
            // and its back button on again.
            BrisaDex.SetActiveAllChild (GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex"), false);
            // The keys are read before deleteEvoItem runs, because it sets the lower-grade hasItem
            // entry to null; reading afterwards would return a null Item.
            string itemIDA = this.getItemFromGameObject(curSelectedItemA).I_key;
            string itemIDB = this.getItemFromGameObject(curSelectedItemB).I_key;


//전처리 부분
            armoryUI.transform.FindChild("Blacksmith_B/B_Popup").GetComponent<B_Popup>().deleteEvoItem();

            string result_evo = CLogicClients.Instance.simulate("user/item/strengthen", REST.HTTPMethod.POST, new Dictionary<string, string>{
                { "i_keyA", itemIDA},
                { "i_keyB", itemIDB},
            });

            if (result_evo.Length > 1) {
                Dictionary<string, object> dicRes = JsonParser.jsonReader (result_evo);

                forge.startEvoAnimation (dicRes);
            } else {
                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").gameObject.SetActive(true);
                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").transform.FindChild("BackButton").gameObject.SetActive(true);
                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
            }
            
            // Clears the selection whether or not the request returned data.
            initSelected();
        }
    }
    
    /// <summary>
    /// 강화된 아이템을 지운다.
    /// </summary>

    public void deleteEvoItem()
    {
        // Removes the lower-grade of the two selected items locally, using the mode's sheet for
        // both grade lookups. Equal grades remove nothing. Both curSelectedItemA and
        // curSelectedItemB must be set.
        string strAttData = string.Empty;

        if (nWeaponArmorMode == WeaponArmorMode.weapon) {
            strAttData = "arms";
        } else if (nWeaponArmorMode == WeaponArmorMode.armor) {
            strAttData = "armor";
        }
        
        int itemAGrade = GetItemGrade(strAttData, curSelectedItemA);
        int itemBGrade = GetItemGrade(strAttData, curSelectedItemB);
        
        if (itemAGrade > itemBGrade)
        {
            deletePopupItemForHasItem(curSelectedItemB);
        }
        else if (itemBGrade > itemAGrade)
        {
            deletePopupItemForHasItem(curSelectedItemA);
        }
    }
    
    /// <summary>
    /// 합성된 아이템을 지운다.
    /// </summary>
    public void deleteMixItem()
    {
        // Removes both selected items locally, so both selections must still be set when this is
        // called.
        deletePopupItemForHasItem(curSelectedItemA);
        deletePopupItemForHasItem(curSelectedItemB);
    }
}
