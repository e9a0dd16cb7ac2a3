// Stand-in for NGUI's UILabel: the text the `show` command prints.
using UnityEngine;

public class UILabel : UIWidget
{
    public string text = "";
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;
    public bool multiLine = true;
    public int fontSize = 20;

    // 줄바꿈/잘림 없이 그대로.
    public string processedText { get { return text; } }

    public void ResizeCollider() { }
}
