/*
 * Rebuilds the achievement list each time the window is enabled, one cloned row per
 * achievementreward row, and shows a medal name when a row calls SelectParts.
 */
using UnityEngine;

// 업적 창: 열면 achievementreward 시트의 줄마다 AchievementParts를 늘어놓고, 훈장을 누르면(SelectParts) 그 훈장 이름을 보여 준다.
public class Achievement : MonoBehaviour
{
    private Transform _traGrid;
    private GameObject _objParts;

    void Awake()
    {
        _traGrid = transform.FindChild("Scroll View/Grid");
        _objParts = transform.FindChild("Scroll View/AchievementParts").gameObject;
    }

    void OnEnable()
    {
        // Destroy takes effect at frame end, so childCount holds steady during this loop.
        for (int i = 0; i < _traGrid.childCount; i++)
            Destroy(_traGrid.GetChild(i).gameObject);

        int nCount = AutoXmlParser.Instance.getSheetAttributeList("achievementreward", "achevementindex").Count;
        for (int i = 0; i < nCount; i++)
        {
            Transform traParts = GridParts.Add(_objParts, _traGrid, i);
            traParts.SendMessage("SetAchievementPartsInfo", i);
        }
        _traGrid.GetComponent<UIGrid>().Reposition();
    }

    void SelectParts(AchievenmentParts parts)
    {
        // Column ihonordataindex plus parts.Idx, at row parts.PartsIdx, gives the medalofhonor
        // key; an unknown key leaves the label empty.
        string strMedal = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "ihonordataindex" + parts.Idx, parts.PartsIdx);
        transform.FindChild("MedalLabel").GetComponent<UILabel>().text =
            AutoXmlParser.Instance.getAttributeFind("medalofhonor", "idataindex", strMedal, LanguageMgr._Instance.getSheetLanguageString("smedal"));
    }

    void CloseTouch()
    {
        gameObject.SetActive(false);
    }
}
