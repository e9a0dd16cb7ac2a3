/*
 * Runs the character room screen: it finds its own instance by scene path on first use, handles
 * the tab buttons, and rebuilds its contents each time it is enabled. On enable it sorts the saved
 * inventory, makes one icon per owned character from a template, marks the lead character, opens
 * the lodge panel and touches the first icon. Tap5 reopens the same lodge view and tells the room
 * object to remove its character.
 */
using UnityEngine;

public class CharRoomUI : UIBase
{
    private static CharRoomUI my;

    public static CharRoomUI My
    {
        get
        {
            // The scene search runs only while the cached field is empty.
            if (my == null)
            {
                my = GameObject.Find("GameScene")
                .transform.FindChild("UI Root/CharRoomUI").gameObject.GetComponent<CharRoomUI>();
            }

            return my;
        }
    }

    public void charRoomButton(GameObject go)
    {
        switch (go.name)
        {
            case "Tap1":
                // The user's territory index is matched in the territory sheet's idataindex
                // column, and that row's iterritoryindex value is the level that gets loaded.
                BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory",
                    "iterritoryindex",
                    AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
                break;

            case "Tap2":
                break;

            case "Tap5":
                // The selected icon's name becomes the lodge selection and its touch is replayed;
                // with no selection, the first icon's name is used.
                if (RoomCharIcon.CurCharIcon != null)
                {
                    Lodge.My.tempSelectCharIcon = RoomCharIcon.CurCharIcon.name;
                    RoomCharIcon.CurCharIcon.buttonTouch();
                }
                else
                {
                    Lodge.My.tempSelectCharIcon = "RoomCharIcon1";
                }

                transform.FindChild("TapButton2900").gameObject.SetActive(false);
                transform.FindChild("Lodge").gameObject.SetActive(true);
                CharRoom.isLodgeView = true;
                CharRoom.my.SendMessage("charRemove");
                break;

            default:
                Debug.Log(go.name);
                break;
        }
    }

    private void OnEnable()
    {
        UserData.UserSaveData.sortInvenItem(invenSortItemType.Class);
        UserData.UserSaveData.sortInvenMon(invenSortMonType.Class);

        charIconSet();
        charIconLeadMarkSet();

        Lodge.My.tempSelectCharIcon = "RoomCharIcon1";

        transform.FindChild("TapButton2900").gameObject.SetActive(false);
        transform.FindChild("Lodge").gameObject.SetActive(true);
        CharRoom.isLodgeView = true;

        transform.FindChild("CharIcon2100").transform.FindChild("IconParent/RoomCharIcon1").
            gameObject.SendMessage("buttonTouch", SendMessageOptions.DontRequireReceiver);

        transform.FindChild("bakck").gameObject.SetActive(false);
    }

    void charIconSet()
    {
        Transform iconFormat = transform.FindChild("CharIcon2100/RoomCharIcon");
        Transform parent = iconFormat.parent.FindChild("IconParent");

        for (int i = 0, iMax = parent.childCount; i < iMax; i++)
        {
            // Index 0 each time because detaching shifts the rest down; Destroy only takes effect
            // at frame end, so detaching keeps the old icons out of the parent now.
            Transform child = parent.GetChild(0);
            child.parent = null;
            Destroy(child.gameObject);
        }

        for (int i = 0; i < UserData.userInfo.charList.Count; i++)
        {
            Transform instance = ((GameObject)Instantiate(iconFormat.gameObject)).transform;
            // For example "RoomCharIcon(Clone)" with i = 0 becomes "RoomCharIcon1", the name used
            // as the default selection.
            instance.name = instance.name.Replace("(Clone)", (i + 1).ToString());
            instance.parent = parent;
            instance.localScale = Vector3.one;
            instance.localEulerAngles = Vector3.zero;
            // Icons step 0.11 across: i = 0 sits at 0.05, i = 2 at 0.27.
            instance.gameObject.GetComponent<UIAnchor>().relativeOffset = new Vector2((0.05f) + (i * (0.11f)), -0.08f);
            instance.gameObject.SetActive(true);
            instance.FindChild("Char").gameObject.GetComponent<UISprite>().spriteName = "17090" + UserData.userInfo.charList[i].CharIndex + "01";
            // The element type is parsed and shifted by one, so "0" gives IconEl_1.
            instance.FindChild("Back").gameObject.GetComponent<UISprite>().spriteName = "IconEl_" + (int.Parse(UserData.userInfo.charList[i].getElType()) + 1);
        }
    }

    public void charIconLeadMarkSet()
    {
        Transform parent = transform.FindChild("CharIcon2100/IconParent");

        for (int i = 0; i < parent.childCount; i++)
        {
            if (!parent.GetChild(i).gameObject.activeSelf)
            {
                continue;
            }

            // The child's position is compared with leadCharIndex, which matches charList order as
            // charIconSet built it.
            parent.GetChild(i).FindChild("LeadMark").gameObject.SetActive(i == UserData.userInfo.leadCharIndex);
        }
    }
}
