using System.Linq;
using TorroRo;
using UnityEngine;

// 아트 프리팹 대신: YM/Prefab 아래 유닛, 무기, 애니메이션 묶음을 이름으로 만들고 인스펙터 연결을 채운다.
// 풀 프리팹 PublicLabel(안내 문구), Coin/Gold(전투 코인), unitHpGage/petHpGage(유닛 체력 게이지), DamageLabel(대미지 숫자). 이름: 13 영웅, 14 무기, 15 몬스터/부하 (1599 레이드 보스), 167 발사체, 169 성 무기; 열 자리는 유닛 이름 + 무기 종류의 애니메이션 묶음.
public static partial class Program
{
    static void RegisterPrefabs()
    {
        Resources.RegisterPrefab("YM/Prefab/", BuildPrefab);
        Resources.RegisterPrefab("PublicLabel", go => Part(go.transform, "Label").gameObject.AddComponent<UILabel>() && go.AddComponent<PublicUILabel>());
        foreach (string coin in new[] { "Coin", "Gold" })
        {
            Resources.RegisterPrefab(coin, go => Shadow(go.transform) && go.AddComponent<BattleCoin>());
        }
        foreach (string gage in new[] { "unitHpGage", "petHpGage" })
        {
            Resources.RegisterPrefab(gage, go => Part(go.transform, "Gage").gameObject.AddComponent<UISprite>() && go.AddComponent<UnitHpGage>());
        }
        Resources.RegisterPrefab("DamageLabel", go => Part(go.transform, "Label").gameObject.AddComponent<UILabel>() && go.AddComponent<DamageLabel>());
    }

    // 인스펙터에서 연결하던 [SerializeField] 필드
    static void Inspect(Component c, string field, object value)
    {
        c.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(c, value);
    }

    // 코드가 클립의 이벤트로만 닿는 메서드: 아트의 클립(1초) 대신 그 이벤트를 time초에 보내는 클립
    static void Clip(GameObject go, string name, string function, float time, float parameter = 0f)
    {
        AnimationClip clip = go.animation.GetClip(name);
        clip.AddEvent(new AnimationEvent { functionName = function, time = time, floatParameter = parameter });
        go.animation.AddClip(clip, name);
    }

    static Transform Part(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent;
        return t;
    }

    static GameObject Shadow(Transform unit)
    {
        GameObject shadow = Part(unit, "Shadow").gameObject;
        shadow.AddComponent<MeshRenderer>();
        return shadow;
    }

    // 방어 덱의 아이콘: 자식 버튼이 눌리면 function을 보낸다 (건설, 타워 이동/삭제는 DefenceIcon, 영웅 아이콘은 코드가 대상을 정한다)
    static bool Icon(GameObject go, string child, string function)
    {
        GameObject button = Part(go.transform, child).gameObject;
        button.AddComponent<UISprite>();
        button.AddComponent<BoxCollider>();
        UIButtonMessage message = button.AddComponent<UIButtonMessage>();
        message.target = go;
        message.functionName = function;
        return true;
    }

    static bool BuildPrefab(GameObject go)
    {
        Transform t = go.transform;
        switch (go.name)
        {
            case "BuildIcon": return Icon(go, "Button", "PopupButtonTouch") && go.AddComponent<DefenceIcon>();
            case "MoveIcon": return Icon(go, "Button", "MoveButtonTouch") && go.AddComponent<DefenceIcon>();
            case "DeleteIcon": return Icon(go, "Button", "DeleteButtonTouch") && go.AddComponent<DefenceIcon>();
            case "MoveHeroIcon": return Icon(go, "Sprite", "HeroMoveIconTouch");
            case "DeleteHeroIcon": return Icon(go, "Sprite", "HeroDeleteIconTouch");
        }
        if (!long.TryParse(go.name, out _))
        {
            return false;
        }
        if (go.name.Length != 8)
        {
            go.AddComponent<Animation>();
            return true;
        }
        switch (go.name.Substring(0, 2))
        {
            case "13":
                go.AddComponent<Animation>();
                KingdomCharacters pc = go.AddComponent<KingdomCharacters>();
                pc.animationgroup = Part(t, "Group");
                GameObject body = Part(pc.animationgroup, "Body").gameObject;
                body.AddComponent<Animation>();
                body.AddComponent<CAnimationCallBack>().root = pc;
                // 스킬 동작(activeskill iactionindex, iactionindex1)의 이벤트: 발사체(iimageindex)를 새로 쏘고, 그것이 닿을 때 스킬의 효과
                foreach (string skill in AutoXmlParser.Instance.getSheetAttributeList("activeskill", "iactionindex1").Union(
                    AutoXmlParser.Instance.getSheetAttributeList("activeskill", "iactionindex")).Where(a => a != "-1"))
                {
                    Clip(body, skill, "rangeSkillObjectFireAdd", 0.2f);
                    Clip(body, skill, "skillEffect", 0.5f);
                }
                pc.weaponParent = new[] { Part(t, "Weapon R"), Part(t, "Weapon L") };
                pc.shadow = Shadow(t);
                pc.barGageTra = pc.damageFontPos = pc.rangeObjectStartTra = Part(t, "Bar");
                // 영지, 팝업, 튜토리얼 코드는 같은 영웅 프리팹의 SevenChar(Character)로 무기를 들리고 자리를 잡는다
                SevenChar hero = go.AddComponent<SevenChar>();
                hero.weaponParent = pc.weaponParent;
                hero.shadow = pc.shadow;
                hero.barGageTra = hero.damageFontPos = hero.rangeObjectStartTra = pc.barGageTra;
                go.AddComponent<CharBattle>();
                break;
            case "14":
                go.AddComponent<WeaponSupport>().Type = (WeaponType)(go.name[3] - '1');
                break;
            case "16" when go.name[2] == '7':
                go.AddComponent<RangeObjectDespawn>();
                break;
            case "16" when go.name[2] == '6':
                // 스킬 발사체: time초에 목표에 닿아(스킬 동작의 skillEffect와 같은 때) 제 동작을 한다
                go.AddComponent<Animation>();
                SkillObjectSupport skillObject = go.AddComponent<SkillObjectSupport>();
                skillObject.Time = 0.3f;
                skillObject.AniName = go.name;
                break;
            default:
                SevenChar mob = go.AddComponent<SevenChar>();
                mob.charType = go.name.StartsWith("16") ? SevenChar.Type.weapon : go.name.StartsWith("1599") ? SevenChar.Type.Boss : SevenChar.Type.Monster;
                mob.weaponParent = new[] { Part(t, "Weapon") };
                mob.shadow = Shadow(t);
                mob.barGageTra = mob.damageFontPos = mob.rangeObjectStartTra = Part(t, "Bar");
                go.AddComponent<Animation>();
                go.AddComponent<WeaponSupport>().Type = WeaponType.Monster_99;
                if (mob.charType == SevenChar.Type.weapon)
                {
                    // 쏘는 성 무기(ishootindex)는 도는 포대(rotTra)가 있어 CastleWeapon.setRot이 AI를 돌린다; 방벽은 서 있기만 한다
                    CastleWeapon weapon = go.AddComponent<CastleWeapon>();
                    if (AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "iimageindex", go.name, "ishootindex") != "-1")
                    {
                        Inspect(weapon, "rotTra", Part(t, "Rot"));
                    }
                }
                if (mob.charType == SevenChar.Type.Boss)
                {
                    // 레이드 보스: 원거리 공격이 노리는 부위(DP 아래, BossDamagePoint가 본체에 넘긴다)
                    Transform dp = Part(t, "DP");
                    Part(dp, "1").gameObject.AddComponent<BossDamagePoint>();
                    Part(dp, "2").gameObject.AddComponent<BossDamagePoint>();
                    go.AddComponent<StateMachine.StateMachineBehaviour>();
                    go.AddComponent<BossChar>();
                    // 쓰러지는 동작(Dead01)이 끝나면 그 이벤트가 bossDieMessage로 보스를 치우고 라운드를 끝낸다
                    Clip(go, "Dead01", "bossDieMessage", 1f, 1f);
                    // 공격 동작이 끝나면 대기 동작과 스킬 확인(aniPlayIdel); 스킬 동작(15 시간, 16 체력)의 타격은 sendDamage
                    Clip(go, "Attack01", "aniPlayIdel", 1f);
                    Clip(go, "Attack02", "aniPlayIdel", 1f);
                    Clip(go, "15", "sendDamage", 0.5f);
                    Clip(go, "16", "sendDamage", 0.5f);
                    break;
                }
                go.AddComponent<CharBattle>();
                break;
        }
        return true;
    }
}
