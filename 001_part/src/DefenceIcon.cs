/*
 * Tile icon component that forwards move and delete touches to DefenceDeckUI and, in Normal mode
 * only, opens the tower popup for the hovered tile. The tile number comes from the tile's name
 * minus one, and that number is the tile-state index.
 */
using UnityEngine;

public class DefenceIcon : MonoBehaviour {

    private DefenceDeckMap deck;
    private DefenceDeckUI deckUI;

	void OnEnable () {
        deck = GameObject.FindWithTag("Territory").GetComponent<DefenceDeckMap>();
        deckUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").GetComponent<DefenceDeckUI>();
	}

    public void PopupButtonTouch()
    {
        if (deck.SceneMode != DefenceDeckMap._SceneMode.Normal)
        {
            return;
        }
        // The popup receives LastOverdTile before it is cleared, and the icon then destroys
        // itself.
        deck.setTileState(int.Parse(deck.LastOverdTile.name) - 1, DefenceDeckMap.TileState.None);

        Transform towerPopupRoot = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI/Tower_Popup");
        towerPopupRoot.gameObject.SetActive(true);
        towerPopupRoot.GetComponent<Tower_Popup>().setSeletctedTile(deck.LastOverdTile);
        Destroy(this.gameObject);
        deck.LastOverdTile = null;
    }

    public void MoveButtonTouch(GameObject go)
    {
        deckUI.MoveButtonTouch(go);
    }

    public void DeleteButtonTouch(GameObject go)
    {
        deckUI.RemoveButtonTouch(go);
    }
}
