using UnityEngine;

// 언어 관리: 기본은 한국어. 시트의 글 열은 한국어가 "sname", 영어가 "sname_eng", 일본어가 "sname_jpn".
// 코드 안의 한국어 문장은 "language" 시트(sstring, sstring_eng, sstring_jpn)로 옮기고, 번역이 없으면 그대로 쓴다.
public class LanguageMgr
{
	private static LanguageMgr instance = null;
	public static LanguageMgr _Instance
	{
		get
		{
			if (instance == null)
				instance = new LanguageMgr();
			// 저장 정보가 새로 읽히면 그 언어를 따른다
			if (instance.saveData != UserData.UserSaveData)
				instance.ChangeLanguage();
			return instance;
		}
	}

	private UserSaveData saveData = null;
	private string suffix = string.Empty;

	public void ChangeLanguage()
	{
		saveData = UserData.UserSaveData;
		SystemLanguage language = saveData != null ? saveData.SystemLanguage : SystemLanguage.Korean;
		switch (language)
		{
			case SystemLanguage.Korean:
				suffix = string.Empty;
				break;
			case SystemLanguage.Japanese:
				suffix = "_jpn";
				break;
			default:
				suffix = "_eng";
				break;
		}
	}

	public string getSheetLanguageString(string attribute)
	{
		return attribute + suffix;
	}

	public string getInCodeLanguageString(string str)
	{
		if (suffix.Length == 0)
			return str;
		string result = AutoXmlParser.Instance.getAttributeFind("language", "sstring", str, getSheetLanguageString("sstring"));
		return result.Length > 0 ? result : str;
	}
}
