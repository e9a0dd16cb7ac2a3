// Stand-in for the game's server: each route the game calls, answered in the JSON shape its caller parses
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Server
    {
        static readonly string[] kinds = { "arms", "armor", "accessary", "follower" };   // 9902~9905xxxx
        static readonly string[] rewardRes = { null, null, null, null, "diamond", "gold", "honor", "plunderTicket", "potion" };   // RewardType 순서
        static readonly int[] presentCount = { 1, 1, 1, 1, 10, 1000, 100, 1, 1 };   // 이벤트 상자가 주는 수 (RewardType 순서)

        static readonly List<KeyValuePair<string, Func<Req, object>>> routes = new Dictionary<string, Func<Req, object>>
        {
            // 사용자, 튜토리얼, 대형, 환전
            { "user/info/nickname/", r => NickName(r) },
            { "user/info/", r => Info(r.u) },
            { "user/tutorial/update/", r => Done(() => { if (!r.u.tutorials.Contains(r.I("index"))) r.u.tutorials.Add(r.I("index")); }) },
            { "user/intro/selection/reward/", r => new { reward1 = Give(r.u, Any("follower", 1, 2)).Json(), reward2 = Give(r.u, Any(r.I("select") % 2 == 0 ? "arms" : "armor", 1, 2)).Json() } },
            { "user/battle/pos/", r => Done(() => { for (int i = 0; i < 9; i++) r.u.battlePosition[i] = r.I("pos" + (i + 1), -1); }) },
            { "user/battle/pos/strengthen/", r => PositionUp(r) },
            { "user/charge/gold", r => Exchange(r, "gold") },
            { "user/charge/honor", r => Exchange(r, "honor") },
            { "user/buyInv/item/", r => Pay(r.u, "diamond", Num(At("default", 0, "iequipmentinvencost"), 5)) ? Done(() => r.u.itemInvBuyCount++) : No(1031, "다이아가 부족합니다") },
            { "user/buyInv/follower/", r => Pay(r.u, "diamond", Num(At("default", 0, "ifollowerinvencost"), 5)) ? Done(() => r.u.followerInvBuyCount++) : No(1031, "다이아가 부족합니다") },
            // 영웅
            { "user/hero/", r => r.u.heroes.Select(HeroJson).ToList() },
            { "user/hero/charge/activePower/", r => HeroAt(r, "h_seq") != null && Pay(r.u, "potion", 1) ? Done(() => { HeroAt(r, "h_seq").actingPower = MaxAp(HeroAt(r, "h_seq")); HeroAt(r, "h_seq").chargeTime = null; }) : No(1040, "브로콜리 포션이 부족합니다") },
            { "user/hero/represent/", r => HeroAt(r, "h_idx") == null ? No(1000, "부적절한 인수입니다.") : Done(() => r.u.selectedHero = r.I("h_idx")) },
            { "user/hero/editHero/status/", r => Status(r) },
            { "user/hero/stat/initialize/", r => HeroAt(r, "h_idx") == null ? No(1000, "부적절한 인수입니다.") : Done(() => { r.u.res["statePoint"] += HeroAt(r, "h_idx").stat.Sum(); HeroAt(r, "h_idx").stat = new int[4]; }) },
            { "user/hero/skill/", r => Learn(r) },
            { "user/hero/skill/equip/", r => Skill(r, r.I("s_idx")) },
            { "user/hero/skill/equipOff/", r => Skill(r, -1) },
            // 아이템과 추종자
            { "user/item/", r => Kind(r.I("index")) == null ? No(1000, "부적절한 인수입니다.") : Give(r.u, r.I("index")).Json() },
            { "user/follower/", r => Kind(r.I("index")) == null ? No(1000, "부적절한 인수입니다.") : Give(r.u, r.I("index")).Json() },
            { "user/item/list/", r => r.u.pieces.Values.Where(p => !IsFollower(p)).Select(p => p.Json()).ToList() },
            { "user/follower/list/", r => r.u.pieces.Values.Where(IsFollower).Select(p => p.Json()).ToList() },
            { "user/item/equip/", r => Wear(r, true) },
            { "user/item/equipOff/", r => Wear(r, false) },
            { "user/follower/equip/", r => Wear(r, true) },
            { "user/follower/equipOff/", r => Wear(r, false) },
            { "user/item/rm/", r => Drop(r.u, r.arg) },
            { "user/follower/rm/", r => Drop(r.u, r.arg) },
            { "user/item/sellItem/", r => Sell(r) },
            { "user/item/combine", r => Combine(r, "i_key", "gold") },
            { "user/follower/combine", r => Combine(r, "f_key", "honor") },
            { "user/item/strengthen", r => Strengthen(r, "i_key", "gold") },
            { "user/follower/strengthen", r => Strengthen(r, "f_key", "honor") },
            { "user/follower/altar/gacha/", r => Altar(r) },
            { "user/item/smithy/gacha/", r => Smith(r) },
            // 왕국과 전투
            { "user/kingdom/", r => Kingdoms(r.u) },
            { "user/kingdom/stage/start/", r => Battle(r, "kingdomstagesetup", "istageindex", "stageRoundRate") },
            { "user/kingdom/mission/start/", r => Battle(r, "missionstagesetup", "imissionindex", "missionRoundRate") },
            { "user/kingdom/stage/clear/", r => StageClear(r) },
            { "user/kingdom/mission/clear/", r => MissionReward(r) },
            // 영지와 건물
            { "user/territory/levelUp/", r => TerritoryUp(r.u) },
            { "user/territory/levelUp/confirm/", r => r.u.territoryUpgradeTime == null ? No(1110, "진행 중인 건축이 없습니다.") : Now() - r.u.territoryUpgradeTime < 60000L * TerritoryCell(r.u.territoryLevel + 1, "iupgrademinute", 0) ? No(1111, "건축이 아직 끝나지 않았습니다.") : LevelTo(r.u, r.u.territoryLevel + 1) },
            { "user/territory/quickBuild/", r => r.u.territoryUpgradeTime == null ? No(1110, "진행 중인 건축이 없습니다.") : !Pay(r.u, "diamond", TerritoryCell(r.u.territoryLevel + 1, "iquickbuild", 10)) ? No(1112, "빠른 건축에 필요한 다이아가 부족합니다.") : LevelTo(r.u, r.u.territoryLevel + 1) },
            { "user/territory/levelUp/test/", r => { LevelTo(r.u, r.I("level")); return new { level = r.u.territoryLevel }; } },
            { "user/field/levelUp/", r => Build(r.u, "fieldLevel", "fieldbuild", 99011000, "ifieldlvlimit") },
            { "user/castleGate/levelUp/", r => Build(r.u, "castleGateLevel", "castlegatebuild", 99012300, "icastlegatelvlimit") },
            { "user/rampart/levelUp/", r => Build(r.u, "rampartLevel", "rampartbuild", 99012500, "irampartlvlimit") },
            { "user/mine/levelup/", r => Build(r.u, "mineLevel", "minebuild", 99012000, "iminelvlimit") },
            // 광산
            { "user/mine/", r => r.u.mines.Select((m, i) => new { sequence = i, storageLevel = m.storageLevel, gatherTime = m.gatherTime, equipFollowerList = m.followers, equipFollowerIndexs = m.followers.Select(k => r.u.pieces.ContainsKey(k) ? r.u.pieces[k].index : -1).ToArray() }).ToList() },
            // 첫 광산에는 기본 일꾼: 시트의 광부(itype 4) 추종자 하나가 1라인 첫 자리에 선다
            { "user/mine/follower/default/", r => Done(() => { if (r.u.mines.Count == 0) r.u.mines.Add(new Mine { gatherTime = Now(), followers = new[] { Give(r.u, Num(Cell("follower", "itype", 4, "idataindex"), 99050004)).key, "", "", "", "" } }); }) },
            { "user/mine/follower/equip/", r => MineWear(r, r.arg) },
            { "user/mine/follower/equipOff/", r => MineWear(r, string.Empty) },
            { "user/mine/addLine/", r => r.u.mines.Count >= Num(Cell("minebuild", "idataindex", 99012000 + r.u.lv["mineLevel"], "imineex"), r.u.lv["mineLevel"]) ? No(1061, "광산 레벨이 부족합니다.") : !Pay(r.u, "gold", Num(Cell("minebuild", "ilevel", r.u.mines.Count + 1, "ilinegolduse"), 1000 * (r.u.mines.Count + 1))) ? No(1063, "광산 라인 확장에 필요한 골드가 부족합니다.") : Done(() => r.u.mines.Add(new Mine { gatherTime = Now() })) },
            { "user/mine/storage/gather/", r => Gather(r) },
            { "user/mine/storage/levelup/", r => Line(r) != null && Pay(r.u, "gold", Num(Cell("minebuild", "ilevel", Line(r).storageLevel + 1, "isgolduseup"), 500 * Line(r).storageLevel)) ? Done(() => Line(r).storageLevel++) : No(1062, "저장고 확장에 필요한 골드가 부족합니다.") },
            // 방어와 약탈
            { "user/defence/plunderState/", r => new { inProgressSufferPlunder = Now() < r.u.sufferUntil } },
            { "user/defence/castleGate/repair/", r => Repair(r.u) },
            { "user/defence/deck/", r => Deck(r) },
            { "user/defence/buyItem/", r => BuyTower(r) },
            { "user/plunder/match/", r => Match(r.u, false) },
            { "user/plunder/match/re-search/", r => Match(r.u, true) },
            { "user/plunder/start/", r => PlunderStart(r) },
            { "user/plunder/result/", r => PlunderResult(r) },
            { "user/plunder/defence/reward/", r => DefenceReward(r) },
            { "user/plunder/log/", r => r.u.logs.Select(l => new { idx = l.idx, p_key = l.key, nickname = l.nickname, gold = l.gold, deposit = l.deposit, representHero = l.representHero,
                plundererHeros = l.heroes, receiveReward = l.success && !l.rewarded ? 1 : 0, isSuccess = l.success, regDate = l.regDate }).ToList() },
            // 우편, 업적, 상점
            { "user/mail/", r => r.u.mails.Select(m => new { m_key = m.key, subject = m.subject, receiveType = m.type, receiveIndex = m.index, receiveCount = m.count, regDate = m.regDate }).ToList() },
            { "user/mail/receive/", r => Receive(r) },
            { "user/achievement/reward/", r => Achievement(r) },
            { "user/shop/limitedItem/", r => Limited(r) },
            { "user/shop/presentGacha/", r => r.u.presents.Contains(r.I("index")) ? No(1524, "이미 획득한 선물입니다.") : Present(r.u, r.I("index")) },
            { "user/shop/goods/charge/", r => No(1000, "결제를 확인할 수 없습니다.") },
        }.OrderByDescending(kv => kv.Key.Length).ToList();

        // 약탈 상대가 있도록 컴퓨터가 맡는 수비 사용자 하나 (가입한 사용자로 치지 않는다)
        static void AddGuard()
        {
            User npc = Join(null, null);
            Last = null;
            npc.nickname = "Guard";
            npc.fameRatings = 100;
            for (int i = 0; i < 4; i++)
                npc.deck[i] = 1;
            // 산 성 무기가 놓인 덱처럼: 045 마법탑(버프), 046 투석기(너프)
            npc.deck[44] = 99090003;
            npc.deck[45] = 99090002;
        }

        static object Done(Action a)
        {
            a();
            return "1";
        }

        static bool Pay(User u, int gold, int honor)
        {
            if (u.res["gold"] < gold || u.res["honor"] < honor)
                return false;
            u.res["gold"] -= gold;
            u.res["honor"] -= honor;
            return true;
        }

        static object Info(User u)
        {
            Dictionary<string, object> d = new Dictionary<string, object>
            {
                { "nickname", u.nickname }, { "territoryLevel", u.territoryLevel }, { "territoryUpgradeTime", u.territoryUpgradeTime },
                { "isReview", false }, { "castleGateHp", u.castleGateHp }, { "selectedHero", u.selectedHero }, { "accumulatedAmount", 0 },
                { "battlePosition", u.battlePosition }, { "battlePositionLevel", u.battlePositionLevel }, { "defencePosision", u.deck },
                { "fameRatings", u.fameRatings }, { "plunderCount", u.plunderCount }, { "tutorialInfos", u.tutorials },
                { "achievementRewardsHistory", u.achievements }, { "limitedItemHistory", u.limited }, { "presentGachaHistory", u.presents },
                { "obtainMedal", u.stageClears.Keys.Select(s => Num(Cell("kingdomstagesetup", "istageindex", s, "imedalindex"), -1)).Where(m => m > 0).Distinct().ToArray() }, { "itemInvBuyCount", u.itemInvBuyCount }, { "followerInvBuyCount", u.followerInvBuyCount }
            };
            foreach (KeyValuePair<string, int> kv in u.res.Concat(u.lv))
                d[kv.Key] = kv.Value;
            return d;
        }

        static object NickName(Req r)
        {
            string name = r.f.GetValueOrDefault("nickname", string.Empty);
            if (name.Length == 0 || users.Exists(x => x != r.u && x.nickname == name))
                return No(1010, "이미 사용중인 닉네임입니다.");
            r.u.nickname = name;
            return "1";
        }

        static object PositionUp(Req r)
        {
            int pos = r.I("position", -1);
            if (pos < 0 || pos > 8)
                return No(1000, "부적절한 인수입니다.");
            int level = r.u.battlePositionLevel[pos];
            if (!Pay(r.u, Num(At("battleposition", level, "igold"), 1000 * level), Num(At("battleposition", level, "ihonor"), 100 * level)))
                return No(1020, "대형을 강화하는데 필요한 자원이 부족합니다");
            r.u.battlePositionLevel[pos]++;
            return "1";
        }

        static object Exchange(Req r, string res)
        {
            if (!Pay(r.u, "diamond", r.I("price")))
                return No(1030, "거래에 필요한 재화가 부족합니다.");
            r.u.res[res] += r.I("goods");
            return "1";
        }

        // 영웅
        static Hero HeroAt(Req r, string name)
        {
            int i = r.I(name, -1);
            return i >= 0 && i < r.u.heroes.Count ? r.u.heroes[i] : null;
        }

        static int MaxAp(Hero h)
        {
            return Num(Cell(At("abilitybasestate", h.index, "isheetname") ?? string.Empty, "ilevel", h.level, "iactingpower"), 10);
        }

        // 행동력은 5분마다 하나씩 찬다
        static object HeroJson(Hero h)
        {
            while (h.chargeTime != null && (h.actingPower >= MaxAp(h) || Now() - h.chargeTime >= 300000))
            {
                if (h.actingPower >= MaxAp(h))
                    h.chargeTime = null;
                else
                {
                    h.actingPower++;
                    h.chargeTime += 300000;
                }
            }
            return new
            {
                index = h.index, level = h.level, exp = h.exp, actingPower = h.actingPower, actingPowerChargeTime = h.chargeTime,
                equipSkill = h.skills, equipItemInfo = h.items, equipFollowerInfo = h.followers, addedStat = h.stat, retentionSkillList = h.learned
            };
        }

        // 로지가 보내는 것은 이번에 더한 포인트
        static object Status(Req r)
        {
            Hero h = HeroAt(r, "h_seq");
            int[] stat = { r.I("st_str"), r.I("st_con"), r.I("st_cha"), r.I("st_int") };
            if (h == null || stat.Any(x => x < 0) || !Pay(r.u, "statePoint", stat.Sum()))
                return No(1041, "스탯 포인트가 부족합니다.");
            h.stat = h.stat.Zip(stat, (a, b) => a + b).ToArray();
            return new { addedStat = h.stat };
        }

        static object Learn(Req r)
        {
            Hero h = HeroAt(r, "h_idx");
            int skill = r.I("s_idx");
            string tree = h == null ? null : At("abilitybasestate", h.index, "isheetname").Replace("user", "").Replace("ability", "skilltree").Replace("elskill", "eliskill");
            if (h == null || h.learned.Contains(skill) || !Pay(r.u, "skillPoint", Num(Cell(tree, "iskillindex", skill, "iskillpointconsume"), 1)))
                return No(1043, "스킬 포인트가 부족합니다.");
            h.learned.Add(skill);
            return "1";
        }

        static object Skill(Req r, int skill)
        {
            Hero h = HeroAt(r, "h_idx");
            int slot = r.I("eq_idx", -1);
            if (h == null || slot < 0 || slot >= h.skills.Length)
                return No(1000, "부적절한 인수입니다.");
            h.skills[slot] = skill;
            return "1";
        }

        static List<Hero> Team(User u)
        {
            return u.battlePosition.Where(i => i >= 0 && i < u.heroes.Count).Select(i => u.heroes[i]).ToList();
        }

        // 아이템과 추종자
        static string Kind(int index)
        {
            int k = index / 10000 - 9902;
            return k >= 0 && k < kinds.Length ? kinds[k] : null;
        }

        static string KeyCol(string sheet)
        {
            return sheet == "follower" ? "idataindex" : "iitemdataindex";
        }

        static bool IsFollower(Piece p)
        {
            return Kind(p.index) == "follower";
        }

        // 시트에서 등급이 min~max 인 것 하나 (없으면 0). 시트가 없으면 끝자리가 등급인 번호
        static int Pick(string sheet, int min, int max)
        {
            List<Dictionary<string, string>> rows = Rows(sheet);
            if (rows.Count == 0)
                return (9902 + Array.IndexOf(kinds, sheet)) * 10000 + Math.Min(min, 9);
            List<string> found = rows.Where(x => Num(x.GetValueOrDefault("iclass"), 1) >= min && Num(x.GetValueOrDefault("iclass"), 1) <= max)
                .Select(x => x.GetValueOrDefault(KeyCol(sheet))).ToList();
            return found.Count == 0 ? 0 : Num(found[rnd.Next(found.Count)], 0);
        }

        static int Any(string sheet, int min, int max)
        {
            int index = Pick(sheet, min, max);
            return index != 0 ? index : Pick(sheet, 0, 99);
        }

        static Piece Give(User u, int index)
        {
            string sheet = Kind(index);
            Piece p = new Piece { key = (sheet == "follower" ? "follower:" : "item:") + ++serial, index = index };
            p.grade = Num(Cell(sheet ?? string.Empty, KeyCol(sheet), index, "iclass"), Math.Max(1, index % 10));
            p.maxStrengthen = Num(Cell(sheet ?? string.Empty, KeyCol(sheet), index, "imax"), 5);
            u.pieces[p.key] = p;
            return p;
        }

        static string[] Slots(Hero h, Piece p)
        {
            return IsFollower(p) ? h.followers : h.items;
        }

        static void Equip(User u, Hero h, int slot, Piece p)
        {
            string[] slots = Slots(h, p);
            Piece old = u.pieces.GetValueOrDefault(slots[slot]);
            if (old != null)
                old.hero = -1;
            slots[slot] = p.key;
            p.hero = h.index;
        }

        static void Unequip(User u, Piece p)
        {
            foreach (string[] slots in u.heroes.Select(h => Slots(h, p)).Concat(u.mines.Select(m => m.followers)))
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i] == p.key)
                        slots[i] = string.Empty;
                }
            }
            p.hero = -1;
        }

        static object Wear(Req r, bool on)
        {
            Piece p = r.u.pieces.GetValueOrDefault(r.arg);
            Hero h = HeroAt(r, "h_idx");
            int slot = r.I("eq_idx", -1);
            if (p == null || h == null || slot < 0 || slot > 4)
                return No(1000, "부적절한 인수입니다.");
            Unequip(r.u, p);
            if (on)
                Equip(r.u, h, slot, p);
            return "1";
        }

        static object Drop(User u, string key)
        {
            Piece p = u.pieces.GetValueOrDefault(key ?? string.Empty);
            if (p == null)
                return No(1501, "키 값에 대한 대상이 없습니다.");
            Unequip(u, p);
            u.pieces.Remove(key);
            return "1";
        }

        static object Sell(Req r)
        {
            Piece p = r.u.pieces.GetValueOrDefault(r.arg);
            if (p == null || IsFollower(p))
                return No(1501, "키 값에 대한 대상이 없습니다.");
            Drop(r.u, p.key);
            r.u.res["gold"] += Num(Cell("price", "iclass", p.grade, "i" + Kind(p.index)), 100 * p.grade);
            return "1";
        }

        static object Combine(Req r, string key, string res)
        {
            Piece a = r.u.pieces.GetValueOrDefault(r.f.GetValueOrDefault(key + "A", string.Empty));
            Piece b = r.u.pieces.GetValueOrDefault(r.f.GetValueOrDefault(key + "B", string.Empty));
            if (a == null || b == null || a == b)
                return No(1000, "부적절한 인수입니다.");
            int grade = Math.Max(a.grade, b.grade);
            int index = Pick(Kind(a.index), grade + 1, grade + 1);
            if (index == 0 || !Pay(r.u, res, MixCost(a, b)))
                return No(1103, "합성에 필요한 재화가 충분하지 않거나 합성 한계등급을 초과하는 요청입니다.");
            Drop(r.u, a.key);
            Drop(r.u, b.key);
            return Give(r.u, index).Json();
        }

        // 합성·강화 비용: 화면이 보여 주는 것과 같은 *strengthen 시트의 두 등급 합 행
        static int MixCost(Piece a, Piece b)
        {
            string kind = Kind(a.index), col = kind == "follower" ? "imixcost" : kind == "armor" ? "iarmororcost" : "iarmscost";
            return Num(Cell(kind == "follower" || kind == "armor" ? kind + "strengthen" : "armsstrengthen", "imixclass", a.grade + b.grade, col), 100 * Math.Max(a.grade, b.grade));
        }

        // 등급이 높은 쪽이 강화되고 다른 쪽은 재료로 사라진다
        static object Strengthen(Req r, string key, string res)
        {
            Piece a = r.u.pieces.GetValueOrDefault(r.f.GetValueOrDefault(key + "A", string.Empty));
            Piece b = r.u.pieces.GetValueOrDefault(r.f.GetValueOrDefault(key + "B", string.Empty));
            if (a == null || b == null || a == b)
                return No(1000, "부적절한 인수입니다.");
            Piece main = b.grade > a.grade ? b : a;
            if (main.strengthen >= main.maxStrengthen || !Pay(r.u, res, MixCost(a, b)))
                return No(1103, "더이상 강화할 수 없거나 강화에 필요한 재화가 충분하지 않습니다.");
            Drop(r.u, (main == a ? b : a).key);
            main.strengthen++;
            main.rate = Math.Round(main.rate + 0.05, 2);
            Dictionary<string, object> json = main.Json();
            json["strengthenHistory"] = new[] { 1 };
            return json;
        }

        static object Altar(Req r)
        {
            int a = r.I("a_type"), m = r.I("m_type"), n = m == 2 ? 5 : 1;
            string summoner = Cell("territory", "idataindex", 99010000 + r.u.territoryLevel, a == 1 ? "ifollower1" : "ifollower2") ?? string.Empty;
            int cost = Num(Cell("followergacha", "idataindex", summoner, (a == 1 ? "iarmscost" : "iarmscash") + m), a == 1 ? 300 * n : 10 * n);
            return Draw(r.u, a == 1 ? "honor" : "diamond", cost, "follower", a == 1, n);
        }

        static object Smith(Req r)
        {
            int s = r.I("s_type"), m = r.I("m_type"), n = m % 10 == 2 ? 5 : 1;
            string smith = Cell("territory", "idataindex", 99010000 + r.u.territoryLevel, s == 1 ? "ismith1" : "ismith2") ?? string.Empty;
            string col = (s == 1 ? (m > 10 ? "iarmorcost" : "iarmscost") : (m > 10 ? "iarmorash" : "iarmscash")) + m % 10;
            int cost = Num(Cell("smithgacha", "inpcdataindex", smith, col), s == 1 ? 1000 * n : 10 * n);
            return Draw(r.u, s == 1 ? "gold" : "diamond", cost, m > 10 ? "armor" : "arms", s == 1, n);
        }

        static object Draw(User u, string res, int cost, string sheet, bool normal, int n)
        {
            if (!Pay(u, res, cost))
                return No(1120, "가챠에 필요한 비용이 충분하지 않습니다.");
            return Enumerable.Range(0, n).Select(i => Give(u, normal ? Any(sheet, 1, 2) : Any(sheet, 3, 99)).Json()).ToList();
        }

        // 왕국: 영지마다 istagemin~istagemax 의 스테이지, 앞 영지를 다 깨야 다음 영지가 열린다
        static object Kingdoms(User u)
        {
            List<object> list = new List<object>();
            bool open = true;
            for (int k = 0; open && (k == 0 || k < Rows("kingdominfo").Count); k++)
            {
                List<object> dominions = new List<object>();
                for (int d = 0; open && d < 7 && (k + d == 0 || At("territoryinfo", k * 7 + d, "iterritoryindex") != null); d++)
                {
                    int row = k * 7 + d, min = Num(At("territoryinfo", row, "istagemin"), 1), max = Num(At("territoryinfo", row, "istagemax"), min);
                    int missionMin = Num(At("missionlist", d, "istagemin"), 0), missionMax = Num(At("missionlist", d, "istagemax"), -1);
                    List<int> stages = Enumerable.Range(min, Math.Max(1, max - min + 1)).ToList();
                    int cleared = stages.Count(s => u.stageClears.ContainsKey(s));
                    dominions.Add(new
                    {
                        dominionIndex = Num(At("territoryinfo", row, "iterritoryindex"), 12011001 + 1000 * k + d),
                        kingdomProgressStage = cleared + 1,
                        kingdomStageList = stages.Select(s => new { stageIndex = s, stageClearCount = u.stageClears.GetValueOrDefault(s), stageClearTime = u.stageTimes.GetValueOrDefault(s) }).ToList(),
                        missionStageList = Enumerable.Range(missionMin, Math.Max(0, missionMax - missionMin + 1))
                            .Select(m => new { missionIndex = m, missionClearCount = u.stageClears.GetValueOrDefault(m), missionClearTime = u.stageTimes.GetValueOrDefault(m), missionClear = u.missionRewards.Contains(m) ? 2 : 0 }).ToList()
                    });
                    open = cleared == stages.Count;
                }
                if (dominions.Count > 0)
                    list.Add(new { kingdomIndex = Num(At("kingdominfo", k, "ikingdomindex"), 12010001 + k), dominionList = dominions });
            }
            return list;
        }

        static object Battle(Req r, string sheet, string keyCol, string rateName)
        {
            List<Hero> team = Team(r.u);
            int stage = r.I("s_idx");
            if (team.Exists(h => h.actingPower <= 0))
                return No(1050, "행동력이 0인 캐릭터는 전투에 참여할수 없습니다");
            if (!Pay(r.u, Num(Cell(sheet, keyCol, stage, "iconsumgold"), 0), Num(Cell(sheet, keyCol, stage, "iconsumhonor"), 0)))
                return No(1051, "전투에 필요한 골드 또는 명예가 부족합니다.");
            foreach (Hero h in team)
            {
                h.actingPower--;
                if (h.chargeTime == null)
                    h.chargeTime = Now();
            }
            return new Dictionary<string, object> { { rateName, new[] { 10, 20, 30, 40, 50 } } };
        }

        // 스테이지(미션) 승리 기록: BattleResult.openVictory 가 읽는 모양으로 답한다. 미션(m_idx)도 s_idx 로 센다
        static object StageClear(Req r)
        {
            User u = r.u;
            int stage = r.I("s_idx"), time = r.I("time");
            bool mission = r.f.ContainsKey("m_idx");
            string sheet = mission ? "missionstagesetup" : "kingdomstagesetup", key = mission ? "imissionindex" : "istageindex";
            if (!u.stageClears.ContainsKey(stage) && Cell("herodefault", "istage", stage, "istage") != null)
                AddHero(u);   // 영웅 스테이지(herodefault)를 처음 깨면 영웅이 하나 온다
            u.stageClears[stage] = u.stageClears.GetValueOrDefault(stage) + 1;
            if (time > 0 && (u.stageTimes.GetValueOrDefault(stage) == 0 || time < u.stageTimes[stage]))
                u.stageTimes[stage] = time;
            // 이긴 라운드 하나에 경험치 100
            int exp = 100 * new[] { "icamproundsetup1", "icamproundsetup2", "icamproundsetup3", "icamproundsetup4", "icamproundsetup5", "isiegewarfare" }.Count(c => Num(Cell(sheet, key, stage, c), -1) > 0);
            List<Hero> team = Team(u);
            int statPoint = 0, skillPoint = 0;
            foreach (Hero h in team)
            {
                h.exp += exp;
                // 로지가 읽는 능력치 시트의 itotalexp 를 넘으면 레벨업: 스탯 포인트는 istatelimit 가 는 만큼, 스킬 포인트 하나
                string ability = At("abilitybasestate", h.index, "isheetname") ?? string.Empty;
                while (h.exp >= Num(Cell(ability, "ilevel", h.level, "itotalexp"), int.MaxValue) && Cell(ability, "ilevel", h.level + 1, "ilevel") != null)
                {
                    statPoint += Num(Cell(ability, "ilevel", h.level + 1, "istatelimit"), 0) - Num(Cell(ability, "ilevel", h.level, "istatelimit"), 0);
                    skillPoint++;
                    h.level++;
                }
            }
            u.res["statePoint"] += statPoint;
            u.res["skillPoint"] += skillPoint;
            u.res["gold"] += 100;
            u.res["honor"] += 10;
            Piece p = Give(u, Any("arms", 1, 2));
            return new { gold = 100, honor = 10, statPoint = statPoint, skillPoint = skillPoint, herosExp = team.Select(h => new { heroIndex = h.index, obtainExp = exp }).ToList(), rewardIndex = p.index, rewardKey = p.key };
        }

        static object MissionReward(Req r)
        {
            int mission = r.I("s_idx");
            if (r.u.missionRewards.Contains(mission))
                return No(1052, "이미 받은 보상입니다.");
            if (r.u.stageClears.GetValueOrDefault(mission) < Num(Cell("missionstagesetup", "imissionindex", mission, "ipostcondition"), 0))
                return No(1053, "미션을 아직 완료하지 못했습니다.");
            r.u.missionRewards.Add(mission);
            int index = new[] { "ifollower2", "iweapon2", "parmor2", "passistequip2" }.Select(c => Num(Cell("missionstagesetup", "imissionindex", mission, c), -1)).FirstOrDefault(i => Kind(i) != null);
            Piece p = Give(r.u, index != 0 ? index : Any("arms", 1, 2));
            return new { rewardIndex = p.index, rewardKey = p.key };
        }

        // 영지와 건물
        static int TerritoryCell(int level, string col, int dflt)
        {
            return Num(Cell("territory", "idataindex", 99010000 + level, col), dflt);
        }

        static object TerritoryUp(User u)
        {
            int next = u.territoryLevel + 1;
            if (u.territoryUpgradeTime != null || (Rows("territory").Count > 0 && Cell("territory", "idataindex", 99010000 + next, "idataindex") == null))
                return No(1110, "영지레벨업이 가능한 상태가 아닙니다.");
            if (!Pay(u, TerritoryCell(next, "igolduseup", 1000), TerritoryCell(next, "ifamepoint", 0)))
                return No(1101, "영지레벨업에 필요한 골드 또는 명예포인트가 부족합니다.");
            u.territoryUpgradeTime = Now();
            return new { upgradeTime = u.territoryUpgradeTime };
        }

        static object LevelTo(User u, int level)
        {
            u.territoryLevel = level;
            u.territoryUpgradeTime = null;
            u.res["buildPoint"] += TerritoryCell(level, "ibuildpoint", 1);
            return "1";
        }

        static object Build(User u, string level, string sheet, int baseIndex, string limitCol)
        {
            int next = u.lv[level] + 1;
            if (next > TerritoryCell(u.territoryLevel, limitCol, 99))
                return No(1202, "영지 레벨에 따른 최대 레벨입니다.");
            if (!Pay(u, "buildPoint", Num(Cell(sheet, "idataindex", baseIndex + next, "ibuildpoint"), 1)))
                return No(1201, "건설 포인트가 부족합니다.");
            u.lv[level] = next;
            return "1";
        }

        static int MaxGateHp(User u)
        {
            return Num(Cell("castlegatebuild", "idataindex", 99012300 + u.lv["castleGateLevel"], "icastlehp"), 1000);
        }

        static object Repair(User u)
        {
            int max = MaxGateHp(u);
            if (u.castleGateHp >= max)
                return No(1072, "성문의 체력이 MAX 상태이므로 수리할 수 없습니다.");
            if (!Pay(u, "gold", (max - u.castleGateHp) / 10))
                return No(1073, "성문 수리에 필요한 골드가 충분하지 않습니다.");
            int cost = (max - u.castleGateHp) / 10;
            u.castleGateHp = max;
            return new { consumeGold = cost };
        }

        // 광산: 일꾼 추종자의 itypeability 만큼 분당 골드가 쌓이고 저장고 크기에서 멈춘다
        static Mine Line(Req r)
        {
            int m = r.I("m_seq", -1);
            return m >= 0 && m < r.u.mines.Count ? r.u.mines[m] : null;
        }

        static object MineWear(Req r, string key)
        {
            Mine m = Line(r);
            int slot = r.I("eq_seq", -1);
            if (m == null || slot < 0 || slot > 4 || (key.Length > 0 && !r.u.pieces.ContainsKey(key)))
                return No(1060, "광산 정보가 올바르지 않습니다.");
            if (key.Length > 0 && m.followers.All(x => x.Length == 0))
                m.gatherTime = Now();
            m.followers[slot] = key;
            return "1";
        }

        static object Gather(Req r)
        {
            Mine m = Line(r);
            if (m == null)
                return No(1060, "광산 정보가 올바르지 않습니다.");
            long now = Now();
            int speed = m.followers.Where(r.u.pieces.ContainsKey).Sum(k => Num(Cell("follower", "idataindex", r.u.pieces[k].index, "itypeability"), 1));
            int cap = Num(Cell("minebuild", "ilevel", m.storageLevel, "ivisiblesupply"), 1000 * m.storageLevel);
            int gold = (int)Math.Min(cap, (now - m.gatherTime) / 60000 * speed);
            if (gold > 0)
            {
                r.u.res["gold"] += gold;
                m.gatherTime = now;
            }
            return new { gatherGold = gold, gatherTime = m.gatherTime };
        }

        // 방어덱: 96칸 (영웅 자리 4칸씩, 수성병기 번호), 빈칸은 -1
        static object Deck(Req r)
        {
            int[] deck = (r.f.GetValueOrDefault("deck") ?? string.Empty).Split(',').Select(x => Num(x, -1)).ToArray();
            if (deck.Length != r.u.deck.Length)
                return No(1000, "부적절한 인수입니다.");
            r.u.deck = deck;
            return "1";
        }

        // 수성병기 구매: 덱에 든 i_idx 의 igold 를 치르고, 덱의 수성병기 icost 합은 야전 레벨의 icastleweaponcost 까지
        static object BuyTower(Req r)
        {
            int tower = r.I("i_idx"), price = Num(Cell("ecastleweapon", "idataindex", tower, "igold"), -1);
            string[] deck = (r.f.GetValueOrDefault("deck") ?? string.Empty).Split(',');
            if (price < 0 || !deck.Contains(tower.ToString()))
                return No(1029, "구매한 수성병기가 방어덱에 포함되어 있지 않습니다.");
            if (deck.Sum(x => Num(Cell("ecastleweapon", "idataindex", x, "icost"), 0)) > Num(Cell("fieldbuild", "idataindex", 99011000 + r.u.lv["fieldLevel"], "icastleweaponcost"), 8))
                return No(1026, "야전레벨에 따른 최대 COST 범위를 벗어난 요청입니다.");
            if (r.u.res["gold"] < price)
                return No(1027, "골드가 부족합니다.");
            object saved = Deck(r);
            if (saved is string)
                r.u.res["gold"] -= price;
            return saved;
        }

        static int League(User u)
        {
            List<Dictionary<string, string>> rows = Rows("plunder");
            if (rows.Count == 0)
                return Math.Min(4, u.fameRatings / 1000);
            return Math.Max(0, rows.Count(x => Num(x.GetValueOrDefault("ifamemin"), 0) <= u.fameRatings) - 1);
        }

        static object Match(User u, bool again)
        {
            List<User> others = users.Where(x => x != u && x.heroes.Count > 0).ToList();
            if (others.Count == 0)
                return No(1090, "약탈할 상대가 없습니다.");
            if (again && !Pay(u, "gold", Num(At("plunder", League(u), "imatching"), 100)))
                return No(1093, "재검색에 필요한 골드가 부족합니다.");
            User t = others[rnd.Next(others.Count)];
            return new
            {
                type = "1",
                matchUser = new { key = t.key, nickname = t.nickname, territoryLevel = t.territoryLevel, selectedHero = t.selectedHero, fameRatings = t.fameRatings, defencePosision = t.deck },
                heros = t.heroes.Select(h => new
                {
                    index = h.index, level = h.level, addedStat = h.stat,
                    equipItemindexs = h.items.Select(k => t.pieces.ContainsKey(k) ? t.pieces[k].index : -1).ToArray(),
                    equipFollowerIndexs = h.followers.Select(k => t.pieces.ContainsKey(k) ? t.pieces[k].index : -1).ToArray()
                }).ToList()
            };
        }

        static object PlunderStart(Req r)
        {
            User t = users.Find(x => x.key == r.f.GetValueOrDefault("t_key"));
            if (t == null || t == r.u)
                return No(1000, "부적절한 인수입니다.");
            if (!Pay(r.u, "plunderTicket", 1))
                return No(1091, "약탈권이 부족합니다.");
            t.sufferUntil = Now() + 600000;
            return "1";
        }

        // isSuccess 는 방어의 성공(승리 화면 0, 패배 화면 1). 이기면 상대 골드의 10%와 보상 상자, 지면 리그의 igold 를 잃고 상대가 방어 보상으로 받는다
        static object PlunderResult(Req r)
        {
            User u = r.u, t = users.Find(x => x.key == r.f.GetValueOrDefault("t_key"));
            bool win = r.I("isSuccess") == 0;
            int gold = win ? (t == null ? 0 : t.res["gold"] / 10) : Math.Min(u.res["gold"], Num(At("plunder", League(u), "igold"), 100));
            u.res["gold"] += win ? gold : -gold;
            if (t != null)
            {
                t.sufferUntil = 0;
                t.res["gold"] -= win ? gold : 0;
                t.castleGateHp = Math.Min(t.castleGateHp, r.I("cGateHp", t.castleGateHp));
                t.logs.Add(new PlunderLog { idx = ++serial, key = u.key, success = !win, deposit = win ? 0 : gold, gold = win ? gold : 0, nickname = u.nickname,
                    representHero = u.heroes[u.selectedHero].index, heroes = Team(u).Select(h => h.index).ToArray(), regDate = Now() });
            }
            if (!win)
                return new { gold = -gold, honor = 0, score = 0 };
            u.res["honor"] += 20;
            u.fameRatings += 20;
            u.plunderScore += 20;
            u.plunderCount++;
            Piece p = Give(u, Any("arms", 1, 2));
            return new { gold = gold, honor = 20, score = 20, rewardIndex = p.index, rewardKey = p.key };
        }

        static object DefenceReward(Req r)
        {
            PlunderLog log = r.u.logs.Find(x => x.idx.ToString() == r.arg);
            if (log == null || !log.success || log.rewarded)
                return No(1092, "받을 수 있는 방어 보상이 없습니다.");
            log.rewarded = true;
            r.u.res["gold"] += log.deposit;
            return new { result = "success", obtainGold = log.deposit };
        }

        // 우편: type 은 RewardType (0 무기, 1 방어구, 2 장신구, 3 추종자, 4 다이아, 5 골드, 6 명예, 7 약탈권, 8 회복약)
        static void Send(User u, string subject, int type, int index, int count)
        {
            u.mails.Add(new Mail { key = "mail:" + ++serial, subject = subject, type = type, index = index, count = count, regDate = Now() });
        }

        static object Receive(Req r)
        {
            Mail m = r.u.mails.Find(x => x.key == r.f.GetValueOrDefault("m_key"));
            if (m == null)
                return No(1501, "키 값에 대한 대상이 없습니다.");
            r.u.mails.Remove(m);
            string key = string.Empty;
            if (m.type >= 0 && m.type < 4)
                key = Give(r.u, Kind(m.index) != null ? m.index : Any(kinds[m.type], 1, 1)).key;
            else if (m.type >= 4 && m.type < rewardRes.Length)
                r.u.res[rewardRes[m.type]] += m.count;
            return new { type = m.type, reciveindex = m.index, key = key, recivecount = m.count };
        }

        static object Achievement(Req r)
        {
            int index = r.I("index");
            if (r.u.achievements.Contains(index))
                return No(1070, "이미 받은 보상입니다.");
            r.u.achievements.Add(index);
            int type = Num(Cell("achievementreward", "achevementindex", index, "irewardtype"), -1);
            if (type == -1)
                Send(r.u, "업적 보상", Num(Cell("achievementreward", "achevementindex", index, "irewardtype2"), 4), 0, Num(Cell("achievementreward", "achevementindex", index, "ireward"), 10));
            else
            {
                int reward = Num(Cell("achievementreward", "achevementindex", index, "irewardindex"), 0);
                Send(r.u, "업적 보상", type, type < 4 ? reward : 0, type < 4 ? 1 : reward);
            }
            return "1";
        }

        static object Limited(Req r)
        {
            int index = r.I("index");
            int pay = Num(Cell("limitededition", "index", index, "iPaytype"), 4);
            if (r.u.limited.Contains(index))
                return No(1080, "이미 구매한 상품입니다.");
            if (pay < 4 || pay >= rewardRes.Length || !Pay(r.u, rewardRes[pay], Num(Cell("limitededition", "index", index, "ipayquantity"), 0)))
                return No(1081, "구매에 필요한 재화가 부족합니다.");
            r.u.limited.Add(index);
            Send(r.u, "한정 판매", Num(Cell("limitededition", "index", index, "iitemtype"), 5), Num(Cell("limitededition", "index", index, "iitemindex"), 0),
                Num(Cell("limitededition", "index", index, "iexchangequantity"), 1));
            return "1";
        }

        // 이벤트 상자: 상자가 보여 주는 아홉 가지(RewardType) 중 하나를 뽑아 우편으로 보낸다 (받을 때 Receive 가 준다)
        static object Present(User u, int index)
        {
            int type = rnd.Next(presentCount.Length), item = type < 4 ? Any(kinds[type], 1, 2) : 0;
            u.presents.Add(index);
            Send(u, "이벤트 가챠", type, item, presentCount[type]);   // 상자를 닫으면 "우편함으로 보상이 지급되었습니다."
            return new { itemType = type, itemIndex = item, itemCount = presentCount[type] };
        }

        // 순위표 (Leaderboard_Mgr 가 WWW 로 읽는다, 토큰 없음; past 는 무시: 시즌이 없다)
        // leaderboard/{ranking|plunder}/user?userId=닉네임 → {rank, userId, score, league}, leaderboard/{ranking|plunder}/list?start=1&count=100 → [...]
        static object Leaderboard(string[] p, Dictionary<string, string> f)
        {
            Func<User, int> score = p.Length > 1 && p[1] == "plunder" ? (Func<User, int>)(x => x.plunderScore) : x => x.fameRatings;
            List<User> ranked = users.Where(x => score(x) > 0).OrderByDescending(score).ToList();
            Func<User, object> entry = x => new { rank = ranked.IndexOf(x) + 1, userId = x.nickname, score = score(x), league = League(x) };
            string name = f.GetValueOrDefault("userId", string.Empty);
            if (p.Length > 2 && p[2] == "user")
                return users.Exists(x => x.nickname == name) ? entry(users.Find(x => x.nickname == name)) : new { rank = 0, userId = name, score = 0, league = 0 };
            if (p.Length > 2 && p[2] == "list")
                return ranked.Skip(Math.Max(0, Num(f.GetValueOrDefault("start"), 1) - 1)).Take(Num(f.GetValueOrDefault("count"), 100)).Select(entry).ToList();
            return No(404, "없는 경로입니다.");
        }
    }
}
