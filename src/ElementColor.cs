/*
 * Fixed RGB colors for element names, with alpha left at Color's default of 1.
 */
using UnityEngine;

// 속성 이름 글자색
public static class ElementColor
{
    public static readonly Color Darkness = new Color(0.6f, 0.3f, 0.9f);
    public static readonly Color Fire = new Color(1f, 0.3f, 0.2f);
    public static readonly Color Wind = new Color(0.3f, 0.9f, 0.4f);
    public static readonly Color Land = new Color(0.8f, 0.6f, 0.3f);
}
