/*
 * Shows the seconds elapsed since Start on the label in 0000.00 form, for example 3.5 as 0003.50,
 * updated each frame.
 */
using UnityEngine;
using System.Collections;
using TorroRo;

public class testTimer : MonoBehaviour
{
    float f;
    UILabel label;

	void Start ()
    {
        f = 0;
        label = gameObject.GetComponent<UILabel>();
        StartCoroutine("timer");
	}

    IEnumerator timer()
    {
        yield return null;
        f += Time.deltaTime;
        label.text = f.ToString("0000.00");
        StartCoroutine("timer");
    }
}
