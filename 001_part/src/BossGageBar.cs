/*
 * Draws a boss health bar as four stacked segments of gageDimX pixels each, plus a trailing damage
 * bar. init sets both labels, fills all four segments through GageValue and starts the
 * gageDamageView loop. curHpSet then feeds each new HP as a fraction of the max. GageValue hides
 * the current segment when the fill drops below that segment's base and moves down to the next
 * one. The loop eases the damage bar toward the live width until the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class BossGageBar : UIBase
{
    private const int gageDimX = 529;
    /// <summary>
    /// Full-health width across all four segments, 2116 pixels; GageValue turns the HP fraction
    /// into pixels against this.
    /// </summary>
    private const int maxDimX = gageDimX * 4;

    private int Maxhp;

    private UISprite[] gage = new UISprite[4];

    //0개를 제외하고, 채워진 게이지 개수(3~0)
    private int curHpGageSpriteIndex;

    /// <summary>
    /// Write-only: only the label text changes, and the label is looked up on first use.
    /// </summary>
    private int CurHp
    {
        set
        {
            if (curHpLabel == null)
            {
                curHpLabel = transform.FindChild("BossGageBarFrame/curHp").gameObject.GetComponent<UILabel>();
            }

            curHpLabel.text = value.ToString();
        }
    }
    private int MaxHp
    {
        set
        {
            if (maxHpLabel == null)
            {
                maxHpLabel = transform.FindChild("BossGageBarFrame/maxHp").gameObject.GetComponent<UILabel>();
            }

            maxHpLabel.text = value.ToString();
        }
    }
    private UILabel curHpLabel;
    private UILabel maxHpLabel;

    //실제 hp바
    private int curGageDim;
    //데미지 바
    private UISprite gageDamageBack;
    private int gageDamageDim;
    private int curGageDamageDim
    {
        set
        {
            if (gageDamageBack == null)
            {
                gageDamageBack = transform.FindChild("BossGageBarFrame/GageDamage").gameObject.GetComponent<UISprite>();
            }

            gageDamageBack.SetDimensions(value, 14);
        }
    }

    IEnumerator gageDamageView()
    {
        yield return new WaitForSeconds(0.1f);

        if (gageDamageDim > curGageDim)
        {
            // Halving the gap each tick gives an easing trail, e.g. damage 529 with live 200
            // becomes 364, then 282, then 241, closing in on 200.
            gageDamageDim = (gageDamageDim + curGageDim) / 2;
            curGageDamageDim = gageDamageDim;
        }

        // Restarts itself by name so it runs every 0.1 seconds; the by-name StopCoroutine in
        // OnDisable ends it.
        StartCoroutine("gageDamageView");
    }
    
    private float GageValue{
        set{
            if (gage[0] == null)
                gage[0] = transform.FindChild("BossGageBarFrame/Gage1").GetComponent<UISprite> ();
            if (gage[1] == null)
                gage[1] = transform.FindChild("BossGageBarFrame/Gage2").GetComponent<UISprite> ();
            if (gage[2] == null)
                gage[2] = transform.FindChild("BossGageBarFrame/Gage3").GetComponent<UISprite> ();
            if (gage[3] == null)
                gage[3] = transform.FindChild("BossGageBarFrame/Gage4").GetComponent<UISprite> ();

            // Exactly 1 is the reset path: all four segments are filled and the index points at
            // the top one.
            if (value == 1)
            {
                for (int i = 0; i < 4; ++i)
                {
                    gage[i].SetDimensions(gageDimX, 14);
                    gage[i].alpha = 1;
                }
                
                curHpGageSpriteIndex = 3;

                curGageDim = gageDamageDim = gageDimX;
                curGageDamageDim = gageDamageDim;
                // 35 is 5 + 3 * 10, the same depth formula used below with the top index;
                // gageDamageBack was already found by the setter call above.
                gageDamageBack.depth = 35;
            }
            else if (curHpGageSpriteIndex >= 0)
            {
                // Example: 0.6 gives 1269 pixels; with index 3 that is below 1587, so segment 3
                // hides, the index drops to 2, and the recursive call sets segment 2 to 1269 -
                // 1058 = 211 wide.
                int hpValue = (int)(value * maxDimX);

                if (hpValue < gageDimX * curHpGageSpriteIndex)
                {
                    gage[curHpGageSpriteIndex].alpha = 0;
                    --curHpGageSpriteIndex;
                    // Recursing lets one large hit skip several segments; once the index falls
                    // below 0 nothing more is drawn.
                    GageValue = value;

                    // The damage bar restarts at full segment width on the newly current segment
                    // and sits just behind it by depth.
                    gageDamageDim = gageDimX;
                    curGageDamageDim = gageDamageDim;
                    gageDamageBack.depth = 5 + curHpGageSpriteIndex * 10;
                }
                else
                {
                    curGageDim = hpValue - gageDimX * curHpGageSpriteIndex;
                    gage[curHpGageSpriteIndex].SetDimensions(curGageDim, 14);
                }
            }
        }
    }


    void OnDisable()
    {
        StopCoroutine("gageDamageView");
    }

    public void init(int maxHp)
    {
        MaxHp = Maxhp = maxHp;
        
        CurHp = maxHp;

        GageValue = 1;

        StartCoroutine("gageDamageView");
    }
    
    public void curHpSet(int hp)
    {
        CurHp = hp;
        // Maxhp is only set by init, so init has to run before this.
        GageValue = (float) hp / Maxhp;
    }
}
