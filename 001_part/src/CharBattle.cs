/*
 * Runs one battle unit's combat: it loads stats, buffs its attacks, deals hits and skills to other
 * units through SendMessage, and takes damage until death. A parameter-set method (hero, enemy
 * dictionary, follower, monster or castle weapon) fills base stats and ends in setParameters,
 * which clears buffs, sets HP and recomputes the buffed "end" stats through buffEffectUpdate.
 * Attacks start in sendDamage and skillUse/skillEffect/skillSendDamage, and arrive at the target's
 * getDamage family, which always ends in the two-argument getDamage that applies dodge, variance
 * and death. State is shared through the static SevenScriptList/sevenScriptList of units,
 * BattleStage, BuffManager and the state machine's named parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorroRo;
using StateMachine;
using PathologicalGames;
using System.Linq;
using System.Text;

/// <summary>
/// NMAgent and AIState fetch these two components lazily and assume they exist, so the attributes
/// keep Unity from adding this script without them.
/// </summary>
[RequireComponent (typeof(NavMeshAgent))]
[RequireComponent (typeof(StateMachineBehaviour))]
public class CharBattle : SevenBehaviourScript
{
    #region Using Variable...
    /// <summary>
    /// Cached state machine; AIState fills it on first read, but several methods (skillUse, skill_,
    /// sendDamage) read this field directly and need it filled beforehand.
    /// </summary>
    private StateMachine.StateMachine aiState;
    /// <summary>
    /// Exactly which of these two components is present decides the animation path: SevenChar plays
    /// on this object's Animation, KingdomCharacters plays on every child of its animationgroup.
    /// </summary>
    private SevenChar sevenChar;
    private KingdomCharacters sevenChar_pc;
    private NavMeshAgent nma;
    
    /// <summary>
    /// Pooled HP bar spawned in OnEnable and returned in OnDisable; getDamage sends it gage
    /// messages, so it must exist before the unit takes damage.
    /// </summary>
    private GameObject hpBarGo;
    private BattleCharIcon charIcon;
    /// <summary>
    /// Weapon helper whose ObjectName names the projectile prefab; an empty name means melee, and
    /// sendDamage takes the projectile path only when the name is longer than seven characters.
    /// </summary>
    private WeaponSupport wSupport;
    
    public GameObject testRangeObject;
    private GameObject curFireObject;
    
    private Char charInfo;
    
    /// <summary>
    /// Base stats as loaded by the parameter-set methods; passives from addPassiveBuffEffect also
    /// write here, so they survive every buff recompute.
    /// </summary>
    private int att = 13;
    private int def;
    private int mag;
    private int mdef;
    private float dodge;
    private float cri;
    private float res;
    private float attspeed;
    
    /// <summary>
    /// Buffed stats used in combat, rebuilt from the base stats on every buffEffectUpdate and
    /// clamped at zero.
    /// </summary>
    private int endAtt;
    private int endDef;
    private int endMag;
    private int endMdef;
    private float endDodge;
    private float endCri;
    private float endRes;
    private float endAttSpeed;
    
    /// <summary>
    /// Mirrors whether a code 11 buff currently pauses the state machine; compared in
    /// buffEffectUpdate so the machine is only touched when the stun state changes.
    /// </summary>
    private bool isStun = false;
    /// <summary>
    /// Set by a code 14 buff; while true, every hit is sent as getDefAttDamage, which skips the
    /// target's defence.
    /// </summary>
    private bool isDefAttState = false;
    /// <summary>
    /// Chance from 0 to 1, set by a code 23 buff, that a hit becomes the instant-kill getDiaDamage
    /// message.
    /// </summary>
    private float pdieAtt = 0f;
    
    /// <summary>
    /// Share of incoming raw damage added on top of the defended part: a 200 hit adds (int)(200 *
    /// 0.1) = 20 however high the defence is.
    /// </summary>
    private float defAtt = 0.1f;
    
    private ElementType elementType;
    
    private CharActionType actionType;
    
    /// <summary>
    /// Set only by castleWeaponParameterSet; it redirects heal targeting, adds the area heal in
    /// sendDamage, doubles CastleWeaponAttack hits against it and keeps it out of most skill buffs.
    /// </summary>
    private bool isCastleWeapon = false;
    
    /// <summary>
    /// curHp is current HP and hp the maximum; the ratio curHp / hp feeds the icon and bar gauges.
    /// </summary>
    private int curHp = 50;
    private int hp = 50;
    
    /// <summary>
    /// Set at the end of Start, so OnEnable only restarts the move animation when a pooled unit is
    /// enabled again.
    /// </summary>
    private bool isStart = false;
    /// <summary>
    /// True from skillUse until the skill coroutine ends; meanwhile sendDamage does nothing and
    /// getDamage discards any hit that was not dodged.
    /// </summary>
    private bool isSkillUesing = false;
    
    /// <summary>
    /// Number of targets a normal hit reaches, the main target included; splash in sendDamage runs
    /// only when it exceeds 1.
    /// </summary>
    private int attackScale = 1;
    /// <summary>
    /// Radius for splash hits and for the castle area heal; read from data only when attackScale is
    /// above 1, otherwise it stays 0.
    /// </summary>
    private int attRange = 0;
    
    private string aniAttackName = "Attack01";
    /// <summary>
    /// World point that skill projectiles fly to; set by both skillUse overloads.
    /// </summary>
    public Vector3 target;
    private Vector3 skillTargetPos;
    
    /// <summary>
    /// Index into charInfo.SkillSet for the hero skill being cast, -1 when none; skillEffect
    /// returns early for KingdomCharacters units while it is -1.
    /// </summary>
    private int skillIndex = -1;
    
    /// <summary>
    /// Parallel to passiveEffectList: entry i holds the scope code 1 to 5 that passiveEffect uses
    /// for effect i.
    /// </summary>
    private List<int> passiveEffectTargetIndexList = new List<int>();
    private List<string> passiveEffectList = new List<string>();
    /// <summary>
    /// Passive on-hit effects built by addPassiveBuffEffect's default case; sendDamage rolls each
    /// one's Prate on every hit.
    /// </summary>
    private List<AttackEffect> attackEffectList = new List<AttackEffect>();
    
    /// <summary>
    /// Added to every attack cooldown: attspeed 150 gives attackCool 150 * 0.01 + 0.8 = 2.3.
    /// </summary>
    private float attCool = 0.8f;
    
    #region BattleEnumy...
    /// <summary>
    /// Gates timeBattleStart and the boss skill queue; setBattleStartParameter sets it true
    /// whatever its argument, and setParameters and OnDisable reset it.
    /// </summary>
    private bool isBattleStart = false;
    
    /// <summary>
    /// Skill indexes for the event boss; the string "-1" marks an empty slot that skillChack never
    /// queues.
    /// </summary>
    private string timeSkillIndex1;
    private string timeSkillIndex2;
    private string hpSkillIndex1;
    private string hpSkillIndex2;
    private string curUseSkillIndex;
    
    /// <summary>
    /// FIFO queue of boss skills waiting for the cool time; skillChack always plays and removes
    /// entry 0.
    /// </summary>
    private List<string> skillIndexList;
    
    /// <summary>
    /// Times in DateTime ticks, 10,000,000 per second: an iskilltimeuse of 5 becomes 50,000,000.
    /// </summary>
    private long timeSkilluseTime;
    private long lastSkilluseTime;
    /// <summary>
    /// HP a boss must lose since the last HP skill before the next one triggers.
    /// </summary>
    private int hpskillUseHp;
    /// <summary>
    /// Baseline for the HP skill trigger; setParameters resets it to max HP and skillChack moves it
    /// to curHp each time it fires.
    /// </summary>
    private int lastSkillUseHp;
    private float crazyTime;
    /// <summary>
    /// Earliest tick at which the next queued boss skill may play.
    /// </summary>
    private long nextSkillCoolTime;
    private long listskillCoolTime;
    #endregion
    
    #region MonSound...
    /// <summary>
    /// Six lines of chatter for normal mobs, filled in monsterParameterSet; null for other units,
    /// and sendDamage checks that before using it.
    /// </summary>
    private string[] monText = new string[6];
    /// <summary>
    /// "non" acts as a sentinel: getDamage plays the defence sound only when mondefSoundName
    /// differs from it.
    /// </summary>
    private string monAttSoundName = "non";
    private string mondefSoundName = "non";
    #endregion
    
    /// <summary>
    /// Key of the CharUnit this unit belongs to; it groups units for passive scope 3, skill buff
    /// target 3 and the follower gather.
    /// </summary>
    private string charUnitKey;
    #endregion
    
    /// <summary>
    /// False only while hpSet forces its death hit, which makes the death branch in getDamage skip
    /// the battle-outcome check and only refresh and despawn.
    /// </summary>
    private bool isHpSetEnd = true;
    
    /// <summary>
    /// Pooled units are disabled rather than destroyed, so this drops per-battle state; the list
    /// fields go null and the parameter-set methods, passiveEffect and sendDamage recreate them.
    /// </summary>
    private void OnDisable()
    {   
        passiveEffectTargetIndexList = null;
        passiveEffectList = null;
        attackEffectList = null;
        
        skillIndexList = null;
        
        isBattleStart = false;

        StopCoroutine("coin_");
        
        wSupport = null;

        // Stops any tween on this unit, including the slow-motion ValueTo that getDamage starts on
        // the last kill.
        iTween.Stop(gameObject);
        
        StopAllCoroutines();

        if (hpBarGo != null)
        {
            // The bar goes back to the pool named "PoolManager" it came from in OnEnable.
            PoolManager.Pools["PoolManager"].Despawn(hpBarGo.transform);
        }

        hpBarGo = null;

        charIcon = null;
        
        isSkillUesing = false;

        monText = null;
    }

    public StateMachine.StateMachine AiState
    {
        get { return aiState; }
        set { aiState = value; }
    }

    /// <summary>
    /// Lazily finds the WeaponSupport: for KingdomCharacters it takes the first child of
    /// weaponParent[0] whose name contains "Clone", otherwise the component on this object. If none
    /// is found the cache stays null and the search runs again on the next access.
    /// </summary>
    private WeaponSupport WSupport
    {
        get
        {
            if (wSupport == null)
            {
                if (sevenChar_pc != null)
                {
                    for (int i = 0; i < sevenChar_pc.weaponParent[0].childCount; i++)
                    {
                        if (sevenChar_pc.weaponParent[0].GetChild(i).name.Contains("Clone"))
                        {
                            wSupport = sevenChar_pc.weaponParent[0].GetChild(i).gameObject.GetComponent<WeaponSupport>();
                            break;
                        }
                    }
                }
                else
                {
                    wSupport = gameObject.GetComponent<WeaponSupport>();
                }
            }

            return wSupport;
        }
    }
    
    /// <summary>
    /// Write-only: forwards a 0..1 HP ratio to the battle icon by SendMessage "hpSet"; does nothing
    /// while no icon is set.
    /// </summary>
    public float iconHp
    {
        set
        {
            if (charIcon != null)
            {
                charIcon.SendMessage("hpSet", value);
            }
        }
    }

    public NavMeshAgent NMAgent
    {
        get
        {
            if (nma == null)
            {
                nma = GetComponent<NavMeshAgent>();
            }

            return nma;
        }
    }

    public GameObject HpBarGo
    {
        get { return hpBarGo; }
    }

    public string CharUnitKey
    {
        get { return charUnitKey; }
        set { charUnitKey = value; }
    }

    /// <summary>
    /// Fetches the machine currently executing in StateMachineBehaviour on first use; it can still
    /// be null, so callers check it.
    /// </summary>
    private StateMachine.StateMachine AIState
    {
        get
        {
            if (aiState == null)
            {
                aiState = gameObject.GetComponent<StateMachineBehaviour>().executingStateMachine;
            }

            return aiState;
        }
    }

    public SevenChar SevenChar
    {
        get
        {
            if (sevenChar == null)
            {
                sevenChar = gameObject.GetComponent<SevenChar>();
            }

            return sevenChar;
        }
    }

    public KingdomCharacters SevenChar_pc
    {
        get
        {
            if (sevenChar_pc == null)
            {
                sevenChar_pc = gameObject.GetComponent<KingdomCharacters>();
            }

            return sevenChar_pc;
        }
    }

    public void setCharIcon(BattleCharIcon bci)
    {
        charIcon = bci;
    }

    public override float getRes()
    {
        return endRes;
    }

    /// <summary>
    /// With no argument, rebuilds every end stat from the base stats plus all active buffs in
    /// buffKeyList/buffEffectDic, then updates stun, target tag, defence-ignore and instant-kill
    /// state. With a buff argument, it instead runs one tick of a periodic damage (21) or heal (22)
    /// effect.
    /// </summary>
    public override void buffEffectUpdate(BuffEffect buffeffect = null)
    {
        if (buffeffect == null)
        {
            // Both flags start cleared and are set only by matching buffs, so a buff that expired
            // since the last call no longer counts.
            bool stun = false;
            string targetTag = string.Empty;

            // Default target is the opposite side: an enemy unit (isEnumy true) targets "My", an
            // own unit targets "Enumy"; the KingdomCharacters check runs last and wins when both
            // components exist.
            if (sevenChar != null)
            {
                targetTag = sevenChar.isEnumy ? "My" : "Enumy";
            }

            if (sevenChar_pc != null)
            {
                targetTag = sevenChar_pc.isEnumy ? "My" : "Enumy";
            }

            // This local shadows the field defAtt; it only feeds isDefAttState and leaves the 0.1
            // damage share alone.
            bool defAtt = false;
            float pAtt = 0;

            // Start from the base stats so buffs never stack across calls: att 100 with a 0.2 buff
            // gives 120 however many times this runs.
            endAtt = att;
            endDef = def;
            endMag = mag;
            endMdef = mdef;
            endAttSpeed = attspeed;
            endDodge = dodge;
            endCri = cri;
            endRes = res;

            // All buff visuals are hidden first, then only those named by active buffs are shown
            // again.
            Transform buffTra = transform.Find("Buff");

            if (buffTra != null)
            {
                for (int i = 0; i < buffTra.childCount; i++)
                {
                    buffTra.GetChild(i).gameObject.SetActive(false);
                }
            }

            if (buffKeyList.Count > 0)
            {
                for (int i = 0; i < buffKeyList.Count; i++)
                {
                    float eI = buffEffectDic[buffKeyList[i]].EffectIncrease;

                    // The buff's text label is shown again on every recompute, not only when the
                    // buff is added.
                    textLabelView(buffEffectDic[buffKeyList[i]].EffectText);

                    if (buffTra != null && buffTra.Find(buffEffectDic[buffKeyList[i]].EffectObjectName) != null)
                    {
                        buffTra.Find(buffEffectDic[buffKeyList[i]].EffectObjectName).gameObject.SetActive(true);
                    }

                    switch (buffEffectDic[buffKeyList[i]].EffectStateIndex)
                    {                        
                        // Percentage buffs add base * EffectIncrease; a negative increase lowers
                        // the stat, and the clamp below stops at zero.
                        case "91" : endAtt += (int)(att * eI); break;
                        case "92" : endMag += (int)(mag * eI); break;
                        case "93" : endDef += (int)(def * eI); break;
                        case "94" : endMdef += (int)(mdef * eI); break;
                        case "95" : endAttSpeed += attspeed * eI; break;
                        case "96" : endDodge += dodge * eI; break;
                        case "97" : endCri += cri * eI; break;
                        case "98" : endRes += res * eI; break;
                        case "11" :    
                        stun = true;
                        break;
                        case "12" :
                        if (sevenChar != null)
                        {
                            targetTag = sevenChar.isEnumy ? "My" : "Enumy";
                        }

                        if (sevenChar_pc != null)
                        {
                            targetTag = sevenChar_pc.isEnumy ? "My" : "Enumy";
                        }
                        break;
                        case "14" :
                        defAtt = true;
                        break;
                        case "23" :
                        // The instant-kill chance is taken from the buff's rate; with several code
                        // 23 buffs, the last one in buffKeyList wins.
                        pAtt = buffEffectDic[buffKeyList[i]].EffectIncreaseRate;
                        break;
                    }
                }
            }

            // Clamps the buffed stats at zero, so a -150% attack buff on att 100 gives endAtt 0
            // instead of -50.
            endAtt = endAtt < 0 ? 0 : endAtt;
            endMag = endMag < 0 ? 0 : endMag;
            endDef = endDef < 0 ? 0 : endDef;
            endMdef = endMdef < 0 ? 0 : endMdef;
            endAttSpeed = endAttSpeed < 0f ? 0f : endAttSpeed;
            endDodge = endDodge < 0f ? 0f : endDodge;
            endCri = endCri < 0f ? 0f : endCri;
            endRes = endRes < 0f ? 0f : endRes;
        
            // The machine is only paused or resumed when the stun state changes, so a recompute
            // without a stun change leaves a pause from skillUse in place.
            if (isStun != stun)
            {
                AiState.behaviour.isPaused = stun;
                isStun = stun;
            }

            // setTargetTag also rewrites isEnumy on the character components from this tag.
            setTargetTag(targetTag);
            isDefAttState = defAtt;
            pdieAtt = pAtt;
        }
        else
        {
            // Periodic effects scale with max HP; code 21 goes through the two-argument getDamage,
            // so it skips defence but still meets dodge and the ±10% variance.
            if (buffeffect.EffectStateIndex.Equals("21"))
            {
                // EffectIncreaseRate is a chance per tick: 0.3 fires on about 30% of ticks, and an
                // EffectIncrease of 0.05 on 1000 max HP deals 50 before variance.
                if (Random.value < buffeffect.EffectIncreaseRate)
                {
                    getEffectDamage(buffeffect.EffectIncrease);
                }
            }
            else if (buffeffect.EffectStateIndex.Equals("22"))
            {
                if (Random.value < buffeffect.EffectIncreaseRate)
                {
                    getEffectHeal(buffeffect.EffectIncrease);
                }
            }
        }
    }
    
    public override void setClassName()
    {
        className = "CharBattle";
    }

    public int getMaxHp()
    {
        return hp;
    }
    
    public int getCurHp()
    {
        return curHp;
    }
    
    private void OnDestroy()
    {
        base.OnDestroy();
        
        aiState = null;

        sevenChar = null;

        nma = null;

        BattleUnitPoolManager.my.Despawn(gameObject, true);

        wSupport = null;
        
        charInfo = null;
    }
    
    public void endDestoryEnumy()
    {
        Destroy(gameObject);
    }
    
    private void init()
    {

    }

    /// <summary>
    /// Starts the battle for a timed enemy once; its max HP is added to the shared enemy HP gauge
    /// before the flag is set.
    /// </summary>
    public void timeBattleStart()
    {
        if (isBattleStart)
        {
            return;
        }
        BattleHpGage.My.AddEnumyMaxHp = hp;
        
        // When a clip named "39" exists it plays it, queues "01" and sets the battle flag 1.1 s
        // later; otherwise the flag is set at once. StopAllCoroutines there also ends any
        // coroutine already running on this component.
        if (animation.GetClip("39") == null)
        {
            setBattleStartParameterTrue();
        }
        else
        {
            StopAllCoroutines();
            animation.Play("39");
            animation.PlayQueued("01");
            Invoke("setBattleStartParameterTrue", 1.1f);
        }
    }

    public void setBattleStartParameterTrue()
    {
        setBattleStartParameter(true);
    }

    /// <summary>
    /// isBattleStart becomes true even when isBattle is false; only the state machine parameter
    /// "isBattle" follows the argument.
    /// </summary>
    public void setBattleStartParameter(bool isBattle)
    {
        isBattleStart = true;

        setParameter("isBattle", isBattle);
    }

    /// <summary>
    /// s is the tag of the side to attack. Heal-type Nomal heroes get the heal tag of their own
    /// side (s "My" gives "EnumyHeroHeal"), castle heal weapons get their own side's plain tag, and
    /// everything else gets s unchanged.
    /// </summary>
    public void setTargetTag(string s)
    {
        if (AIState != null)
        {
            if (SevenChar_pc != null)
            {
                if (actionType == CharActionType.heal && SevenChar_pc.charType == KingdomCharacters.Type.Nomal)
                {
                    AIState.SetParameter("TargetTag", s.Equals("My") ? "EnumyHeroHeal" : "MyHeroHeal");
                }
                else if (actionType == CharActionType.heal && isCastleWeapon)
                {
                    AIState.SetParameter("TargetTag", s.Equals("My") ? "Enumy" : "My");
                }
                else
                {
                    AIState.SetParameter("TargetTag", s);
                }

                // isEnumy is derived from the attack tag: a unit that attacks "My" is an enemy.
                if (sevenChar != null)
                {
                    sevenChar.isEnumy = s.Equals("My");
                }

                if (SevenChar_pc != null)
                {
                    SevenChar_pc.isEnumy = s.Equals("My");
                }
            }
            else
            {
                if (actionType == CharActionType.heal && isCastleWeapon)
                {
                    AIState.SetParameter("TargetTag", s.Equals("My") ? "Enumy" : "My");
                }
                else
                {
                    AIState.SetParameter("TargetTag", s);
                }
                if (sevenChar != null)
                {
                    sevenChar.isEnumy = s.Equals("My");
                }
            }
        }
    }
    
    public void setParameter(string key, object v)
    {
        if (AIState != null)
        {
            AIState.SetParameter(key, v);
        }
    }
    
    #region Hero Stat...
    /// <summary>
    /// Loads a hero's stats from the user's character list by charIndex. Passives come from
    /// SkillSet slots 2 to 4, and only the passives whose element and arms conditions match are
    /// kept; everything ends in setParameters.
    /// </summary>
    public void charParametersSet(int charIndex)
    {
        string str = AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "isheetname", charIndex - 1);

        Dictionary<string, string> dic = UserData.userInfo.charList.Find
            (x =>  x.CharIndex == charIndex).getEndStatDic();
        
        string hp = dic["end_hp"];
        string att = dic["end_att"];
        string mag = dic["end_mag"];
        string mdef = dic["end_mdef"];
        string def = dic["end_def"];
        cri = float.Parse(dic["end_cri"]);
        
        attackScale = int.Parse(dic["attackScale"]);
        
        if (attackScale > 1)
        {
            attRange = int.Parse(dic["attRange"]);
        }

        if (dic["ActionType"] == "2")
        {
            actionType = CharActionType.heal;
        }
        else if (dic["ActionType"] == "3")
        {
            actionType = CharActionType.MagicAttack;
        }
        
        attspeed = float.Parse(dic["end_attS"]);
        
        // Attack speed is floored at 100, so the cooldown sent to the machine is never below 100 *
        // 0.01 + 0.8 = 1.8.
        attspeed = attspeed < 100f ? 100f : attspeed;
        
        // AIState must already be running here; these calls and those below have no null check.
        AIState.SetParameter("attackCool", attspeed * 0.01f + attCool);
        AIState.SetParameter("MoveSpeed", float.Parse(dic["MoveSpeed"]));
        
        endDodge = dodge = float.Parse(dic["end_dodge"]);
        
        passiveEffectTargetIndexList = new List<int>();
        passiveEffectList = new List<string>();

        // Slots 2, 3 and 4 are passive slots; the ids "-1" and "0" mark empty ones.
        for (int i = 2; i < 5; i++)
        {
            string passiveIndex = UserData.userInfo.charList.Find
            (x =>  x.CharIndex == charIndex).SkillSet[i].ToString();
            
            if (passiveIndex == "-1") continue;
            
            if (passiveIndex == "0") continue;
            
            string Condition1 = AutoXmlParser.Instance.getAttributeFind("passiveskill", 
                "idataindex", passiveIndex, "iattribute");
            
            string Condition2 = AutoXmlParser.Instance.getAttributeFind("passiveskill", 
                "idataindex", passiveIndex, "iarms");
            
            // A condition of "-1" means no restriction; otherwise the hero's ElType or armsType
            // must match it exactly, or the passive is skipped.
            if (Condition1 != "-1")
            {
                if (dic["ElType"] != Condition1) continue;
            }
            
            if (Condition2 != "-1")
            {
                if (dic["armsType"] != Condition2) continue;
            }
            
            string[] targetIndex = AutoXmlParser.Instance.getAttributeFind("passiveskill", 
                "idataindex", passiveIndex, "ibufftarget").Split('/');
            
            string[] effectIndex = AutoXmlParser.Instance.getAttributeFind("passiveskill", 
                "idataindex", passiveIndex, "irestoration").Split('/');
            
            // Targets and effects are '/'-separated lists paired by position, so ibufftarget needs
            // at least as many entries as irestoration.
            for (int j = 0; j < effectIndex.Length; j++)
            {
                passiveEffectTargetIndexList.Add(int.Parse(targetIndex[j]));
                
                passiveEffectList.Add(effectIndex[j]);
            }
        }
        
        setParameters("hp", hp,
                      "def",def,
                      "att",att,
                      "mag",mag,
                      "mdef",mdef
                     );
                     
        // Records starting HP for own heroes only in round 1; Dictionary.Add throws on a duplicate
        // key, so this must run once per hero per battle.
        if (SevenChar_pc.isEnumy == false && BattleUI.My.CurRound == 1)
        {
            BattleStage.HeroHpSet.Add(charIndex, int.Parse(hp));
        }
    }

    /// <summary>
    /// Refreshes the icon ratio; if HP is already at or below zero it pushes a 1-point hit through
    /// getDamage so the death branch runs, with isHpSetEnd false so no battle outcome is checked.
    /// </summary>
    private void hpSet()
    {
        float hpValue = (float)curHp / (float)hp;
        

        iconHp = hpValue;
        
        isHpSetEnd = false;
        if (curHp <= 0)
        {
            getDamage(1);
        }
        
        isHpSetEnd = true;
    }
    #endregion

    #region Enumy Stat...
    /// <summary>
    /// Same stat load as the hero path but from a ready dictionary: no passive lookup and no
    /// HeroHpSet record, and the passive lists keep whatever they held.
    /// </summary>
    public void dicCharParameterSet(Dictionary<string, string> charStat)
    {
        string hp = charStat["end_hp"];
        string att = charStat["end_att"];
        string mag = charStat["end_mag"];
        string mdef = charStat["end_mdef"];
        string def = charStat["end_def"];
        cri = float.Parse(charStat["end_cri"]);
        
        if (charStat["ActionType"] == "2")
        {
            actionType = CharActionType.heal;
        }
        else if (charStat["ActionType"] == "3")
        {
            actionType = CharActionType.MagicAttack;
        }
        
        attackScale = int.Parse(charStat["attackScale"]);
        
        if (attackScale > 1)
        {
            attRange = int.Parse(charStat["attRange"]);
        }
        
        attspeed = float.Parse(charStat["end_attS"]);

        attspeed = attspeed < 100f ? 100f : attspeed;
        
        AIState.SetParameter("attackCool", attspeed * 0.01f + attCool);
        AIState.SetParameter("MoveSpeed", float.Parse(charStat["MoveSpeed"]));
        
        endDodge = dodge = float.Parse(charStat["end_dodge"]);
        
        setParameters("hp", hp,
                      "def",def,
                      "att",att,
                      "mag",mag,
                      "mdef",mdef                     
                     );
    }
    #endregion
    
    #region Follower Stat...
    /// <summary>
    /// Loads a follower from the "follower" table, scaling HP, attack and defences by (1 + Evo):
    /// ihp 200 with Evo 0.5 gives 300. mag is not set here, so it keeps its previous value.
    /// </summary>
    public void followerParameterSet(FollowerParamInfo follInfo)
    {
                string str = "follower";
                
                string hp = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "ihp")) * (1f + follInfo.Evo))).ToString();
                string att = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "iatt")) * (1f + follInfo.Evo))).ToString();
                string def = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "idef")) * (1f + follInfo.Evo))).ToString();
                string mdef = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "iskilldef")) * (1f + follInfo.Evo))).ToString();

                // Critical comes as a percent string: "15%" becomes 0.15.
                cri = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "pcritical").Replace("%",string.Empty)) / 100f;
                string attR = "1";
                
                monAttSoundName = AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "sattsound");
                mondefSoundName = AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "sdamegesound");
                
                // itype "2" makes a healer aimed at its own CharUnit's Char, "6" magic and "3"
                // CastleWeaponAttack, which deals double damage to castle weapons in sendDamage;
                // other values keep the current actionType.
                if (AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "itype") == "2")
                {
                    actionType = CharActionType.heal;
                    
                    AIState.SetParameter("isHealType", true);

                    AIState.SetParameter("Target", CharUnit.getCharUnit(charUnitKey).Char.gameObject);
                }
                else if (AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "itype") == "6")
                {
                    actionType = CharActionType.MagicAttack;
                }
                else if (AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "itype") == "3")
                {
                    actionType = CharActionType.CastleWeaponAttack;
                }

                // An ishootindex of "-1" means melee with range "1"; any other value names the
                // projectile prefab and uses the table's attack distance.
                if (AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "ishootindex") != "-1")
                {
                    attR = AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "iattdistance");
                    
                    WSupport.ObjectName = AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "ishootindex");
                }
                else
                {
                    WSupport.ObjectName = string.Empty;
                }
                
                attspeed = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "iattspeed"));
                attspeed = attspeed < 100f ? 100f : attspeed;
                
                AIState.SetParameter("attackCool", attspeed * 0.01f + attCool);
                
                endDodge = dodge = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "pdodge"));
                
                passiveEffectList = new List<string>();
                passiveEffectTargetIndexList = new List<int>();
        
                // Followers have at most one passive, read from ipassiveindex.
                string passiveEffectIndex = AutoXmlParser.Instance.getAttributeFind(str, "idataindex", follInfo.Name, "ipassiveindex");
            
                if (passiveEffectIndex != "-1")
                {
                    string[] targetIndex = AutoXmlParser.Instance.getAttributeFind("passiveskill", "idataindex", passiveEffectIndex, "ibufftarget").Split('/');
            
                    string[] effectIndex = AutoXmlParser.Instance.getAttributeFind("passiveskill", "idataindex", passiveEffectIndex, "irestoration").Split('/');
                
                    for (int i2 = 0; i2 < effectIndex.Length; i2++)
                    {
                        passiveEffectTargetIndexList.Add(int.Parse(targetIndex[i2]));
                    
                        passiveEffectList.Add(effectIndex[i2]);   
                    }
                }
                
                // attrange goes to the state machine as AttackRange; the other pairs set base
                // stats and HP.
                setParameters("hp",hp,
                              "def",def,
                              "att",att,
                              "mdef",mdef,
                              "attrange",attR);
    }
    #endregion

    #region Monster Stat...
    /// <summary>
    /// Loads a monster from "eventbossmob" when the fifth character of monName is '9' (so monName
    /// needs at least five characters), otherwise from "normalmob". Bosses also get time and HP
    /// skill triggers and start the skillChack polling loop.
    /// </summary>
    public void monsterParameterSet(string monName)
    {
        string str = string.Empty;

        if (monName.Substring(4,1).Equals("9"))
        {
            str = "eventbossmob";

            lastSkilluseTime = System.DateTime.Now.Ticks;

            timeSkillIndex1 = AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "itimeskillindex1");
                    
            timeSkillIndex2 = AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "itimeskillindex2");

            // Seconds from the table become ticks: iskilltimeuse 5 gives 50,000,000.
            timeSkilluseTime = long.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "iskilltimeuse")) * 10000000;

            hpSkillIndex1 = AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "ihpskillindex1");
                    
            hpSkillIndex2 = AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "ihpskillindex2");

            hpskillUseHp = int.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "iskillhpuse"));

            crazyTime = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "igocrazy"));

            listskillCoolTime = long.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "idelaytime")) * 10000000;

            // Fresh queue for this boss; skillChack adds and removes entries.
            skillIndexList = new List<string>();
            
            StartCoroutine("skillChack");
        }
        else
        {
            str = "normalmob";
            
            monAttSoundName = AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "sattsound");

            mondefSoundName = AutoXmlParser.Instance.getAttributeFind(str, 
                    "idataindex", monName, "sdamegesound");
            
        }
        
                // Chatter lines are loaded only for NormalMob units, reading the keys srandomtext1
                // to srandomtext6 into slots 0 to 5.
                monText = null;
                    
                if (SevenChar != null && SevenChar.charType == SevenChar.Type.NormalMob)
                {
                    monText = new string[6];
                        
                    for (int i3 = 1; i3 < 7; i3 ++)
                    {
                        StringBuilder nation = new StringBuilder();
    
                        nation.Append("srandomtext");
                        nation.Append(i3);
                        monText[i3 - 1] = AutoXmlParser.Instance.getAttributeFind(str, 
                                "idataindex", monName, nation.ToString());
                    }
                }

                string hp = AutoXmlParser.Instance.getAttributeFind(str, 
                        "idataindex", monName, "ihp");
                string att = AutoXmlParser.Instance.getAttributeFind(str, 
                        "idataindex", monName, "iatt");
                string def = AutoXmlParser.Instance.getAttributeFind(str, 
                        "idataindex", monName, "idef");
                string mdef = AutoXmlParser.Instance.getAttributeFind(str, 
                        "idataindex", monName, "iskilldef");
                        
                cri = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                        "idataindex", monName, "pcritical").Replace("%",string.Empty)) / 100f;

                if (AutoXmlParser.Instance.getAttributeFind(str, 
                        "idataindex", monName, "itype") == "3")
                {
                    actionType = CharActionType.MagicAttack;
                }

                string attR = "1";
                    
                if (AutoXmlParser.Instance.getAttributeFind(str, 
                        "idataindex", monName, "ishootindex") != "-1")
                {
                    attR = AutoXmlParser.Instance.getAttributeFind(str, 
                                "idataindex", monName, "iattdistance");
                    WSupport.ObjectName = AutoXmlParser.Instance.getAttributeFind(str, 
                                "idataindex", monName, "ishootindex");
                }
                else
                {
                    WSupport.ObjectName = string.Empty;
                }
                    
                // Only normal mobs are scaled by fmobsize here and get their attack speed; bosses
                // read it only in the BossMob block below.
                if (str.Equals("normalmob"))
                {
                    transform.localScale = Vector3.one * float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", monName, "fmobsize"));
                    attspeed = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", monName, "iattspeed"));

                    attspeed = attspeed < 100f ? 100f : attspeed;
                        
                    AIState.SetParameter("attackCool", attspeed * 0.01f + attCool);
                }
                    
                endDodge = dodge = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", monName, "pdodge"));

                // Monster passives always target self: every entry is stored with scope 1, and the
                // event boss reads ipassiveindex1 instead of ipassiveindex.
                passiveEffectList = new List<string>();

                passiveEffectTargetIndexList = new List<int>();

                string passiveEffectIndex = string.Empty;
                    
                if (str.Equals("eventbossmob"))
                {
                    passiveEffectIndex = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", monName, "ipassiveindex1");
                }
                else
                {
                    passiveEffectIndex = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", monName, "ipassiveindex");
                }

                if (passiveEffectIndex != "-1")
                {
                    string[] effectIndex = AutoXmlParser.Instance.getAttributeFind("passiveskill", 
                        "idataindex", passiveEffectIndex, "irestoration").Split('/');
                               
                    for (int i4 = 0; i4 < effectIndex.Length; i4++)
                    {
                        passiveEffectTargetIndexList.Add(1);

                        passiveEffectList.Add(effectIndex[i4]);   
                    }
                }

                // Boss ranges are floored at 3: a table range of "1.5" becomes "3".
                if (SevenChar != null && SevenChar.charType == SevenChar.Type.BossMob)
                {
                    if (float.Parse(attR) < 3)
                    {
                        attR = "3";
                    }

                    attspeed = float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", monName, "iattspeed"));

                    attspeed = attspeed < 100f ? 100f : attspeed;
                        
                    AIState.SetParameter("attackCool", attspeed * 0.01f + attCool);
                }

                setParameters("hp", hp,
                              "def", def,
                              "att", att,
                              "mdef", mdef,
                              "attrange", attR);
    }
    
    /// <summary>
    /// Boss skill polling that reruns itself every 0.1 s. Each tick queues at most one skill, time
    /// trigger first, then HP trigger, and plays the head of the queue once the cool time has
    /// passed.
    /// </summary>
    private IEnumerator skillChack()
    {
        yield return new WaitForSeconds(0.1f);
 
        SevenBehaviourScript sitn = SevenBehaviourScript.SevenScriptList.Find(x => x.tag.Equals("My") && x.gameObject.activeSelf);
       
        if (sitn == null)
        {
            StopCoroutine("skillChack");
        }

        if (isBattleStart)
        {
            // Time trigger: at most once per timeSkilluseTime ticks, and the timer restarts when
            // it fires even if both slots are "-1".
            if (System.DateTime.Now.Ticks > lastSkilluseTime + timeSkilluseTime)
            {
                lastSkilluseTime = System.DateTime.Now.Ticks; 
                
                // With both slots set, slot 1 is chosen about half the time; when slot 1 is "-1"
                // or loses the draw, slot 2 is used if set.
                if (Random.value > 0.5f && timeSkillIndex1.Equals("-1") == false)
                {
                    skillIndexList.Add(timeSkillIndex1);
                }
                else if (timeSkillIndex2.Equals("-1") == false)
                {
                    skillIndexList.Add(timeSkillIndex2);
                }
            }
            else if (curHp < lastSkillUseHp - hpskillUseHp)
            {
                // HP trigger: with 1000 HP and a threshold of 200 it fires once curHp drops below
                // 800, and the baseline then moves to that curHp.
                lastSkillUseHp = curHp;
                
                if (Random.value > 0.5f && hpSkillIndex1.Equals("-1") == false)
                {
                    skillIndexList.Add(hpSkillIndex1);
                }
                else if (hpSkillIndex2.Equals("-1") == false)
                {
                    skillIndexList.Add(hpSkillIndex2);
                }
            }
            
            if (nextSkillCoolTime < System.DateTime.Now.Ticks && skillIndexList.Count > 0)
            {
                long skillaniTime = 0;
                
                string aniName = AutoXmlParser.Instance.getAttributeFind("activeskill", 
                        "idataindex", skillIndexList[0], "iactionindex1");
                
                if (skillIndexList[0] == timeSkillIndex1 || skillIndexList[0] == timeSkillIndex2)
                {
                    // The clip length in seconds becomes ticks, so the skill's own animation time
                    // counts toward the next cool time.
                    skillaniTime = (long)(animation[aniName].length * 10000000);
                    
                    skillUse(skillIndexList[0], aniName, transform.position);
                }
                else
                {
                    skillaniTime = (long)(animation[aniName].length * 10000000);
                    
                    skillUse(skillIndexList[0], aniName, transform.position);
                }

                // Next skill no earlier than now + delay + animation: a 3 s delay and a 2 s clip
                // give 50,000,000 ticks from now.
                nextSkillCoolTime = System.DateTime.Now.Ticks + listskillCoolTime + skillaniTime;
                
                skillIndexList.RemoveAt(0);
            }
        }

        // Restarts by name, so StopCoroutine("skillChack") or StopAllCoroutines is needed to end
        // the loop.
        StartCoroutine("skillChack");
    }
    #endregion
    
    #region CastleWeapon Stat...
    /// <summary>
    /// Loads a castle weapon and marks it isCastleWeapon. Only a weapon with att above zero gets a
    /// range, projectile, angle and cooldown; an unarmed one sets only hp and def.
    /// </summary>
    public void castleWeaponParameterSet(string castleWeaponName)
    {
                string str = "ecastleweapon";

                string hp = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "ihp");
                string att = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "iatt");
                string def = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "idef");
                string attR = string.Empty;
                
                string _cool = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "icooldown");
                
                isCastleWeapon = true;

                switch (AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "itype"))
                {
                    case "1" : actionType = CharActionType.Attack; break;
                    case "2" : actionType = CharActionType.heal; break;
                    case "3" : actionType = CharActionType.MagicAttack; break;
                }
                    
                monAttSoundName = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "sattsound");
                
                // Unarmed weapons skip this block, so their att and AttackRange keep their earlier
                // values.
                if (int.Parse(att) > 0)
                {
                    attR = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "iattrange");
                    
                    WSupport.ObjectName = AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "ishootindex");

                    AIState.SetParameter("Angle", float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "iattangle")));
                    
                    // icooldown is in seconds and is not scaled by 0.01 the way attspeed is:
                    // icooldown 2 gives attackCool 2.8.
                    AIState.SetParameter("attackCool", 
                        float.Parse(_cool) + attCool);
                                                
                    // setAngle and setRange reach every component on this object that has such a
                    // method.
                    gameObject.SendMessage("setAngle", float.Parse(AutoXmlParser.Instance.getAttributeFind(str, 
                            "idataindex", castleWeaponName, "iattangle")));
                            
                    gameObject.SendMessage("setRange", float.Parse(attR));
                    setParameters("hp", hp,
                                  "def", def,
                                  "att", att,
                                  "iattrange", attR);
                }
                else
                {
                    setParameters("hp", hp,
                                  "def", def);       
                }
    }
    #endregion
    
    /// <summary>
    /// Applies key/value string pairs; an odd count logs an error and changes nothing. It first
    /// clears all buffs, stun, defence-ignore and instant-kill state, then applies each pair and
    /// recomputes the end stats, so every parameter-set method must end here.
    /// </summary>
    public void setParameters(params string[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("setParameters Error: requires an even number of arguments!");
            return;
        }
        
        if (buffEffectDic != null)
        {
            buffEffectDic.Clear();
        }

        if (buffKeyList != null)
        {
            buffKeyList.Clear();   
        }
        
        isStun = false;

        isDefAttState = false;

        pdieAtt = 0f;

        Transform buffTra = transform.Find("Buff");

        if (buffTra != null)
        {
            for (int i = 0; i < buffTra.childCount; i++)
            {
                buffTra.GetChild(i).gameObject.SetActive(false);
            }
        }
        
        // Keys are matched in a few fixed spellings only; any other key falls to default and is
        // only logged.
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            switch (args[i])
            {
                #region StateParameter...
                case "Att" :
                case "ATT" :
                case "att" :
                endAtt = att = int.Parse(args[i + 1]);
                break;
                
                case "def" :
                case "Def" :
                case "DEF" :
                // def is parsed as float and truncated: "12.7" becomes 12; the other stats need
                // integer strings or int.Parse throws.
                endDef = def = (int)(float.Parse(args[i + 1]));
                break;
                
                case "hp" :
                case "Hp" :
                case "HP" :
                // Setting hp also fills current HP and the boss HP-skill baseline, so it restores
                // a unit to full.
                hp = int.Parse(args[i + 1]);
                curHp = hp;       
                lastSkillUseHp = hp;
                break;
				
                case "mag" :
                case "Mag" :
                case "MAG" :
                endMag = mag = int.Parse(args[i + 1]);
                break;
                
                case "mdef" :
                case "Mdef" :
                case "MDEF" :
                endMdef = mdef = int.Parse(args[i + 1]);
                break;

                case "Heal":
                case "heal" :
                case "HEAL" :
                Debug.Log("heal : " + args[i + 1]);
                break;
                #endregion
                
                #region AIParameters...
                // "iattrange" must be an integer string, while "attrange" and "AttackRange" accept
                // decimals.
                case "iattrange" :
                AIState.SetParameter("AttackRange", (float)int.Parse(args[i + 1]));
                break;
                
                case "attrange" :
                case "AttackRange" :
                AIState.SetParameter("AttackRange", float.Parse(args[i + 1]));
                break;
                #endregion
                default :
                Debug.Log("??? : " + args[i + 1]);
                break;
            }
        }

        // With buffs cleared this copies base into end stats and re-sends the target tag.
        buffEffectUpdate();
        
        // Cleared so timeBattleStart can run again for a reloaded unit.
        isBattleStart = false;
        
        isHpSetEnd = true;
    }

    /// <summary>
    /// Applies each stored passive once, by scope: 1 self, 2 same-tag Nomal heroes, 3 same-key
    /// units other than this one, 4 same-tag non-Nomal units, 5 every same-tag CharBattle.
    /// addPassiveBuffEffect compounds base stats, so calling this twice applies every passive
    /// twice.
    /// </summary>
    public void passiveEffect()
    {
        if (passiveEffectList == null)
        {
            passiveEffectList = new List<string>();
        }

        if (passiveEffectTargetIndexList == null)
        {
            passiveEffectTargetIndexList = new List<int>();
        }

        if (attackEffectList == null)
        {
            attackEffectList = new List<AttackEffect>();
        }
        
        for (int i = 0; i < passiveEffectList.Count; i++)
        {
            switch(passiveEffectTargetIndexList[i])
            {
                case 1://Myself
                addPassiveBuffEffect(passiveEffectList[i]);
                break;
                
                // Only SevenScriptList entries that share this unit's tag and report "CharBattle"
                // are considered; scopes 2 and 4 read SevenChar_pc, so they expect each such unit
                // to have KingdomCharacters.
                case 2://allHero
                for (int j = 0; j < SevenBehaviourScript.SevenScriptList.Count; j++)
                {
                    if (!gameObject.tag.Equals(SevenBehaviourScript.SevenScriptList[j].tag))
                    {
                        continue;
                    }
                    
                    if (SevenBehaviourScript.SevenScriptList[j].getClassName().Equals("CharBattle"))
                    {
                        CharBattle cb = SevenBehaviourScript.SevenScriptList[j] as CharBattle;
                        
                        if (cb.SevenChar_pc.charType == KingdomCharacters.Type.Nomal)
                        {                    
                            cb.addPassiveBuffEffect(passiveEffectList[i]);
                        }
                    }
                }
                break;
                
                case 3://sameCharHero
                for (int j = 0; j < SevenBehaviourScript.SevenScriptList.Count; j++)
                {
                    if (!gameObject.tag.Equals(SevenBehaviourScript.SevenScriptList[j].tag))
                    {
                        continue;
                    }
                    
                    if (SevenBehaviourScript.SevenScriptList[j].getClassName().Equals("CharBattle"))
                    {
                        CharBattle cb = SevenBehaviourScript.SevenScriptList[j] as CharBattle;
                        
                        // The same CharUnit key excludes this unit itself.
                        if (cb.CharUnitKey == CharUnitKey && cb != this)
                        {                    
                            cb.addPassiveBuffEffect(passiveEffectList[i]);
                        }
                    }
                }
                break;
                
                case 4://allFollower
                for (int j = 0; j < SevenBehaviourScript.SevenScriptList.Count; j++)
                {
                    if (!gameObject.tag.Equals(SevenBehaviourScript.SevenScriptList[j].tag))
                    {
                        continue;
                    }
                    
                    if (SevenBehaviourScript.SevenScriptList[j].getClassName().Equals("CharBattle"))
                    {
                        CharBattle cb = SevenBehaviourScript.SevenScriptList[j] as CharBattle;
                        
                        if (cb.SevenChar_pc.charType != KingdomCharacters.Type.Nomal)
                        {
                            cb.addPassiveBuffEffect(passiveEffectList[i]);
                        }
                    }
                }
                break;
                
                case 5://allUnit
                for (int j = 0; j < SevenBehaviourScript.SevenScriptList.Count; j++)
                {
                    if (!gameObject.tag.Equals(SevenBehaviourScript.SevenScriptList[j].tag))
                    {
                        continue;
                    }
                    
                    if (SevenBehaviourScript.SevenScriptList[j].getClassName().Equals("CharBattle"))
                    {
                        CharBattle cb = SevenBehaviourScript.SevenScriptList[j] as CharBattle;
                        
                        cb.addPassiveBuffEffect(passiveEffectList[i]);
                    }
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// Applies one passive effect by its buffextrardinary row. Stat codes 91 to 94 multiply the
    /// base stat (att 100 with 0.1 gives 110, twice gives 121), 96 to 98 add flat amounts, 95
    /// shortens the attack cooldown, and any other code becomes an on-hit AttackEffect.
    /// </summary>
    public void addPassiveBuffEffect(string effectIndex)
    {
        string extrardinary = AutoXmlParser.Instance.getAttributeFind("buffextrardinary", "iindex", effectIndex, "iextrardinary");
        float increase = float.Parse(AutoXmlParser.Instance.getAttributeFind("buffextrardinary", "iindex", effectIndex, "pincrease"));

                switch(extrardinary)
                {
                    case "91" :
                    endAtt = att = (int)(att * (1f + increase));
                    break;
                    
                    case "92" :
                    endMag = mag = (int)(mag * (1f + increase));
                    break;
                    
                    case "93" :
                    endDef = def = (int)(def * (1f + increase));
                    break;
                    
                    case "94" :
                    endMdef = mdef = (int)(mdef * (1f + increase));
                    break;
                    
                    case "95" :
                    // Lower attspeed means a shorter cooldown: 200 with 0.2 gives 160, floored at
                    // 100, so attackCool becomes 1.6 + 0.8 = 2.4.
                    endAttSpeed = attspeed = attspeed * (1f - increase);
                    endAttSpeed = attspeed = attspeed < 100f ? 100f : attspeed;
        
                    AIState.SetParameter("attackCool", endAttSpeed * 0.01f + attCool);
                    break;
                    
                    case "96" :
                    endDodge = dodge = dodge + increase;
                    break;
                    
                    case "97" :
                    endCri = cri = cri + increase;
                    break;

                    case "98" :
                    endRes = res = res + increase;
                    break;
                    
                    // The code is parsed as an int here, so a non-numeric iextrardinary throws;
                    // prate becomes the per-hit chance sendDamage rolls.
                    default :
                    AttackEffect ae = new AttackEffect(effectIndex, int.Parse(extrardinary), float.Parse(AutoXmlParser.Instance.getAttributeFind("buffextrardinary", "iindex", effectIndex, "prate")));
                    
                    if (attackEffectList == null)
                    {
                        attackEffectList = new List<AttackEffect>();
                    }

                    attackEffectList.Add(ae);
                    break;
                }
    }

    #region Ani..
    /// <summary>
    /// Logical names like "Move01" are mapped to clip names through YMManager's aniDic; a missing
    /// key is only logged.
    /// </summary>
    public void MoveAniPlay()
    {
        try
        {
            if (SevenChar != null)
            {
                animation.GetClip(YMManager.my.aniDic["Move01"]).wrapMode = WrapMode.Loop;
                animation.Play(YMManager.my.aniDic["Move01"]);
            }

            if (SevenChar_pc != null)
            {
                for (int i = 0; i < SevenChar_pc.animationgroup.childCount; i++)
                {
                    SevenChar_pc.animationgroup.GetChild(i).animation.GetClip(YMManager.my.aniDic["Move01"]).wrapMode = WrapMode.Loop;
                    SevenChar_pc.animationgroup.GetChild(i).animation.Play(YMManager.my.aniDic["Move01"]);
                }
            }
        }
        catch (System.Collections.Generic.KeyNotFoundException e)
        {
            Debug.LogError(e);
        }
    }
    
    private void Start()
    {
        base.Start();
        
        if (SevenChar != null && animation[YMManager.my.aniDic["Move01"]] != null)
        {
            animation.Play(YMManager.my.aniDic["Move01"]);
        }
        
        // Only the first animationgroup child is checked for the clip, but all children are
        // played.
        if (SevenChar_pc != null && SevenChar_pc.animationgroup.GetChild(0).animation[YMManager.my.aniDic["Move01"]] != null)
        {
            for (int i = 0; i < SevenChar_pc.animationgroup.childCount; i++)
            {
                SevenChar_pc.animationgroup.GetChild(i).animation.Play(YMManager.my.aniDic["Move01"]);
            }
        }
        
        isStart = true;
    }

    /// <summary>
    /// Prepares a pooled unit for reuse: stops coroutines, resets the shadow, re-enables the agent,
    /// returns the machine to its default state with isBattle false, and spawns an HP bar.
    /// </summary>
    private void OnEnable()
    {
        StopAllCoroutines();
        
        if (SevenChar != null)
        {
            SevenChar.shadow.transform.localPosition = Vector3.zero;
        }

        if (SevenChar_pc != null)
        {
            SevenChar_pc.shadow.transform.localPosition = Vector3.zero;
        }
        
        NMAgent.enabled = true;
        
        if (AIState != null)
        {
            setBattleStartParameter(false);

            AIState.behaviour.SetDefaultState();
        }
        
        // Skipped on the very first enable, since Start plays the move animation then.
        if (isStart)
        {
            if (GetComponent<KingdomCharacters>() == null)
            {
                if (animation.GetClip(YMManager.my.aniDic["Move01"]) != null)
                {
                    animation.Play(YMManager.my.aniDic["Move01"]);
                }
            }
            else
            {
                if (GetComponent<KingdomCharacters>().animationgroup.GetChild(0).animation.GetClip(YMManager.my.aniDic["Move01"]) != null)
                {
                    GetComponent<KingdomCharacters>().animationgroup.GetChild(0).animation.Play(YMManager.my.aniDic["Move01"]);
                }
            }
        }
        
        if (SevenChar != null)
        {
            // The bar is parented under the scene UI and told which transform to follow.
            hpBarGo = PoolManager.Pools["PoolManager"].Spawn("petHpGage").gameObject;
            
            hpBarGo.transform.parent = GameObject.Find("GameScene").
                                            transform.FindChild("UI Root/BattleUIParent");
            hpBarGo.transform.localScale = Vector3.one;
            
            hpBarGo.SendMessage("setTargetTra", SevenChar.barGageTra);
        }
        
        if (SevenChar_pc != null)
        {
            // Among KingdomCharacters units, only the Nomal type spawns a new bar here; the lines
            // below use whatever hpBarGo holds.
            if (SevenChar_pc.charType == KingdomCharacters.Type.Nomal)
            {
                hpBarGo = PoolManager.Pools["PoolManager"].Spawn("unitHpGage").gameObject;
            }
            
            hpBarGo.transform.parent = GameObject.Find("GameScene").
                                            transform.FindChild("UI Root/BattleUIParent");
            hpBarGo.transform.localScale = Vector3.one;
            
            hpBarGo.SendMessage("setTargetTra", SevenChar_pc.barGageTra);
        }
    }
    
    private void barSpriteCharSet(bool isEnumy)
    {
        StartCoroutine("setCharBarSprite", isEnumy);
    }
    
    /// <summary>
    /// Waits 0.4 s before telling the HP bar which sprite to use.
    /// </summary>
    private IEnumerator setCharBarSprite(bool isEnumy)
    {
        yield return new WaitForSeconds(0.4f);
        
        hpBarGo.SendMessage("setCharSprite", isEnumy);
    }
    
    private void barSpriteSet(bool isEnumy)
    {
        StartCoroutine("setBarSprite", isEnumy);
    }
    
    private IEnumerator setBarSprite(bool isEnumy)
    {
        yield return new WaitForSeconds(0.4f);
        
        hpBarGo.SendMessage("setSprite", isEnumy);
    }
    
    /// <summary>
    /// Sets a very small stopping distance so the agent stops almost exactly on its destination.
    /// </summary>
    private void setStoppingDistance1()
    {
        NMAgent.stoppingDistance = 0.01f;
    }
    
    /// <summary>
    /// Walks the unit to targetPos with the move animation, then polls arrival through smMove; any
    /// earlier smMove is stopped first so only one poll runs.
    /// </summary>
    private void setSMPosTarget(Vector3 targetPos)
    {
        if (sevenChar != null)
        {
            animation.Play(YMManager.my.aniDic["Move01"]);
        }

        if (sevenChar_pc != null)
        {
            sevenChar_pc.animationPlay("Move01");
        }
        // The agent is enabled, then disabled and enabled again, before SetDestination; path
        // errors are logged rather than thrown.
        NMAgent.enabled = true;
        NMAgent.stoppingDistance = 0.5f;
        NMAgent.enabled = false;
        NMAgent.enabled = true;
        try
        {
            NMAgent.SetDestination(targetPos);
        }
        catch(System.Exception e)
        {
            Debug.Log(e);
        }
        
        StopCoroutine("smMove");
        
        StartCoroutine("smMove", targetPos);
    }
    
    /// <summary>
    /// Enemies idle with "Idle02", own units with "Idle01".
    /// </summary>
    private void aniPlayIdel()
    {
        if (SevenChar != null)
        {
            if (SevenChar.isEnumy)
            {
                animation.Play(YMManager.my.aniDic["Idle02"]);
            }
            else
            {
                animation.Play(YMManager.my.aniDic["Idle01"]);
            }
        }

        if (SevenChar_pc != null)
        {
            if (SevenChar_pc.isEnumy)
            {
                sevenChar_pc.animationPlay("Idle02");
            }
            else
            {
                sevenChar_pc.animationPlay("Idle01");
            }
        }
    }
    #endregion
    
    /// <summary>
    /// Picks an attack clip and queues Idle01 after it. Units whose first three name characters
    /// contain "130" draw among three attacks, and all others pick Attack01 or Attack02 about
    /// evenly.
    /// </summary>
    private void aniAttack()
    {
        if (gameObject.name.Substring(0, 3).Contains("130"))
        {
            if (Random.value < 0.33f)
            {
                aniAttackName = "Attack01";
            }
            else if (Random.value < 0.66f)
            {
                aniAttackName = "Attack02";
            }
            else
            {
                aniAttackName = "Attack03";
            }
        }
        else
        {
            if (Random.value > 0.5f)
            {
                aniAttackName = "Attack02";
            }
            else
            {
                aniAttackName = "Attack01";
            }
        }

        if (sevenChar != null)
        {
            animation.Play(YMManager.my.aniDic[aniAttackName]);
            animation.PlayQueued(YMManager.my.aniDic["Idle01"]);
        }

        if (sevenChar_pc != null)
        {
            sevenChar_pc.animationPlay(aniAttackName);

            for (int i = 0; i < sevenChar_pc.animationgroup.childCount; i++)
            {
                sevenChar_pc.animationgroup.GetChild(i).animation.PlayQueued(YMManager.my.aniDic["Idle01"]);
            }
        }
    }
    
    /// <summary>
    /// Castle weapons always use Attack01 and return to Idle01.
    /// </summary>
    private void castleWeaponAttack()
    {
        animation.Play(YMManager.my.aniDic["Attack01"]);
        animation.PlayQueued(YMManager.my.aniDic["Idle01"]);
    }
    
    /// <summary>
    /// Checks every 0.1 s whether the unit is within 0.8 units of targetPos and restarts itself
    /// until then. On arrival an own-side unit advances the tutorial or starts the battle, once for
    /// each own-side unit that arrives.
    /// </summary>
    private IEnumerator smMove(Vector3 targetPos)
    {
        yield return new WaitForSeconds(0.1f);
        
        if (Vector3.Distance(transform.position, targetPos) < 0.8f)
        {
            aniPlayIdel();
            
            if (sevenChar != null)
            {
                if (sevenChar.isEnumy == false)
                {
                    if (BattleTutorialControll.isBattleTutorial == true)
                    {
                        BattleTutorialControll.my.nextBattleTutoral();
                    }
                    else
                    {
                        BattleStage.battleStage.battleStart();
                    }
                }
            }

            if (sevenChar_pc != null)
            {
                if (sevenChar_pc.isEnumy == false)
                {
                    if (BattleTutorialControll.isBattleTutorial == true)
                    {
                        BattleTutorialControll.my.nextBattleTutoral();
                    }
                    else
                    {
                        BattleStage.battleStage.battleStart();
                    }
                }
            }
        }
        else
        {
            StartCoroutine("smMove", targetPos);
        }
    }
    
    public void setCharInfo(Char charInfo)
    {
        this.charInfo = charInfo;
    }

    public Char CharInfo
    {
        get { return charInfo; }
    }
    
    /// <summary>
    /// Shows a flat, half-transparent range circle at vv for 2.4 s; its scale is 0.4 * range, so
    /// range 5 gives 2.0.
    /// </summary>
    private void skillRangeView(Vector3 vv, float range)
    {
        UISprite mSpriteSkillRange = NGUITools.AddSprite(BattleStage.battleStage.TempUIParent.gameObject, 
            UIAtlasManager.my.getAtlas("Battle2"), "Skill_Range");
        
        mSpriteSkillRange.MakePixelPerfect();
        
        mSpriteSkillRange.color = Color.white; 
                
        mSpriteSkillRange.alpha = 0.5f;
                                
        GameObject eff = mSpriteSkillRange.gameObject;
        
        eff.layer = LayerMask.NameToLayer("Default");
                        
        eff.transform.localScale = Vector3.one * 0.4f * range;
                        
        // The Euler angles (90, -90, 0) lay the sprite flat on the ground.
        eff.transform.localEulerAngles = new Vector3(1f, -1f, 0f) * 90f;
                        
        eff.transform.position = vv;
        
        Destroy(eff, 2.4f);
    }
    
    /// <summary>
    /// Skill entry for units that carry a skill index string, such as the event boss from
    /// skillChack. It pauses the machine, turns to vv over 0.3 s and plays the clip through skill_,
    /// which unpauses when the clip ends, then shows the skill description.
    /// </summary>
    public void skillUse(string skillindex, string aniIndex, Vector3 vv)
    {
        curUseSkillIndex = skillindex;
        target = vv;
        
        // testRangeObject is replaced only when the skill's image prefab exists; otherwise it
        // keeps the previous one.
        if (YMManager.my.prefabDic.ContainsKey(AutoXmlParser.Instance.getAttributeFind("activeskill", 
                    "idataindex", skillindex, "iimageindex")))
        {
            testRangeObject = (YMManager.my.prefabDic[AutoXmlParser.Instance.getAttributeFind("activeskill", 
                        "idataindex", skillindex, "iimageindex")]);
        }
        
        aiState.behaviour.isPaused = true;
        
        isSkillUesing = true;
        
        iTween.LookTo(gameObject, iTween.Hash("looktarget", vv, "time", 0.3f));
        
        skillTargetPos = vv;

        StartCoroutine("skill_", aniIndex);

        // The description column depends on the current language, and the row is found by the
        // skill index.
        string text = AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", 
                        LanguageMgr._Instance.getSheetLanguageString("sdiscription"), 
                        AutoXmlParser.Instance.sheetAttributeFind("activeskill", "idataindex", skillindex));

        PublicUILabelView.publicLabelView(text, UICamera.currentCamera, new Vector2(0.5f, 0.75f), new Vector2(0.5f, 0.85f), 3f); 
    }

    /// <summary>
    /// Hero skill entry: skillIndex selects a slot in charInfo.SkillSet, formatted as eight digits
    /// (1234 gives "00001234") to match the sheet's idataindex.
    /// </summary>
    public void skillUse(int skillIndex, Vector3 vv)
    {
        target = vv;
        
        if (YMManager.my.prefabDic.ContainsKey (AutoXmlParser.Instance.getAttributeFind("activeskill", 
            "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"), "iimageindex")))
        {
            testRangeObject = (YMManager.my.prefabDic[AutoXmlParser.Instance.getAttributeFind("activeskill", 
                "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"), "iimageindex")]);
        }
        
        aiState.behaviour.isPaused = true;
        
        isSkillUesing = true;
        
        iTween.LookTo(gameObject, iTween.Hash("looktarget", vv, "time", 0.3f));
        
        skillTargetPos = vv;
        
        this.skillIndex = skillIndex;

        curUseSkillIndex = charInfo.SkillSet[skillIndex].ToString("00000000");
        
        int skillSheetIndex = AutoXmlParser.Instance.sheetAttributeFind("activeskill", "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"));
        
        int targetScale = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "itargetscale", skillSheetIndex));
        
        // The range circle is shown only for skills with a positive target scale.
        if (targetScale > 0)
        {
            skillRangeView(vv, targetScale);
        }
        
        StartCoroutine("skill");
        
        string text = AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", 
                LanguageMgr._Instance.getSheetLanguageString("sdiscription"), 
                AutoXmlParser.Instance.sheetAttributeFind("activeskill", "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000")));

        PublicUILabelView.publicLabelView(text, UICamera.currentCamera, new Vector2(0.5f, 0.75f), new Vector2(0.5f, 0.85f), 3f);
    }
    
    private IEnumerator skill_(string aniIndex)
    {
        animation.Play(aniIndex);

        yield return new WaitForSeconds(animation.GetClip(aniIndex).length);

        aiState.behaviour.isPaused = false;
        
        isSkillUesing = false;
    }
    
    /// <summary>
    /// Plays the hero skill animation and returns control to the AI afterwards. With endCri 0.3
    /// there is a 15% chance, when no black screen is active, of the iactionindex clip with a black
    /// screen; otherwise, or when that column is "-1", iactionindex1 is used.
    /// </summary>
    private IEnumerator skill()
    {
        bool isBlackAni = (endCri / 2f >= Random.value && !BattleStage.battleStage.isBlackScreen);

        string skillAniName = isBlackAni ? AutoXmlParser.Instance.getAttributeFind("activeskill", "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"), "iactionindex") : 
            AutoXmlParser.Instance.getAttributeFind("activeskill", "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"), "iactionindex1");
        
        if (skillAniName == "-1")
        {
            skillAniName = AutoXmlParser.Instance.getAttributeFind("activeskill", "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"), "iactionindex1");
        }
        
        if (isBlackAni)
        {
            BattleStage.battleStage.setBackScreen();
        }
        
        // Reads the nma field directly, so the agent must have been fetched through NMAgent
        // before.
        nma.Stop();

        if (sevenChar != null)
        {
            animation.Play(skillAniName);
        }

        if (SevenChar_pc != null)
        {
            for (int j = 0; j < SevenChar_pc.animationgroup.childCount; j++)
            {
                SevenChar_pc.animationgroup.GetChild(j).animation.Play(skillAniName);
            }
        }
        
        SoundManager.my.effectTimeScaleSoundPlay(AutoXmlParser.Instance.getAttributeFind("activeskill", "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"), "sexplosionsound"));
        
        // Waits the clip length plus 0.1 s before handing control back.
        if (sevenChar != null)
        {
            yield return new WaitForSeconds(animation.GetClip(skillAniName).length + 0.1f);
        }

        if (SevenChar_pc != null)
        {
            yield return new WaitForSeconds(SevenChar_pc.animationgroup.GetChild(0).animation.GetClip(skillAniName).length + 0.1f);   
        }

        // Puts the machine back into AI mode with no player move, undoing the gather orders from
        // skillFollowerPosSet.
        AiState.SetParameter("isAI", true);
        AiState.SetParameter("isPlayerMove", false);
        AiState.SetParameter("MoveV3", Vector3.zero);
        AiState.SetParameter("AnyState", true);
        
        AiState.behaviour.isPaused = false;
        
        isSkillUesing = false;
        
        skillIndex = -1;
    }
    
    /// <summary>
    /// Heals and clamps to max HP: with hp 500, curHp 450 and a heal of 80, curHp becomes 500. Only
    /// the icon ratio is refreshed here, not the HP bar.
    /// </summary>
    public void sendHeal(int value)
    {
        healLabelView(value);

        curHp += value;
        
        if (curHp > hp)
        {
            curHp = hp;
        }
        
        float hpValue = (float)curHp / (float)hp;

        iconHp = hpValue;
    }
    
    /// <summary>
    /// Resolves the current skill's sheet row, works out range, damage, heal and buff pairs, then
    /// hands everything to skillSendDamage. KingdomCharacters units take the row from their skill
    /// slot and SevenChar units from curUseSkillIndex.
    /// </summary>
    public void skillEffect()
    {
        if (SevenChar_pc == null && SevenChar == null)
        {
            return;    
        }

        int attsheet = 0;
        
        if (SevenChar_pc != null)
        {
            if (skillIndex == -1)
            {
                return;
            }

            attsheet = AutoXmlParser.Instance.sheetAttributeFind(
                "activeskill", "idataindex", charInfo.SkillSet[skillIndex].ToString("00000000"));

            Debug.Log("skillEffect 1903 skillSheetindex=" + attsheet);
        }
        
        if (SevenChar != null)
        {
            attsheet = AutoXmlParser.Instance.sheetAttributeFind("activeskill", "idataindex", curUseSkillIndex);

            Debug.Log("skillEffect 1910 skillSheetindex=" + attsheet);
        }

        int range = -1;
        
        // Attribute "9" means unlimited range; it also gathers followers, to this unit when iuse
        // is "1" and to the skill target otherwise.
        if (AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "iattribute", attsheet).Equals("9"))
        {
            range = int.MaxValue;
            
            if (AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "iuse", attsheet).Equals("1"))
            {
                skillFollowerMyPosSet(false);
            }
            else
            {
                skillFollowerPosSet(skillTargetPos, false);
            }
        }
        else
        {
            range = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "itargetscale", attsheet));

            // A target scale of -1 also means unlimited range.
            if (range.Equals(-1))
            {
                range = int.MaxValue;
            }
        }

        string[] targetIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "ibufftarget", attsheet).Split('/');
        
        string[] effectIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "irestoration", attsheet).Split('/');
        
        // Flattens targets and effects into alternating pairs for skillSendDamage: "1/5" and "A/B"
        // give {"1","A","5","B"}. irestoration needs at least as many entries as ibufftarget.
        string[] bHash = new string[targetIndex.Length * 2];
        
        for (int i = 0; i < targetIndex.Length; i++)
        {
            bHash[i * 2] = targetIndex[i];
            bHash[i * 2 + 1] = effectIndex[i];
        }
            
        // Damage is a flat AbDamage plus Damage from the stat chosen by iability2: property 1,
        // endAtt 200, rate 1.5 gives 300.
        int damage = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "idamage", attsheet));
        int damageProperty = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "iability2", attsheet));
        float damageRate = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "pratedamage", attsheet));
        
        int heal = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "irecovery", attsheet));
        int healProperty = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "iability1", attsheet));
        float healRate = float.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "praterecovery", attsheet));
            
        SkillDamage sd = new SkillDamage();
            
        SkillDamage sh = new SkillDamage();
            
        if (damage > 0)
        {
            sd.AbDamage = damage;
        }
            
        switch (damageProperty)
        {
            case - 1 :
                break;
                
            case 1 :
                sd.Damage = (int)(endAtt * damageRate);
                break;
                
            case 2 :
                sd.Damage = (int)(endMag * damageRate);
                break;
                    
            case 3 :
                sd.Damage = (int)(endDef * damageRate);
                break;
                    
            case 4 :
                sd.Damage = (int)(endMdef * damageRate);
                break;
                    
            case 5 :
                sd.Damage = (int)(curHp * damageRate);
                break;
                    
            case 6 :
                // Property 6 scales with missing HP: hp 1000, curHp 400, rate 0.5 gives 300.
                sd.Damage = (int)((hp - curHp) * damageRate);
                break;
                    
            case 7 :
                // Property 7 treats the rate as a chance of a fixed huge hit instead of a
                // multiplier.
                if (Random.value < damageRate)
                {
                    sd.Damage = 999999999;
                }
                break;
        }

        if (heal > 0)
        {
            sh.AbDamage = heal;    
        }
                
        // Heal properties cover only stats 1 to 4; any other value leaves the rate part at 0.
        switch (healProperty)
        {
            case - 1 :
                break;
                
            case 1 :
                sh.Damage = (int)(endAtt * healRate);
                break;
                
            case 2 :
                sh.Damage = (int)(endMag * healRate);
                break;
                    
            case 3 :
                sh.Damage = (int)(endDef * healRate);
                break;
                    
            case 4 :
                sh.Damage = (int)(endMdef * healRate);
                break;
        }
                
        string effectIndex1 = AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "ieffectindex", attsheet);
        GameObject particleGO = null;
                
        // The particle prefab is looked up by the effect index and must exist in prefabDic.
        if (AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", "ieffectindex", attsheet) != "-1")
        {
            particleGO = YMManager.my.prefabDic[effectIndex1];
        }
                
        skillSendDamage(particleGO, range, sd, sh, bHash);
    }
    
    #region FollowerSkill...
    /// <summary>
    /// Gathers followers at this unit's position.
    /// </summary>
    public void skillFollowerMyPosSet(bool isAll = false)
    {
        skillFollowerPosSet(transform.position, isAll);
    }
    
    /// <summary>
    /// Orders every "My"-tagged CharBattle that is not a Nomal hero to walk to point; when isAll is
    /// true only units with this unit's CharUnit key are moved.
    /// </summary>
    public void skillFollowerPosSet(Vector3 point, bool isAll = false)
    {
        for (int i = 0; i < SevenBehaviourScript.SevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle") == false)
            {
                continue;
            }
            
            if (SevenBehaviourScript.SevenScriptList[i].tag.Equals("My") == false)
            {
                continue;
            }
            
            CharBattle tarChar = SevenBehaviourScript.SevenScriptList[i] as CharBattle;
            
            if (tarChar.SevenChar_pc != null && tarChar.SevenChar_pc.charType == KingdomCharacters.Type.Nomal)
            {
                continue;
            }
            
            if (tarChar.charUnitKey != charUnitKey && isAll)
            {
                continue;
            }
            
            Vector3 tv = point;
            
            float f = 1f;
            
            // The offset depends on the unit's index in the global script list, not on how many
            // followers were moved: index 1 goes 1 unit along +z, and index 0 or above 5 takes the
            // exact point.
            switch (i)
            {
                case 1 :
                tv += new Vector3(0f, 0f, 1f) * f;
                break;
                
                case 2 :
                tv += new Vector3(0f, 0f, -1f) * f;
                break;
                
                case 3 :
                tv += new Vector3(-1f, 0f, -1f) * f;
                break;
                
                case 4 :
                tv += new Vector3(-1f, 0f, 0f) * f;
                break;

                case 5 :
                tv += new Vector3(-1f, 0f, 1f) * f;
                break;
            }

            // Switching to player move with MoveV3 makes the machine walk to tv; skill later
            // restores AI mode.
            tarChar.AiState.SetParameter("isAI", false);
            tarChar.AiState.SetParameter("isPlayerMove", true);
            tarChar.AiState.SetParameter("MoveV3", tv);
            tarChar.AiState.SetParameter("AnyState", true);
            
            // Each moved unit shows a localized text looked up by key.
            tarChar.textLabelView(LanguageMgr._Instance.getInCodeLanguageString("집합!"));
        }
    }
    #endregion

    //Hit
    public void sendDamage()
    {
        // Delivers one normal hit; it plays attack sounds and chatter, then takes the first
        // matching path. Castle healers heal everyone nearby, ranged healers heal their target,
        // projectile users fire a RangeAttackObject, and all others hit the machine's Target
        // directly, with optional splash damage.
        if (isSkillUesing)
        {
            Debug.Log("A");
            return;
        }
        
        // One draw shared by the chatter check below.
        float rVal = Random.value;

        if (sevenChar_pc != null && sevenChar_pc.charType == KingdomCharacters.Type.Nomal)
        {
            float sVal = Random.value;

            // The fourth character of the object name is parsed as a digit to pick the hero's
            // sound set; a shout follows on about 20% of hits.
            SoundManager.my.effectSoundPlay(SoundManager.my.charEffectSound(int.Parse(name[3].ToString()), CharSoundType.attack));
            
            if (sVal > 0.8f)
            {
                SoundManager.my.effectSoundPlay(SoundManager.my.charEffectSound(int.Parse(name[3].ToString()), CharSoundType.shout));
            }
        }
        
        if (SevenChar != null)
        {
            if (SevenChar.charType == SevenChar.Type.NormalMob)
            {
                SoundManager.my.effectSoundPlay(monAttSoundName);
            }
            
            // About 6% of normal-mob enemy hits show a chatter line; (int)(r * 10000) % 6 gives an
            // index from 0 to 5.
            if (rVal > 0.94f && SevenChar.charType == SevenChar.Type.NormalMob && SevenChar.isEnumy && monText != null)
            {
                int iv = (int)(Random.value * 10000) % 6;

                textLabelView(monText[iv]);
            }
        }
        
        // Castle healers heal every active same-tag My or Enumy unit within attRange, other castle
        // weapons excluded, for endAtt each; no damage is dealt.
        if (actionType == CharActionType.heal && isCastleWeapon)
        {
            for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++ )
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf.Equals(false))
                {
                    continue;
                }
            
                string mtag = SevenBehaviourScript.sevenScriptList[i].tag;
                
                if (mtag.Equals(gameObject.tag) == false)
                {
                    continue;
                }
                
                if (mtag.Equals("My") == false && mtag.Equals("Enumy") == false)
                {
                    continue;
                }
                
                if (Vector3.Distance(SevenBehaviourScript.sevenScriptList[i].transform.position, transform.position) > attRange)
                {
                    continue;
                }
                
                if ((SevenBehaviourScript.sevenScriptList[i] as CharBattle).isCastleWeapon)
                {
                    continue;
                }
                
                SevenBehaviourScript.sevenScriptList[i].SendMessage("sendHeal", endAtt, SendMessageOptions.DontRequireReceiver);                
            }
        }
        else
        {
            if (SevenChar != null)
            {
                // Ranged healers (with a projectile name, not normal mobs) spawn the effect on
                // their target, heal it for endAtt and stop.
                if (actionType == CharActionType.heal && WSupport.ObjectName != string.Empty && SevenChar.charType != SevenChar.Type.NormalMob)
                {
                    GameObject targetGo = ((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject);

                    GameObject go = BattleUnitPoolManager.my.Spawn(YMManager.my.prefabDic[WSupport.ObjectName]);
                
                    go.transform.position = targetGo.transform.position;
                
                    go.SendMessage("autoDespawn", 2f);

                    ((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject).SendMessage("sendHeal", endAtt, SendMessageOptions.DontRequireReceiver);
                    
                    return;
                }
                else if (WSupport.ObjectName.Length > 7)
                {
                    // Projectile path: a name longer than seven characters means a ranged weapon;
                    // the projectile starts at rangeObjectStartTra, matching this unit's scale and
                    // rotation.
                    GameObject tar = ((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject);
                
                    GameObject go = BattleUnitPoolManager.my.Spawn(YMManager.my.prefabDic[WSupport.ObjectName]);
                
                    go.transform.position = sevenChar.rangeObjectStartTra.position;
                
                    go.transform.localScale = transform.localScale.x * Vector3.one;
                
                    go.transform.localEulerAngles = transform.localEulerAngles;
                
                    RangeObjectDespawn rot = go.GetComponent<RangeObjectDespawn>();
                    
                    // On boss maps the target becomes a random child of "DP" under the unit whose
                    // name contains the boss id, and the projectile is flagged as aimed at the
                    // boss.
                    if (BattleStage.battleStage.isBossMap)
                    {
                        Transform dpTra = SevenBehaviourScript.sevenScriptList.Find(x => x.name.Contains("15991001")).transform.FindChild("DP");
                
                        rot.isTargetBoss = true;
                        
                        tar = dpTra.GetChild(Random.Range(0, dpTra.childCount - 1)).gameObject;
                    }

                    // The message is picked in priority order: defence-ignore, instant kill,
                    // magic, heal, physical; with endCri 0.25, about a quarter of hits add "Cri",
                    // so "getDamage" becomes "getDamageCri".
                    string message = string.Empty;
                
                    if (isDefAttState)
                    {
                        message = "getDefAttDamage";
                    }
                    else if(pdieAtt > Random.value)
                    {
                        message = "getDiaDamage";
                    }
                    else
                    {
                        if (actionType == CharActionType.MagicAttack)
                        {
                            message = "getMagicAttDamage";
                        }
                        else if (actionType == CharActionType.heal)
                        {
                            message = "sendHeal";
                        }
                        else
                        {
                            message = "getDamage";
                        }
                    }
                    
                    if (Random.value < endCri)
                    {
                        message += "Cri";
                    }
                    
                    // The projectile delivers the damage message on arrival; on-hit effects below
                    // are rolled now, at fire time.
                    rot.attack(new RangeAttackObject(endAtt, tar, message));
                    if (attackEffectList == null)
                    {
                        attackEffectList = new List<AttackEffect>();
                    }
                    
                    if (tar.GetComponent<CharBattle>() != null)
                    {
                        List<SevenBehaviourScript> sbsList = new List<SevenBehaviourScript>();
                    
                        sbsList.Add(tar.GetComponent<CharBattle>());
                        for (int i = 0; i < attackEffectList.Count; i++)
                        {
                            switch (attackEffectList[i].EffectCode)
                            {
                                case 11 :
                                
                                if (attackEffectList[i].Prate > Random.value)
                                {
                                    BuffManager.My.newBuffAdd(new Buff(attackEffectList[i].Index, sbsList));
                                }
                            
                                break;

                                case 21 :
                                
                                if (attackEffectList[i].Prate > Random.value)
                                {
                                    BuffManager.My.newBuffAdd(new Buff(attackEffectList[i].Index, sbsList));
                                }
                            
                                break;
                            
                                // An instant-kill effect that succeeds or fails ends the whole
                                // hit, so effects after it in the list are never rolled.
                                case 23 :
                                if (attackEffectList[i].Prate > Random.value)
                                {
                                    tar.SendMessage("getDiaDamage", endAtt, SendMessageOptions.DontRequireReceiver);
                                }
                                
                                return;
                            }
                        }
                    }

                    return;
                }
            }

            // KingdomCharacters units use the projectile path only when the fourth character of
            // ObjectName, read as a digit, is above 2; otherwise they fall through to the direct
            // hit below.
            if (SevenChar_pc != null)
            {
                if (actionType == CharActionType.heal && WSupport.ObjectName != string.Empty && SevenChar_pc.charType != KingdomCharacters.Type.Nomal)
                {
                    GameObject targetGo = ((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject);
                
                    GameObject go =  BattleUnitPoolManager.my.Spawn(YMManager.my.prefabDic[WSupport.ObjectName]);
                
                    go.transform.position = targetGo.transform.position;
                
                    go.SendMessage("autoDespawn", 2f);
                
                    ((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject).SendMessage("sendHeal", endAtt, SendMessageOptions.DontRequireReceiver);
                    
                    return;
                }
                else if (WSupport.ObjectName.Length > 7)
                {
                    if (int.Parse(WSupport.ObjectName[3].ToString()) > 2)
                    {
                        GameObject tar = ((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject);
                    
                        GameObject go = BattleUnitPoolManager.my.Spawn(YMManager.my.prefabDic[WSupport.ObjectName]);
                    
                        go.transform.position = SevenChar_pc.rangeObjectStartTra.position;
                    
                        go.transform.localScale = transform.localScale.x * Vector3.one;
                    
                        go.transform.localEulerAngles = transform.localEulerAngles;
                    
                        RangeObjectDespawn rot = go.GetComponent<RangeObjectDespawn>();
                    
                        if (BattleStage.battleStage.isBossMap)
                        {
                            Transform dpTra = SevenBehaviourScript.sevenScriptList.Find(x => x.name.Contains("15991001")).transform.FindChild("DP");
                    
                            rot.isTargetBoss = true;
                            
                            tar = dpTra.GetChild(Random.Range(0, dpTra.childCount - 1)).gameObject;
                        }

                        string message = string.Empty;
                    
                        if (isDefAttState)
                        {
                            message = "getDefAttDamage";
                        }
                        else if (pdieAtt > Random.value)
                        {
                            message = "getDiaDamage";
                        }
                        else
                        {
                            if (actionType == CharActionType.MagicAttack)
                            {
                                message = "getMagicAttDamage";
                            }
                            else if (actionType == CharActionType.heal)
                            {
                                message = "sendHeal";
                            }
                            else
                            {
                                message = "getDamage";
                            }
                        }
                        
                        if (Random.value < endCri)
                        {
                            message += "Cri";
                        }
                        
                        if (rot == null)
                        {
                            return;
                        }
                        
                        rot.attack(new RangeAttackObject(endAtt, tar, message));
                        if (attackEffectList == null)
                        {
                            attackEffectList = new List<AttackEffect>();
                        }
                    
                        if (tar.GetComponent<CharBattle>() != null)
                        {
                            List<SevenBehaviourScript> sbsList = new List<SevenBehaviourScript>();
                    
                            sbsList.Add(tar.GetComponent<CharBattle>());
                            for (int i = 0; i < attackEffectList.Count; i++)
                            {
                                switch (attackEffectList[i].EffectCode)
                                {
                                    case 11 :
                                
                                    if (attackEffectList[i].Prate > Random.value)
                                    {
                                        BuffManager.My.newBuffAdd(new Buff(attackEffectList[i].Index, sbsList));
                                    }
                            
                                    break;

                                    case 21 :
                                
                                    if (attackEffectList[i].Prate > Random.value)
                                    {
                                        BuffManager.My.newBuffAdd(new Buff(attackEffectList[i].Index, sbsList));
                                    }
                            
                                    break;
                            
                                    case 23 :
                                    if (attackEffectList[i].Prate > Random.value)
                                    {
                                            tar.SendMessage("getDiaDamage", endAtt, SendMessageOptions.DontRequireReceiver);
                                    }
                                    
                                    return;
                                }
                            }
                        }

                        return;
                    }
                }
            }

            // Direct hit: the target comes from the machine's Target parameter and must hold a
            // GameObject.
            GameObject endTarget = ((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject);

            int damage = endAtt;

            if (attackEffectList == null)
            {
                attackEffectList = new List<AttackEffect>();
            }
            
            // An on-hit code 14 that succeeds makes this hit skip the target's defence, like the
            // defence-ignore buff.
            bool mStun = false;
            
            if (endTarget.GetComponent<CharBattle>() != null)
            {
                List<SevenBehaviourScript> sbsList = new List<SevenBehaviourScript>();
                    
                sbsList.Add(endTarget.GetComponent<CharBattle>());
                
                for (int i = 0; i < attackEffectList.Count; i++)
                {
                    switch (attackEffectList[i].EffectCode)
                    {
                        case 22 :
                        break;

                        case 11 :
                        if (attackEffectList[i].Prate > Random.value)
                        {
                            BuffManager.My.newBuffAdd(new Buff(attackEffectList[i].Index, sbsList));
                        }
                        break;
                        
                        case 14 :
                        if (attackEffectList[i].Prate > Random.value)
                        {
                            mStun = true;
                        }
                        break;

                        case 21 :
                        if (attackEffectList[i].Prate > Random.value)
                        {
                            BuffManager.My.newBuffAdd(new Buff(attackEffectList[i].Index, sbsList));
                        }
                        break;
                        
                        case 23 :
                        if (attackEffectList[i].Prate > Random.value)
                        {
                            endTarget.SendMessage("getDiaDamage", endAtt, SendMessageOptions.DontRequireReceiver);
                        }
                            
                        return;
                    }
                }

                // CastleWeaponAttack units deal double to castle weapons: endAtt 150 becomes 300.
                if (endTarget.GetComponent<CharBattle>().isCastleWeapon)
                {
                    if (actionType == CharActionType.CastleWeaponAttack)
                    {
                        damage *= 2;
                    }
                }
            }
            // The instant-kill chance from buffs is checked before the damage type.
            if (pdieAtt > Random.value)
            {
                if (Random.value < endCri)
                {
                    endTarget.SendMessage("getDiaDamageCri", damage, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    endTarget.SendMessage("getDiaDamage", damage, SendMessageOptions.DontRequireReceiver);
                }

                return;
            }
            
            if (isDefAttState || mStun)
            {
                if (Random.value < endCri)
                {
                    endTarget.SendMessage("getDefAttDamageCri", damage, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    endTarget.SendMessage("getDefAttDamage", damage, SendMessageOptions.DontRequireReceiver);
                }
            }
            else if (actionType != CharActionType.MagicAttack)
            {
                // Physical hits go to getDamage, which subtracts the target's def; MagicAttack
                // units use getMagicAttDamage, which subtracts mdef.
                if (Random.value < endCri)
                {
                    endTarget.SendMessage("getDamageCri", damage, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    endTarget.SendMessage("getDamage", damage, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                if (Random.value < endCri)
                {
                    endTarget.SendMessage("getMagicAttDamageCri", damage, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    endTarget.SendMessage("getMagicAttDamage", damage, SendMessageOptions.DontRequireReceiver);
                }
            }

            // Splash: attackScale 3 allows up to 2 extra targets, besides the main one, in script
            // list order.
            if (attackScale > 1)
            {
                int atkCount = 1;
                
                for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
                {
                    if (attackScale == atkCount)
                    {
                        break;
                    }
                    
                    if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf.Equals(false))
                    {
                        continue;
                    }
                    
                    if (SevenBehaviourScript.sevenScriptList[i].Equals(endTarget))
                    {
                        continue;
                    }
                    
                    string mtag = SevenBehaviourScript.sevenScriptList[i].tag;
                    
                    if (mtag.Equals(gameObject.tag))
                    {
                        continue;
                    }
                    
                    if (mtag.Equals("My") == false && mtag.Equals("Enumy") == false)
                    {
                        continue;
                    }
                    
                    // Extra targets must be active, on the other side, tagged My or Enumy and
                    // within attRange.
                    if (Vector3.Distance(SevenBehaviourScript.sevenScriptList[i].transform.position, transform.position) > attRange)
                    {
                        continue;
                    }
                    
                    // Each splash target takes a random 10% to 30% of endAtt (endAtt 200 gives 20
                    // to 60) before its own defence.
                    SevenBehaviourScript.sevenScriptList[i].SendMessage("getDamage", (int)(endAtt * Random.Range(0.1f, 0.3f)));
                    
                    atkCount++;
                }
            }
        }
    }
    
    /// <summary>
    /// Applies a skill around skillTargetPos: opposite-side units in range take damage, same-side
    /// units in range are healed, and each buff pair collects its recipients and becomes one Buff.
    /// buffHash holds alternating target codes and effect indexes; a "-1" effect adds no buff.
    /// </summary>
    public void skillSendDamage(GameObject effectGO, int skillRange, SkillDamage damage, SkillDamage heal, params string[] buffHash)
    {
        List<SevenBehaviourScript>[] bList = new List<SevenBehaviourScript>[buffHash.Length / 2];
        
        for (int j = 0; j < bList.Length; j++)
        {
            bList[j] = new List<SevenBehaviourScript>();
        }
        
        for(int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i ++ )
        {
            if (!SevenBehaviourScript.sevenScriptList[i].tag.Equals("My") && 
                    !SevenBehaviourScript.sevenScriptList[i].tag.Equals("Enumy"))
            {
                continue;
            }
            
            // Strict distance test, so with skillRange 3 a unit exactly 3 units away is left out;
            // int.MaxValue covers the whole field.
            if (Vector3.Distance(skillTargetPos, SevenBehaviourScript.sevenScriptList[i].transform.position) < skillRange)
            {
                if (!SevenBehaviourScript.sevenScriptList[i].tag.Equals(tag))
                {
                    if (damage.AbDamage > 0 || damage.Damage > 0)
                    {
                        // Units whose class name is "BossDamageField" take no damage and get no
                        // particle; the crit roll uses the caster's endCri.
                        if (!SevenBehaviourScript.sevenScriptList[i].getClassName().Equals("BossDamageField"))
                        {
                            if (endCri > Random.value)
                            {
                                SevenBehaviourScript.sevenScriptList[i].SendMessage
                                    ("skillGetDamageCri", damage, SendMessageOptions.DontRequireReceiver);
                            }
                            else
                            {
                                SevenBehaviourScript.sevenScriptList[i].SendMessage
                                    ("skillGetDamage", damage, SendMessageOptions.DontRequireReceiver);
                            }
    
                            // A fresh particle copy is parented to each damaged unit.
                            if (effectGO != null)
                            {
                                Transform trans = (Instantiate(effectGO) as GameObject).transform;
                
                                trans.parent = SevenBehaviourScript.sevenScriptList[i].transform;
                
                                trans.position = SevenBehaviourScript.sevenScriptList[i].transform.position;
                
                                trans.localEulerAngles = Vector3.zero;
                
                                trans.localScale = Vector3.one;
                            }
                        }
                    }
                }

                if (SevenBehaviourScript.sevenScriptList[i].tag.Equals(tag))
                {
                    if (heal.AbDamage > 0 || heal.Damage > 0)
                    {
                        // The heal sent is the flat part plus the stat part, AbDamage 50 + Damage
                        // 120 = 170.
                        SevenBehaviourScript.sevenScriptList[i].SendMessage("sendHeal", (int)(heal.AbDamage + heal.Damage), SendMessageOptions.DontRequireReceiver);
                    }
                }
                
                // True for castle weapons; it keeps them out of every buff target code except 8
                // and 9.
                bool isCharHero = false;

                if (SevenBehaviourScript.sevenScriptList[i].getClassName().Equals("CharBattle") 
                    || SevenBehaviourScript.sevenScriptList[i].getClassName().Equals("BossChar"))
                {
                    if ((SevenBehaviourScript.sevenScriptList[i] as CharBattle).isCastleWeapon)
                    {
                        isCharHero = true;
                    }
                }

                for (int j = 0; j < buffHash.Length / 2; j++)
                {
                    switch (buffHash[j * 2])
                    {
                        case "-1" : break;
                    
                        // Code 1 is the caster only, and only if it is itself within range of
                        // skillTargetPos.
                        case "1" : 
                        if (SevenBehaviourScript.sevenScriptList[i].gameObject == gameObject && !isCharHero)
                        {
                            bList[j].Add(SevenBehaviourScript.sevenScriptList[i]);
                        }
                        break;
                    
                        // Codes 2, 4 and 8 pick same-tag units by name prefix ("13", "15" and
                        // "1509"); names need at least that many characters.
                        case "2" :
                        if (SevenBehaviourScript.sevenScriptList[i].name.Remove(2).Equals("13") 
                            && SevenBehaviourScript.sevenScriptList[i].tag.Equals(tag) && !isCharHero)
                        {
                            bList[j].Add(SevenBehaviourScript.sevenScriptList[i]);
                        }
                        break;
                    
                        // Code 3 takes same-key, same-tag units other than the caster.
                        case "3" :
                        if (SevenBehaviourScript.sevenScriptList[i] is CharBattle && (SevenBehaviourScript.sevenScriptList[i] as CharBattle).charUnitKey == charUnitKey && 
                                SevenBehaviourScript.sevenScriptList[i].gameObject != gameObject &&
                                SevenBehaviourScript.sevenScriptList[i].tag.Equals(tag) && !isCharHero)
                        {
                            bList[j].Add(SevenBehaviourScript.sevenScriptList[i]);
                        }
                        break;
                        case "4" :
                        if (SevenBehaviourScript.sevenScriptList[i].name.Remove(2).Equals("15") && SevenBehaviourScript.sevenScriptList[i].tag.Equals(tag) && !isCharHero)
                        {
                            bList[j].Add(SevenBehaviourScript.sevenScriptList[i]);
                        }
                        break;

                        case "5" :
                        if (SevenBehaviourScript.sevenScriptList[i].tag.Equals(tag) && !isCharHero)
                        {
                            bList[j].Add(SevenBehaviourScript.sevenScriptList[i]);
                        }
                        break;

                        // Code 6 adds the caster's current Target once, while that slot is still
                        // empty.
                        case "6" :
                        if (bList[j].Count == 0 && !isCharHero)
                        {
                            (bList[j]).Add(((aiState.GetPrameter("Target") as ObjectParameter).Value as GameObject).GetComponent<SevenBehaviourScript>());
                        }
                        break;

                        // Code 7 takes every opposite-side unit in range; code 9 takes every unit
                        // in range, either side.
                        case "7" :
                        if ((SevenBehaviourScript.sevenScriptList[i]).tag.Equals(tag) == false && !isCharHero)
                        {
                            bList[j].Add(SevenBehaviourScript.sevenScriptList[i] as SevenBehaviourScript);
                        }
                        break;

                        case "8" :
                        if (SevenBehaviourScript.sevenScriptList[i].name.Remove(4).Equals("1509") && SevenBehaviourScript.sevenScriptList[i].tag.Equals(tag))
                        {
                            bList[j].Add(SevenBehaviourScript.sevenScriptList[i]);
                        }
                        break;

                        case "9" :
                        bList[j].Add(SevenBehaviourScript.sevenScriptList[i]);
                        break;
                    }
                }
            }
        }
        
        for (int j = 0; j < bList.Length; j++)
        {
            if (buffHash[j * 2 + 1] != "-1")
            {
                BuffManager.My.newBuffAdd(new Buff(buffHash[j * 2 + 1], bList[j]));    
            }
        }
    }

    /// <summary>
    /// Skill damage ignores the 0.9 factor: Damage 300 minus mdef 120, floored at 0, plus AbDamage
    /// 50 gives 230 before the ±10% variance.
    /// </summary>
    private void skillGetDamage(SkillDamage damage)
    {
        int result = damage.Damage - endMdef;
        
        if (result <= 0)
        {
            result = 0;
        }

        result += damage.AbDamage;
        
        getDamage(result, false);
    }
    
    /// <summary>
    /// Critical skill damage multiplies Damage by 1.5 before mdef: 450 - 120 + 50 = 380, and isCri
    /// doubles the label's random value.
    /// </summary>
    private void skillGetDamageCri(SkillDamage damage)
    {
        int result = (int)(damage.Damage * 1.5f - endMdef);
        
        if (result <= 0)
        {
            result = 0;
        }

        result += damage.AbDamage;
        
        getDamage(result, true);
    }
    
    /// <summary>
    /// Skips defence entirely; the whole damage goes to the final getDamage.
    /// </summary>
    private void getDefAttDamage(int damage)
    {
         getDamage(damage, false);
    }
    
    /// <summary>
    /// 1.5x the damage with no defence, shown without the critical flag.
    /// </summary>
    private void getDefAttDamageCri(int damage)
    {
         getDamage((int)(damage * 1.5f), false);
    }
    
    /// <summary>
    /// Magic damage: 0.9 * damage minus mdef, plus the fixed 10% share. damage 200 and mdef 50 give
    /// 130 + 20 = 150; with mdef 190 the defended part (-10) is at or below 5% (10), so it is
    /// redrawn as 10 to 20 and then 20 is added.
    /// </summary>
    private void getMagicAttDamage(int damage)
    {
        int at = (int)(damage * 0.9f - endMdef);
        
        int defB = (int)(damage * defAtt);

        if (at <= (float)damage * 0.05f)
        {
            at = (int)((float)damage * (Random.value * 0.05f + 0.05f));
        }
                        
        getDamage(at + defB, false);
    }
    
    /// <summary>
    /// Same as getMagicAttDamage, then times 1.5, shown without the critical flag.
    /// </summary>
    private void getMagicAttDamageCri(int damage)
    {
        int at = (int)(damage * 0.9f - endMdef);
        
        int defB = (int)(damage * defAtt);

        if (at <= (float)damage * 0.05f)
        {
            at = (int)((float)damage * (Random.value * 0.05f + 0.05f));
        }
                        
        getDamage((int)((at + defB) * 1.5f), false);
    }
    
    /// <summary>
    /// Physical damage with the same formula as the magic one but against def: damage 100 and def
    /// 30 give 60 + 10 = 70. hpSet and splash hits also arrive here.
    /// </summary>
    private void getDamage(int damage)
    {
        int at = (int)(damage * 0.9f - endDef);
        
        int defB = (int)(damage * defAtt);

        if (at <= (float)damage * 0.05f)
        {
            at = (int)((float)damage * (Random.value * 0.05f + 0.05f));
        }
                        
        getDamage(at + defB, false);
    }
    
    /// <summary>
    /// Same as getDamage(int), then times 1.5: 70 becomes 105, shown without the critical flag.
    /// </summary>
    private void getDamageCri(int damage)
    {
        int at = (int)(damage * 0.9f - endDef);
        
        int defB = (int)(damage * defAtt);

        if (at <= (float)damage * 0.05f)
        {
            at = (int)((float)damage * (Random.value * 0.05f + 0.05f));
        }
                        
        getDamage((int)((at + defB) * 1.5f), false);
    }

    /// <summary>
    /// Both instant-kill handlers ignore the incoming value and send the fixed sentinel 99999999,
    /// which the final getDamage passes through without variance and labels as instant death.
    /// </summary>
    private void getDiaDamage(int damage)
    {
        int at = 99999999;
                        
        getDamage(at, false);
    }

    private void getDiaDamageCri(int damage)
    {
        int at = 99999999;
                        
        getDamage(at, false);
    }
    
    /// <summary>
    /// p is a fraction of max HP: hp 800 and p 0.05 give 40, sent past defence.
    /// </summary>
    private void getEffectDamage(float p)
    {
        getDamage((int)((float)hp * p), false);
    }
    
    /// <summary>
    /// Heals a fraction of max HP: hp 800 and p 0.1 give 80.
    /// </summary>
    private void getEffectHeal(float p)
    {
        sendHeal((int)((float)hp * p));
    }

    /// <summary>
    /// Final damage step: dodge, skill immunity, sounds, ±10% variance, HP update and, at zero HP,
    /// the death sequence and battle-outcome check. The tag check makes the death sequence run only
    /// once, since it changes the tag to "Untagged".
    /// </summary>
    private void getDamage(int damage, bool isCri)
    {
        // Only positive hits can be dodged: endDodge 0.2 misses about 20% of them, and a miss
        // changes nothing else.
        if (damage > 0)
        {
            if (endDodge > Random.value)
            {
                textLabelView("Miss!");
                return;
            }
        }
        
        // During a skill every hit that was not dodged is discarded.
        if (isSkillUesing)
        {
            return;
        }

        float rVal = Random.value;
                
        if (mondefSoundName.Equals("non") == false)
        {
            SoundManager.my.effectSoundDelayPlay(mondefSoundName);   
        }
                
        // Hit sounds fire on about 45% of hits, split evenly among three clips.
        if (rVal > 0.85f)
        {
            SoundManager.my.effectSoundDelayPlay("kiru1");
        }
        else if(rVal > 0.7f)
        {
            SoundManager.my.effectSoundDelayPlay("kiru2");
        }
        else if (rVal > 0.55f)
        {
            SoundManager.my.effectSoundDelayPlay("kiru3");   
        }
        
        float dVal = 0.9f + Random.value * 0.2f;
                
        // Normal hits are scaled by 0.9 to 1.1 and floored at 1, so 100 becomes 90 to 110 and 0
        // becomes 1; the instant-kill sentinel skips this.
        if (damage >= 0 && damage < 99999999)
        {
            damage = (int)(damage * dVal);

            if (damage < 1)
            {
                damage = 1;
            }
        }
                
        curHp -= damage;

        // Own Nomal heroes keep their current HP in HeroHpSet under the digit at name index 3.
        if (SevenChar_pc != null && SevenChar_pc.isEnumy == false && SevenChar_pc.charType == KingdomCharacters.Type.Nomal)
        {
            BattleStage.HeroHpSet[int.Parse(name[3].ToString())] = curHp;
        }
        
        Transform prefab = PoolManager.Pools["PoolManager"].Spawn("Damage01");

        prefab.position = transform.position;
                
        PoolManager.Pools["PoolManager"].Despawn(prefab, 4f);
                
        // Death branch; an already "Untagged" unit is ignored.
        if (curHp <= 0 && !tag.Equals("Untagged"))
        {
            if (isCastleWeapon)
            {
                SoundManager.my.effectSoundPlay("destruction");
            }

            // Clears buffs and recomputes, so stun and other buff state are removed from the dead
            // unit.
            if (buffEffectDic != null)
            {
                buffEffectDic.Clear();   
            }

            if (buffKeyList != null)
            {
                buffKeyList.Clear();
            }
            
            buffEffectUpdate();
        
            Transform buffTra = transform.Find("Buff");
            
            if (buffTra != null)
            {
                for (int i = 0; i < buffTra.childCount; i++)
                {
                    buffTra.GetChild(i).gameObject.SetActive(false);
                }
            }
            
            // Skill icons under SkillInfoIcon1300 are told this unit died, so they can react.
            BattleUI.My.transform.FindChild("SkillInfoIcon1300").BroadcastMessage("skillCharDeath", this, SendMessageOptions.DontRequireReceiver);
                    
            hpBarGo.SendMessage("setHpActive", true);
                    
            iconHp = 0;

            hpBarGo.SendMessage("gageView", 0f);
                    
            // Untagging removes the unit from every My/Enumy query, including battleUnitChack
            // below.
            tag = "Untagged";
                                          
            AIReset();

            if (GetComponent<KingdomCharacters>() != null)
            {
                GetComponent<KingdomCharacters>().animationPlay("Dead01");
            }
            else
            {
                animation.Play(YMManager.my.aniDic["Dead01"]);
            }

            NMAgent.enabled = false;
            
            if (name.Contains("castleweapon"))
            {
                SendMessage("offView");
            }
                    
            // SevenChar units are also removed from their CharUnit, with a flag telling whether
            // they were a normal mob.
            if (CharUnitKey != null && sevenChar != null)
            {
                CharUnit.getCharUnit(CharUnitKey).removeChar(sevenChar.charType == SevenChar.Type.NormalMob, this);
            }
            
            // Damage at or above the sentinel shows a localized text instead of a number; a
            // critical hit doubles the label's random value.
            if (damage < 99999999)
            {
                damageLabelView(damage, dVal * (isCri ? 2 : 1)); 
            }
            else
            {
                textLabelView(LanguageMgr._Instance.getInCodeLanguageString("즉사"));   
            }
            
            // The outcome is checked only when no enemies remain and this death did not come from
            // hpSet.
            if (battleUnitChack() && isHpSetEnd)
            {
                // With timed spawns pending, the next wave starts and this unit despawns after 4
                // s; if any entry has MonGenTime 0 the method returns before that.
                if (BattleStage.battleStage.charUnitTimeGenDataList.Count > 0)
                {
                    if (BattleStage.battleStage.charUnitTimeGenDataList.Find(x => x.MonGenTime == 0) != null)
                    {
                        return;
                    }
                    BattleStage.battleStage.stageNextTimeGen();
                    
                    Invoke("GOdespawn", 4f);
                }
                else
                {
                    
                    if (BattleStage.battleStage.charUnitTimeGenDataList.Find(x => x.MonGenTime == 0) != null)
                    {
                        Invoke("GOdespawn", 4f);
                    }
                    else
                    {           
                        // Last enemy with no timed spawns: time scale ramps linearly from 0.05 to
                        // 2 over 1.3 s through timeSet, then coinView runs.
                        iTween.ValueTo(gameObject, iTween.Hash("time", 1.3f, "from", (float)0.05f, 
                            "to", (float)2f, "easetype", iTween.EaseType.linear, "onupdate", 
                            "timeSet", "oncomplete", "coinView"));
                    }
                }
            }
            else
            {
                // Otherwise the icon is refreshed shortly after and the body despawns after 4 s.
                Invoke("hpSetEnd", 0.1f);
                
                Invoke("GOdespawn", 4f);
            }
        }
        else if (!tag.Equals("Untagged"))
        {
            // Surviving hit: shows the number, reveals the bar and updates icon and bar to curHp /
            // hp.
            damageLabelView(damage, dVal * (isCri ? 2 : 1));
                    
            hpBarGo.SendMessage("setHpActive", true);
                    
            float hpValue = (float)curHp / (float)hp;
                    
            iconHp = hpValue;
                    
            hpBarGo.SendMessage("gageView", hpValue);
        }
    }

    /// <summary>
    /// Updates the icon ratio after a death that came from hpSet.
    /// </summary>
    private void hpSetEnd()
    {
        float hpValue = (float)curHp / (float)hp;
                    
        iconHp = hpValue;
    }
    
    /// <summary>
    /// Plunder maps end the stage after 2 s; other maps first drop the round's coins.
    /// </summary>
    private void coinView()
    {
        if (BattleStage.IsPlunderMap)
        {
            StartCoroutine("plunderMapEnd");
        }
        else
        {
            StartCoroutine("coin_");
        }
    }

    private IEnumerator plunderMapEnd()
    {
        yield return new WaitForSeconds(2f);
        
        BattleUI.My.timerStop();
        
        BattleStage.battleStage.stageEnd();
    }

    private IEnumerator coin_()
    {
        // Coins come from the current round's entry; CurRound is 1-based, so round 1 reads index
        // 0.
        int num = BattleCoin.coinNum = BattleUI.My.roundCoin[BattleUI.My.CurRound - 1];
        
        Transform targetParent = transform.FindChild("Shadow");

        Vector3 targetPos = targetParent != null ? targetParent.position : transform.position;
        
        // Yields one frame before every even i, spreading the spawns over frames.
        for (int i = 0; i < num; i++)
        {
            if (i % 2 == 0)
            {
                yield return null;
            }

            float targetPosX = Random.Range(-1.2f, 1.2f) * 2f;
            
            float targetPosZ = Random.Range(-1.2f, 1.2f) * 2f;

            Transform tempTra;
            // While more than 50 coins remain, one "Gold" stands for 50: num 120 gives Gold at i 0
            // and 50, then 20 single Coins from i 100.
            if (num - i > 50)
            {
                tempTra = PoolManager.Pools["PoolManager"].Spawn("Gold");
                i += 49;
            }
            else
            {
                tempTra = PoolManager.Pools["PoolManager"].Spawn("Coin");
            }

            tempTra.position = targetPos;

            tempTra.localScale = new Vector3(0.9f, 0.9f, 0.45f);

            // Each coin bounces along a path to a random spot up to 2.4 units away in x and z,
            // then "bagGo" runs on the coin.
            iTween.MoveTo(tempTra.gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutBounce, 
                "oncomplete", "bagGo", "time", 4.3f, "path", new Vector3[5]{
                    targetPos, 
                    new Vector3(targetPosX / 2f, 1.5f, targetPosZ / 2f) + targetPos, 
                    new Vector3(targetPosX, 0f, targetPosZ) + targetPos, 
                    new Vector3(targetPosX, 0.2f, targetPosZ) + targetPos, 
                    new Vector3(targetPosX, 0f, targetPosZ) + targetPos
                }));
        }
        
        // The unit despawns 4 s after the last coin is spawned.
        Invoke("GOdespawn", 4f);
    }
    
    /// <summary>
    /// Receives the ValueTo value each frame, so the whole game runs at that time scale.
    /// </summary>
    private void timeSet(float value)
    {
        Time.timeScale = value;
    }

    /// <summary>
    /// Counts active My units and active Enumy or Boss units.
    /// </summary>
    private bool battleUnitChack()
    {
        int mi = 0, ei = 0;

        bool isBoss = false;
        
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.sevenScriptList[i].tag.Equals("My") 
                && SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
            {
                mi++;
            }
            else if (SevenBehaviourScript.sevenScriptList[i].tag.Equals("Enumy") 
                && SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
            {
                ei++;
            }
            else if (SevenBehaviourScript.sevenScriptList[i].tag.Equals("Boss") 
                && SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
            {
                ei++;
            }
        }
        // No enemies left means this side won, and the caller decides what follows.
        if (ei <= 0)
        {
            return true;
        }

        // With no own units left the stage ends here and false is returned; enemies remaining with
        // own units alive also return false.
        if (mi <= 0)
        {
            BattleStage.battleStage.stageEnd();
            
            return false;
        }
        return false;
    }
    
    /// <summary>
    /// Spawns a pooled label that shows the heal amount above the HP bar anchor; when both
    /// components exist the KingdomCharacters position wins.
    /// </summary>
    private void healLabelView(int value)
    {
        GameObject prefab = PoolManager.Pools["PoolManager"].Spawn("DamageLabel").gameObject;

        DamageMessage dm = new DamageMessage();
        if (SevenChar != null)
        {
            dm.TargetPos = sevenChar.barGageTra.position;   
        }

        if (SevenChar_pc != null)
        {
            dm.TargetPos = sevenChar_pc.barGageTra.position;
        }
        dm.Damage = value;
        
        prefab.SendMessage("healMessage", dm);
    }

    private void damageLabelView(int damage, float r)
    {
        GameObject prefab = PoolManager.Pools["PoolManager"].Spawn("DamageLabel").gameObject;

        DamageMessage dm = new DamageMessage();
        
        if (SevenChar != null)
        {
            dm.IsEnumy = sevenChar.isEnumy;
            dm.TargetPos = sevenChar.barGageTra.position;
        }

        if (SevenChar_pc != null)
        {
            dm.IsEnumy = sevenChar_pc.isEnumy;
            dm.TargetPos = sevenChar_pc.barGageTra.position;
        }
        dm.Damage = damage;
        // r is the variance factor from getDamage, doubled for critical hits, passed to the label.
        dm.RandomValue = r;

        prefab.SendMessage("damageMessage", dm);
    }

    /// <summary>
    /// Shows free text such as "Miss!", buff texts or chatter above the unit.
    /// </summary>
    private void textLabelView(string s)
    {
        GameObject prefab = PoolManager.Pools["PoolManager"].Spawn("DamageLabel").gameObject;

        LabelMessage msg = new LabelMessage();
        
        if (SevenChar != null)
        {
            msg.TargetPos = sevenChar.barGageTra.position;
        }

        if (SevenChar_pc != null)
        {
            msg.TargetPos = sevenChar_pc.barGageTra.position;
        }
        msg.Text = s;

        prefab.SendMessage("labelSetMessage", msg);
    }

    /// <summary>
    /// Returns the machine to its default state with isBattle false; does nothing without a
    /// machine.
    /// </summary>
    private void AIReset()
    {
        if (AIState == null)
        {
            return;
        }

        setBattleStartParameter(false);
        
        AIState.behaviour.SetDefaultState();
    }

    /// <summary>
    /// Stops the unit at round end. On plunder maps it always plays Victory01; otherwise only in
    /// the last round, and never for units whose name contains "castleweapon".
    /// </summary>
    private void endChar(bool isNextRound)
    {
        AIReset();
        
        if (NMAgent.enabled)
        {
            NMAgent.Stop();
        }

        if (BattleStage.IsPlunderMap)
        {
            if (SevenChar != null)
            {
                animation.Play(YMManager.my.aniDic["Victory01"]);
            }

            if (SevenChar_pc != null)
            {
                SevenChar_pc.animationPlay("Victory01");
            }

            return;
        }

        if (BattleUI.My.RoundIndexList.Count == BattleUI.My.CurRound && name.Contains("castleweapon") == false)
        {
            if (SevenChar != null)
            {
                animation.Play(YMManager.my.aniDic["Victory01"]);
            }

            if (SevenChar_pc != null)
            {
                SevenChar_pc.animationPlay("Victory01");
            }
        }
    }
    
    /// <summary>
    /// Waits a random 0 to 1 s so units playing the same clip fall out of step.
    /// </summary>
    private IEnumerator randomDelayAniPlay(string aniName)
    {
        yield return new WaitForSeconds(Random.value);
        
        if (SevenChar != null)
        {
            animation.Play(YMManager.my.aniDic[aniName]);
        }

        if (SevenChar_pc != null)
        {
            SevenChar_pc.animationPlay(aniName);
        }
    }

    /// <summary>
    /// Returns the unit to its pool and untags it so it no longer counts in any side query.
    /// </summary>
    private void GOdespawn()
    {
        BattleUnitPoolManager.my.Despawn(gameObject, false);

        tag = "Untagged";
    }

    /// <summary>
    /// Clears and drops the per-battle lists, cancels a pending despawn, stops the agent, resets
    /// the AI and returns the unit to the pool right away.
    /// </summary>
    private void disable()
    {
        if (passiveEffectTargetIndexList != null)
        {
            passiveEffectTargetIndexList.Clear();    
        }
        
        if (passiveEffectList != null)
        {
            passiveEffectList.Clear();    
        }
        
        if (attackEffectList != null)
        {
            attackEffectList.Clear();
        }
        
        if (skillIndexList != null)
        {
            skillIndexList.Clear();
        }
        
        skillIndexList = null;
        
        passiveEffectTargetIndexList = null;
        passiveEffectList = null;
        attackEffectList = null;

        CancelInvoke("GOdespawn");
        
        NMAgent.enabled = false;
        
        AIReset();

        BattleUnitPoolManager.my.Despawn(gameObject, false); 
        
        tag = "Untagged";
    }
    
    /// <summary>
    /// Turns the unit to 90° (My) or 270° (others) around the y axis, runs it off with the move
    /// animation and triggers the end filter.
    /// </summary>
    private void battleEndRun()
    {
        transform.localEulerAngles = Vector3.up * (tag.Equals("My") ? 90 : 270);
        
        if (GetComponent<KingdomCharacters>() != null)
        {
            GetComponent<KingdomCharacters>().animationPlay("Move01");
        }
        else
        {
            animation.Play(YMManager.my.aniDic["Move01"]);
        }

        StartCoroutine("endRun");

        SoundManager.my.effectSoundDelayPlay("endrun");
        
        EndFilter.My.end();
    }
    
    /// <summary>
    /// Moves 8 units per second forward each frame and restarts itself; it runs until the
    /// component's coroutines are stopped.
    /// </summary>
    private IEnumerator endRun()
    {
        yield return null;
        
        transform.localPosition += transform.forward * 8 * Time.deltaTime;
        
        if (GetComponent<KingdomCharacters>() != null)
        {
            GetComponent<KingdomCharacters>().animationPlay("Move01");
        }
        else
        {
            animation.Play(YMManager.my.aniDic["Move01"]);
        }
        
        StartCoroutine("endRun");
    }
    
    private void messageCameraShake(ShakeLevel shakelevel)
    {
        CameraTween _my = CameraTween.My;
        
        if (_my != null)
        {
            _my.shake(gameObject, shakelevel);
        }
    }

    private void messageCameraMove(cameraMoveInfo moveInfo)
    {
        CameraTween _my = CameraTween.My;
        
        if (_my != null)
        {
            _my.move(gameObject, moveInfo);
        }
    }

    /// <summary>
    /// Sets the time scale; the user's game speed multiplier is applied only while curTweenObject
    /// is null.
    /// </summary>
    private void messageSpeedControl(float ff)
    {
        if (SevenChar.curTweenObject == null)
        {
            Time.timeScale = ff * UserData.userInfo.GameSpeed;    
        }
        else
        {
            Time.timeScale = ff;
        }
    }
    
    /// <summary>
    /// Fires the tracked skill projectile from this unit to target; while curFireObject is set, no
    /// new one starts. On arrival fireObjectEnd is called on this unit.
    /// </summary>
    private void rangeSkillObjectFire_Target()
    {
        string fireName = string.Empty;
        
        if (SevenChar_pc != null)
        {
            fireName = BattleSkillIcon.curSkillRangeTargetName;
        }
        
        if (SevenChar != null)
        {
            fireName = AutoXmlParser.Instance.getAttributeFind("activeskill", 
                        "idataindex", curUseSkillIndex, "iimageindex");
        }
        
        // The prefab name comes from the selected skill icon for heroes and from the active skill
        // sheet for SevenChar units; an unknown name fires nothing.
        if (curFireObject == null && YMManager.my.prefabDic.ContainsKey(fireName))
        {
            curFireObject = (Instantiate(YMManager.my.prefabDic[fireName]) as GameObject);
            
            curFireObject.transform.position = transform.position;
            
            // The flight takes the projectile's SkillObjectSupport.Time seconds at constant speed.
            iTween.MoveTo(curFireObject, 
                iTween.Hash("looktarget", target, "position", 
                    target, "time", 
                    curFireObject.GetComponent<SkillObjectSupport>().Time, 
                    "oncomplete", "fireObjectEnd", "oncompletetarget", 
                    gameObject, "easetype", iTween.EaseType.linear));
        }
    }
    
    /// <summary>
    /// Fires an extra projectile that is not tracked, so several can fly at once; the prefab must
    /// exist, and the projectile's own fireSkillObjectEnd runs on arrival.
    /// </summary>
    private void rangeSkillObjectFire_Add()
    {
        string fireName = string.Empty;
        
        if (SevenChar_pc != null)
        {
            fireName = BattleSkillIcon.curSkillRangeTargetName;
        }
        
        if (SevenChar != null)
        {
            fireName = AutoXmlParser.Instance.getAttributeFind("activeskill", 
                        "idataindex", curUseSkillIndex, "iimageindex");
        }

        GameObject go = (Instantiate(YMManager.my.prefabDic[fireName]) as GameObject);
            
        go.transform.position = transform.position;
            
        iTween.MoveTo(go, 
            iTween.Hash("looktarget", target, "position", 
                target, "time", 
                go.GetComponent<SkillObjectSupport>().Time, 
                "oncomplete", "fireSkillObjectEnd", 
                "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Moves the camera with the tracked projectile; does nothing when none is in flight.
    /// </summary>
    private void rangeSkillObjectMoveEvent(cameraMoveInfo moveinfo)
    {
        if (curFireObject != null)
        {
            CameraTween _my = CameraTween.My;
        
            if (_my != null)
            {
                _my.move(curFireObject, moveinfo);
            }
        }
    }
    
    private void messageCameraReset()
    {
        CameraTween _my = CameraTween.My;
        
        if (_my != null)
        {
            _my.reset();
        }
    }

    /// <summary>
    /// Forwards the end of flight to the projectile and clears the slot so the next tracked fire
    /// can start.
    /// </summary>
    private void fireObjectEnd()
    {
        curFireObject.SendMessage("fireSkillObjectEnd");
        
        curFireObject = null;
    }
}
