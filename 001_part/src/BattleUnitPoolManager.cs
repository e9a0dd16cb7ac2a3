/*
 * Keeps pools of inactive GameObject instances under this object, keyed by name, so units can be
 * reused instead of created each time. Spawn takes the first inactive instance in a name's list
 * and instantiates one more when all are active. Despawn moves the unit back under this object and
 * deactivates it, and can also drop it from the pool. Start sets the static instance and creates
 * the dictionary, so it must run before any other call. CharUnitTimeGenData is a separate holder
 * of a position, name, number and an editable time value.
 */
using UnityEngine;
using System.Collections.Generic;
using TorroRo;

public class CharUnitTimeGenData
{
    private int intPos;
    private string monName;
    private int monNum;

    private int monGenTime;
    public CharUnitTimeGenData(int intPos, string monName, int monNum, int monGenTime)
    {
        this.intPos = intPos;
        this.monName = monName;
        this.monNum = monNum;
        this.monGenTime = monGenTime;
    }

    public int IntPos
    {
        get { return intPos; }
    }
    public string MonName
    {
        get { return monName; }
    }
    public int MonNum
    {
        get { return monNum; }

    }

    public int MonGenTime
    {
        get { return monGenTime; }
        set { monGenTime = value; }
    }
}

public class BattleUnitPoolManager : MonoBehaviour {

    public static BattleUnitPoolManager my;

    /// <summary>
    /// Each list holds every instance made for that name, active or not; an instance is free while
    /// inactive.
    /// </summary>
    Dictionary<string, List<GameObject>> unitDic;

	void Start () {
        my = this;
        unitDic = new Dictionary<string, List<GameObject>>();
	}

    /// <summary>
    /// Looks up the prefab by name in YMManager's prefab table.
    /// </summary>
    void Add(string unitName)
    {
        Add(YMManager.my.prefabDic[unitName]);
    }


    void Add(GameObject prefab)
    {
        if (!unitDic.ContainsKey(prefab.name))
        {
            unitDic.Add(prefab.name, new List<GameObject>());

        }
        GameObject go = (GameObject)Instantiate(prefab);

        go.transform.parent = this.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;

        // Strips "(Clone)" so the instance name equals the prefab name, which is the key that
        // Spawn and Despawn look it up by.
        go.name = go.name.Replace("(Clone)", string.Empty);

        go.SetActive(false);

        unitDic[go.name].Add(go);
        
    }

    public GameObject Spawn(GameObject go)
    {
        // On the first request for a prefab this creates its list with one instance, so the Find
        // below has something to return.
        if (!unitDic.ContainsKey(go.name))
        {
            Add(go);
        }

        GameObject Unit = unitDic[go.name].Find(delegate(GameObject x)
        {
            return !x.activeSelf;
        });

        // The pool grows one at a time: with two instances both active, a third is made here and
        // returned.
        if (Unit == null)
        {
            Add(go);
            Unit = unitDic[go.name].Find(delegate(GameObject x)
            {
                return !x.activeSelf;
            });
        }

        Unit.SetActive(true);

        return Unit;
    }

    public GameObject Spawn(string unitName, bool bAddBuff = false)
    {
        bool bAdded = false;
        if (!unitDic.ContainsKey(unitName))
        {
            Add(unitName);
            bAdded = true;
        }

        GameObject Unit = unitDic[unitName].Find(delegate(GameObject x)
        {
            return !x.activeSelf;
        });

        if (Unit == null)
        {
            Add(unitName);
            Unit = unitDic[unitName].Find(delegate(GameObject x)
            {
                return !x.activeSelf;
            });
            bAdded = true;
        }

        // A Buff child is attached only when this call instantiated the unit. A reused instance
        // gets no new one.
        if (bAddBuff && bAdded)
        {
            GameObject _go = (GameObject)Instantiate(Resources.Load<GameObject>("YM/Buff"));

            _go.transform.parent = Unit.transform;

            _go.name = _go.name.Replace("(Clone)", string.Empty);
        }

        Unit.SetActive(true);

        return Unit;
    }


    public bool Despawn(GameObject unit, bool isDicRemove = false)
    {
        if (unit == null)
        {
            return false;
        }
        if (!unitDic.ContainsKey(unit.name))
        {
            return false;
        }

        // Only instances this pool created are accepted.
        if (!unitDic[unit.name].Contains(unit))
        {
            return false;
        }


        unit.transform.parent = this.transform;

       

        unit.SetActive(false);

        // When the last instance is removed, the key goes too, so isContain and getKeyList stop
        // reporting it.
        if (isDicRemove)
        {
            unitDic[unit.name].Remove(unit);
            if (unitDic[unit.name].Count == 0)
            {
                unitDic.Remove(unit.name);
            }
        }
               
        return true;
    }

    public List<string> getKeyList()
    {
        List<string> resultList = new List<string>();
        Dictionary<string, List<GameObject>>.KeyCollection _keyColl = unitDic.Keys;

        foreach (string _key in _keyColl)
        {
            resultList.Add(_key);
        }

        return resultList;
    }

    public int getDicCount()
    {
        return unitDic.Count;
    }

    public bool isContain(string unitName)
    {
        return unitDic.ContainsKey(unitName);
    }


    public void Clear()
    {
        unitDic.Clear();

        var bgTr = this.transform;

        // 모두 화면에서 내린다.
        Transform _tr = null;
        // Destroy takes effect only at the end of the frame. Moving each child to the parent first
        // lowers childCount at once, so the loop ends.
        while (0 < bgTr.childCount)
        {
            _tr = bgTr.GetChild(0);
            _tr.parent = bgTr.parent;
            Destroy(_tr.gameObject);
        }
    }
}
