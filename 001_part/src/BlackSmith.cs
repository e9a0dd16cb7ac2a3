/*
 * Declares an empty MonoBehaviour that can be attached to GameObjects but adds no behavior.
 */
using UnityEngine;
using JsonFx.Json;

public class BlackSmith : MonoBehaviour {
}
