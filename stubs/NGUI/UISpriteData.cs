// Stand-in for NGUI's UISpriteData: one sprite's entry in an atlas.
public class UISpriteData
{
    public string name;
}
