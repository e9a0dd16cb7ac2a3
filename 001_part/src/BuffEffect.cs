/*
 * Reads one row of the buffextrardinary sheet by buff index and turns it into display data: state
 * code, rate, amount, beneficial flag, a localized label and an effect object name. Label and name
 * come from a switch on the state code. Codes 91 to 98 are stat changes whose wording and name
 * suffix follow the sign of the amount. Codes 11 to 14 and 21 to 23 are status effects with one
 * fixed suffix. Any other code leaves the label empty and the name with no suffix.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class BuffEffect {
	
	private string effectStateIndex;
	
	private bool isBuff;
	
	private float effectIncreaseRate;
		
	private float effectIncrease;
	
	private string effectText = string.Empty;
	
	private string effectObjectName = string.Empty;
	
	public string EffectObjectName {
		get {
			return effectObjectName;
		}
	}

	public string EffectText {
		get {
			return effectText;
		}
	}

	public string EffectStateIndex {
		get {
			return effectStateIndex;
		}
	}

	public float EffectIncreaseRate{
		get { return effectIncreaseRate; }
	}

	public float EffectIncrease {
		get {
			return effectIncrease;
		}
	}

	public bool IsBuff {
		get {
			return isBuff;
		}
	}

	public BuffEffect(string buffindex){
		// Row position is found once and reused for every column read below.
		int sheetAttIndex = AutoXmlParser.Instance.sheetAttributeFind("buffextrardinary","iindex",buffindex);
		effectStateIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem("buffextrardinary","iextrardinary",sheetAttIndex);
		// float.Parse throws if the cell is not numeric, so the row must hold numbers in these
		// columns.
		effectIncreaseRate = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("buffextrardinary","prateincrease",sheetAttIndex));
		effectIncrease = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("buffextrardinary","pincrease",sheetAttIndex));
		// Only the exact text "1" counts as beneficial.
		isBuff = AutoXmlParser.Instance.getXmlAttributeIndexItem("buffextrardinary","ibeneficial",sheetAttIndex).Equals("1");
		StringBuilder sb = new StringBuilder ();
		StringBuilder sbObjName = new StringBuilder ();
		// The name is this prefix, then the state code, then a two-digit suffix, e.g. code "93"
		// with a positive amount gives "16709302".
		sbObjName.Append ("1670");
		sbObjName.Append (effectStateIndex);
		switch (effectStateIndex) {
		case "91":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("공격력 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			// A zero amount falls to the decrease wording and the "01" suffix.
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "92":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("마력 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "93":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("물리 방어력 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "94":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("마법 방어력 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "95":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("공격속도 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "96":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("회피율 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "97":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("치명확률 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "98":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("저항력 "));
			sb.Append(effectIncrease > 0 ? LanguageMgr._Instance.getInCodeLanguageString("증가") : LanguageMgr._Instance.getInCodeLanguageString("감소"));
			sbObjName.Append(effectIncrease > 0 ? "02" : "01");
			break;
		case "11":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("스턴"));
			// All status codes share "03", so code "21" gives "16702103".
			sbObjName.Append("03");
			break;
		case "12":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("혼란"));
			sbObjName.Append("03");
			break;
		case "13":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("도발"));			
			sbObjName.Append("03");
			break;
		case "14":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("방어무시"));			
			sbObjName.Append("03");
			break;
		case "21":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("출혈"));
			sbObjName.Append("03");
			break;
		case "22":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("자동회복"));
			sbObjName.Append("03");
			break;
		case "23":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString("즉사공격"));
			sbObjName.Append("03");
			break;
		}
		// Remove(4) keeps the first four characters and throws on a shorter index; when those
		// match, the label stays empty but the object name is still built.
		if (buffindex.Remove (4).Contains ("9958")) {
			effectText = string.Empty;
		} else {
			effectText = sb.ToString ();
		}
		effectObjectName = sbObjName.ToString ();
	}
}
