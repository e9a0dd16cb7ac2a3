// Stand-in for the game's server: an HTTP server on 127.0.0.1 that answers the game's routes from users kept in memory
// and in a file beside the program between runs
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml;

namespace GameServer
{
    public partial class Server
    {
        class Req
        {
            public User u;
            public string arg;
            public Dictionary<string, string> f;
            public int I(string name, int dflt = 0) { return Num(f.GetValueOrDefault(name), dflt); }
        }

        class Refusal
        {
            public int errCode;
            public string errMsg;
        }

        static readonly object gate = new object();
        static readonly List<User> users = new List<User>();
        static readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        static readonly Dictionary<string, List<Dictionary<string, string>>> sheets = new Dictionary<string, List<Dictionary<string, string>>>();
        static readonly Random rnd = new Random();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static HttpListener listener;
        static int serial;

        // 서버 상태를 두는 파일 (엔진의 PlayerPrefs.txt처럼 프로그램 옆): 시작할 때 읽고, 바뀔 때마다 쓴다
        public static string FilePath = Path.Combine(AppContext.BaseDirectory, "GameServer.json");
        // 마지막에 가입한 사용자: 아이디 없는 로그인(CLogicClients.auth)이 이 사용자로 들어간다
        public static User Last;

        // 파일에 두는 상태: 사용자, 토큰(토큰 → 사용자 키), 마지막 가입 사용자, 번호
        class Saved
        {
            public List<User> users;
            public Dictionary<string, string> tokens;
            public string last;
            public int serial;
        }

        // 상태를 파일에서 읽고(없으면 새 서버) 듣기 시작한다; 두 번 불러도 한 번만 연다
        public static void Start(string prefix)
        {
            lock (gate)
            {
                Load();
                if (listener != null)
                    return;
                HttpListener l = new HttpListener();
                l.Prefixes.Add(prefix);
                l.Start();
                listener = l;
            }
            Task.Run(async () =>
            {
                while (true)
                    Serve(await listener.GetContextAsync());
            });
        }

        static void Serve(HttpListenerContext c)
        {
            KeyValuePair<int, string> reply;
            try
            {
                Dictionary<string, string> f = new Dictionary<string, string>();
                foreach (string k in c.Request.QueryString.AllKeys.Where(k => k != null))
                    f[k] = c.Request.QueryString[k];
                string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd().Trim();
                if (body.StartsWith("{"))
                {
                    foreach (JsonProperty p in JsonDocument.Parse(body).RootElement.EnumerateObject())
                        f[p.Name] = p.Value.ValueKind == JsonValueKind.Array ? string.Join(",", p.Value.EnumerateArray()) : p.Value.ToString();
                }
                else
                {
                    foreach (string pair in body.Split('&').Where(x => x.Contains('=')))
                        f[WebUtility.UrlDecode(pair.Remove(pair.IndexOf('=')))] = WebUtility.UrlDecode(pair.Substring(pair.IndexOf('=') + 1));
                }
                reply = Handle(c.Request.Headers["Authorization"], Uri.UnescapeDataString(c.Request.Url.AbsolutePath), f);
            }
            catch (Exception e)
            {
                reply = new KeyValuePair<int, string>(500, Json(new Refusal { errCode = 500, errMsg = e.Message }));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.Value);
            c.Response.StatusCode = reply.Key;
            c.Response.ContentType = "application/json; charset=utf-8";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }

        // HTTP 요청 하나: 토큰으로 사용자를 찾고(모르면 401) 경로의 처리기로 넘긴다
        public static KeyValuePair<int, string> Handle(string token, string path, Dictionary<string, string> f)
        {
            path = path.TrimStart('/');
            lock (gate)
            {
                if (path.StartsWith("leaderboard/"))
                    return Reply(Leaderboard(path.Split('/'), f));
                User u;
                if (token == null || !tokens.TryGetValue(token, out u))
                    return new KeyValuePair<int, string>(401, Json(new Refusal { errCode = 401, errMsg = "인증되지 않은 요청입니다." }));
                return Call(u, path, f);
            }
        }

        // 프로세스 안쪽 요청(CLogicClients): 성공이면 응답 본문, 거절이면 빈 문자열
        public static string Simulate(User u, string path, Dictionary<string, string> f)
        {
            lock (gate)
            {
                KeyValuePair<int, string> reply = Call(u, path.TrimStart('/'), f ?? new Dictionary<string, string>());
                return reply.Key == 200 ? reply.Value : string.Empty;
            }
        }

        static KeyValuePair<int, string> Call(User u, string path, Dictionary<string, string> f)
        {
            foreach (KeyValuePair<string, Func<Req, object>> route in routes)
            {
                if (path.StartsWith(route.Key))
                {
                    KeyValuePair<int, string> reply = Reply(route.Value(new Req { u = u, arg = path.Substring(route.Key.Length), f = f }));
                    Save();
                    return reply;
                }
            }
            return new KeyValuePair<int, string>(404, Json(new Refusal { errCode = 404, errMsg = "없는 경로입니다: " + path }));
        }

        static KeyValuePair<int, string> Reply(object r)
        {
            return new KeyValuePair<int, string>(r is Refusal ? 500 : 200, r as string ?? Json(r));
        }

        static string Json(object o)
        {
            return JsonSerializer.Serialize(o, options);
        }

        static Refusal No(int code, string msg)
        {
            return new Refusal { errCode = code, errMsg = msg };
        }

        // 아이디가 이미 있으면 null
        public static User Join(string id, string password)
        {
            lock (gate)
            {
                if (id != null && users.Exists(x => x.id == id))
                    return null;
                User u = new User { key = "user" + (users.Count + 1), id = id, password = password };
                for (int i = 0; i < u.deck.Length; i++)
                    u.deck[i] = -1;
                u.castleGateHp = MaxGateHp(u);
                u.res["buildPoint"] = Num(Cell("territory", "idataindex", 99010001, "ibuildpoint"), 3);
                AddHero(u);
                users.Add(u);
                tokens[u.key] = u;
                Last = u;
                Save();
                return u;
            }
        }

        public static string Token(User u)
        {
            string token = "{\"access_token\":\"" + u.key + "\",\"token_type\":\"bearer\",\"expires_in\":86400}";
            lock (gate)
            {
                tokens[token] = u;
                Save();
            }
            return token;
        }

        // 파일의 상태를 읽는다; 파일이 없으면 약탈 상대(Guard)만 있는 새 서버
        static void Load()
        {
            users.Clear();
            tokens.Clear();
            Last = null;
            serial = 0;
            if (!File.Exists(FilePath))
            {
                AddGuard();
                Save();
                return;
            }
            Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath), options);
            users.AddRange(saved.users);
            foreach (KeyValuePair<string, string> token in saved.tokens)
                tokens[token.Key] = users.Find(x => x.key == token.Value);
            Last = users.Find(x => x.key == saved.last);
            serial = saved.serial;
        }

        // 지금 상태를 파일에 쓴다 (요청, 가입, 로그인마다)
        static void Save()
        {
            File.WriteAllText(FilePath, Json(new Saved { users = users, tokens = tokens.ToDictionary(t => t.Key, t => t.Value.key), last = Last == null ? null : Last.key, serial = serial }));
        }

        static void AddHero(User u)
        {
            Hero h = new Hero { index = u.heroes.Count };
            u.heroes.Add(h);
            h.actingPower = MaxAp(h);
            Equip(u, h, 0, Give(u, Any("arms", 1, 1)));
            Equip(u, h, 1, Give(u, Any("armor", 1, 1)));
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        static int Num(string v, int dflt)
        {
            int n;
            return int.TryParse(v == null ? null : v.Replace(" ", string.Empty), out n) ? n : dflt;
        }

        static bool Pay(User u, string res, int cost)
        {
            if (cost < 0 || u.res[res] < cost)
                return false;
            u.res[res] -= cost;
            return true;
        }

        // 게임이 읽는 것과 같은 데이터 시트(Resources/Xml/<시트>.xml 의 행 속성들)
        static List<Dictionary<string, string>> Rows(string sheet)
        {
            List<Dictionary<string, string>> rows;
            if (!sheets.TryGetValue(sheet, out rows))
            {
                rows = new List<Dictionary<string, string>>();
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Xml", sheet + ".xml");
                if (File.Exists(file))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
                        rows.Add(e.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value));
                }
                sheets[sheet] = rows;
            }
            return rows;
        }

        static string Cell(string sheet, string keyCol, object key, string col)
        {
            Dictionary<string, string> row = Rows(sheet).FirstOrDefault(r => r.GetValueOrDefault(keyCol) == key.ToString());
            return row == null ? null : row.GetValueOrDefault(col);
        }

        static string At(string sheet, int row, string col)
        {
            List<Dictionary<string, string>> rows = Rows(sheet);
            return row >= 0 && row < rows.Count ? rows[row].GetValueOrDefault(col) : null;
        }
    }
}
