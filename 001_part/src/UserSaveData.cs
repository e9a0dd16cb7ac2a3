/*
 * Keeps one user's settings and the slot bookkeeping for their item and monster inventories. Two
 * dictionaries map an item or monster key to a slot index. setItemInven and setMonInven hand out
 * the lowest free slot, while sortInvenItem and sortInvenMon reorder UserData.userInfo.hasItem or
 * hasMonster in place and then rebuild the matching dictionary from the new list positions. Sort
 * order comes from stats read through AutoXmlParser, and other sort types are tried in turn when
 * two entries tie. Setting Bgm or Effect also pushes the volume to SoundManager, and
 * initDefTowerPosList rebuilds the tower list before saving login data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class UserSaveData
{
    private string uuid;
    private string id;
    private string pw;

    private string accessToken;
    
    /// <summary>
    /// Item key to slot index; entries get distinct indexes because setItemInven only assigns an
    /// unused one and sortInvenItem rebuilds from list positions.
    /// </summary>
    public Dictionary<string, int> invenItemIndexDic;
    public Dictionary<string, int> invenMonIndexDic;
       /// <summary>
       /// Read through DefenceTower, which recreates the list if it is null.
       /// </summary>
       private List<int> towerPosList;      //감시탑 칸 리스트

    bool isEffectSound;
    bool isBgmSound;
    bool isPush;

    float gameSpeed;

    private SystemLanguage systemLanguage;
    /// <summary>
    /// Starts with empty inventories, all sound and push flags on, a game speed of 1.7 and the
    /// device's system language.
    /// </summary>
    public UserSaveData(string uuid, string id, string pw, string accessToken)
    {
        this.uuid = uuid;
        this.id = id;
        this.pw = pw;
        this.accessToken = accessToken;

        invenItemIndexDic =  new Dictionary<string,int>();
        invenMonIndexDic =  new Dictionary<string,int>();
        towerPosList = new List<int>();

        isEffectSound = true;
        isBgmSound = true;
        isPush = true;

        this.gameSpeed = 1.7f;

        this.systemLanguage = Application.systemLanguage;
    }

    public float GameSpeed
    {
        get
        {
            return gameSpeed;
        }
        set
        {
            gameSpeed = value;
        }
    }
    
    public string Id
    {
        get { return id; }
    }
    public string Pw
    {
        get { return pw; }
    }
    public string Uuid
    {
        get { return uuid; }
    }

    /// <summary>
    /// Setting the flag also sets the background music volume to 1 when on and 0 when off; Effect
    /// does the same for effect sounds.
    /// </summary>
    public bool Bgm
    {
        get { return isBgmSound; }
        set { isBgmSound = value; SoundManager.my.setBgmVolume(value ? 1 : 0); }
    }
    public bool Effect
    {
        get { return isEffectSound; }
        set { isEffectSound = value; SoundManager.my.setEffectVolume(value ? 1 : 0); }
    }
    public bool Push
    {
        get { return isPush; }
        set { isPush = value; }
    }

    public string AccessToken
    {
        get { return accessToken; }
    }

    public SystemLanguage SystemLanguage
    {
        get { return systemLanguage; }
        set { systemLanguage = value; }
    }


    /// <summary>
    /// Clears both slot maps but leaves hasItem and hasMonster untouched.
    /// </summary>
    public void invenRest()
    {
        invenItemIndexDic.Clear();
        invenMonIndexDic.Clear();
    }

    /// <summary>
    /// Returns the slot already held by key, or claims the lowest slot index no key uses; an empty
    /// key gets -1 and is not stored.
    /// </summary>
    public int setItemInven(string key)
    {
        if (key == string.Empty)
        {
            return -1;
        }
        else
        {
            if (invenItemIndexDic.ContainsKey(key))
            {
                return invenItemIndexDic[key];                
            }
            
            // The used indexes are collected and sorted so the first gap can be found by counting
            // up from 0.
            List<int> indexList = new List<int>();
            foreach (string kkey in invenItemIndexDic.Keys)
            {
                indexList.Add(invenItemIndexDic[kkey]);
            }
            indexList.Sort();

            // Walks the sorted indexes while they equal 0, 1, 2 and so on; for used slots {0, 1,
            // 3} it stops at 3 and returns 2, and for {0, 1, 2} it runs off the end and returns 3.
            int emptyIndex=0;
            for (int i = 0; i < indexList.Count; i++)
            {
                if (indexList[i] != emptyIndex)
                {
                    break;
                }
                emptyIndex++;
            }
            invenItemIndexDic.Add(key, emptyIndex);
            return emptyIndex;
        }        
    }

    /// <summary>
    /// Same lowest-free-slot scheme as setItemInven, applied to the monster map.
    /// </summary>
    public int setMonInven(string key)
    {
        if (key == string.Empty)
        {
            return -1;
        }
        else
        {
            if (invenMonIndexDic.ContainsKey(key))
            {
                return invenMonIndexDic[key];
            }

            List<int> indexList = new List<int>();
            foreach (string kkey in invenMonIndexDic.Keys)
            {
                indexList.Add(invenMonIndexDic[kkey]);
            }
            indexList.Sort();

            int emptyIndex = 0;
            for (int i = 0; i < indexList.Count; i++)
            {
                if (indexList[i] != emptyIndex)
                {
                    break;
                }
                emptyIndex++;
            }
            invenMonIndexDic.Add(key, emptyIndex);
            return emptyIndex;
        }
    }

    /// <summary>
    /// Exchange sort over hasItem: each position i is compared with every later j and swapped when
    /// the later item should come first, which puts larger values first.
    /// </summary>
    public void sortInvenItem(invenSortItemType type)
    {
        for (int i = 0; i < UserData.userInfo.hasItem.Count; i++)
        {
            for (int j = i + 1; j < UserData.userInfo.hasItem.Count; j++)
            {
                // A null at j never moves forward, and a null at i is always swapped with a later
                // non-null item, so all nulls end up after every item.
                if (UserData.userInfo.hasItem[j] == null)
                    continue;
                else
                {
                    if (UserData.userInfo.hasItem[i] == null)
                    {
                        Item changeItem = UserData.userInfo.hasItem[i];
                        UserData.userInfo.hasItem[i] = UserData.userInfo.hasItem[j];
                        UserData.userInfo.hasItem[j] = changeItem;
                    }
                    else if (isSortChangeItem(type, UserData.userInfo.hasItem[i], UserData.userInfo.hasItem[j]))
                    {
                        Item changeItem = UserData.userInfo.hasItem[i];
                        UserData.userInfo.hasItem[i] = UserData.userInfo.hasItem[j];
                        UserData.userInfo.hasItem[j] = changeItem;
                    }
                }
            }
        }
        // Slots are rebuilt from the new list positions, replacing indexes handed out by
        // setItemInven; two items sharing an I_key would make Add throw.
        invenItemIndexDic.Clear();
        for (int i = 0; i < UserData.userInfo.hasItem.Count; i++)
        {
            if (UserData.userInfo.hasItem[i] != null)
                invenItemIndexDic.Add(UserData.userInfo.hasItem[i].I_key, i);
        }
    }


    /// <summary>
    /// Returns true when item1's value is lower than item2's, meaning item2 should move ahead in
    /// sortInvenItem.
    /// </summary>
    private bool isSortChangeItem(invenSortItemType type, Item item1, Item item2, int sortInt = 0)
    {
        int num1;
        int num2;
        if (type == invenSortItemType.Type)
        {
            string str1 = item1.Dataindex.ToString();
            string str2 = item2.Dataindex.ToString();

            // Type sorts by the fourth digit of Dataindex, so Dataindex must have at least four
            // digits; for 12345 the digit compared is 4.
            num1 = int.Parse(str1[3].ToString());
            num2 = int.Parse(str2[3].ToString());
        }
        else if (type == invenSortItemType.Evo)
        {
            num1 = (item1.EvolutionCount);
            num2 = (item2.EvolutionCount);
        }
        else
        {
            string str1 = item1.Dataindex.ToString();
            string str2 = item2.Dataindex.ToString();

            // The same fourth digit picks the data sheet: '2' is arms, '3' is armor and any other
            // digit is accessary.
            string item1Type = str1[3] == '2' ? "arms" : str1[3] == '3' ? "armor" : "accessary";
            string item2Type = str2[3] == '2' ? "arms" : str2[3] == '3' ? "armor" : "accessary";

            string item1Attribute = itemTypeAttributeNameGet(type,item1Type);
            string item2Attribute = itemTypeAttributeNameGet(type, item2Type);

            // A sheet without the attribute gives -1, so such items sort behind those with a
            // value; a found value must parse as an int.
            string item1AttributeResult = AutoXmlParser.Instance.xmlSheetContainsAttribute(item1Type, item1Attribute) ? AutoXmlParser.Instance.getAttributeFind(item1Type, "iitemdataindex", str1, item1Attribute) : "-1";
            string item2AttributeResult = AutoXmlParser.Instance.xmlSheetContainsAttribute(item2Type, item2Attribute) ? AutoXmlParser.Instance.getAttributeFind(item2Type, "iitemdataindex", str2, item2Attribute) : "-1";

            num1 = int.Parse(item1AttributeResult);
            num2 = int.Parse(item2AttributeResult);

            // Attack, magic and both defense stats of non-accessary items are scaled by 1 +
            // Evolution and truncated, so an iatt of 100 with Evolution 2 becomes 300; accessary
            // values are compared unscaled.
            if (type == invenSortItemType.Att || type == invenSortItemType.Mag || type == invenSortItemType.Def || type == invenSortItemType.Mdef)
            {
                if (item1Type != "accessary")
                {
                    num1 = (int)(num1 * (1 + item1.Evolution));
                }
                if (item2Type != "accessary")
                {
                    num2 = (int)(num2 * (1 + item2.Evolution));
                }
            }  
        }
        // On a tie the comparison recurses with the sort type whose enum value is sortInt, trying
        // values 0 to 8 in order; if all still tie, false leaves the pair where it is.
        if (num1 == num2 && sortInt < 9)
        {
            return isSortChangeItem((invenSortItemType)(sortInt), item1, item2, sortInt+1);
        }
        else
        {
            return num1 < num2;
        }
    }
    /// <summary>
    /// Maps a sort type to the XML column name, with accessaries using their own attack, defense
    /// and skill defense columns; types without a case return an empty string.
    /// </summary>
    private string itemTypeAttributeNameGet(invenSortItemType type, string itemType)
    {
        string attribute = string.Empty;
        switch (type)
        {
            case invenSortItemType.Class:
                attribute = "iclass";
                break;
            case invenSortItemType.Element:
                attribute = "iattribute";
                break;
            case invenSortItemType.Att:
                if (itemType.Equals("accessary"))
                {
                    attribute = "iabsoluteatt";
                }
                else
                {
                    attribute = "iatt";
                }
                break;
            case invenSortItemType.Def:
                if (itemType.Equals("accessary"))
                {
                    attribute = "iabsolutedef";
                }
                else
                {
                    attribute = "idef";
                }
                break;
            case invenSortItemType.Job:
                attribute = "itype";
                break;
            case invenSortItemType.Mag:
                attribute = "iskillamplify";
                break;
            case invenSortItemType.Mdef:
                if (itemType.Equals("accessary"))
                {
                    attribute = "sskilldef";
                }
                else
                {
                    attribute = "iskilldef";
                }
                break;
        }
        return attribute;
    }    

    /// <summary>
    /// Same exchange sort as sortInvenItem over hasMonster, with nulls moved to the end and the
    /// monster map rebuilt from M_key.
    /// </summary>
    public void sortInvenMon(invenSortMonType type)
    {
        for (int i = 0; i < UserData.userInfo.hasMonster.Count; i++)
        {
            for (int j = i + 1; j < UserData.userInfo.hasMonster.Count; j++)
            {
                if (UserData.userInfo.hasMonster[j] == null)
                    continue;
                else
                {
                    if (UserData.userInfo.hasMonster[i] == null)
                    {
                        Monster changeItem = UserData.userInfo.hasMonster[i];
                        UserData.userInfo.hasMonster[i] = UserData.userInfo.hasMonster[j];
                        UserData.userInfo.hasMonster[j] = changeItem;
                    }
                    else if (isSortChangeMon(type, UserData.userInfo.hasMonster[i], UserData.userInfo.hasMonster[j]))
                    {
                        Monster changeItem = UserData.userInfo.hasMonster[i];
                        UserData.userInfo.hasMonster[i] = UserData.userInfo.hasMonster[j];
                        UserData.userInfo.hasMonster[j] = changeItem;
                    }
                }
            }
        }
        invenMonIndexDic.Clear();
        for (int i = 0; i < UserData.userInfo.hasMonster.Count; i++)
        {
            if (UserData.userInfo.hasMonster[i] != null)
                invenMonIndexDic.Add(UserData.userInfo.hasMonster[i].M_key, i);
        }
    }
    /// <summary>
    /// Returns true when mon1's value is lower than mon2's; stats come from the follower sheet
    /// looked up by idataindex.
    /// </summary>
    private bool isSortChangeMon(invenSortMonType type, Monster mon1, Monster mon2, int sortInt = 0)
    {
        string str1 = mon1.Dataindex.ToString();
        string str2 = mon2.Dataindex.ToString();

        string attribute = string.Empty;
        float num1;
        float num2;

        if (type == invenSortMonType.Evo)
        {
            num1 = (mon1.EvolutionCount);
            num2 = (mon2.EvolutionCount);
        }
        else
        {
            // Multipliers stay 1 except for Hp, Att, Def, Mdef and Heal, which scale by 1 +
            // Evolution the same way items do.
            float a1 = 1, a2 = 1;
            switch (type)
            {
                case invenSortMonType.Class:
                    attribute = "iclass";
                    break;
                case invenSortMonType.Element:
                    attribute = "iattribute";
                    break;
                case invenSortMonType.Cost:
                    attribute = "icommandcost";
                    break;
                case invenSortMonType.Type:
                    attribute = "itype";
                    break;

                case invenSortMonType.Hp:
                    attribute = "ihp";
                    a1 += mon1.Evolution;
                    a2 += mon2.Evolution;
                    break;
                case invenSortMonType.Att:
                    attribute = "iatt";
                    a1 += mon1.Evolution;
                    a2 += mon2.Evolution;
                    break;
                case invenSortMonType.Def:
                    attribute = "idef";
                    a1 += mon1.Evolution;
                    a2 += mon2.Evolution;
                    break;
                case invenSortMonType.Mdef:
                    attribute = "iskilldef";
                    a1 += mon1.Evolution;
                    a2 += mon2.Evolution;
                    break;
                case invenSortMonType.Heal:
                    attribute = "iatt";
                    a1 += mon1.Evolution;
                    a2 += mon2.Evolution;
                    break;
                case invenSortMonType.Exp:
                    attribute = "pexpbonus";
                    break;
            }

            // Att and Heal read the same iatt column but split followers by itype: Att counts only
            // those whose itype is not "2", Heal only those whose itype is "2", and the rest score
            // 0.
            if (type == invenSortMonType.Att)
            {
                num1 = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str1, "itype") != "2" ? float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str1, attribute)) : 0;
                num2 = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str2, "itype") != "2" ? float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str2, attribute)) : 0;
            }
            else if (type == invenSortMonType.Heal)
            {
                num1 = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str1, "itype") == "2" ? float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str1, attribute)) : 0;
                num2 = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str2, "itype") == "2" ? float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str2, attribute)) : 0;
            }
            else
            {
                num1 = float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str1, attribute));
                num2 = float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", str2, attribute));
            }

            num1 *= a1;
            num2 *= a2;
        }
        // Ties recurse through sort types 0 to 10 in enum order before giving up with false.
        if (num1 == num2 && sortInt < 11)
        {
            return isSortChangeMon((invenSortMonType)(sortInt), mon1, mon2, sortInt + 1);
        }
        else
        {
            return num1 < num2;
        }
    }


    /// <summary>
    /// Creates an empty list on first access if none exists, so callers never receive null.
    /// </summary>
    public List<int> DefenceTower
    {
        get
        {
            if (towerPosList == null)
            {
                towerPosList = new List<int>();
                
            }
            return towerPosList;
        }
    }

    /// <summary>
    /// Rebuilds the tower list from scratch with the index of every defensePosition entry whose
    /// length is exactly 8, then saves through UserData.LoginDataSave.
    /// </summary>
    public void initDefTowerPosList()
    {
        towerPosList = new List<int>();
        for (int i = 0; i < UserData.userInfo.defensePosition.Length; i++)
        {
            if (UserData.userInfo.defensePosition[i].Length.Equals(8))
            {
                // DefenceTower returns the list just created above, so the new entries go into it.
                DefenceTower.Add(i);
            }
        }
        UserData.LoginDataSave();
    }
}
