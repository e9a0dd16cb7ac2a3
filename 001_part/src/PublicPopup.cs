/*
 * Shows the game's shared popup panel for items, followers, enemy monsters, plain text messages
 * and the charge screen, all as child panels of one scene object. Static entry points reach that
 * object through the lazily cached My instance, set curPopupType and activate the root, then call
 * a private filler that reads game data through AutoXmlParser and writes labels, sprites and a 3D
 * model into the child panel. Text popups keep their yes and no callbacks in fields until
 * popupButtonEvent runs them. close uses curPopupType to decide which child to reset, runs any
 * pending close callback once and leaves the type at non; OnDisable resets every panel the same
 * way.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using TorroRo;

public partial class PublicPopup : UIBase
{
    /// <summary>
    /// Cached instance behind My; it is looked up on first use and reused after that.
    /// </summary>
    static PublicPopup my;

    /// <summary>
    /// The kind of popup currently shown; close reads it to choose which child panel to reset, so
    /// every opener sets it before showing anything.
    /// </summary>
    public PublicPopUpType curPopupType;
    /// <summary>
    /// Runs when the first or third text-popup button is pressed; textPopupOpen replaces it on each
    /// open.
    /// </summary>
    CustomDelegate textPopopYesDelegate;
    /// <summary>
    /// Close callbacks added by monPublicPopupOpen; close runs them once and then clears the field,
    /// so handlers never survive into the next popup.
    /// </summary>
    CustomDelegate publicPopupDelegate;
    /// <summary>
    /// Runs when the second text-popup button is pressed; replaced on each text-popup open, like
    /// the yes callback.
    /// </summary>
    CustomDelegate textPopupNoDelegate;

    /// <summary>
    /// Finds the PublicPopup component on UI Root/PopUpUI under the GameScene object the first time
    /// it is needed. Unity's overloaded == treats a destroyed object as null, so the lookup runs
    /// again after the cached object is gone; it throws if GameScene or that child path is missing.
    /// </summary>
    public static PublicPopup My
    {
        get
        {
            if (my == null)
            {
                my = GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI").gameObject.GetComponent<PublicPopup>();
            }
            return my;
        }
    }
    /// <summary>
    /// Opens the popup for an entry of the user's own inventory; inventoryIndex indexes hasItem for
    /// items and hasMonster for monsters, and an out-of-range index throws. The etc type only
    /// activates the root and fills nothing.
    /// </summary>
    public static void publicPopupOpen(PublicPopUpType type, int inventoryIndex)
    {
        My.curPopupType = type;
        My.gameObject.SetActive(true);
        switch (type)
        {
            case PublicPopUpType.item:
                // This path passes the stored item straight through and does not fill
                // MaxEvolutionCount, so the upgrade label shows whatever the inventory entry
                // already holds.
                My.itemPopupOpen(UserData.userInfo.hasItem[inventoryIndex], true);
                break;
            case PublicPopUpType.monster:
                My.monPopupOpen(UserData.userInfo.hasMonster[inventoryIndex], true, true);
                break;
            case PublicPopUpType.etc:
                break;
        }
    }
    /// <summary>
    /// Shows an item as an animated result: the Animator, TweenScale and ResultItemPopup on
    /// Item_Popup are switched on, and the static Sprite and the three flare objects are hidden.
    /// close undoes each of these switches.
    /// </summary>
    public static void itemResultItem(Item item)
    {
        My.curPopupType = PublicPopUpType.item;
        My.gameObject.SetActive(true);
        My.transform.FindChild("Item_Popup").gameObject.GetComponent<Animator>().enabled = true;
        My.transform.FindChild("Item_Popup").gameObject.GetComponent<TweenScale>().enabled = true;
        My.transform.FindChild("Item_Popup/Sprite").gameObject.SetActive(false);
        My.transform.FindChild("Item_Popup").gameObject.GetComponent<ResultItemPopup>().enabled = true;
        // Flare01, Flare02 and Flare03 are hidden here; the loop runs for i = 1, 2 and 3.
        for (int i = 1; i < 4; i++)
        {
            My.transform.FindChild("Item_Popup/Flare0" + i.ToString()).gameObject.SetActive(false);
        }
        // A zero MaxEvolutionCount is filled from the data table. The fourth digit of the data
        // index picks the table: for an index such as 99021234 the digit is '2', so imax comes
        // from arms; '3' reads armor; '4' keeps it at 0. Any other digit leaves it unchanged.
        if (item.MaxEvolutionCount == 0)
        {
            // The index needs at least four digits, or the character lookup throws.
            switch (item.Dataindex.ToString()[3])
            {
                case '2':
                    item.MaxEvolutionCount = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", item.Dataindex.ToString(), "imax"));
                    break;
                case '3':
                    item.MaxEvolutionCount = int.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", item.Dataindex.ToString(), "imax"));
                    break;
                case '4':
                    item.MaxEvolutionCount = 0;
                    break;
            }
        }
        // isMy is false here, but itemPopupOpen reads only the item itself.
        My.itemPopupOpen(item,false);
    }
    /// <summary>
    /// Same lazy MaxEvolutionCount fill as itemResultItem, without the result animation, so the
    /// popup opens as a plain detail view.
    /// </summary>
    public static void itemPublicPopupOpen(Item item)
    {
        My.curPopupType = PublicPopUpType.item;
        My.gameObject.SetActive(true);
        if (item.MaxEvolutionCount == 0)
        {
            switch (item.Dataindex.ToString()[3])
            {
                case '2':
                    item.MaxEvolutionCount = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", item.Dataindex.ToString(), "imax"));
                    break;
                case '3':
                    item.MaxEvolutionCount = int.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", item.Dataindex.ToString(), "imax"));
                    break;
                case '4':
                    item.MaxEvolutionCount = 0;
                    break;
            }
        }
        My.itemPopupOpen(item, false);
    }
    /// <summary>
    /// Shows TextPopup21000 with the given message and stores the callbacks. It leaves the button
    /// layout as it was, so callers normally go through yesAnoPopupOpen or okPopupOpen, which set
    /// the buttons after this runs.
    /// </summary>
    public static void textPopupOpen(string s, CustomDelegate yesAction = null, CustomDelegate noAction = null)
    {
        My.curPopupType = PublicPopUpType.text;
        My.gameObject.SetActive(true);
        Transform textPopup = My.transform.FindChild("TextPopup21000");
        textPopup.gameObject.SetActive(true);
        textPopup.FindChild("Label").gameObject.GetComponent<UILabel>().text = s;

        // Clearing before += drops handlers from earlier popups, so one press never fires an old
        // callback. Adding null to a null delegate leaves it null, which popupButtonEvent checks
        // before invoking.
        My.textPopopYesDelegate = null;
        My.textPopopYesDelegate += yesAction;
        My.textPopupNoDelegate = null;
        My.textPopupNoDelegate += noAction;
    }
    /// <summary>
    /// Two-button layout: the first button runs yesAction and the second runs noAction. Button 3 is
    /// hidden.
    /// </summary>
    public static void yesAnoPopupOpen(string s, CustomDelegate yesAction = null, CustomDelegate noAction = null) {
        textPopupOpen(s, yesAction, noAction);
        Transform textPopup = My.transform.FindChild("TextPopup21000");
        textPopup.FindChild("TextPopupButton1").gameObject.SetActive(true);
        textPopup.FindChild("TextPopupButton2").gameObject.SetActive(true);
        textPopup.FindChild("TextPopupButton3").gameObject.SetActive(false);
    }
    /// <summary>
    /// Single-button layout: only button 3 is shown, and it runs okAction through the same
    /// yes-delegate field. noAction is stored but has no visible button to trigger it.
    /// </summary>
    public static void okPopupOpen(string s , CustomDelegate okAction,CustomDelegate noAction = null) {
        textPopupOpen(s, okAction, noAction);
        Transform textPopup = My.transform.FindChild("TextPopup21000");
        textPopup.FindChild("TextPopupButton1").gameObject.SetActive(false);
        textPopup.FindChild("TextPopupButton2").gameObject.SetActive(false);
        textPopup.FindChild("TextPopupButton3").gameObject.SetActive(true);
    }
    /// <summary>
    /// Message-only OK popup; pressing the button just closes it.
    /// </summary>
    public static void okPopupOpen(string s)
    {
        okPopupOpen(s, null);

    }
    /// <summary>
    /// The log text is written to the Unity console only in the Windows or macOS editor; players
    /// only see the message s.
    /// </summary>
    public static void errorPopupOpen(string s, string log) {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log(log);
        }
        okPopupOpen(s);
    }
    /// <summary>
    /// Stores the tab in the static Charge_Popup._tab before the Charge child is activated.
    /// curPopupType is left unchanged, so close does not reset the Charge panel.
    /// </summary>
    public static void chargePopupOpen(ChargePopupTab tab)
    {
        Charge_Popup._tab = tab;
        My.gameObject.SetActive(true);
        My.transform.FindChild("Charge").gameObject.SetActive(true);
    }
    /// <summary>
    /// Fills Item_Popup from the item's data-table row. The first four digits of the data index
    /// pick the table, and each label is read by name from that row; the nested arms, armor and
    /// accessary groups are switched so that only the matching one shows. isMy is not read.
    /// </summary>
    private void itemPopupOpen(Item item,bool isMy = true)
    {
        int index = item.Dataindex;
        string curIdx = index.ToString();
        curPopupType = PublicPopUpType.item;

        this.transform.FindChild("Item_Popup").gameObject.SetActive(true);

        string idx = "";
        // Remove(4) keeps the first four characters, for example "99031234" becomes "9903", which
        // selects armor. An unknown prefix leaves idx empty, and the following lookups then use an
        // empty table name.
        switch (curIdx.Remove(4))
        {
            case "9902":
                idx = "arms";
                break;
            case "9903":
                idx = "armor";
                break;
            case "9904":
                idx = "accessary";
                break;
        }
        UISprite iconSprite = this.transform.FindChild("Item_Popup/Icon/ItemIcon_A").gameObject.GetComponent<UISprite>();
        iconSprite.spriteName = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iiconindex");
        iconSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(iconSprite.spriteName));
        Transform labelSet = this.transform.FindChild("Item_Popup/LabelSet");

        // Accessories have no iattribute column here, so attributeIndex stays 0. That gives them
        // the element sprite PopMarkEl_1 and whatever case matches 0 in the element switch.
        int attributeIndex = 0;
        if (idx != "accessary")
        {
            attributeIndex = int.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iattribute"));
        }
        // The column holding the name is chosen by LanguageMgr, so the same row yields the name in
        // the current language.
        labelSet.FindChild("name").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, LanguageMgr._Instance.getSheetLanguageString("sitemname"));
        StringBuilder sb = new StringBuilder();
        sb.Append("(");
        // Builds the type line as "(element, class)", for example "(<element>, <class>)". If no
        // case matches, no element text is added and the label keeps its previous color, so values
        // outside these five give "()" or "(, class)".
        switch (attributeIndex)
        {
            case (int)AttributeType.none:
                sb.Append(LanguageMgr._Instance.getInCodeLanguageString("무속성"));
                labelSet.FindChild("type").gameObject.GetComponent<UILabel>().color = Color.gray;
                break;
            case (int)AttributeType.darkness:
                sb.Append(LanguageMgr._Instance.getInCodeLanguageString("암흑속성"));
                labelSet.FindChild("type").gameObject.GetComponent<UILabel>().color = ElementColor.Darkness;
                break;
            case (int)AttributeType.fire:
                sb.Append(LanguageMgr._Instance.getInCodeLanguageString("화염속성"));
                labelSet.FindChild("type").gameObject.GetComponent<UILabel>().color = ElementColor.Fire;
                break;
            case (int)AttributeType.wind:
                sb.Append(LanguageMgr._Instance.getInCodeLanguageString("바람속성"));
                labelSet.FindChild("type").gameObject.GetComponent<UILabel>().color = ElementColor.Wind;
                break;
            case (int)AttributeType.land:
                sb.Append(LanguageMgr._Instance.getInCodeLanguageString("대지속성"));
                labelSet.FindChild("type").gameObject.GetComponent<UILabel>().color = ElementColor.Land;
                break;
        }
        // The weapon-class part is added only for arms and armor. An itype outside 0 to 3 leaves a
        // bare ", " before the closing bracket.
        if (idx != "accessary")
        {
            sb.Append(", ");
            switch (AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "itype"))
            {
                case "0":
                    sb.Append(LanguageMgr._Instance.getInCodeLanguageString("전사용"));
                    break;
                case "1":
                    sb.Append(LanguageMgr._Instance.getInCodeLanguageString("흑법용"));
                    break;
                case "2":
                    sb.Append(LanguageMgr._Instance.getInCodeLanguageString("도적용"));
                    break;
                case "3":
                    sb.Append(LanguageMgr._Instance.getInCodeLanguageString("신성용"));
                    break;
            }
        }
        sb.Append(")");
        // The type label is written only after both parts have been appended to the same builder.
        labelSet.FindChild("type").gameObject.GetComponent<UILabel>().text = sb.ToString();
        labelSet.FindChild("starNum").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iclass");
        UISprite uIsprite = this.transform.FindChild("Item_Popup/Icon/EleMark_A").gameObject.GetComponent<UISprite>();
        string el = "PopMarkEl_";
        // The element sprite name is attribute + 1, for example attribute 2 gives "PopMarkEl_3".
        // The same name is used for both element mark sprites.
        string elidx = ((attributeIndex) + 1).ToString();
        string elall = el + elidx;
        this.transform.FindChild("Item_Popup/Icon/EleMark_AA").gameObject.GetComponent<UISprite>().spriteName = elall;
        uIsprite.spriteName = elall;
        // Exactly one of the three stat groups is active, chosen by idx; with an unknown idx all
        // three are hidden and tira below is null.
        labelSet.FindChild("arms").gameObject.SetActive(idx == "arms");
        labelSet.FindChild("armor").gameObject.SetActive(idx == "armor");
        labelSet.FindChild("accessary").gameObject.SetActive(idx == "accessary");
        // tira is the active stat group, and the switch below writes into its children by name.
        var tira = labelSet.FindChild(idx);
        switch (idx)
        {
            case "arms":
                tira.FindChild("att").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iatt");
                sb = new StringBuilder();
                sb.Append("(+");
                // The bonus is base times Evolution: base attack 120 with Evolution 3 gives
                // "(+360)". An empty or non-numeric cell makes int.Parse throw.
                sb.Append((int.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iatt"))*item.Evolution).ToString());
                sb.Append(")");
                tira.FindChild("attup").gameObject.GetComponent<UILabel>().text = sb.ToString();
                tira.FindChild("mag").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iskillamplify");
                sb = new StringBuilder();
                sb.Append("(+");
                sb.Append((int.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iskillamplify")) * item.Evolution).ToString());
                sb.Append(")");
                tira.FindChild("magup").gameObject.GetComponent<UILabel>().text = sb.ToString();
                tira.FindChild("sub1").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iattrange");
                tira.FindChild("sub2").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iattackspeed");
                // Ratio columns are stored as fractions and shown as percentages: "0.15" × 100
                // gives "15%". float.Parse uses the current culture's decimal separator.
                tira.FindChild("sub3").gameObject.GetComponent<UILabel>().text = (float.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "psyncope")) * 100).ToString() + "%";
                tira.FindChild("sub4").gameObject.GetComponent<UILabel>().text = (float.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "pcritical")) * 100).ToString() + "%";
                // The base values are colored by their digit count after their text has been set,
                // because itemLabelColorSetter reads label.text.
                itemLabelColorSetter(tira.FindChild("att").gameObject.GetComponent<UILabel>());
                itemLabelColorSetter(tira.FindChild("mag").gameObject.GetComponent<UILabel>());

                break;
            case "armor":
                tira.FindChild("def").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "idef");
                sb = new StringBuilder();
                sb.Append("(+");
                sb.Append((int.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "idef")) * item.Evolution).ToString());
                sb.Append(")");
                tira.FindChild("defup").gameObject.GetComponent<UILabel>().text = sb.ToString();
                tira.FindChild("mdef").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iskilldef");
                sb = new StringBuilder();
                sb.Append("(+");
                sb.Append((int.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iskilldef")) * item.Evolution).ToString());
                sb.Append(")");
                tira.FindChild("mdefup").gameObject.GetComponent<UILabel>().text = sb.ToString();
                tira.FindChild("sub1").gameObject.GetComponent<UILabel>().text = (float.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "presist")) * 100).ToString() + "%";
                tira.FindChild("sub2").gameObject.GetComponent<UILabel>().text = (float.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "pdodge")) * 100).ToString() + "%";
                itemLabelColorSetter(tira.FindChild("def").gameObject.GetComponent<UILabel>());
                itemLabelColorSetter(tira.FindChild("mdef").gameObject.GetComponent<UILabel>());
                break;
            case "accessary":
                // Accessory rows use -1 for an option the item lacks. Each option below shows "0"
                // in that case, and otherwise the raw value or the value as a percentage.
                tira.FindChild("exp").gameObject.GetComponent<UILabel>().text = (float.Parse(AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "plastattexp")) * 100).ToString() + "%";
                string opValue = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iabsoluteatt");
                // For example, iabsoluteatt "-1" shows "0" and "25" shows "25".
                tira.FindChild("sub1").gameObject.GetComponent<UILabel>().text = opValue == "-1" ? "0" : opValue;    //정액
                opValue = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "pskillamplify");
                tira.FindChild("sub2").gameObject.GetComponent<UILabel>().text = opValue == "-1" ? "0" : (float.Parse(opValue) * 100).ToString() + "%";    //비율
                opValue = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "pcritical");
                tira.FindChild("sub3").gameObject.GetComponent<UILabel>().text = opValue == "-1" ? "0" : (float.Parse(opValue) * 100).ToString() + "%";    //비율
                opValue = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "iabsolutedef");
                tira.FindChild("sub4").gameObject.GetComponent<UILabel>().text = opValue == "-1" ? "0" : opValue;   //정액
                opValue = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "sskilldef");
                tira.FindChild("sub5").gameObject.GetComponent<UILabel>().text = opValue == "-1" ? "0" : opValue;   //정액
                opValue = AutoXmlParser.Instance.getAttributeFind(idx, "iitemdataindex", curIdx, "presist");
                tira.FindChild("sub6").gameObject.GetComponent<UILabel>().text = opValue == "-1" ? "0" : (float.Parse(opValue) * 100).ToString() + "%"; //비율
                break;
        }

        // The count is shown as current over maximum, for example EvolutionCount 2 with
        // MaxEvolutionCount 5 gives "2/5". Accessories have no counter label.
        if (idx != "accessary")
        {
            sb = new StringBuilder();
            sb.Append(item.EvolutionCount);
            sb.Append("/");
            sb.Append(item.MaxEvolutionCount);
            tira.FindChild("upgradeNumLabel").gameObject.GetComponent<UILabel>().text = sb.ToString();
        }
        // Set-item section: a weapon is looked up by iarmdataindex and an armor by iarmordataindex
        // in the setitem table. Accessories leave tmpidx empty, so bSetItem stays false and only
        // notSetItem shows.
        Transform setItemTra = this.transform.FindChild("Item_Popup/setItem");
        bool bSetItem = false;
        string tmpidx = string.Empty;
        string tmpidx2 = string.Empty;
        // tmpidx is both the column used for the lookup and the marker that tells which side of
        // the pair this item is.
        switch (idx)
        {
            case "arms":
                tmpidx = "iarmdataindex";
                bSetItem = AutoXmlParser.Instance.xmlAttributeItemContain("setitem", tmpidx, curIdx);
                break;
            case "armor":
                tmpidx = "iarmordataindex";
                bSetItem = AutoXmlParser.Instance.xmlAttributeItemContain("setitem", tmpidx, curIdx);
                break;
        }
        // Only one of info and notSetItem is active, so the panel never shows both states.
        setItemTra.FindChild("info").gameObject.SetActive(bSetItem);
        setItemTra.FindChild("notSetItem").gameObject.SetActive(!bSetItem);
        if (bSetItem)
        {
            // A weapon's partner is an armor and the other way round, so the atlas, the partner
            // index column and the table used for the icon and name are swapped between the
            // branches.
            if (tmpidx == "iarmdataindex")
            {
                setItemTra.FindChild("info/ItemIcon_B").gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Item_Armor");
                tmpidx2 = AutoXmlParser.Instance.getAttributeFind("setitem", "iarmdataindex", curIdx, "iarmordataindex");
                setItemTra.FindChild("info/ItemIcon_B").gameObject.GetComponent<UISprite>().spriteName =
                    AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", tmpidx2, "iiconindex");
                setItemTra.FindChild("info/name").gameObject.GetComponent<UILabel>().text =
                    AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", AutoXmlParser.Instance.getAttributeFind("setitem", "iarmdataindex", curIdx, "iarmordataindex"), LanguageMgr._Instance.getSheetLanguageString("sitemname"));
            }
            else
            {
                setItemTra.FindChild("info/ItemIcon_B").gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Item_Weapon");
                tmpidx2 = AutoXmlParser.Instance.getAttributeFind("setitem", "iarmordataindex", curIdx, "iarmdataindex");
                setItemTra.FindChild("info/ItemIcon_B").gameObject.GetComponent<UISprite>().spriteName =
                    AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", tmpidx2, "iiconindex");
                setItemTra.FindChild("info/name").gameObject.GetComponent<UILabel>().text =
                    AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", AutoXmlParser.Instance.getAttributeFind("setitem", "iarmordataindex", curIdx, "iarmdataindex"), LanguageMgr._Instance.getSheetLanguageString("sitemname"));
            }
            // Bonus line: pattbuff "0.1" gives "+10%" for attack, followed by a newline and the
            // defense buff the same way. double.Parse throws on an empty cell.
            sb = new StringBuilder();
            sb.Append(LanguageMgr._Instance.getInCodeLanguageString("공격효과 +"));
            sb.Append((double.Parse(AutoXmlParser.Instance.getAttributeFind("setitem", tmpidx, curIdx, "pattbuff")) * 100));
            sb.Append("%\n");
            sb.Append(LanguageMgr._Instance.getInCodeLanguageString("방어효과 +"));
            sb.Append((double.Parse(AutoXmlParser.Instance.getAttributeFind("setitem", tmpidx, curIdx, "pdefbuff")) * 100));
            sb.Append("%");
            setItemTra.FindChild("info/infoLabel").gameObject.GetComponent<UILabel>().text = sb.ToString();
            // The partner's data index, used for both the ownership and the equipped checks below;
            // int.Parse throws if the setitem row has no partner value.
            int setItemIndex = int.Parse(tmpidx2);
            bool bHas = false;
            // A linear scan of the inventory that skips empty slots and stops at the first entry
            // with the partner's data index.
            for (int i = 0; i < UserData.userInfo.hasItem.Count; ++i)
            {
                if (UserData.userInfo.hasItem[i] == null)
                    continue;
                if (UserData.userInfo.hasItem[i].Dataindex == (setItemIndex))
                {
                    bHas = true;
                    break;
                }
            }
            // The filter overlay greys the partner icon when the user owns no copy; its active
            // state is read back just below.
            setItemTra.FindChild("info/setIconFilter").gameObject.SetActive(!bHas);
            sb = new StringBuilder();
            sb.Append(AutoXmlParser.Instance.getAttributeFind("setitem", tmpidx, curIdx, "ssetitemname"));
            // The set counts as active only if the partner is owned and this item is equipped.
            // UseCharIndex is one-based, so 0 means unequipped and character n is charList[n - 1].
            if (!setItemTra.FindChild("info/setIconFilter").gameObject.activeSelf && item.UseCharIndex > 0)
            {
                // ItemEquip holds indices into hasItem for each equipment slot; the activation tag
                // is appended once, at the first slot holding the partner.
                for (int i = 0; i < UserData.userInfo.charList[item.UseCharIndex - 1].ItemEquip.Length; ++i)
                {
                    // A negative slot value means the slot is empty; skipping it keeps hasItem
                    // from being indexed with -1.
                    if (UserData.userInfo.charList[item.UseCharIndex - 1].ItemEquip[i] < 0)
                        continue;
                    if (UserData.userInfo.hasItem[UserData.userInfo.charList[item.UseCharIndex - 1].ItemEquip[i]].Dataindex == setItemIndex)
                    {
                        sb.Append(LanguageMgr._Instance.getInCodeLanguageString("(발동)"));
                        break;
                    }
                }
            }
            setItemTra.FindChild("info/setName").gameObject.GetComponent<UILabel>().text = sb.ToString();

        }
    }

    /// <summary>
    /// Follower counterpart of itemResultItem: the same animation switches on Fallower_Popup_Cha,
    /// then the panel is filled with isSub false.
    /// </summary>
    public static void monResultItem(Monster mon)
    {
        My.curPopupType = PublicPopUpType.monster;
        My.gameObject.SetActive(true);
        My.transform.FindChild("Fallower_Popup_Cha").gameObject.GetComponent<Animator>().enabled = true;
        My.transform.FindChild("Fallower_Popup_Cha").gameObject.GetComponent<TweenScale>().enabled = true;
        My.transform.FindChild("Fallower_Popup_Cha/Sprite").gameObject.SetActive(false);
        My.transform.FindChild("Fallower_Popup_Cha").gameObject.GetComponent<ResultItemPopup>().enabled = true;
        for (int i = 1; i < 4; i++)
        {
            My.transform.FindChild("Fallower_Popup_Cha/Flare0" + i.ToString()).gameObject.SetActive(false);
        }
        My.monPopupOpen(mon, false, true);
    }

    /// <summary>
    /// The close callback is added with += and not replaced, so several calls before one close
    /// stack their handlers; close runs them all once and clears them.
    /// </summary>
    public static void monPublicPopupOpen(Monster mon, CustomDelegate closeEventDel)
    {
        My.publicPopupDelegate += closeEventDel;
        monPublicPopupOpen(mon);
    }
    /// <summary>
    /// Plain follower detail view, without the result animation. Neither isSub nor isMy is read by
    /// monPopupOpen.
    /// </summary>
    public static void monPublicPopupOpen(Monster mon)
    {
        My.curPopupType = PublicPopUpType.monster;
        My.gameObject.SetActive(true);
        My.monPopupOpen(mon, true, false);
    }
    /// <summary>
    /// Fills Fallower_Popup_Cha from the follower table row of mon.Dataindex: star rank, a display
    /// copy of the 3D model, name, cost, evolution counts, element, type, ability text and stats,
    /// each with its evolution bonus.
    /// </summary>
    private void monPopupOpen(Monster mon, bool isSub = true, bool isMy = true)
    {


        int index = mon.Dataindex;
        string curIdx = index.ToString();
        this.transform.FindChild("Fallower_Popup_Cha").gameObject.SetActive(true);

        Transform star = this.transform.FindChild("Fallower_Popup_Cha/Main/Star");
        // iclass is the star count from 1 to 5; all five star children are hidden, then one is
        // shown by letter.
        int tmpStar = int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iclass"));
        for (int i = 0; i < 5; ++i)
        {
            star.GetChild(i).gameObject.SetActive(false);
        }
        // The star child name is built from the letter 'A' + count - 1, for example iclass 3 gives
        // "Star_C". A count outside 1 to 5 names a child that does not exist, and the chained call
        // throws.
        star.FindChild("Star_" + ((char)('A' + tmpStar - 1)).ToString()).gameObject.SetActive(true);



        // The model prefab is found in YMManager.my.prefabDic under the row's iimageindex; a
        // missing key throws KeyNotFoundException.
        Transform cha = ((GameObject)Instantiate(YMManager.my.prefabDic[AutoXmlParser.Instance.getAttributeFind("follower", "idataindex",curIdx, "iimageindex")])).transform;
        // The copy is kept inactive while its battle, state-machine, navigation and weapon
        // components are removed, so none of them runs in the popup. Object.Destroy only takes
        // effect at the end of the frame.
        cha.gameObject.SetActive(false);
        Object.Destroy(cha.gameObject.GetComponent<CharBattle>());
        Object.Destroy(cha.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        Object.Destroy(cha.gameObject.GetComponent<UnityEngine.NavMeshAgent>());
        Object.Destroy(cha.gameObject.GetComponent<WeaponSupport>());
        // Moves the model's child objects to the layer named UI; setLayer does not change the root
        // object's own layer.
        setLayer(cha, LayerMask.NameToLayer("UI"));
        Transform charParent = this.transform.FindChild("Fallower_Popup_Cha/Main/CharParent");
        charParent.localEulerAngles = Vector3.up * 180f;
        for (int i = 0; i < charParent.childCount; ++i)
        {
            Object.Destroy(charParent.GetChild(0).gameObject);
        }
        cha.parent = charParent;
        // The per-model SevenChar settings set the parent's yaw and the model's local position and
        // scale. The model's own rotation is zeroed, so the parent's yaw alone sets its facing.
        charParent.localEulerAngles = cha.GetComponent<SevenChar>().PopupMonsterRotY * Vector3.up;
        cha.localPosition = cha.GetComponent<SevenChar>().PopupLocalPos;
        cha.localEulerAngles = Vector3.zero;
        cha.localScale = cha.GetComponent<SevenChar>().PopupMonsterScale * Vector3.one;
        cha.gameObject.SetActive(true);

        Transform labelSet = this.transform.FindChild("Fallower_Popup_Cha/Main/LabelSet");
        // As with items, the name column is chosen by the current language.
        labelSet.FindChild("Name").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, LanguageMgr._Instance.getSheetLanguageString("sname"));
        labelSet.FindChild("Cost").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "icommandcost");
        labelSet.FindChild("curEvo").gameObject.GetComponent<UILabel>().text = mon.EvolutionCount.ToString();
        labelSet.FindChild("maxEvo").gameObject.GetComponent<UILabel>().text =mon.MaxEvolutionCount.ToString();
        for (int i = 0; i < 5; ++i)
        {
            this.transform.FindChild("Fallower_Popup_Cha/Main/Star").GetChild(i).gameObject.SetActive(false);
        }
        this.transform.FindChild("Fallower_Popup_Cha/Main/Star").FindChild("Star_" + ((char)('A' + (int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iclass")) - 1))).ToString()).gameObject.SetActive(true);
        // Element sprite name is attribute + 1, for example iattribute 0 gives "ElementalEl_1".
        this.transform.FindChild("Fallower_Popup_Cha/Main/Ele_Mark").gameObject.GetComponent<UISprite>().spriteName = "ElementalEl_" + (int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iattribute"))+1).ToString();
        UILabel elemtext = labelSet.FindChild("element").gameObject.GetComponent<UILabel>();
        // Sets the element text and its two-color gradient; a value outside 0 to 4 leaves the
        // label as the last follower left it.
        switch (AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iattribute"))
        {
            case "0":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("무속성");
                elemtext.gradientTop = new Color(1.0f, 1.0f, 1.0f);
                elemtext.gradientBottom = new Color(0.6274510f, 0.6274510f, 0.6274510f);
                break;
            case "1":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("암흑");
                elemtext.gradientTop = new Color(0.8627451f, 0.2941177f, 0.9215687f);
                elemtext.gradientBottom = new Color(0.9803922f, 0.8627451f, 1.0f);
                break;
            case "2":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("화염");
                elemtext.gradientTop = new Color(0.9411765f, 0.05098039f, 0.03921569f);
                elemtext.gradientBottom = new Color(1.0f, 0.8627451f, 0.4705882f);
                break;
            case "3":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("바람");
                elemtext.gradientTop = new Color(1.0f, 1.0f, 1.0f);
                elemtext.gradientBottom = new Color(0.0f, 1.0f, 1.0f);
                break;
            case "4":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("대지");
                elemtext.gradientTop = new Color(0.4117647f, 0.7843137f, 0.05882353f);
                elemtext.gradientBottom = new Color(0.8627451f, 1.0f, 0.7058824f);
                break;
        }
        // Type sprite letter is 'A' + itype - 1, for example itype 4 gives "FllowType_D". The
        // switch below sets the matching type text for itype 1 to 6.
        this.transform.FindChild("Fallower_Popup_Cha/Main/Type").gameObject.GetComponent<UISprite>().spriteName = "FllowType_" + ((char)('A' + (int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "itype"))-1))).ToString();

        switch (AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "itype"))
        {
            case "1":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("공격형");
                break;
            case "2":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("회복형");
                break;
            case "3":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("기술형");
                break;
            case "4":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("굴착형");
                break;
            case "5":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("방어형");
                break;
            case "6":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("마법형");
                break;
        }
        this.transform.FindChild("Fallower_Popup_Cha/Main/LabelSet/Ability").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, LanguageMgr._Instance.getSheetLanguageString("sabilitydescription"));
        // The cure icon shows only for itype 2, the same code that selects the second type text
        // above.
        this.transform.FindChild("Fallower_Popup_Cha/Sub/Icon/cure").gameObject.SetActive(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "itype") == "2");
        Transform ssstmp = this.transform.FindChild("Fallower_Popup_Cha/Sub/LabelSet");
        ssstmp.FindChild("Hp").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "ihp");
        // Each stat is shown as its base value plus "(+base × Evolution)", for example ihp 500
        // with Evolution 2 gives "(+1000)".
        StringBuilder sb = new StringBuilder();
        sb.Append("(+");
        sb.Append(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "ihp")) * mon.Evolution);
        sb.Append(")");
        ssstmp.FindChild("addhp").gameObject.GetComponent<UILabel>().text = sb.ToString();

        ssstmp.FindChild("Att").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iatt");
        sb = new StringBuilder();
        sb.Append("(+");
        sb.Append(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iatt")) * mon.Evolution);
        sb.Append(")");
        ssstmp.FindChild("addatt").gameObject.GetComponent<UILabel>().text = sb.ToString();
        ssstmp.FindChild("Def").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "idef");
        sb = new StringBuilder();
        sb.Append("(+");
        sb.Append(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "idef")) * mon.Evolution);
        sb.Append(")");
        ssstmp.FindChild("adddef").gameObject.GetComponent<UILabel>().text = sb.ToString();
        ssstmp.FindChild("Mdef").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iskilldef");
        sb = new StringBuilder();
        sb.Append("(+");
        sb.Append(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iskilldef")) * mon.Evolution);
        sb.Append(")");
        ssstmp.FindChild("addmdef").gameObject.GetComponent<UILabel>().text = sb.ToString();
        ssstmp.FindChild("Range").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iattdistance");
        ssstmp.FindChild("AttS").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "iattspeed");
        // Ratio stats are fractions shown as percentages, for example pcritical 0.05 gives "5%".
        ssstmp.FindChild("Cri").gameObject.GetComponent<UILabel>().text = (double.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "pcritical"))*100).ToString() + "%";
        ssstmp.FindChild("Agi").gameObject.GetComponent<UILabel>().text = (double.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "pdodge"))*100).ToString() + "%";
        ssstmp.FindChild("Res").gameObject.GetComponent<UILabel>().text = (double.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "presistance"))*100).ToString() + "%";
        ssstmp.FindChild("Exp").gameObject.GetComponent<UILabel>().text = (double.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", curIdx, "pexpbonus"))*100).ToString() + "%";

    }

    /// <summary>
    /// Enemy popup, with no result animation and no close callback; close resets it through the
    /// monster case.
    /// </summary>
    public static void enumyMonPublicPopupOpen(Monster mon) {
        My.curPopupType = PublicPopUpType.monster;
        My.gameObject.SetActive(true);
        My.enumyMonPopupOpen(mon);
    }
    /// <summary>
    /// Fills Mon_Popup_Cha from the normalmob table. It follows the same steps as monPopupOpen but
    /// shows no stars, cost, evolution or bonus values, and it knows three type codes.
    /// </summary>
    private void enumyMonPopupOpen(Monster mon)
    {
        int index = mon.Dataindex;
        string curIdx = index.ToString();
        this.transform.FindChild("Mon_Popup_Cha").gameObject.SetActive(true);

        // All five stars are hidden and none is turned back on, so enemies show no star rank.
        Transform star = this.transform.FindChild("Mon_Popup_Cha/Main/Star");
        for (int i = 0; i < 5; ++i)
        {
            star.GetChild(i).gameObject.SetActive(false);
        }



        // Same model set-up as for followers, keyed by the normalmob row's iimageindex.
        Transform cha = ((GameObject)Instantiate(YMManager.my.prefabDic[AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "iimageindex")])).transform;
        cha.gameObject.SetActive(false);
        Object.Destroy(cha.gameObject.GetComponent<CharBattle>());
        Object.Destroy(cha.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        Object.Destroy(cha.gameObject.GetComponent<UnityEngine.NavMeshAgent>());
        Object.Destroy(cha.gameObject.GetComponent<WeaponSupport>());
        setLayer(cha, LayerMask.NameToLayer("UI"));
        Transform charParent = this.transform.FindChild("Mon_Popup_Cha/Main/CharParent");
        charParent.localEulerAngles = Vector3.up * 180f;
        for (int i = 0; i < charParent.childCount; ++i)
        {
            Object.Destroy(charParent.GetChild(0).gameObject);
        }
        cha.parent = charParent;
        charParent.localEulerAngles = cha.GetComponent<SevenChar>().PopupMonsterRotY * Vector3.up;
        cha.localPosition = cha.GetComponent<SevenChar>().PopupLocalPos;
        cha.localEulerAngles = Vector3.zero;
        cha.localScale = cha.GetComponent<SevenChar>().PopupMonsterScale * Vector3.one;
        cha.gameObject.SetActive(true);

        Transform labelSet = this.transform.FindChild("Mon_Popup_Cha/Main/LabelSet");
        labelSet.FindChild("Name").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, LanguageMgr._Instance.getSheetLanguageString("smobname"));
        this.transform.FindChild("Mon_Popup_Cha/Main/Ele_Mark").gameObject.GetComponent<UISprite>().spriteName = "ElementalEl_" + (int.Parse(AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "iattribute"))+1).ToString();
        UILabel elemtext = labelSet.FindChild("element").gameObject.GetComponent<UILabel>();
        switch (AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "iattribute"))
        {
            case "0":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("무속성");
                elemtext.gradientTop = new Color(1.0f, 1.0f, 1.0f);
                elemtext.gradientBottom = new Color(0.6274510f, 0.6274510f, 0.6274510f);
                break;
            case "1":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("암흑");
                elemtext.gradientTop = new Color(0.8627451f, 0.2941177f, 0.9215687f);
                elemtext.gradientBottom = new Color(0.9803922f, 0.8627451f, 1.0f);
                break;
            case "2":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("화염");
                elemtext.gradientTop = new Color(0.9411765f, 0.05098039f, 0.03921569f);
                elemtext.gradientBottom = new Color(1.0f, 0.8627451f, 0.4705882f);
                break;
            case "3":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("바람");
                elemtext.gradientTop = new Color(1.0f, 1.0f, 1.0f);
                elemtext.gradientBottom = new Color(0.0f, 1.0f, 1.0f);
                break;
            case "4":
                elemtext.text = LanguageMgr._Instance.getInCodeLanguageString("대지");
                elemtext.gradientTop = new Color(0.4117647f, 0.7843137f, 0.05882353f);
                elemtext.gradientBottom = new Color(0.8627451f, 1.0f, 0.7058824f);
                break;
        }
        // Enemy type codes map differently from followers: 1 gives sprite A, 2 gives B and 3 gives
        // F, and their texts differ. Other codes leave the text and sprite from the previous
        // enemy.
        switch (AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "itype"))
        {
            case "1":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("공격형");
                this.transform.FindChild("Mon_Popup_Cha/Main/Type").gameObject.GetComponent<UISprite>().spriteName = "FllowType_A";

                break;
            case "2":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("회복형");
                this.transform.FindChild("Mon_Popup_Cha/Main/Type").gameObject.GetComponent<UISprite>().spriteName = "FllowType_B";

                break;
            case "3":
                labelSet.FindChild("Type").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("마법형");
                this.transform.FindChild("Mon_Popup_Cha/Main/Type").gameObject.GetComponent<UISprite>().spriteName = "FllowType_F";
                break;
        }
        this.transform.FindChild("Mon_Popup_Cha/Main/LabelSet/Ability").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, LanguageMgr._Instance.getSheetLanguageString("sabilitydescription"));
        // As for followers, the cure icon shows only for itype 2.
        this.transform.FindChild("Mon_Popup_Cha/Sub/Icon/cure").gameObject.SetActive(AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "itype") == "2");
        Transform ssstmp = this.transform.FindChild("Mon_Popup_Cha/Sub/LabelSet");

        // Base values only; no evolution bonus is added for enemies.
        ssstmp.FindChild("Hp").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "ihp");
        ssstmp.FindChild("Att").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "iatt");
        ssstmp.FindChild("Def").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "idef");
        ssstmp.FindChild("Mdef").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "iskilldef");
        ssstmp.FindChild("Range").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "iattdistance");
        ssstmp.FindChild("AttS").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "iattspeed");
        ssstmp.FindChild("Cri").gameObject.GetComponent<UILabel>().text = (double.Parse(AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "pcritical")) * 100).ToString() + "%";
        ssstmp.FindChild("Agi").gameObject.GetComponent<UILabel>().text = (double.Parse(AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "pdodge")) * 100).ToString() + "%";
        ssstmp.FindChild("Res").gameObject.GetComponent<UILabel>().text = (double.Parse(AutoXmlParser.Instance.getAttributeFind("normalmob", "idataindex", curIdx, "presistance")) * 100).ToString() + "%";

    }

    /// <summary>
    /// Disabling the root resets the current popup first, so its close callbacks run, and then
    /// forces the item and monster panels back to their idle state whatever type was open.
    /// </summary>
    void OnDisable()
    {
        close();
        allClose();
    }
    /// <summary>
    /// Sets the type before each close so that both the item panel and the monster panels are
    /// reset. curPopupType ends as non, because close sets it last.
    /// </summary>
    private void allClose()
    {
        curPopupType = PublicPopUpType.item;
        close();
        curPopupType = PublicPopUpType.monster;
        close();
    }
    /// <summary>
    /// Hides the panel for curPopupType, undoes the result-animation switches, runs any pending
    /// close callbacks once and resets the type to non. Calling it again with type non only checks
    /// the already cleared delegate.
    /// </summary>
    public void close()
    {
        switch (curPopupType)
        {
            case PublicPopUpType.item:
                Transform itemPopup = this.transform.FindChild("Item_Popup");
                itemPopup.gameObject.GetComponent<Animator>().enabled = false;
                itemPopup.gameObject.GetComponent<TweenScale>().enabled = false;
                itemPopup.FindChild("Sprite").gameObject.SetActive(true);
                for (int i = 1; i < 4; i++)
                {
                    itemPopup.FindChild("Flare0" + i.ToString()).gameObject.SetActive(false);
                }
                itemPopup.FindChild("Fail").gameObject.SetActive(false);
                itemPopup.FindChild("Great").gameObject.SetActive(false);
                itemPopup.FindChild("Success").gameObject.SetActive(false);
                itemPopup.FindChild("ResultButton").gameObject.SetActive(false);
                itemPopup.gameObject.SetActive(false);
                break;
            case PublicPopUpType.monster:
                // Both follower and enemy panels share the monster type, so both are reset
                // whichever one was showing.
                string[] tmp = new string[] { "Fallower_Popup_Cha","Mon_Popup_Cha" };
                for (int j = 0; j < tmp.Length; ++j)
                {
                    itemPopup = this.transform.FindChild(tmp[j]);
                    itemPopup.gameObject.GetComponent<Animator>().enabled = false;
                    itemPopup.gameObject.GetComponent<TweenScale>().enabled = false;
                    itemPopup.FindChild("Sprite").gameObject.SetActive(true);
                    for (int i = 1; i < 4; i++)
                    {
                        itemPopup.FindChild("Flare0" + i.ToString()).gameObject.SetActive(false);
                    }
                    itemPopup.gameObject.SetActive(false);
                }
                break;
            case PublicPopUpType.etc:
                break;
            // Only the text panel is hidden; its button layout stays as set and is set again on
            // the next open.
            case PublicPopUpType.text:
                my.transform.FindChild("TextPopup21000").gameObject.SetActive(false);
                break;
        }
        // The callbacks run after the panels are hidden and are cleared right after, so a handler
        // that opens a new popup is not closed again by this call.
        if (publicPopupDelegate != null)
        {
            publicPopupDelegate();
            publicPopupDelegate = null;
        }
        // non marks that nothing is open.
        curPopupType = PublicPopUpType.non;
    }
    /// <summary>
    /// Handles a text-popup button, chosen by the pressed GameObject's name. Names not listed are
    /// ignored.
    /// </summary>
    void popupButtonEvent(GameObject buttonGo)
    {
        switch (buttonGo.name)
        {
            // The popup is closed before the yes callback runs, so the callback can open another
            // popup that stays open.
            case "TextPopupButton1":
                close();
                if (textPopopYesDelegate != null)
                {
                    textPopopYesDelegate();
                }

                break;
            // The no callback runs while the text popup is still open, and close runs after it.
            case "TextPopupButton2":
                if (textPopupNoDelegate != null)
                {
                    textPopupNoDelegate();
                }
                close();

                break;
            // Same order as the first button: close first, then run the stored yes or OK callback.
            case "TextPopupButton3":
                close();
                if (textPopopYesDelegate != null)
                {
                    textPopopYesDelegate();
                }
                break;
        }
    }
    /// <summary>
    /// Picks a label gradient tier from the number of characters in its text: "85" uses the first
    /// tier, "150" the second, "1200" the third, and 5 to 7 characters the last. Empty text or more
    /// than 7 characters leaves the gradient unchanged.
    /// </summary>
    private void itemLabelColorSetter(UILabel label)
    {
        string preData = label.text;
        // The length of the text, not its numeric value, decides the tier, so a sign or any other
        // character in the text counts toward it.
        switch (preData.Length)
        {
            case 1:
            case 2:
                label.gradientTop = new Color(0.92941177f, 1.0f, 0.77254903f);
                label.gradientBottom = new Color(0.74509805f, 1.0f, 0.19215687f);
                break;
            case 3:
                label.gradientTop = new Color(1.0f, 0.972549f, 0.83137256f);
                label.gradientBottom = new Color(1.0f, 0.85882354f, 0.19215687f);
                break;
            case 4:
                label.gradientTop = new Color(1.0f, 0.9607843f, 0.8392157f);
                label.gradientBottom = new Color(1.0f, 0.62352943f, 0.14509805f);
                break;
            case 5:
            case 6:
            case 7:
                label.gradientTop = new Color(1.0f, 0.827451f, 0.59607846f);
                label.gradientBottom = new Color(0.8745098f, 0.17254902f, 0.011764706f);
                break;
        }
    }
    /// <summary>
    /// Sets the layer on every descendant of tempTra by recursion; tempTra itself is not changed.
    /// </summary>
    void setLayer(Transform tempTra, int layer)
    {
        for (int i = 0; i < tempTra.childCount; i++)
        {
            // Recursion goes only into children that have their own children; a leaf gets its
            // layer from the assignment below.
            if (tempTra.GetChild(i).childCount > 0)
            {
                setLayer(tempTra.GetChild(i), layer);
            }
            tempTra.GetChild(i).gameObject.layer = layer;
        }
    }
}
