// Stand-in for NGUI's EventDelegate: a method of a script to call (button onClick lists).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    readonly MonoBehaviour target;
    readonly string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (!list.Contains(del)) list.Add(del);
    }

    internal static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.target == null) continue;
            // Only methods without parameters run here; NGUI's EventDelegate also calls methods
            // with parameters.
            MethodInfo m = d.target.GetType().GetMethod(d.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (m != null) m.Invoke(d.target, null);
        }
    }

    public override bool Equals(object obj)
    {
        EventDelegate d = obj as EventDelegate;
        return d != null && ReferenceEquals(d.target, target) && d.methodName == methodName;
    }

    public override int GetHashCode() { return methodName == null ? 0 : methodName.GetHashCode(); }
}
