/*
 * Holds the type, gold price and build cost of a placed or dragged tower. DefenceDeckUI reads
 * these values to move, buy or remove the tower.
 */
using UnityEngine;

public class TowerObject : MonoBehaviour {
    private int nTowerType;
    private int nBuildPrice;
    private int nBuildCost;

    public int TowerType
    {
        get { return nTowerType; }
        set { nTowerType = value; }
    }

    public int BuildPrice
    {
        get { return nBuildPrice; }
        set { nBuildPrice = value; }
    }

    public int BuildCost
    {
        get { return nBuildCost; }
        set { nBuildCost = value; }
    }
}
