/*
 * Loads the testBattleMap scene as soon as this object starts.
 */
using UnityEngine;
using TorroRo;

public class TempScene : MonoBehaviour
{
	void Start()
    {
        Application.LoadLevel("testBattleMap");
	}
}
