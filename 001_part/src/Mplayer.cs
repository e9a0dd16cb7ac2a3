/*
 * Component whose Start is empty, so attaching it adds no behaviour.
 */
using TorroRo;
using UnityEngine;

public class Mplayer : MonoBehaviour
{
    void Start()
    {
        
    }
}
