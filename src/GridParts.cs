using UnityEngine;

// 창의 목록 한 줄: 본보기 파츠를 복제해 그리드 아래 i번째 줄로 켠다 (우편함, 업적, 약탈 방어 기록).
public static class GridParts
{
    public static Transform Add(GameObject template, Transform grid, int i)
    {
        Transform traParts = ((GameObject)Object.Instantiate(template)).transform;
        traParts.parent = grid;
        traParts.localPosition = Vector3.zero;
        traParts.localScale = Vector3.one;
        traParts.name = i.ToString();
        traParts.gameObject.SetActive(true);
        return traParts;
    }
}
