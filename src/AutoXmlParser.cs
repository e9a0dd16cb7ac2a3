/*
 * Loads each data sheet once from a Resources text asset into sheetDic, as rows of
 * attribute-to-value dictionaries. It then answers lookups by row index or by the first row whose
 * key column matches. Every query goes through getSheet, so the first use of a sheet does the
 * loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// 데이터 시트 읽기: Resources/Xml/<시트이름>.xml 의 <row 속성="값"/> 행들을 키 또는 순번으로 찾는다.
// 없는 시트, 행, 속성은 빈 문자열(목록은 빈 목록, 순번은 -1)로 답한다.
public class AutoXmlParser : MonoBehaviour
{
	private static AutoXmlParser instance = null;
	public static AutoXmlParser Instance
	{
		get
		{
			if (instance == null)
			{
				// DontDestroyOnLoad keeps the instance and its sheet cache across scene loads.
				GameObject go = new GameObject("AutoXmlParser");
				DontDestroyOnLoad(go);
				create(go);
			}
			return instance;
		}
	}

	public bool isInit = false;

	private Dictionary<string, List<Dictionary<string, string>>> sheetDic = new Dictionary<string, List<Dictionary<string, string>>>();

	public static void create(GameObject go)
	{
		if (instance == null)
		{
			instance = go.AddComponent<AutoXmlParser>();
			instance.isInit = true;
		}
	}

	// 시트는 처음 쓰일 때 읽어 둔다
	private List<Dictionary<string, string>> getSheet(string sheetName)
	{
		List<Dictionary<string, string>> rows;
		if (sheetDic.TryGetValue(sheetName, out rows))
			return rows;

		rows = new List<Dictionary<string, string>>();
		TextAsset asset = Resources.Load("Xml/" + sheetName) as TextAsset;
		if (asset == null)
		{
			Debug.Log("AutoXmlParser: no sheet " + sheetName);
		}
		else
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(asset.text);
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				// Skips comment and whitespace nodes under the root.
				if (node.NodeType != XmlNodeType.Element)
					continue;
				Dictionary<string, string> row = new Dictionary<string, string>();
				foreach (XmlAttribute att in node.Attributes)
					row[att.Name] = att.Value;
				rows.Add(row);
			}
		}
		// A missing asset also caches an empty list, so later calls for that name skip
		// Resources.Load.
		sheetDic[sheetName] = rows;
		return rows;
	}

	// 열 attribute 가 value 인 첫 행의 순번, 없으면 -1
	public int sheetAttributeFind(string sheetName, string attribute, string value)
	{
		List<Dictionary<string, string>> rows = getSheet(sheetName);
		string item;
		for (int i = 0; i < rows.Count; i++)
		{
			// Rows lacking the column are passed over; the match is the first row holding exactly
			// that value.
			if (rows[i].TryGetValue(attribute, out item) && item == value)
				return i;
		}
		return -1;
	}

	public string getXmlAttributeIndexItem(string sheetName, string attribute, int index)
	{
		List<Dictionary<string, string>> rows = getSheet(sheetName);
		string item;
		// Also absorbs the -1 from sheetAttributeFind, turning a failed search into an empty
		// string.
		if (index < 0 || index >= rows.Count || !rows[index].TryGetValue(attribute, out item))
			return string.Empty;
		return item;
	}

	public string getAttributeFind(string sheetName, string keyAttribute, string keyValue, string attribute)
	{
		return getXmlAttributeIndexItem(sheetName, attribute, sheetAttributeFind(sheetName, keyAttribute, keyValue));
	}

	public List<string> getSheetAttributeList(string sheetName, string attribute)
	{
		List<string> list = new List<string>();
		// Only row 0's columns are checked, so the list is empty if row 0 lacks the column, while
		// later rows lacking it add empty strings.
		if (!xmlSheetContainsAttribute(sheetName, attribute))
			return list;
		List<Dictionary<string, string>> rows = getSheet(sheetName);
		for (int i = 0; i < rows.Count; i++)
			list.Add(getXmlAttributeIndexItem(sheetName, attribute, i));
		return list;
	}

	public int getSheetAttributeCount(string sheetName)
	{
		return getSheet(sheetName).Count;
	}

	public bool xmlSheetContainsAttribute(string sheetName, string attribute)
	{
		List<Dictionary<string, string>> rows = getSheet(sheetName);
		return rows.Count > 0 && rows[0].ContainsKey(attribute);
	}

	public bool xmlAttributeItemContain(string sheetName, string attribute, string value)
	{
		return sheetAttributeFind(sheetName, attribute, value) >= 0;
	}
}
