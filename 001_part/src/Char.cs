/*
 * Holds one character's saved progress (index, level, experience, skills, action points, allocated
 * stat points) plus the string keys of its equipped items and followers, and turns that into a
 * table of derived combat stats. Item and follower keys are stored as strings and converted on
 * each read, through the save data's inventory dictionaries, into indexes into UserData.userInfo's
 * owned items and monsters. getEndStatDic builds the stats in layers: per-level base values from
 * an XML sheet, point bonuses from addStat, equipment scaled by evolution, a weapon-armor set
 * bonus, accessory bonuses and follower values. It returns every intermediate and final figure as
 * strings keyed by name. getEnumyEndStatDic runs the same arithmetic for an opponent whose item
 * data indexes are passed in directly, without evolution, set bonus or followers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public partial class Char {
	/// <summary>
	/// Lookups use charIndex - 1 as a zero-based row of abilitybasestate, so this value is
	/// one-based. It also appears as digits in the armor image key built by getEnumyDefIndex and
	/// DefIndex.
	/// </summary>
	private int charIndex;
	/// <summary>
	/// One-based level; the per-character sheet is read at row level - 1.
	/// </summary>
	private int level;
	private int exp;
	private int[] skillSet;
	/// <summary>
	/// Item keys per slot: 0 is the weapon (arms table), 1 the armor, 2 to 4 accessories. Only keys
	/// containing ':' count as equipped; null or any other string reads as -1 through ItemEquip.
	/// </summary>
	private string[] itemEquip;
	/// <summary>
	/// Five follower keys, resolved through invenMonIndexDic by FollwerIndex with the same ':' rule
	/// as itemEquip.
	/// </summary>
	private string[] follwerIndex;
	private int actionPoint;
	private int maxActionPoint;
	private long nextAPTime;
	private int newApTimeSecond;
	private int[] runIndex;
	private int monsterFormation;
	private ElementType elementType;
	/// <summary>
	/// Allocated points in four slots: slot 0 multiplies pattadd, slot 1 multiplies phpadd, pdef
	/// and pmdef, slot 2 multiplies pspiritadd, and slot 3 multiplies pexpbonus and pmp.
	/// </summary>
	private int[] addStat;
	private List<int> hasSkillDic;

	/// <summary>
	/// Sizes the arrays to the slot counts the stat methods index by position: five item and
	/// follower slots and four addStat slots. All item keys start null, so every slot reads as -1
	/// until keys are assigned.
	/// </summary>
	public Char() {
		skillSet = new int[5];
		itemEquip = new string[5];
		runIndex = new int[3];
		hasSkillDic = new List<int>();
		follwerIndex = new string[5];
		addStat = new int[4];

	}

	/// <summary>
	/// Builds the full stat table for this player character, with every value as a string.
	/// _addStat, if given, holds extra points per addStat slot that count for this call only, and
	/// it needs at least as many elements as addStat. The weapon and armor slots must resolve to
	/// owned items because they are read without a -1 check; empty accessory and follower slots are
	/// skipped.
	/// </summary>
	public Dictionary<string, string> getEndStatDic(int[] _addStat = null) {
		Dictionary<string, string> charStatDic = new Dictionary<string, string>();

		List<string> follwerStringIndex = new List<string>();
		// Empty follower slots come back as -1 from FollwerIndex and are skipped; the rest become
		// monster data indexes for the follower table. FollwerIndex rebuilds its array on every
		// access.
		for (int _index = 0; _index < 5; _index++)
		{
			if (FollwerIndex[_index] > -1)
			{
				follwerStringIndex.Add(UserData.userInfo.hasMonster[FollwerIndex[_index]].Dataindex.ToString());
			}
		}


		int cost = 0;
		float follower_addExp = 0;
		// Each follower adds its icommandcost to the team cost and its pexpbonus to the experience
		// bonus; with no followers both stay 0.
		for (int _index = 0; _index < follwerStringIndex.Count; _index++)
		{
			cost += int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", follwerStringIndex[_index], "icommandcost"));
			follower_addExp += float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", follwerStringIndex[_index], "pexpbonus"));
		}

		charStatDic.Add("cost", cost.ToString());

		// This is the addStat array itself, not a copy, so the extra points are written into the
		// character's own field here and subtracted again by the loop just before return. The two
		// loops must stay paired, and every read of _addStat_Clone in between sees the combined
		// totals.
		int[] _addStat_Clone = addStat;
		if (_addStat != null)
		{
			for (int i = 0; i < _addStat_Clone.Length; i++)
			{
				_addStat_Clone[i] += _addStat[i];
			}

		}

		// Name of this character's per-level sheet, taken from its abilitybasestate row.
		string iSheetname = AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "isheetname", charIndex - 1);

		float physical_addExp;
		int physical_actingPower;
		int physical_spirit;
		int physical_hp;
		int physical_att;
		int physical_def;
		int physical_mdef;
		int physical_mag;
		int physical_atts;
		float physical_dodge;
		float physical_cri;
		float physical_res;


		int stat_att = 0;
		int stat_def = 0;
		int stat_mdef = 0;
		int stat_mag = 0;
		int stat_hp = 0;
		int stat_spirit = 0;

		int equip_att = 0;
		int equip_def = 0;
		int equip_mdef = 0;
		int equip_mag = 0;
		int equip_attS = 0;
		
		float equip_EXPAdd = 0;

		float equip_dodge = 0;
		float equip_cri = 0;
		float equip_res = 0;

		int equip_attRange = 0;

		// The level sheet supplies base values at row level - 1, while abilitybasestate supplies
		// per-point rates multiplied by addStat slots. Integer casts truncate toward zero.
		physical_addExp = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pexpbonus", charIndex - 1)) * _addStat_Clone[3];
		physical_actingPower = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "iactingpower", level - 1));
		physical_spirit = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "ispirit", level - 1));
		physical_hp = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "ihp", level - 1));
		physical_att = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "iatt", level - 1));
		physical_def = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "idef", level - 1));
		physical_mdef = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "imdef", level - 1));
		// imp is parsed as a float and truncated, so a table value of 12.7 gives 12.
		physical_mag = (int)float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "imp", level - 1));
		physical_atts = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "iattspeed", level - 1));
		physical_dodge = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "pdodge", level - 1));
		physical_cri = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "phitrate", level - 1));
		physical_res = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "presistance", level - 1));

		stat_hp = (int)(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "phpadd", charIndex - 1)) * _addStat_Clone[1]);
		// Only spirit is rounded instead of truncated. Its rate may carry a '%' sign, which is
		// stripped and the number used as written, not divided by 100: a rate of 2.4 with 3 points
		// gives 7.2, rounded to 7.
		stat_spirit = (int)Mathf.Round(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pspiritadd", charIndex - 1).Replace("%", string.Empty)) * _addStat_Clone[2]);
		// pattadd may also end in '%', removed the same way; a rate of 2 with 5 points in slot 0
		// gives stat_att 10.
		stat_att = (int)(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pattadd", charIndex - 1).Replace("%", string.Empty)) * _addStat_Clone[0]);

		stat_def = (int)(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pdef", charIndex - 1)) * _addStat_Clone[1]);
		stat_mdef = (int)(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pmdef", charIndex - 1)) * _addStat_Clone[1]);
		stat_mag = (int)(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pmp", charIndex - 1)) * _addStat_Clone[3]);

		// The attack, defence, magic defence and magic point bonuses are folded in here, so the
		// physical_* entries written below already include them. The HP and spirit bonuses stay
		// separate and are only added in the end_* entries.
		physical_att += stat_att;
		physical_def += stat_def;
		physical_mdef += stat_mdef;
		physical_mag += stat_mag;

		// stat_att gets no entry of its own; it shows up only inside physical_att.
		charStatDic.Add("stat_def", stat_def.ToString());
		charStatDic.Add("stat_mdef", stat_mdef.ToString());
		charStatDic.Add("stat_mag", stat_mag.ToString());
		charStatDic.Add("stat_hp", stat_hp.ToString());
		charStatDic.Add("stat_spirit", stat_spirit.ToString());


		charStatDic.Add("physical_addExp", physical_addExp.ToString());
		charStatDic.Add("physical_spirit", physical_spirit.ToString());
		charStatDic.Add("physical_hp", physical_hp.ToString());
		charStatDic.Add("physical_att", physical_att.ToString());
		charStatDic.Add("physical_def", physical_def.ToString());
		charStatDic.Add("physical_mdef", physical_mdef.ToString());
		charStatDic.Add("physical_mag", physical_mag.ToString());
		charStatDic.Add("physical_attS", physical_atts.ToString());
		charStatDic.Add("physical_dodge", physical_dodge.ToString());
		charStatDic.Add("physical_cri", physical_cri.ToString());
		charStatDic.Add("physical_res", physical_res.ToString());

		// Weapon (slot 0) and armor (slot 1) are resolved without a -1 check, so both must be
		// equipped. Evolution is a fractional multiplier, applied below as 1 + Evolution.
		string armsIndex = UserData.userInfo.hasItem[ItemEquip[0]].Dataindex.ToString();
		float armsIndexAddAplify = UserData.userInfo.hasItem[ItemEquip[0]].Evolution;
		
		string defindexIndex = UserData.userInfo.hasItem[ItemEquip[1]].Dataindex.ToString();
		float defindexIndexAddAplify = UserData.userInfo.hasItem[ItemEquip[1]].Evolution;

		List<string> accessaryIndexStringIndex = new List<string>();

		// Accessories occupy slots 2 to 4; empty ones (-1) are skipped, so this list holds between
		// 0 and 3 data indexes.
		for (int _index = 0; _index < 3; _index++)
		{
			if (ItemEquip[2+_index] > -1)
			{
				accessaryIndexStringIndex.Add(UserData.userInfo.hasItem[ItemEquip[2 + _index]].Dataindex.ToString());
			}
		}

		// Weapon attack and skill amplify are scaled by 1 + Evolution and truncated: iatt 50 with
		// Evolution 0.2 gives 60. Critical and range are taken unscaled.
		equip_att = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iatt"));
		equip_att = (int)(equip_att * (1f + armsIndexAddAplify));
		equip_mag = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iskillamplify"));
		equip_mag = (int)(equip_mag * (1f + armsIndexAddAplify));
		equip_cri = float.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "pcritical"));
		equip_attRange = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iattrange"));

		// Armor defence and skill defence scale the same way by the armor's own Evolution; dodge
		// and resistance are unscaled.
		equip_def = int.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "idef"));
		equip_def = (int)(equip_def * (1f + defindexIndexAddAplify));
		equip_mdef = int.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "iskilldef"));
		equip_mdef = (int)(equip_mdef * (1f + defindexIndexAddAplify));
		equip_dodge = float.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "pdodge"));
		equip_res = float.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "presist"));

		// A set bonus applies only when the weapon has a setitem row whose iarmordataindex equals
		// the equipped armor's data index, compared as strings. It multiplies the already
		// evolution-scaled values, so 60 attack with pattbuff 0.1 becomes 66.
		if (AutoXmlParser.Instance.xmlAttributeItemContain("setitem", "iarmdataindex", armsIndex)) {
			if (AutoXmlParser.Instance.getAttributeFind ("setitem", "iarmdataindex", armsIndex, "iarmordataindex") == defindexIndex) {
				equip_att = (int)(equip_att * (1f + float.Parse(AutoXmlParser.Instance.getAttributeFind("setitem", "iarmdataindex", armsIndex, "pattbuff"))));
				equip_mag = (int)(equip_mag * (1f + float.Parse(AutoXmlParser.Instance.getAttributeFind("setitem", "iarmdataindex", armsIndex, "pattbuff"))));
				equip_def = (int)(equip_def * (1f + float.Parse(AutoXmlParser.Instance.getAttributeFind("setitem", "iarmdataindex", armsIndex, "pdefbuff"))));
				equip_mdef = (int)(equip_mdef * (1f + float.Parse(AutoXmlParser.Instance.getAttributeFind("setitem", "iarmdataindex", armsIndex, "pdefbuff"))));
			}
		}


		// Accessory attack and defence are collected apart from equip_att and equip_def, so each
		// accessory's percentage is taken of the weapon or armor value after the set bonus, not of
		// other accessories' additions. accMdef is never increased; sskilldef values go straight
		// into equip_mdef instead.
		int accAtt= 0, accDef= 0, accMdef= 0;

		for (int _index = 0; _index < accessaryIndexStringIndex.Count; _index++)
		{
			// Accessory experience bonuses are always summed, while skill amplify, critical and
			// resistance are only parsed when their text is not exactly "0". Skill amplify is a
			// fraction of physical_mag, which already includes the point bonus, and is truncated
			// per accessory.
			equip_EXPAdd += float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "plastattexp"));
            if (AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pskillamplify") != "0")
            {
                equip_mag += ((int)((float)physical_mag * float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pskillamplify"))));
            }
            if (AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pcritical") != "0")
            {
                equip_cri += float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pcritical"));
            }
            if (AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "presist") != "0")
            {
                equip_res += float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "presist"));
            }
            string accAbsoluteAttNum = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "iabsoluteatt");
			string accAbsoluteAttPercent = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pabsoluteatt");

			string accAbsoluteDefNum = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "iabsolutedef");
			string accAbsoluteDefPercent = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pabsolutedef");

			string accAbsoluteMdef = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "sskilldef");
       
			// Example: with equip_att 60, two accessories each having iabsoluteatt 5 and
			// pabsoluteatt 0.1 give accAtt 5+6+5+6 = 22, so equip_att ends at 82.
			accAtt += int.Parse (accAbsoluteAttNum);
			accAtt += (int)(equip_att * float.Parse (accAbsoluteAttPercent));

			accDef += int.Parse (accAbsoluteDefNum);
			accDef += (int)(equip_def * float.Parse (accAbsoluteDefPercent));

			equip_mdef += int.Parse (accAbsoluteMdef);

		}

		equip_att += accAtt;
		equip_def += accDef;
		equip_mdef += accMdef;

	
		// Attack speed comes only from the weapon and is not scaled by evolution or the set bonus.
		equip_attS = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iattackspeed"));

		// Entries are found by these exact key strings, including follwer_addExp, so renaming one
		// changes what any reader of the table gets.
		charStatDic.Add("equip_addExp", equip_EXPAdd.ToString());
		charStatDic.Add("equip_att", equip_att.ToString());
		charStatDic.Add("equip_def", equip_def.ToString());
		charStatDic.Add("equip_mdef", equip_mdef.ToString());
		charStatDic.Add("equip_mag", equip_mag.ToString());
		charStatDic.Add("equip_attS", equip_attS.ToString());
		charStatDic.Add("equip_dodge", equip_dodge.ToString());
		charStatDic.Add("equip_cri", equip_cri.ToString());
		charStatDic.Add("equip_res", equip_res.ToString());
		charStatDic.Add("equip_attRange", equip_attRange.ToString());

		charStatDic.Add("follwer_addExp", follower_addExp.ToString());

		// The final experience bonus sums the base, accessory and follower parts and is rounded to
		// three decimals. The other end_* values are plain sums in default ToString format.
		charStatDic.Add("end_addExp", Math.Round((double)(physical_addExp + equip_EXPAdd + follower_addExp), 3).ToString());
		charStatDic.Add("end_actingpower", physical_actingPower.ToString());
		charStatDic.Add("end_spirit", (physical_spirit + stat_spirit).ToString());
		charStatDic.Add("end_hp", (physical_hp + stat_hp).ToString());
		charStatDic.Add("end_att", (physical_att + equip_att).ToString());
		charStatDic.Add("end_def", (physical_def + equip_def).ToString());
		charStatDic.Add("end_mdef", (physical_mdef + equip_mdef).ToString());
		charStatDic.Add("end_mag", (physical_mag + equip_mag).ToString());
		// Attack speed has a floor of 100: a sum of 80 is reported as 100, a sum of 130 as 130.
		charStatDic.Add("end_attS", ((physical_atts + equip_attS) < 100 ? 100 : (physical_atts + equip_attS)).ToString ());
		charStatDic.Add("end_dodge", (physical_dodge + equip_dodge).ToString());
		charStatDic.Add("end_cri", (physical_cri + equip_cri).ToString());
		charStatDic.Add("end_res", (physical_res + equip_res).ToString());
		charStatDic.Add("ElType", AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "iattribute"));
		charStatDic.Add("armsElType", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iattribute"));
		// armsType is the fourth character of the weapon's iimageindex1 text, so that value needs
		// at least four characters; WeaponIndex parses the whole of the same text.
		charStatDic.Add("armsType", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iimageindex1")[3].ToString());
		charStatDic.Add("attackScale", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "idamagescale"));
		charStatDic.Add("attRange", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iattrange"));
		charStatDic.Add("ActionType", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iarmstype"));
		// Movement speed is the same fixed value for every character.
		charStatDic.Add("MoveSpeed", "3");

		// Subtracts the temporary points added at the start, restoring addStat to its stored
		// values.
		for (int i = 0; i < _addStat_Clone.Length; i++)
		{
			if (_addStat != null)
			{
				_addStat_Clone[i] -= _addStat[i];
			}

		}

		return charStatDic;

	}

	/// <summary>
	/// Computes the same kind of stat table for an opponent, using this character's index, level
	/// and addStat plus enumyCharItem, which holds item data indexes directly (0 weapon, 1 armor, 2
	/// to 4 accessories). No player inventory is read, so evolution, set bonus and followers do not
	/// apply. The result has no cost, stat_def, stat_mdef, stat_mag, armsElType or armsType
	/// entries.
	/// </summary>
	public Dictionary<string, string> getEnumyEndStatDic(int[] enumyCharItem)
	{
		Dictionary<string, string> enumyCharStatDic = new Dictionary<string, string>();



		string iSheetname = AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "isheetname", charIndex - 1);

		float physical_addExp;
		int physical_actingPower;
		int physical_spirit;
		int physical_hp;
		int physical_att;
		int physical_def;
		int physical_mdef;
		int physical_mag;
		int physical_atts;
		float physical_dodge;
		float physical_cri;
		float physical_res;


		int equip_att = 0;
		int equip_def = 0;
		int equip_mdef = 0;
		int equip_mag = 0;
		int equip_attS = 0;

		int stat_hp = 0;
		int stat_spirit = 0;
		float equip_EXPAdd = 0;

		float equip_dodge = 0;
		float equip_cri = 0;
		float equip_res = 0;

		int equip_attRange = 0;

		// addStat is read directly; this method takes no temporary points.
		physical_addExp = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pexpbonus", charIndex - 1)) * addStat[3];
		physical_actingPower = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "iactingpower", level - 1));
		physical_spirit = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "ispirit", level - 1));
		physical_hp = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "ihp", level - 1));
		physical_att = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "iatt", level - 1));
		physical_def = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "idef", level - 1));
		physical_mdef = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "imdef", level - 1));
		physical_mag = (int)float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "imp", level - 1));
		physical_atts = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "iattspeed", level - 1));
		physical_dodge = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "pdodge", level - 1));
		physical_cri = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "phitrate", level - 1));
		physical_res = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem(iSheetname, "presistance", level - 1));

		stat_hp = (int)(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "phpadd", charIndex - 1)) * addStat[1]);
		stat_spirit = (int)Mathf.Round(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pspiritadd", charIndex - 1).Replace("%", string.Empty)) * addStat[2]);
		// Only the attack point bonus is folded into the physical values. Unlike getEndStatDic,
		// slot 1 and slot 3 points add nothing to defence, magic defence or magic here.
		physical_att += (int)(float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "pattadd", charIndex - 1).Replace("%", string.Empty)) * addStat[0]);


		enumyCharStatDic.Add("stat_hp", stat_hp.ToString());
		enumyCharStatDic.Add("stat_spirit", stat_spirit.ToString());


		enumyCharStatDic.Add("physical_addExp", physical_addExp.ToString());
		enumyCharStatDic.Add("physical_spirit", physical_spirit.ToString());
		enumyCharStatDic.Add("physical_hp", physical_hp.ToString());
		enumyCharStatDic.Add("physical_att", physical_att.ToString());
		enumyCharStatDic.Add("physical_def", physical_def.ToString());
		enumyCharStatDic.Add("physical_mdef", physical_mdef.ToString());
		enumyCharStatDic.Add("physical_mag", physical_mag.ToString());
		enumyCharStatDic.Add("physical_attS", physical_atts.ToString());
		enumyCharStatDic.Add("physical_dodge", physical_dodge.ToString());
		enumyCharStatDic.Add("physical_cri", physical_cri.ToString());
		enumyCharStatDic.Add("physical_res", physical_res.ToString());

		// Weapon and armor data indexes are used as given; the zero evolution multipliers leave
		// their table values unchanged through the scaling below.
		string armsIndex = enumyCharItem[0].ToString();
		float armsIndexAddAplify = 0f;

		string defindexIndex = enumyCharItem[1].ToString();
		float defindexIndexAddAplify = 0f;

		List<string> accessaryIndexStringIndex = new List<string>();

		// An accessory slot counts only when its value exceeds 100, so 0 or any smaller value
		// marks it empty. enumyCharItem needs at least five elements.
		for (int _index = 0; _index < 3; _index++)
		{
			if (enumyCharItem[2 + _index] > 100 )
			{
				accessaryIndexStringIndex.Add(enumyCharItem[2 + _index].ToString());
			}
		}

		equip_att = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iatt"));
		equip_att = (int)(equip_att * (1f + armsIndexAddAplify));
		equip_mag = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iskillamplify"));
		equip_mag = (int)(equip_mag * (1f + armsIndexAddAplify));
		equip_cri = float.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "pcritical"));
		equip_attRange = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iattrange"));

		equip_def = int.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "idef"));
		equip_def = (int)(equip_def * (1f + defindexIndexAddAplify));
		equip_mdef = int.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "iskilldef"));
		equip_mdef = (int)(equip_mdef * (1f + defindexIndexAddAplify));
		equip_dodge = float.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "pdodge"));
		equip_res = float.Parse(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "presist"));
        int accAtt = 0, accDef = 0, accMdef = 0;

        // Accessory effects follow the same rules and order as in getEndStatDic, with percentages
        // taken of the unscaled weapon and armor values.
        for (int _index = 0; _index < accessaryIndexStringIndex.Count; _index++)
		{
			equip_EXPAdd += float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "plastattexp"));
			if (AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pskillamplify") != "0")
			{
				equip_mag += ((int)((float)physical_mag * float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pskillamplify"))));
			}
			if (AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pcritical") != "0")
			{
				equip_cri += float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pcritical"));
			}
			if (AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "presist") != "0")
			{
				equip_res += float.Parse(AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "presist"));
			}
			string accAbsoluteAttNum = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "iabsoluteatt");
			string accAbsoluteAttPercent = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pabsoluteatt");

			string accAbsoluteDefNum = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "iabsolutedef");
			string accAbsoluteDefPercent = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "pabsolutedef");

			string accAbsoluteMdef = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", accessaryIndexStringIndex[_index], "sskilldef");

			accAtt += int.Parse(accAbsoluteAttNum);
			accAtt += (int)(equip_att * float.Parse(accAbsoluteAttPercent));

			accDef += int.Parse(accAbsoluteDefNum);
			accDef += (int)(equip_def * float.Parse(accAbsoluteDefPercent));

			equip_mdef += int.Parse(accAbsoluteMdef);

		}

		equip_att += accAtt;
		equip_def += accDef;
		equip_mdef += accMdef;

		equip_attS = int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iattackspeed"));

        // Opponents have no followers, so this stays 0 and only the base and accessory parts reach
        // end_addExp.
        float follower_addExp = 0;
		enumyCharStatDic.Add("equip_addExp", equip_EXPAdd.ToString());
		enumyCharStatDic.Add("equip_att", equip_att.ToString());
		enumyCharStatDic.Add("equip_def", equip_def.ToString());
		enumyCharStatDic.Add("equip_mdef", equip_mdef.ToString());
		enumyCharStatDic.Add("equip_mag", equip_mag.ToString());
		enumyCharStatDic.Add("equip_attS", equip_attS.ToString());
		enumyCharStatDic.Add("equip_dodge", equip_dodge.ToString());
		enumyCharStatDic.Add("equip_cri", equip_cri.ToString());
		enumyCharStatDic.Add("equip_res", equip_res.ToString());
		enumyCharStatDic.Add("equip_attRange", equip_attRange.ToString());

		enumyCharStatDic.Add("follwer_addExp", follower_addExp.ToString());

		enumyCharStatDic.Add("end_addExp", Math.Round((double)(physical_addExp + equip_EXPAdd + follower_addExp), 3).ToString());
		enumyCharStatDic.Add("end_actingpower", physical_actingPower.ToString());
		enumyCharStatDic.Add("end_spirit", (physical_spirit + stat_spirit).ToString());
		enumyCharStatDic.Add("end_hp", (physical_hp + stat_hp).ToString());
		enumyCharStatDic.Add("end_att", (physical_att + equip_att).ToString());
		enumyCharStatDic.Add("end_def", (physical_def + equip_def).ToString());
		enumyCharStatDic.Add("end_mdef", (physical_mdef + equip_mdef).ToString());
		enumyCharStatDic.Add("end_mag", (physical_mag + equip_mag).ToString());
		enumyCharStatDic.Add("end_attS", ((physical_atts + equip_attS) < 100 ? 100 : (physical_atts + equip_attS)).ToString());
		enumyCharStatDic.Add("end_dodge", (physical_dodge + equip_dodge).ToString());
		enumyCharStatDic.Add("end_cri", (physical_cri + equip_cri).ToString());
		enumyCharStatDic.Add("end_res", (physical_res + equip_res).ToString());
		enumyCharStatDic.Add("ElType", AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defindexIndex, "iattribute"));
		enumyCharStatDic.Add("attackScale", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "idamagescale"));
		enumyCharStatDic.Add("attRange", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iattrange"));
		enumyCharStatDic.Add("ActionType", AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsIndex, "iarmstype"));
		enumyCharStatDic.Add("MoveSpeed", "3");


		return enumyCharStatDic;
	}

	/// <summary>
	/// Concatenates "130", the character index and the armor's iimageindex text as strings:
	/// charIndex 2 with iimageindex "05" gives "130205". DefIndex parses the same composition for
	/// the equipped armor.
	/// </summary>
	public string getEnumyDefIndex(string defItemIndex) {
		return "130" + charIndex.ToString() + AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", defItemIndex, "iimageindex").ToString();
	}		

	/// <summary>
	/// Returns the equipped armor's iattribute text, or "0" if any part of the lookup throws.
	/// </summary>
	public string getElType() {
		try{
			return AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", UserData.userInfo.hasItem[ItemEquip[1]].Dataindex.ToString(), "iattribute");
		}catch (Exception) {
			return "0";
		}
	}

	/// <summary>
	/// Builds prefix + "El_" + (armor iattribute + 1): prefix "Icon" with attribute 0 gives
	/// "IconEl_1". Unlike getElType there is no fallback, so the armor slot must resolve to an
	/// owned item.
	/// </summary>
	public string getElIconName(string iconPrefixName) {
		StringBuilder _iconNameBuider = new StringBuilder ();
		_iconNameBuider.Append (iconPrefixName);
		_iconNameBuider.Append ("El_");
		_iconNameBuider.Append (int.Parse (AutoXmlParser.Instance.getAttributeFind ("armor", "iitemdataindex", UserData.userInfo.hasItem [ItemEquip [1]].Dataindex.ToString (), "iattribute")) + 1);
		return _iconNameBuider.ToString ();
	}

	public int NewApTimeSecond {
		get {
			return this.newApTimeSecond;
		}
		set {
			newApTimeSecond = value;
		}
	}

	public int ActionPoint {
		get {
			return this.actionPoint;
		}
		set {
			this.actionPoint = value;
		}
	}
	public int MaxActionPoint {
		get {
			return this.maxActionPoint;
		}
		set {
			this.maxActionPoint = value;
		}
	}

	public long NextAPTime {
		get {
			return this.nextAPTime;
		}
		set {
			this.nextAPTime = value;
		}
	}

	/// <summary>
	/// Returns the stored array itself, the same one getEndStatDic adds to and restores during a
	/// call.
	/// </summary>
	public int[] AddStat {
		get {
			return this.addStat;
		}
		set {
			this.addStat = value;
		}
	}

	/// <summary>
	/// Raw follower keys; FollwerIndex derives its indexes from this same array, so replacing it
	/// changes what that property returns.
	/// </summary>
	public string[] FollwerIndex_Key {
		get {
			return this.follwerIndex;
		}
		set {
			this.follwerIndex = value;
		}
	}

	/// <summary>
	/// Resolves follower keys to indexes in the owned-monster list: null or a key without ':' gives
	/// -1, and a key with ':' must already exist in invenMonIndexDic. A new array is built on every
	/// read, so writing into it leaves the stored keys unchanged.
	/// </summary>
	public int[] FollwerIndex {
		get {
			int[] _followerIndex = new int[follwerIndex.Length];

			for (int i=0; i<follwerIndex.Length; i++) {
				if (follwerIndex [i] == null) {
					_followerIndex [i] = -1;
				} else if (follwerIndex [i].Contains (":")) {
					_followerIndex [i] = UserData.UserSaveData.invenMonIndexDic [follwerIndex [i]];
				} else {
					_followerIndex [i] = -1;
				}
			}

			return _followerIndex;
		}
	}

	/// <summary>
	/// Raw item keys; ItemEquip derives its indexes from this same array.
	/// </summary>
	public string[] ItemEquip_Key {
		get {
			return this.itemEquip;
		}
		set {
			this.itemEquip = value;
		}
	}

	/// <summary>
	/// Resolves item keys the same way, except that a ':' key not yet in invenItemIndexDic is first
	/// registered through setItemInven. Reading this property can therefore add to the save data's
	/// inventory, and each read builds a fresh array.
	/// </summary>
	public int[] ItemEquip {
		get {
			int[] _itemEquip = new int[itemEquip.Length];

			for (int i=0; i<itemEquip.Length; i++) {
				if (itemEquip [i] == null) {
					_itemEquip [i] = -1;
				} else if (itemEquip [i].Contains (":")) {
					if (!UserData.UserSaveData.invenItemIndexDic.ContainsKey (itemEquip [i])) {
						UserData.UserSaveData.setItemInven (itemEquip [i]);
					}
					_itemEquip [i] = UserData.UserSaveData.invenItemIndexDic [itemEquip [i]];
				} else {
					_itemEquip [i] = -1;
				}
			}

			return _itemEquip;
		}
	}


	public int CharIndex {
		get {
			return this.charIndex;
		}
		set {
			this.charIndex = value;
		}
	}

	public int Level {
		get {
			return this.level;
		}
		set {
			this.level = value;
		}
	}
	public int Exp {
		get {
			return this.exp;
		}
		set {
			this.exp = value;
		}
	}
	public int[] SkillSet {
		get {
			return this.skillSet;
		}
		set {
			this.skillSet = value;
		}
	}

	/// <summary>
	/// Parses the whole weapon iimageindex1 value as an integer; the weapon slot must resolve to an
	/// owned item.
	/// </summary>
	public int WeaponIndex {
		get {
			return int.Parse(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", UserData.userInfo.hasItem[ItemEquip[0]].Dataindex.ToString(), "iimageindex1"));
		}
	}

	/// <summary>
	/// Integer form of the key built by getEnumyDefIndex, here for the equipped armor; the
	/// concatenated digits must fit in an int.
	/// </summary>
	public int DefIndex {
		get {
			return int.Parse("130" + charIndex.ToString() + AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", UserData.userInfo.hasItem[ItemEquip[1]].Dataindex.ToString(), "iimageindex").ToString());
		}
	}


	public int[] RunIndex {
		get {
			return this.runIndex;
		}
		set {
			this.runIndex = value;
		}
	}

	public int MonsterFormation {
		get {
			return this.monsterFormation;
		}
		set {
			this.monsterFormation = value;
		}
	}

	public List<int> HasSkillDic {
		get {
			return this.hasSkillDic;
		}
		set {
			this.hasSkillDic = value;
		}
	}

	public ElementType ElementType {
		get {
			return elementType;
		}
		set {
			elementType = value;
		}
	}
}
