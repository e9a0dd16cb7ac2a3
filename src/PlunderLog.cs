/*
 * Refills the plunder log window each time it is enabled. It destroys the grid's current rows,
 * asks CLogicClients for a simulated GET of user/plunder/log/, clones the PlunderLogParts template
 * into the grid once per returned row, hands each clone its row, and then repositions the grid.
 */
using System.Collections.Generic;
using UnityEngine;

// 약탈 방어 기록 창: 열면 서버의 방어 기록(user/plunder/log/)을 PlunderLogParts로 늘어놓는다 (방어 보상은 각 파츠가 받는다).
public class PlunderLog : MonoBehaviour
{
    private Transform _traGrid;
    private GameObject _objParts;

    void Awake()
    {
        _traGrid = transform.FindChild("Scroll View/Grid");
        _objParts = transform.FindChild("PlunderLogParts").gameObject;
    }

    void OnEnable()
    {
        for (int i = 0; i < _traGrid.childCount; i++)
            Destroy(_traGrid.GetChild(i).gameObject);

        Dictionary<string, object>[] rows = JsonParser.jsonArrayReader(CLogicClients.Instance.simulate("user/plunder/log/", REST.HTTPMethod.GET, null));
        // A null reply from the parser leaves the grid empty, but Reposition still runs.
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            Transform traParts = GridParts.Add(_objParts, _traGrid, i);
            traParts.GetComponent<PlunderLogParts>().SetPlunderLogInfo(rows[i]);
        }
        _traGrid.GetComponent<UIGrid>().Reposition();
    }

    void CloseTouch()
    {
        gameObject.SetActive(false);
    }
}
