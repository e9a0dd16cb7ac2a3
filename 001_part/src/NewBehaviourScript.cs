/*
 * Declares a Unity component class with no members.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
   
}
