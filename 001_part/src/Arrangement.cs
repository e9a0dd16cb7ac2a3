/*
 * Forwards a touched tile's transform to the DefenceDeckMap on the object tagged Territory.
 */
using UnityEngine;

public class Arrangement : MonoBehaviour {

    DefenceDeckMap deckMap;

    void OnEnable()
    {
        deckMap = GameObject.FindWithTag("Territory").transform.GetComponent<DefenceDeckMap>();
    }

    public void tileTouch(GameObject go){
        deckMap.setActiveTile(go.transform);
    }

}
