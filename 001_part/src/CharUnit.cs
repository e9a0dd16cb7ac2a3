/*
 * Groups one leader CharBattle and its pats into a unit that is tracked in a static dictionary
 * keyed by side and index. A caller sets IsEnumy and UnitIndex, and charUnitAdd then derives the
 * key and registers the unit. After that, setStopPos or setSMPosMove use SendMessage to push side,
 * tag, key and bar setup into every member, then reset shadows through selectColor. removeChar
 * drops members and unregisters the unit once the leader and all pats are gone.
 */
using UnityEngine;
using System.Collections.Generic;
using TorroRo;
using System;

public class CharUnit {
	/// <summary>
	/// This dictionary is shared by every CharUnit. It is created on first access through
	/// CharUnitDic and emptied by charUnitClear or by per-unit removal.
	/// </summary>
	private static Dictionary<string, CharUnit> charUnitDic;

	private int unitIndex;
	private bool isEnumy;

	private CharBattle character;
	private List<CharBattle> patDic;

	/// <summary>
	/// The registry key looks like "E3" or "U0". It is assigned only by charUnitAdd, so members
	/// receive a null key if setStopPos or setSMPosMove runs before registration.
	/// </summary>
	private string key;

	private SkillInfo[] skillInfo;


	/// <summary>
	/// Builds five skill slots: indexes 0 to 2 are Active, 3 and 4 are Passive, and each starts
	/// with DataIndex -1.
	/// </summary>
	public CharUnit() {
        this.skillInfo = new SkillInfo[5];
        for (int i = 0; i < 5; i++)
        {
            this.skillInfo[i] = new SkillInfo();
            if (i < 3)
            {
                this.skillInfo[i].Type = SkillType.Active;
            }
            else
            {
                this.skillInfo[i].Type = SkillType.Passive;
            }
            this.skillInfo[i].DataIndex = -1;
        }
	}

	static Dictionary<string, CharUnit> CharUnitDic {
		get {
			if(charUnitDic == null) {
				charUnitDic = new Dictionary<string, CharUnit>();
			}
			return charUnitDic;
		}
	}

	public int UnitIndex {
		get { return unitIndex; }
		set { unitIndex = value; }
	}

	public bool IsEnumy {
		get { return isEnumy; }
		set { isEnumy = value; }
	}

	public CharBattle Char {
		get { return character; }
		set { character = value; }
	}

	public List<CharBattle> PatDic {
		get {
			if(patDic == null) {
				patDic = new List<CharBattle>();
			}
			return patDic;
		}
	}

	public void addPat(CharBattle pat) {
		PatDic.Add(pat);
	}

	/// <summary>
	/// Spawns a pooled copy by the prefab's name rather than adding patGo itself, then places it
	/// one unit away from the leader, so Char must already be set.
	/// </summary>
	public void addPat(GameObject patGo) {
		GameObject temp = BattleUnitPoolManager.my.Spawn(patGo.name, true);
		PatDic.Add(temp.GetComponent<CharBattle>());
		float dis = 1f;

        // The count is read after Add. The first pat (Count 1) takes case 2 at z -1, Count 4 takes
        // case 5, and Count 5 wraps round to case 1.
        switch (this.patDic.Count % 5 + 1)
        {
            case 1:
                temp.transform.position = this.character.transform.position + new Vector3(0f, 0f, 1f) * dis;
                return;
            case 2:
                temp.transform.position = this.character.transform.position + new Vector3(0f, 0f, -1f) * dis;
                return;
            case 3:
                temp.transform.position = this.character.transform.position + new Vector3(-1f, 0f, -1f) * dis;
                return;
            case 4:
                temp.transform.position = this.character.transform.position + new Vector3(-1f, 0f, 0f) * dis;
                return;
            case 5:
                temp.transform.position = this.character.transform.position + new Vector3(-1f, 0f, 1f) * dis;
                return;
        }
        
	}

    public CharBattle getPat(int index)
    {
        return this.PatDic[index];
    }

	/// <summary>
	/// Passing true gives every member's shadow the shared "EChoice" material, tinted by unit
	/// index. Passing false restores the "Shadow" material with no tint. Both SevenChar and
	/// SevenChar_pc shadows are changed when present.
	/// </summary>
	public void selectColor(bool isColor) {
		if(isColor) {
			// init color
			Color col = Color.white;

			if(!isEnumy) {
                // Only non-enemy units get a per-index tint, which cycles every six units, so
                // unitIndex 0 and 6 both pick case 1. Enemy units stay white, and so does an index
                // of -1 (remainder -1, giving case 0).
                switch (this.unitIndex % 6 + 1)
                {
                    case 1:
                        col = new Color(0.09019608f, 0.34509805f, 0f);
                        break;
                    case 2:
                        col = new Color(0.4862745f, 0f, 0f);
                        break;
                    case 3:
                        col = new Color(0.4862745f, 0.19215687f, 0f);
                        break;
                    case 4:
                        col = new Color(0f, 0.4392157f, 0.5529412f);
                        break;
                    case 5:
                        col = new Color(0f, 0.3137255f, 0.9098039f);
                        break;
                    case 6:
                        col = new Color(0.3882353f, 0.03529412f, 1f);
                        break;
                }
			}

			// new material
			Material m = YMManager.my.materialsDic["EChoice"];
			
			// change
			if(character != null) {
                if (character.SevenChar != null)
                {
                    character.SevenChar.shadow.renderer.material = m;
                    character.SevenChar.shadow.renderer.material.SetColor("_TintColor", col);
                }
                if (character.SevenChar_pc != null)
                {
                    character.SevenChar_pc.shadow.renderer.material = m;
                    character.SevenChar_pc.shadow.renderer.material.SetColor("_TintColor", col);
                }
			}
			// Pats get the same material and tint as the leader, so the whole unit shows one
			// color.
			for(int i = 0; i < PatDic.Count; i++) {
                if (patDic[i].SevenChar != null)
                {
                    patDic[i].SevenChar.shadow.renderer.material = m;
                    PatDic[i].SevenChar.shadow.renderer.material.SetColor("_TintColor", col);
                }
                if (patDic[i].SevenChar_pc != null)
                {
                    patDic[i].SevenChar_pc.shadow.renderer.material = m;
                    PatDic[i].SevenChar_pc.shadow.renderer.material.SetColor("_TintColor", col);
                }
			}
		} else {
			// init color
			Material m = YMManager.my.materialsDic["Shadow"];

			// change
			if(character != null) {
                if (character.SevenChar != null)
                {
                    character.SevenChar.shadow.renderer.material = m;
                }
                if (character.SevenChar_pc != null)
                {
                    character.SevenChar_pc.shadow.renderer.material = m;
                }
			}
			for(int i = 0; i < PatDic.Count; i++) {
                if (patDic[i].SevenChar)
                {
                    patDic[i].SevenChar.shadow.renderer.material = m;
                }
                if (patDic[i].SevenChar_pc)
                {
                    patDic[i].SevenChar_pc.shadow.renderer.material = m;
                }
			}
		}
	}

    // 진팀 고유 좌표 잡기
    public void setStopPos() {
		// The leader is dereferenced unconditionally, so Char must be set; having pats alone is
		// not enough.
		if(character.SevenChar) {
			character.SevenChar.isEnumy = IsEnumy;
		}
		if(character.SevenChar_pc) {
			character.SevenChar_pc.isEnumy = IsEnumy;
		}

        // The object's own tag marks its side, and setTargetTag receives the opposite tag. For
        // example, an enemy unit is tagged "Enumy" and given "My".
        character.gameObject.tag = ( IsEnumy ? "Enumy" : "My" ); ;
        character.SendMessage("setTargetTag", (IsEnumy ? "My" : "Enumy"));
        character.CharUnitKey = key;

        // The leader receives barSpriteCharSet while pats receive barSpriteSet.
        character.SendMessage("barSpriteCharSet", IsEnumy);

        for (int i = 0; i < PatDic.Count; i++) {
            if(patDic[i].SevenChar) {
            	patDic[i].SevenChar.isEnumy = IsEnumy;
            }
            if(patDic[i].SevenChar_pc) {
            	patDic[i].SevenChar_pc.isEnumy = IsEnumy;
            }

            patDic[i].gameObject.tag = (IsEnumy ? "Enumy" : "My");
            patDic[i].SendMessage("setTargetTag", (IsEnumy ? "My" : "Enumy"));
            patDic[i].CharUnitKey = key;

            patDic[i].SendMessage("barSpriteSet", IsEnumy);
        }
        // Ends with the plain shadow material, which clears any tint left by selectColor(true).
        selectColor(false);
    }

    public void setSMPosMove(Vector3 targetPos) {
		// Does the same side and key setup as setStopPos, and also sends each member a
		// setSMPosTarget destination. Unlike setStopPos, it sends no bar message to the leader.
		if(character.SevenChar) {
			character.SevenChar.isEnumy = IsEnumy;
		}
		if(character.SevenChar_pc) {
			character.SevenChar_pc.isEnumy = IsEnumy;
		}

        character.SendMessage("setSMPosTarget", targetPos);

        character.gameObject.tag = ( IsEnumy ? "Enumy" : "My" ); ;
        character.SendMessage("setTargetTag", (IsEnumy ? "My" : "Enumy"));
        character.CharUnitKey = key;

        float distance = 1f;
        for (int i = 0; i < PatDic.Count; i++) {
            Vector3 pos = targetPos;
            // Offsets follow the pat's list position rather than the count used in addPat. Pat 0
            // goes to targetPos plus (0,0,1) and pat 1 to targetPos plus (0,0,-1). Pats from index
            // 5 onward get no offset and share targetPos.
            switch (i)
            {
                case 0:
                    pos += new Vector3(0f, 0f, 1f) * distance;
                    break;
                case 1:
                    pos += new Vector3(0f, 0f, -1f) * distance;
                    break;
                case 2:
                    pos += new Vector3(-1f, 0f, -1f) * distance;
                    break;
                case 3:
                    pos += new Vector3(-1f, 0f, 0f) * distance;
                    break;
                case 4:
                    pos += new Vector3(-1f, 0f, 1f) * distance;
                    break;
            }

            if(patDic[i].SevenChar) {
            	patDic[i].SevenChar.isEnumy = IsEnumy;
            }
            if(patDic[i].SevenChar_pc) {
            	patDic[i].SevenChar_pc.isEnumy = IsEnumy;
            }

            patDic[i].gameObject.tag = (IsEnumy ? "Enumy" : "My");
            patDic[i].SendMessage("setTargetTag", (IsEnumy ? "My" : "Enumy"));
            patDic[i].SendMessage("setSMPosTarget", pos);

            patDic[i].CharUnitKey = key;

            patDic[i].SendMessage("barSpriteSet", IsEnumy);
        }
        selectColor(false);
    }

    public void removeChar(bool isPat, CharBattle ch) {
        // A pat is removed by reference. The leader is cleared only when ch is the current leader;
        // otherwise the leader stays.
        if(isPat) {
            PatDic.Remove(ch);
        } else {
            if(character == ch) {
                character = null;
            }
        }

        // Once the unit has neither a leader nor pats, it unregisters itself by key, so
        // getCharUnit afterwards returns null for that key.
        if(character == null && PatDic.Count == 0) {
            charUnitRemove(this);
        }
    }

    public void unitGen() {

    }

    #region 스태틱
    // charUnit 추가
    public static bool charUnitAdd(CharUnit charUnit) {
        // The key is "E" or "U" followed by unitIndex, so an enemy with index 3 becomes "E3". The
        // key field is set even when registration then fails.
        charUnit.key = (charUnit.isEnumy ? "E" : "U") + charUnit.unitIndex;

        // A duplicate key returns false and keeps the unit already registered.
        if (CharUnitDic.ContainsKey(charUnit.key)) {
            return false;
        }
        CharUnitDic.Add(charUnit.key, charUnit);
        return true;
    }

    // charUnit 가겨오기
    public static CharUnit getCharUnit(string key) {
        // An unknown key yields null instead of throwing.
        if(CharUnitDic.ContainsKey(key)) {
            return CharUnitDic[key];
        }
        return null;
    }

    public static List<string> getCharUnitDicKeyList() {
        // The keys are copied into a new list, so the result stays usable while units are added or
        // removed during iteration.
        Dictionary<string, CharUnit>.KeyCollection keyColl = CharUnitDic.Keys;
        List<string> ret = new List<string>();
        foreach (string key in keyColl) {
            ret.Add(key);
        }
        return ret;
    }

    // charUnit 제거
    public static void charUnitRemove(CharUnit charUnit) {
        // A unit never passed to charUnitAdd has a null key, and Dictionary.Remove throws on a
        // null key.
        CharUnitDic.Remove(charUnit.key);
    }

    // 싹다지우기
    public static void charUnitClear() {
        // Unregisters every unit at once without touching the CharUnit objects or their members.
        CharUnitDic.Clear();
    }


    #endregion
}
