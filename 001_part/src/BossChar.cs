/*
 * Runs a boss monster in battle. It loads stats and skill settings from XML tables by monster
 * index, keeps buffed copies of its stats, exchanges damage through SendMessage, and queues skills
 * on a timer and on hp loss. monsterParameterSet fills the base stats through setParameters, and
 * for event bosses it starts the skillChack coroutine, which every 0.1 s appends a skill index and
 * a move flag to two parallel lists. skillUseEvent, called from aniPlayIdel, takes the head index
 * and starts the skill coroutine, which removes the matching move flag when the skill ends. While
 * a skill plays, isSkillUesing blocks incoming damage and turns sendDamage into an area hit, and
 * the AI behaviour stays paused. Several methods are started by string name through
 * StartCoroutine, StopCoroutine, Invoke and iTween oncomplete, so renaming them breaks those
 * calls.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using TorroRo;

using System.Collections.Generic;
public class BossChar : SevenBehaviourScript {
    /// <summary>
    /// AiState
    /// </summary>
    StateMachine.StateMachine aiState;
    /// <summary>
    /// SevenChar
    /// </summary>
    SevenChar sevenChar;
    /// <summary>
    /// 몬스터 Hp바
    /// </summary>
    BossGageBar hpBar;
    /// <summary>
    /// 몬스터 아이콘
    /// </summary>
    BattleCharIcon charIcon;
    /// <summary>
    /// Cached weapon component. OnDisable clears it, so it is looked up again when the pooled
    /// object is reused.
    /// </summary>
    WeaponSupport wSupport;

    /// <summary>
    /// For weapon-type characters the component is read from the first child of the first weapon
    /// mount, otherwise from this object. It reads the sevenChar field directly, not the lazy
    /// SevenChar property, so sevenChar must already be assigned before the first access.
    /// </summary>
    WeaponSupport WSupport
    {
        get
        {
            if (wSupport == null)
            {
                if (sevenChar.charType==SevenChar.Type.weapon)
                {
                    wSupport = sevenChar.weaponParent[0].GetChild(0).gameObject.GetComponent<WeaponSupport>();
                }
                else
                {
                    wSupport = this.gameObject.GetComponent<WeaponSupport>();
                }
            }
            return wSupport;
        }

    }
    /// <summary>
    /// characterInfo
    /// </summary>
    Char charInfo;
    /// <summary>
    /// 공격력
    /// </summary>
    int att = 13;
    /// <summary>
    /// 방어력
    /// </summary>
    int def;
    /// <summary>
    /// 마법공격력
    /// </summary>
    int mag;
    /// <summary>
    /// 마법방어력
    /// </summary>
    int mdef;
    /// <summary>
    /// 회피율
    /// </summary>
    float dodge;
    /// <summary>
    /// 크리율
    /// </summary>
    float cri;
    /// <summary>
    /// 상태이상 저항력
    /// </summary>
    float res;
    /// <summary>
    /// 공격속도
    /// </summary>
    float attspeed;
    //버프에 영향을 받은 스텟들
    int endAtt;
    int endDef;
    int endMag;
    int endMdef;
    float endDodge;
    float endCri;
    float endRes;
    float endAttSpeed;
    /// <summary>
    /// 이펙트수정
    /// </summary>
    public GameObject testRangeObject;
    /// <summary>
    /// The single in-flight projectile from rangeSkillObjectFire_Target. While it is non-null no
    /// new one is fired, and rangeSkillObjectMoveEvent points the camera at it until fireObjectEnd
    /// clears it.
    /// </summary>
    GameObject curFireObject;

  /// <summary>
  /// Destination for skill projectiles, set by skillUse.
  /// </summary>
  public  Vector3 target;
    /// <summary>
    /// Set by buffEffectUpdate while a buff with index "14" is active; sendAllDamage then sends
    /// getDefAttDamage instead of getDamage.
    /// </summary>
    bool isDefAttState;
    /// <summary>
    /// 현제체력값
    /// </summary>
    int curHp = 50;
    /// <summary>
    /// 최대 체력값
    /// </summary>
    int hp=50;
    /// <summary>
    /// 유닛 key
    /// </summary>
    string charUnitKey;
    /// <summary>
    /// 캐릭터의 고유의 AI
    /// </summary>
    public StateMachine.StateMachine AiState
    {
        // Unlike AIState below, this getter does no lookup, so it returns null until the setter or
        // AIState has filled aiState.
        get
        {
            return aiState;
        }
        set
        {
            aiState = value;
        }
    
    }
    /// <summary>
    /// Looks up the executing machine on first use and caches it in aiState, which also makes the
    /// public AiState return it from then on.
    /// </summary>
    StateMachine.StateMachine AIState
    {
        get
        {
            if (aiState==null)
            {
                aiState = this.gameObject.GetComponent<StateMachine.StateMachineBehaviour>().executingStateMachine;
            }
            return aiState;
        }
    
    }
    /// <summary>
    /// Lazy lookup of the SevenChar component on this object, cached after the first call.
    /// </summary>
    public  SevenChar SevenChar
    {
        get
        {
            if (sevenChar==null)
            {
                sevenChar = this.gameObject.GetComponent<SevenChar>();
            }
            return sevenChar;
        }
    }
    public  void setCharIcon(BattleCharIcon bci)
    {
        charIcon = bci;
    }
    /// <summary>
    /// Write-only: forwards the value to the icon's hpSet message, and does nothing when no icon
    /// has been set.
    /// </summary>
    public float iconHp
    {
        set
        {
            if (charIcon!=null)
            {
                charIcon.SendMessage("hpSet", value);
            }
          
        }
    
    
    }
    public BossGageBar HpBar
    {
        get
        {
    
          return  hpBar;
        }
        set
        {
            hpBar = value;
        }
    
    }
    public string CharUnitKey
    {
        get
        {
            return charUnitKey;
        }
        set
        {
            charUnitKey = value;
        }
    }
    /// <summary>
    /// Returns the buffed resistance, which buffEffectUpdate keeps at zero or above.
    /// </summary>
    public override float getRes() {
        return endRes;
    }
    /// <summary>
    /// With no argument, rebuilds every end* stat from the base stats and the active buff list and
    /// shows each buff's effect object. With an argument, it only rolls a periodic heal.
    /// </summary>
    public override void buffEffectUpdate(BuffEffect buffeffect=null) {
        // A dead boss only hides its buff effects and keeps its stats unchanged.
        if(curHp<=0)
        {
            Transform Dubuffs = this.transform.FindChild("Buff");
            for (int i = 0; i < Dubuffs.childCount; i++)
            {
                Dubuffs.GetChild(i).gameObject.SetActive(false);
            }
            return;

        }

        if (buffeffect==null)
        {
            bool tempstun = false;
            // The AI target is the opposing side: enemy-side bosses target "My" and the others
            // target "Enumy".
            string tTag = sevenChar.isEnumy ? "My" : "Enumy";
            bool tempisDefAttState = false;
            float tpdieatt = 0;
            // Starting from the base values each time keeps a buff from being applied again on
            // every refresh.
            endAtt = att;
            endDef = def;
            endMag = mag;
            endMdef = mdef;
            endAttSpeed = attspeed;
            endDodge = dodge;
            endCri = cri;
            endRes = res;
            //버프파츠 전부 비활성화, 버프로 수정된 스텟들 버프된 스텟으로 변경
            Transform buffs = this.transform.FindChild("Buff");
            // Hides every buff effect first, so only the buffs still in buffKeyList are shown
            // again below.
            for (int i = 0; i < buffs.childCount; i++)
            {
                buffs.GetChild(i).gameObject.SetActive(false);
            }
            if (buffKeyList.Count > 0)
            {
                for (int i = 0; i < buffKeyList.Count; i++)
                {
                    float buffIncrease = buffEffectDic[buffKeyList[i]].EffectIncrease;
                    textLabelView(buffEffectDic[buffKeyList[i]].EffectText);
                    buffs.FindChild(buffEffectDic[buffKeyList[i]].EffectObjectName).gameObject.SetActive(true);
                    // Stat buffs add base × increase and do not compound. With att 100, two "91"
                    // buffs of 0.5 give 100 + 50 + 50 = 200, and one of −0.3 gives 100 +
                    // (int)(−30) = 70.
                    switch(buffEffectDic[buffKeyList[i]].EffectStateIndex)
                    {
                        case "91":
                            endAtt += (int)(att * buffIncrease);
                            break;
                        case "92":
                            endMag += (int)(mag * buffIncrease);
                            break;
                        case "93":
                            endDef += (int)(def * buffIncrease);
                            break;
                        case "94":
                            endMdef += (int)(mdef * buffIncrease);
                            break;
                        case "95":
                            endAttSpeed += (attspeed * buffIncrease);
                            break;
                        case "96":
                            endDodge += (dodge * buffIncrease);
                            break;
                        case "97":
                            endCri += (cri * buffIncrease);
                            break;
                        case "98":
                            endRes += (res * buffIncrease);
                            break;
                        case "14":
                            tempisDefAttState = true;
                            break;
                        case "23":
                            // Only the last "23" buff in the list counts, because each one
                            // overwrites tpdieatt.
                            tpdieatt = buffEffectDic[buffKeyList[i]].EffectIncreaseRate;
                            break;
                            
                    }
                }
            }
            // Debuffs larger than the base value would turn stats negative, so every end* stat is
            // clamped at 0.
            endAtt = endAtt < 0 ? 0 : endAtt;
            endMag = endMag < 0 ? 0 : endMag;
            endDef = endDef < 0 ? 0 : endDef;
            endMdef = endMdef < 0 ? 0 : endMdef;
            endAttSpeed = endAttSpeed < 0 ? 0 : endAttSpeed;
            endDodge = endDodge < 0 ? 0 : endDodge;
            endCri = endCri < 0 ? 0 : endCri;
            endRes = endRes < 0 ? 0 : endRes;

            if (isStun != tempstun)
            {
                //Stun값 TRUE인 스턴아트가 생기면 AI Behaviour 중지, False상태면 해제
                AiState.behaviour.isPaused = tempstun;
            }
            setTargetTag(tTag);
            // These flags are recomputed on every refresh, so they drop back to false and 0 as
            // soon as no matching buff remains.
            isDefAttState = tempisDefAttState;
            pdieAtt = tpdieatt;
        }
        //버프 데미지 셋팅
        else
        {
            // A "22" buff heals with probability EffectIncreaseRate, by EffectIncrease × max hp.
            // With hp 5000 and 0.05, each successful roll heals 250.
            if(buffeffect.EffectStateIndex.Equals("22") &&(Random.value<buffeffect.EffectIncreaseRate))
            {
                getEffectHeal(buffeffect.EffectIncrease);
            }
        }
    }
    public override void setClassName()
    {
        className = "BossChar";
    }
    
    /// <summary>
    /// strun 상태이상
    /// </summary>
    bool isStun;
    /// <summary>
    /// 대상이 강제놀기 상태일때 플레이어가 가지는 데미지 상태이상(%단위)
    /// </summary>
    float pdieAtt;
    /// <summary>
    /// 공격타입 : 일반 회복 광역
    /// </summary>
   CharActionType actionType;

    /// <summary>
    /// 이펙트 수정
    /// </summary>
    Vector3 skillTargetPos;
    bool isStart;
    bool isSkillUesing;
    string aniAttackName="Attack01";
    int bossPos;
    int bossEnabelPos=2;
    /// <summary>
    /// Moves the boss between the numbered slots under BattlePos/BossPos and switches on the
    /// damage-field child with the same number. Passing 0 turns the current field off and leaves
    /// the boss where it is.
    /// </summary>
    public void bossPosMove(int bossMovePos)
    {
        Transform damageTr = GameObject.Find("BattleMapRoot").transform.FindChild("Mapinfo/BossDamageField");
        // bossPos starts at 0, so on the first move there is no old field to hide.
        if(bossPos>0)
        {
            damageTr.FindChild(bossPos.ToString()).gameObject.SetActive(false);
        }
        
        bossPos = bossMovePos;
        if (bossPos > 0)
        {
            damageTr.FindChild(bossPos.ToString()).gameObject.SetActive(true);
        }
        else
        {
            // The 0 case returns before reparenting; getDamage uses it on death so the corpse
            // stays in place.
            return;
        }
        // The boss is parented to the slot and its local transform is reset, so it takes the
        // slot's position, rotation and scale.
        this.transform.parent = GameObject.Find("BattleMapRoot").transform.FindChild("BattlePos/BossPos/" + bossPos);
        this.transform.localPosition = Vector3.zero;
        this.transform.localEulerAngles = Vector3.zero;
        this.transform.localScale = Vector3.one;
    }
    string passiveindex;
    string timeSkillIndex1;
    string timeSkillIndex2;
    string hpSkillIndex1;
    string hpSkillIndex2;
    /// <summary>
    /// Interval between timed skills in DateTime ticks. lastSkilluseTime is its reference point.
    /// </summary>
    long timeSkilluseTime;
    long lastSkilluseTime;
    int hpskillUseHp;
    /// <summary>
    /// Hp at the last hp-triggered skill. An hp skill is queued once curHp drops more than
    /// hpskillUseHp below it.
    /// </summary>
    int lastSkillUseHp;
    float crazyTime;
    /// <summary>
    /// Earliest tick at which skillUseEvent may start the next queued skill.
    /// </summary>
    long nextSkillCoolTime;
    long listskillCoolTime;
    string moveSkillType;
    /// <summary>
    /// Parallel queues: entry k of skillTypeList says whether skill k relocates the boss. Index
    /// entries are removed when a skill starts, and flag entries when it ends.
    /// </summary>
    List<string> skillIndexList;
    List<bool> skillTypeList;
    /// <summary>
    /// Reads one row of the monster table keyed by monName and applies it. Only event bosses also
    /// load skill settings and start the skill timer.
    /// </summary>
    public void monsterParameterSet(string monName)
    {
        string welcommer = string.Empty;

        // The fifth character picks the table, so monName needs at least five characters. '9'
        // selects event bosses, and every other value falls back to normalmob.
        switch(monName[4])
        {
            case '9':
                welcommer = "eventbossmob";
                passiveindex = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "ipassiveindex");
                timeSkillIndex1 = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "itimeskillindex1");
                timeSkillIndex2 = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "itimeskillindex2");
                // Seconds are converted to DateTime ticks (10,000,000 per second), so a value of
                // "30" becomes 300,000,000 ticks.
                timeSkilluseTime = long.Parse(AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "iskilltimeuse")) * 10000000;
                hpSkillIndex1 = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "ihpskillindex1");
                hpSkillIndex2 = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "ihpskillindex2");
                hpskillUseHp =int.Parse( AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "iskillhpuse"));
                crazyTime =float.Parse( AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "igocrazy"));
                listskillCoolTime = long.Parse(AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "idelaytime"))*10000000;
                moveSkillType =(AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "imovement"));
                
                // StopCoroutine("skillChack") in getDamage can stop this only because it is
                // started by name.
                StartCoroutine("skillChack");
                break;
            case '7':
       
                welcommer = "normalmob";
                break;
            default:
               
                welcommer = "normalmob";
                break;
        }
        // These locals shadow the stat fields; they hold raw strings that setParameters parses
        // into the fields.
        string hp = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "ihp");
        string att = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "iatt");
        string def = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "idef");
        string mdef = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "iskilldef");
        string attSpeed = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "iattspeed");
        string mag = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "imp");
       string dodge = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "pdodge");
        string res = AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "presistance");
        // Critical rate is stored as a percentage string: "15%" becomes 15 / 100 = 0.15.
        endCri = cri = float.Parse(AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "pcritical").Replace("%",""))/100;
        if(AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "itype")=="2")
        {
            actionType = CharActionType.heal;
        }

        // Without a projectile index the attack range stays at "1" and the weapon gets an empty
        // object name.
        string range = "1";
        if (AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "ishootindex") != "-1")
        {
            range= AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "iattdistance");

            
                WSupport.ObjectName=(AutoXmlParser.Instance.getAttributeFind(welcommer, "idataindex", monName, "ishootindex"));
            
            
            
        }
        else
        {
            WSupport.ObjectName=string.Empty;
        }
        // "attrange" comes before "attspeed" here. AIState fills aiState first, so the AiState
        // call under "attspeed" in setParameters has a machine to use.
        setParameters("hp", hp, "def", def, "att", att, "attrange",range, "attspeed", attSpeed, "dodge", dodge, "res", res, "mag", mag, "mdef", mdef);
    }
    
    /// <summary>
    /// 캐릭터 파라미터 셋팅
    /// </summary>
    /// <param name="args"></param>
    public void setParameters(params string[] args)
    {
        // Arguments are name/value pairs, so an odd count is rejected before anything is applied.
        if (args.Length % 2 != 0)
        {
           Debug.LogError("setParameters Error: requires an even number of arguments!");

            return;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            switch (args[i])
            {
                case "Att":
                case "ATT":
                case "att":
                    // Setting the end value with the base value keeps stats correct before the
                    // first buff refresh.
                    endAtt = att = int.Parse(args[i + 1]);
                    break;
                case "def":
                case"Def":
                case "DEF":
                    endDef = def = int.Parse(args[i + 1]);
                    break;
                case "mdef":
                case "mDef":
                case "MDEF":
                    endMdef =mdef = int.Parse(args[i + 1]);
                    break;
                case "hp":
                case "Hp":
                case "HP":
                    // Setting max hp also refills current hp.
                    hp = int.Parse(args[i + 1]);
                    curHp = hp;
                    break;
                case "mag":
                case "Mag":
                case "MAG":
                    endMag = mag = int.Parse(args[i + 1]);
                    break;
                case "Heal":
                case "heal":
                case "HEAL":
                    Debug.Log("heal : "+args[i+1]);
                    break;
                case "dodge":
                case "Dodge":
                case "DODGE":
                    endDodge = dodge = float.Parse(args[i + 1]);
                    break;
                case "res":
                case "Res":
                case "RES":
                    endRes = res = float.Parse(args[i + 1]);
                    break;
                case "attrange":
                case "AttackRange":
                    // Unlike the stat cases, range and attack speed go straight into the AI state
                    // machine parameters.
                    AIState.SetParameter("AttackRange", float.Parse(args[i + 1]));
                    break;
                case "AttSpeed":
                case "attspeed":
                    // Stored as a hundredth of the table value: "150" gives 1.5 for both attspeed
                    // and the AI's attCoolTime.
                    endAttSpeed = attspeed = float.Parse(args[i + 1])*0.01f;
                    AiState.SetParameter("attCoolTime", float.Parse(args[i + 1]) * 0.01f);
                    break;
            }
        }
    }
    public int getMaxHp()
    {
        return hp;
    }
    public int getCurHp()
    {
        return curHp;
    }
    /// <summary>
    /// Sets isStart, so later re-enables in OnEnable also replay the move animation.
    /// </summary>
    void Start()
    {
        base.Start();
        if (animation.GetClip(YMManager.my.aniDic["Move01"]))
        {
            animation.Play(YMManager.my.aniDic["Move01"]);
        }
        isStart = true;
        // Both skill clocks start now, so the first timed skill comes one full interval after
        // Start.
        nextSkillCoolTime=lastSkilluseTime = System.DateTime.Now.Ticks;
       


        // The skill lists are created here, and skillChack adds to them, so Start must have run
        // before skillChack's first check after its 0.1 s wait.
        skillIndexList = new List<string>();
        skillTypeList = new List<bool>();
    }


    /// <summary>
    /// Polls every 0.1 s and queues at most one skill per tick. The timer check wins over the hp
    /// check, and it restarts itself by name until stopped.
    /// </summary>
    IEnumerator skillChack()
    {
        yield return new WaitForSeconds(0.1f);

        // The time check runs first each tick, so the hp skill can only be queued on a tick where
        // no timed skill is due.
        if (System.DateTime.Now.Ticks > lastSkilluseTime + timeSkilluseTime)
        {

            lastSkilluseTime = System.DateTime.Now.Ticks;
            if(Random.value>0.5f)
            {
                skillIndexList.Add(timeSkillIndex1);
            }
            else
            {
                skillIndexList.Add(timeSkillIndex2);
            }
                // Move flags "1" and "3" make timed skills relocate the boss, and "2" and "3" do
                // the same for hp skills.
                skillTypeList.Add(moveSkillType == "1" ||moveSkillType == "3");
         }
        else if (curHp <lastSkillUseHp-hpskillUseHp)
        {
            // The threshold moves down with each use. With 10000 hp and a 2000 step, the first hp
            // skill comes below 8000 hp; if it triggers at 7900, the next comes below 5900.
            lastSkillUseHp = curHp;
            if (Random.value > 0.5f)
            {
                skillIndexList.Add(hpSkillIndex1);
            }
            else
            {
                skillIndexList.Add(hpSkillIndex2);
            }

            skillTypeList.Add(moveSkillType == "2" || moveSkillType == "3");
        }
        StartCoroutine("skillChack");
    }
    /// <summary>
    /// Starts the oldest queued skill once the cooldown has passed and does nothing on an empty
    /// queue. The flag entry stays until the skill coroutine removes it.
    /// </summary>
    void skillUseEvent()
    {
        if (nextSkillCoolTime < System.DateTime.Now.Ticks)
        {
            if (skillIndexList.Count > 0)
            {
                long time=0;
                // An index equal to either timed-skill index plays clip "15", and any other plays
                // clip "16".
                if (skillIndexList[0] == timeSkillIndex1 || skillIndexList[0] == timeSkillIndex2)
                {
                    time = (long)(animation["15"].length * 10000000);
                    skillUse(skillIndexList[0], "15", transform.position);
                }
                else
                {
                    time = (long)(animation["16"].length * 10000000);
                    skillUse(skillIndexList[0], "16", transform.position);
                }
                // The cooldown covers the clip plus the table delay. A 2 s clip and a 5 s delay
                // give now + 70,000,000 ticks.
                nextSkillCoolTime=System.DateTime.Now.Ticks+listskillCoolTime+time;
                skillIndexList.RemoveAt(0);

            }
        }
    }

    /// <summary>
    /// Called each time the pooled boss is re-enabled. It stops leftover coroutines, including
    /// skillChack, and returns the AI to its default, non-battle state.
    /// </summary>
    void OnEnable()
    {
        StopAllCoroutines();
        if (SevenChar != null)
        {
            //생성할때 기본 그림자 위치로 옮겨줌 , 
            SevenChar.shadow.transform.localPosition = Vector3.zero;
        }
        if(AIState!=null)
        {
            setBattleStartParameter(false);
            AIState.behaviour.SetDefaultState();
        }
        // isStart is false on the first enable, where Start plays the move animation instead.
        if (isStart && animation.GetClip(YMManager.my.aniDic["Move01"]))
        {

            animation.Play(YMManager.my.aniDic["Move01"]);

        }
    }
    /// <summary>
    /// hpBar must be assigned through HpBar first. init also resets the hp-skill threshold to full
    /// hp.
    /// </summary>
    public void barSet()
    {
        init();
        hpBar.init(hp);
    }
    void barSpriteSet(bool isEnumy)
    {
        StartCoroutine("setBarSprite", isEnumy);
    }
    /// <summary>
    /// 대기 애니메이션 후 스킬 사용 확인
    /// </summary>
    void aniPlayIdel()
    {
        if (SevenChar.isEnumy)
        {
            animation.Play(YMManager.my.aniDic["Idle02"]);
        }
        else
        {
            animation.Play(YMManager.my.aniDic["Idle01"]);
        }
        // Queued skills are only started from here, so a skill always begins right after an idle
        // animation starts.
        skillUseEvent();
    }
    /// <summary>
    /// Picks one of two attack clips at random and queues Idle01 after it.
    /// </summary>
    void aniAttack()
    {
        if (Random.value > 0.5f)
        {
            aniAttackName = "Attack02";
        }
        else
        {
            aniAttackName = "Attack01";
        }
        animation.Play(YMManager.my.aniDic[aniAttackName]);
        animation.PlayQueued(YMManager.my.aniDic["Idle01"]);
    }
    /// <summary>
    /// Only waits: every 0.1 s it checks whether the boss is within 0.8 units of targetPos, and
    /// then goes idle and starts the battle.
    /// </summary>
    IEnumerator smMove(Vector3 targetPos)
    {
        yield return new WaitForSeconds(0.1f);
        if (Vector3.Distance(transform.position, targetPos) < 0.8f)
        {
            aniPlayIdel();
            BattleStage.battleStage.battleStart();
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
   
    /// <summary>
    /// Clears per-spawn state, including references to the hp bar and icon, so a reused object does
    /// not touch the previous battle's UI or stay stuck in a skill.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine("coin_");
        wSupport = null;
        iTween.Stop(this.gameObject);
        StopAllCoroutines();
        hpBar = null;
        charIcon = null;
        isSkillUesing = false;
    }
    /// <summary>
    /// 캐릭터 삭제시 상태 머신 인덱스 링크 때문에 에러날수 있으니 전부 삭제해줌
    /// </summary>
    void OnDestroy()
    {
        // Drops the state machine and other references before handing the object back to the unit
        // pool with true.
        base.OnDestroy();
        aiState = null;
        sevenChar = null;
        BattleUnitPoolManager.my.Despawn(this.gameObject, true);
        wSupport = null;
        charInfo = null;
    }
    /// <summary>
    /// Only enemy-side bosses are destroyed; others are left alone.
    /// </summary>
    public void endDestoryEnumy()
    {

        if (SevenChar.isEnumy)
        {
            Destroy(this.gameObject);

        }
    }
    /// <summary>
    /// Refills hp and resets the hp-skill reference point to full hp.
    /// </summary>
    void init()
    {
        lastSkillUseHp=curHp = hp;
        
    }
    /// <summary>
    /// 배틀 시작시 및 배틀 종료시 스테이터스를 배틀중 과 배틀대기중으로 변경
    /// </summary>
    /// <param name="isBattle"></param>
    public void setBattleStartParameter(bool isBattle)
    {
        setParameter("isBattle", isBattle);
    }
    /// <summary>
    /// ai에서 참조하는 타겟이 무었인지 셋팅해줌
    /// </summary>
    /// <param name="s"></param>
    public   void setTargetTag(string s)
    {

        AIState.SetParameter("TargetTag", s);
    }
    /// <summary>
    /// 일반 몬스터의 파라미터를 오브젝트의 ai에 셋팅해줌
    /// </summary>
    /// <param name="key"></param>
    /// <param name="v"></param>
    public void setParameter(string key, object v)
    {
        AIState.SetParameter(key, v);
    }

    /// <summary>
    /// Plays the skill clip under a dark screen and waits for its length. A relocating skill then
    /// moves the boss to the other slot, moves the camera and plays the appear clip before the AI
    /// resumes.
    /// </summary>
    IEnumerator skill(string aniIndex)
    {
        BattleStage.battleStage.setBackScreen();
        animation.Play(aniIndex);
        yield return new WaitForSeconds(animation.GetClip(aniIndex).length);
        // skillTypeList[0] belongs to this skill, because skillUseEvent already removed its index
        // entry but the flag stays until the end of this coroutine.
        if(skillTypeList[0])
        {
            //1은왼편 2는오른편
            yield return new WaitForSeconds(0.1f);
            // Only two slots are used: a boss in slot "1" moves to 2, and from anywhere else it
            // moves to 1.
            if(this.transform.parent.name=="1")
            {
                bossPosMove(2);
                BattleStage.battleStage.cameraPosIndex = 2;
            }
            else
            {
                bossPosMove(1);
                BattleStage.battleStage.cameraPosIndex = 1;
            }
            BattleStage.battleStage.cameraMove();
            //재배치
            animation.Play(YMManager.my.aniDic["Appear01"]);
            animation.PlayQueued(YMManager.my.aniDic["Idle01"]);
            yield return new WaitForSeconds(animation[YMManager.my.aniDic["Appear01"]].length);

            CameraTween ctscript = CameraTween.My;
            if (ctscript != null)
            {
                ctscript.resetBack();
            }
        }
        else
        {
            animation.Play(YMManager.my.aniDic["Idle01"]);
        }
        // Clearing the flag and unpausing here is what ends the damage immunity set in skillUse.
        skillTypeList.RemoveAt(0);
        aiState.behaviour.isPaused = false;
        isSkillUesing = false;
    }
    /// <summary>
    /// Heals and clamps at max hp: with hp 1000, curHp 900 and value 250, curHp becomes 1000.
    /// </summary>
    public void sendHeal(int value)
    {
        healLabelView(value);
        curHp += value;
        if (curHp > hp)
        {
            curHp = hp;
        }
        hpBar.curHpSet(curHp);
    }
    /// <summary>
    /// During a skill the hit goes to everything near the skill target at once; otherwise each "My"
    /// unit is hit over several frames.
    /// </summary>
    public void sendDamage()
    {
        if (isSkillUesing)
        {
            Debug.Log("A");
            skillSendDamage();
            return;
            
        }
        StartCoroutine("sendAllDamage");
        //유닛들에게 메시지로 유닛들의 currHp를 수정해줌
    }
    /// <summary>
    /// Sends endAtt to every object tagged "My", spreading the work by yielding a frame at the "My"
    /// entries whose list index is a multiple of 8, index 0 included.
    /// </summary>
    IEnumerator sendAllDamage()
    {
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.sevenScriptList[i].tag == "My")
            {
                //DefAtt state
                if(isDefAttState)
                {
                    SevenBehaviourScript.sevenScriptList[i].SendMessage("getDefAttDamage", endAtt, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    SevenBehaviourScript.sevenScriptList[i].SendMessage("getDamage", endAtt, SendMessageOptions.DontRequireReceiver);
                }
                if (i % 8 == 0)
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Sends skillGetDamage with 100000 to every scripted object within 5 units of skillTargetPos
    /// whose tag differs from the boss's own tag. skillUseEvent passes the boss's position, so this
    /// covers the area around the boss.
    /// </summary>
    public void skillSendDamage()
    {

        Debug.Log(skillTargetPos);
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {

            if (Vector3.Distance(skillTargetPos, SevenBehaviourScript.sevenScriptList[i].transform.position) < 5 && !SevenBehaviourScript.sevenScriptList[i].tag.Equals(this.tag))
            {
                SevenBehaviourScript.sevenScriptList[i].SendMessage("skillGetDamage", 100000, SendMessageOptions.DontRequireReceiver);
            }

        }
    }

    #region 데미지 수신
    public void skillGetDamage(int damage)
    {
        if (tag.Equals("Untagged"))
        {
            return;
        }
    }
    /// <summary>
    /// The DefAtt variants skip defense: the plain one passes the damage through, and the critical
    /// one doubles it.
    /// </summary>
    void getDefAttDamage(int damage)
    {
        getDamage(damage, false);
    }
    void getDefAttDamageCri(int damage)
    {
        getDamage(damage * 2, false);
    }
    /// <summary>
    /// Defense is subtracted and the result floored at 0: 120 against endDef 50 gives 70, and 40
    /// gives 0.
    /// </summary>
    void getDamage(int damage)
    {
        int resultDamage = damage - endDef;
        if (resultDamage <= 0)
        {
            resultDamage = 0;
        }
        getDamage(resultDamage, false);
    }
    /// <summary>
    /// The critical hit doubles the damage before defense: 120 against 50 gives 190.
    /// </summary>
    void getDamageCri(int damage)
    {
        int resultDamage = damage * 2 - endDef;
        if (resultDamage <= 0)
        {
            resultDamage = 0;
        }
        getDamage(resultDamage, true);
    }
    void getDiaDamage(int damage)
    {
        int resultDamage = damage - endDef;
        if (resultDamage <= 0)
        {
            resultDamage = 0;
        }
        getDamage(resultDamage, false);
    }
    /// <summary>
    /// Uses the same formula as getDamageCri but passes isCri as false.
    /// </summary>
    void getDiaDamageCri(int damage)
    {
        int resultDamage = damage * 2 - endDef;
        if (resultDamage <= 0)
        {
            resultDamage = 0;
        }
        getDamage(resultDamage, false);
    }
    /// <summary>
    /// Effect damage is a fraction of max hp and ignores defense: p 0.1 on 5000 hp deals 500.
    /// </summary>
    void getEffectDamage(float p)
    {
        getDamage((int)(hp * p), false);
    }
    void getEffectHeal(float p)
    {
        sendHeal((int)(hp * p));
    }
    /// <summary>
    /// 최종 데미지 적용, 체력이 0이하가 되면 사망 처리
    /// </summary>
    void getDamage(int damage, bool isCri)
    {
        // A dead boss ignores further hits, and during a skill the boss takes no damage.
        if (curHp <= 0)
        {
            return;
        }
        if (isSkillUesing)
        {
            return;
        }
        // One roll picks a hit sound: above 0.85, 0.7 or 0.55 plays one of three clips, so each
        // has a 15% chance and 55% of hits are silent.
        float soundValue = Random.value;
        if (soundValue > 0.85f)
        {
            SoundManager.my.effectSoundDelayPlay("kiru1");
        }
        else if (soundValue > 0.7f)
        {
            SoundManager.my.effectSoundDelayPlay("kiru2");
        }
        else if (soundValue > 0.55f)
        {
            SoundManager.my.effectSoundDelayPlay("kiru3");
        }
        // Adds jitter of −2 to +2, because (int)(roll × 1,000,000) % 5 is 0 to 4, minus 2. A
        // 70-point hit lands between 68 and 72.
        damage -= (int)(Random.value * 1000000) % 5 - 2;
        curHp -= damage;
        damageLabelView(damage);
        hpBar.curHpSet(curHp);
        // The "Untagged" check makes the death steps run once, since the tag is changed inside.
        if (curHp <= 0 && !tag.Equals("Untagged"))
        {
            // Slot 0 hides the damage field without moving the corpse.
            bossPosMove(0);
            StopCoroutine("skillChack");
            tag = "Untagged";
            AIReset();
            animation.Play(YMManager.my.aniDic["Dead01"]);
            // In raids the ground texture is hidden on death; messageCameraReset shows it again.
            if (Raid_Mgr._Instance.Raid)
            {
                GameObject.Find("BattleMapRoot").transform.FindChild("MapTexture/Gound").gameObject.SetActive(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Starts a skill aimed at vv. It swaps the projectile prefab when the skill's image index has
    /// one and otherwise keeps the previous prefab, then pauses the AI, marks the skill as running,
    /// turns toward vv and shows the skill description.
    /// </summary>
    public void skillUse(string skillindex, string aniIndex, Vector3 vv)
    {

        target = vv;
        //skillobject변경
        if (YMManager.my.prefabDic.ContainsKey(AutoXmlParser.Instance.getAttributeFind("activeskill", "idataindex", skillindex, "iimageindex")))
        {
            testRangeObject = YMManager.my.prefabDic[AutoXmlParser.Instance.getAttributeFind("activeskill", "idataindex", skillindex, "iimageindex")];
        }
        aiState.behaviour.isPaused = true;
        isSkillUesing = true;
        iTween.LookTo(this.gameObject, iTween.Hash("looktarget", vv, "time", 0.3f));

        skillTargetPos = vv;
        StartCoroutine("skill", aniIndex);

        string skilldesc = AutoXmlParser.Instance.getXmlAttributeIndexItem("activeskill", LanguageMgr._Instance.getSheetLanguageString("sdiscription"), AutoXmlParser.Instance.sheetAttributeFind("activeskill", "idataindex", skillindex));
        PublicUILabelView.publicLabelView(skilldesc, UICamera.currentCamera, new Vector2(0.5f, 0.75f), new Vector2(0.5f, 0.85f), 3f);
    }
    /// <summary>
    /// Fires at most one tracked projectile. It looks up the prefab under its name with "(Clone)"
    /// removed, so an instance stored in testRangeObject also resolves.
    /// </summary>
    void rangeSkillObjectFire_Target()
    {
        if (curFireObject == null && testRangeObject != null)
        {


            curFireObject = (GameObject)Instantiate(YMManager.my.prefabDic[testRangeObject.name.Replace("(Clone)", "")]);
            curFireObject.transform.position = transform.position;
            // The flight time comes from the prefab's SkillObjectSupport, and fireObjectEnd on
            // this boss runs on arrival.
            iTween.MoveTo(curFireObject, iTween.Hash("looktarget", target, "position", target, "time", curFireObject.GetComponent<SkillObjectSupport>().Time, "oncomplete", "fireObjectEnd", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.linear));
        }
    }
    /// <summary>
    /// The prefab comes from BattleSkillIcon's current range target, and these projectiles are not
    /// tracked. With no oncompletetarget, iTween sends fireSkillObjectEnd to the projectile itself.
    /// </summary>
    void rangeSkillObjectFire_Add()
    {
        GameObject tempObject = (GameObject)Instantiate(YMManager.my.prefabDic[BattleSkillIcon.curSkillRangeTargetName]);
        tempObject.transform.position = this.transform.position;
        iTween.MoveTo(tempObject, iTween.Hash("looktarget", this.target, "position", this.target, "time", tempObject.GetComponent<SkillObjectSupport>().Time, "oncomplete", "fireSkillObjectEnd", "easetype", iTween.EaseType.linear));

    }

    /// <summary>
    /// Points the camera at the tracked projectile, and does nothing when none is in flight.
    /// </summary>
    void rangeSkillObjectMoveEvent(cameraMoveInfo moveinfo)
    {
        if (curFireObject != null)
        {
            CameraTween ctscript = CameraTween.My;
            if (ctscript != null)
            {
                ctscript.move(curFireObject, moveinfo);
            }

        }

    }

    /// <summary>
    /// Restores the raid ground hidden on death before resetting the camera.
    /// </summary>
    void messageCameraReset()
    {
        if (Raid_Mgr._Instance.Raid)
        {
            GameObject.Find("BattleMapRoot").transform.FindChild("MapTexture/Gound").gameObject.SetActive(true);
        }
        CameraTween ctscript = CameraTween.My;
        if (ctscript != null)
        {
            ctscript.reset();
        }
    }
    public void blackScreen()
    {
        BattleStage.battleStage.setBackScreen();
    }
    /// <summary>
    /// Tells the projectile it has arrived and frees the slot so rangeSkillObjectFire_Target can
    /// fire again.
    /// </summary>
    void fireObjectEnd()
    {
        curFireObject.SendMessage("fireSkillObjectEnd");
        curFireObject = null;
    }

    /// <summary>
    /// Despawns the boss and ends the stage after the given delay in seconds.
    /// </summary>
    public void bossDieMessage(float time)
    {
        Invoke("bossDie", time);
    }
    void bossDie()
    {
        GOdespawn();
        BattleStage.battleStage.stageEnd();

    }

    #region 캐릭터 라벨
    /// <summary>
    /// 타임스팬 조정
    /// </summary>
    /// <param name="value"></param>
    void timeSet(float value)
    {
        // Time.timeScale is global, so this changes the speed of the whole game and not only this
        // boss.
        Time.timeScale = value;
    }
    /// <summary>
    /// 몬스터 회복수치보기
    /// </summary>
    /// <param name="value"></param>
    void healLabelView(int value)
    {
        // Each label is a pooled "DamageLabel" configured by message; heal labels carry no side
        // flag.
        GameObject temp = (GameObject)PoolManager.Pools["PoolManager"].Spawn("DamageLabel").gameObject;
        DamageMessage dmload = new DamageMessage();
        dmload.TargetPos = SevenChar.barGageTra.position;
        dmload.Damage = value;
        temp.SendMessage("healMessage", dmload);
    }
    /// <summary>
    /// 몬스터 대미지 뷰
    /// </summary>
    /// <param name="damage"></param>
    void damageLabelView(int damage)
    {
        GameObject temp = (GameObject)PoolManager.Pools["PoolManager"].Spawn("DamageLabel").gameObject;
        DamageMessage dmload = new DamageMessage();
        // Damage labels also carry the side flag, which heal and text labels do not set.
        dmload.IsEnumy = SevenChar.isEnumy;
        dmload.TargetPos = SevenChar.barGageTra.position;
        dmload.Damage = damage;
        temp.SendMessage("damageMessage", dmload);
    }
    void textLabelView(string st)
    {
        GameObject temp = (GameObject)PoolManager.Pools["PoolManager"].Spawn("DamageLabel").gameObject;
        LabelMessage dmload = new LabelMessage();
        dmload.TargetPos = SevenChar.barGageTra.position;
        dmload.Text = st;
        temp.SendMessage("labelSetMessage", dmload);
    }
    #endregion

    #region 캐릭터 상태
    /// <summary>
    /// 캐릭터를 처음 상태로 되돌림
    /// </summary>
    void AIReset()
    {
        // Sets isBattle false and puts the behaviour back to its default state.
        setBattleStartParameter(false);
        AIState.behaviour.SetDefaultState();
    }
    /// <summary>
    /// 캐릭터 턴종료시 모션 및 상태 다음라운드를 위한 초기화
    /// </summary>
    void endChar(bool isNextRound)
    {
        AIReset();
        // The victory clip starts after a random delay of up to 1 s.
        StartCoroutine("randomDelayAniPlay", "Victory01");
        if (isNextRound)
        {
            // 다음 애니메이션 예약
            animation.PlayQueued(YMManager.my.aniDic["Move01"]);
            // With time 0 the turn is instant: 270° for enemy-side bosses and 90° otherwise.
            iTween.RotateUpdate(this.gameObject, iTween.Hash("rotation", new Vector3(0, (sevenChar.isEnumy ? 270 : 90), 0), "time", 0,"islocal",true));
        }
       
    }
    /// <summary>
    /// 애니메이션에 딜레이를 줘서 비동기화 시켜줌
    /// </summary>
    /// <param name="aniName"></param>
    /// <returns></returns>
    IEnumerator randomDelayAniPlay(string aniName)
    {
        yield return new WaitForSeconds(Random.value);
        animation.Play(YMManager.my.aniDic[aniName]);
    }
    /// <summary>
    /// 캐릭터 비활성화
    /// </summary>
    void GOdespawn()
    {
        BattleUnitPoolManager.my.Despawn(this.gameObject,false);
        //tag 리셋 리셋안해주면 체력바가 작동함
        tag = "Untagged";
    }
    /// <summary>
    /// 캐릭터를 초기화 시킨상태로 강제 비활성화시킴
    /// </summary>
    void disable()
    {
        // Cancels a pending invoked GOdespawn so the object is not despawned a second time after
        // being reused.
        CancelInvoke("GOdespawn");
        AIReset();
        
        BattleUnitPoolManager.my.Despawn(this.gameObject,false);
        tag = "Untagged";

    }
    #endregion

    #region 무한 달리기
    /// <summary>
    /// Faces the boss along its side's direction and starts the endless forward run.
    /// </summary>
    void battleEndRun()
    {
        transform.localEulerAngles = Vector3.up * (sevenChar.isEnumy ? 270 : 90);
        animation.Play(YMManager.my.aniDic["Move01"]);
        StartCoroutine("endRun");
    }
    /// <summary>
    /// Moves 0.05 units per frame and restarts itself by name every frame until the object is
    /// disabled or its coroutines are stopped.
    /// </summary>
    IEnumerator endRun()
    {
        yield return null;
        transform.localPosition += transform.forward * 0.05f;
        animation.Play(YMManager.my.aniDic["Move01"]);
        StartCoroutine("endRun");
    }
    #endregion

    #region 카메라메시지
    void messageCameraShake(ShakeLevel shakelevel)
    {
        CameraTween ctscript = CameraTween.My;
        if (ctscript != null)
        {
            ctscript.shake(this.gameObject, shakelevel);
        }

    }
    void messageCameraMove(cameraMoveInfo moveInfo)
    {
        CameraTween ctscript = CameraTween.My;
        if (ctscript != null)
        {
            ctscript.move(this.gameObject, moveInfo);
        }
    }
    /// <summary>
    /// The requested speed is scaled by the user's game speed: ff 0.5 with GameSpeed 2 gives a
    /// timeScale of 1.
    /// </summary>
    void messageSpeedControl(float ff)
    {
        Time.timeScale = ff* UserData.userInfo.GameSpeed;
    }
    #endregion
}
