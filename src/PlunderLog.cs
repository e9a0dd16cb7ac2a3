using System.Collections.Generic;
using UnityEngine;

// 약탈 방어 기록 창: 열면 서버의 방어 기록(user/plunder/log/)을 PlunderLogParts로 늘어놓는다 (방어 보상은 각 파츠가 받는다).
public class PlunderLog : MonoBehaviour
{
    private Transform _traGrid;
    private GameObject _objParts;
    private List<GameObject> _lstParts = new List<GameObject>();

    void Awake()
    {
        _traGrid = transform.FindChild("Scroll View/Grid");
        _objParts = transform.FindChild("PlunderLogParts").gameObject;
    }

    void OnEnable()
    {
        foreach (GameObject obj in _lstParts)
            Destroy(obj);
        _lstParts.Clear();

        Dictionary<string, object>[] rows = JsonParser.jsonArrayReader(CLogicClients.Instance.simulate("user/plunder/log/", REST.HTTPMethod.GET, null));
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            Transform traParts = ((GameObject)Instantiate(_objParts)).transform;
            traParts.parent = _traGrid;
            traParts.localPosition = Vector3.zero;
            traParts.localScale = Vector3.one;
            traParts.name = i.ToString();
            traParts.gameObject.SetActive(true);
            traParts.GetComponent<PlunderLogParts>().SetPlunderLogInfo(rows[i]);
            _lstParts.Add(traParts.gameObject);
        }
        _traGrid.GetComponent<UIGrid>().Reposition();
    }

    void CloseTouch()
    {
        gameObject.SetActive(false);
    }
}
