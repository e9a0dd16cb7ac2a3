// Stand-in for the game server's stored data: one user's state, kept in memory and in the server's file (System.Text.Json)
using System.Collections.Generic;

namespace GameServer
{
    // 아이템(i:) 또는 추종자(f:) 한 개
    public class Piece
    {
        public string key;
        public int index, grade, strengthen, maxStrengthen, hero = -1;
        public double rate;

        public Dictionary<string, object> Json()
        {
            return new Dictionary<string, object>
            {
                { key.StartsWith("follower") ? "f_key" : "i_key", key }, { "index", index }, { "grade", grade },
                { "rateOfIncrease", rate }, { "useHeroIndex", hero }, { "strengthenCount", strengthen },
                { "maxStrengthenCount", maxStrengthen }, { "wholeStrengthenCount", maxStrengthen }
            };
        }
    }

    public class Hero
    {
        public int index, level = 1, exp, actingPower = 10;
        public long? chargeTime;
        public int[] skills = { -1, -1, -1, -1, -1 }, stat = new int[4];
        public string[] items = { "", "", "", "", "" }, followers = { "", "", "", "", "" };
        public List<int> learned = new List<int>();
    }

    public class Mine
    {
        public int storageLevel = 1;
        public string[] followers = { "", "", "", "", "" };
        public long gatherTime;
    }

    public class Mail
    {
        public string key, subject;
        public int type, index, count;
        public long regDate;
    }

    // 방어 기록 한 건: idx 는 기록의 번호, key 는 약탈한 사용자의 p_key
    public class PlunderLog
    {
        public string key, nickname;
        public int idx, deposit, gold, representHero;
        public int[] heroes;
        public bool success, rewarded;
        public long regDate;
    }

    public class User
    {
        public string key, id, password, nickname = string.Empty;
        public Dictionary<string, int> res = new Dictionary<string, int>
        {
            { "gold", 5000 }, { "honor", 1000 }, { "diamond", 50 }, { "statePoint", 5 }, { "skillPoint", 5 },
            { "plunderTicket", 5 }, { "buildPoint", 3 }, { "potion", 3 }
        };
        public Dictionary<string, int> lv = new Dictionary<string, int>
        {
            { "mineLevel", 1 }, { "fieldLevel", 1 }, { "rampartLevel", 1 }, { "castleGateLevel", 1 }
        };
        public int territoryLevel = 1, castleGateHp, fameRatings, plunderScore, plunderCount, selectedHero, itemInvBuyCount, followerInvBuyCount;
        public long? territoryUpgradeTime;
        public long sufferUntil;
        public int[] battlePosition = { 0, -1, -1, -1, -1, -1, -1, -1, -1 }, battlePositionLevel = { 1, 1, 1, 1, 1, 1, 1, 1, 1 };
        public int[] deck = new int[96];
        public List<int> tutorials = new List<int>(), achievements = new List<int>(), limited = new List<int>(), presents = new List<int>();
        public List<Hero> heroes = new List<Hero>();
        public Dictionary<string, Piece> pieces = new Dictionary<string, Piece>();
        public List<Mine> mines = new List<Mine>();
        public List<Mail> mails = new List<Mail>();
        public List<PlunderLog> logs = new List<PlunderLog>();
        public Dictionary<int, int> stageClears = new Dictionary<int, int>(), stageTimes = new Dictionary<int, int>();
        public List<int> missionRewards = new List<int>();
    }
}
