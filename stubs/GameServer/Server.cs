// Stand-in for the game's HTTP API server (http://<host>/api/app/<action>) that the client in src/
// talks to through GsGameNet. It answers every action the client sends with the fields the client
// reads: form-encoded POST in, {"errorno":0,"data":...} or {"errorno":N,"msg":"..."} out
// (meizilist puts curtime and list at the top level). Accounts live in memory only; the config
// tables are read from the Resources folder; the seeded players, the girls, the camps and the
// redeem code are this file's own data. No signature check, no persistence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using LitJson;

namespace GameServer
{
    /// <summary>A refusal: becomes {"errorno":code,"msg":msg}.</summary>
    public class Refusal : Exception
    {
        public int Code;
        public Refusal(int code, string msg) : base(msg) { Code = code; }
    }

    public class Server
    {
        #region Own data

        /// <summary>The one redeem code; each account may use it once.</summary>
        public const string RedeemCode = "NAVY2026";
        public const int StartGold = 20000, StartDiamond = 500, StartArmsNum = 20, StartX = 50, StartY = 50;
        public const int SearchLimit = 20, ToGoldTotal = 5, FlushPrice = 20, GirlCooldown = 21600;
        /// <summary>The guide step whose updateguide gifts a shield soldier ("赠送一个盾士"): the city's
        /// last, so that the port's advance (step 9) finds two of a kind.</summary>
        public const int GiftStep = 5;
        /// <summary>Integral a won fight moves: towards pirate against navy, towards navy against pirates.</summary>
        public const int WinIntegral = 10;
        /// <summary>Guide steps that pay gold when finished.</summary>
        static readonly Dictionary<int, int> GuideGold = new Dictionary<int, int> { { 3, 1000 }, { 13, 1000 }, { 23, 1000 }, { 26, 2000 } };
        static readonly int[] SpecialArms = { 10000, 10100, 10012, 10013 }; // chest, flag, ships

        /// <summary>Camps on the sea map: x, y and the camp holding it at start (1 navy, 0 pirate).</summary>
        static readonly int[][] CampSeed = { new[] { 49, 49, 1 }, new[] { 49, 51, 1 }, new[] { 51, 51, 0 } };

        class GirlDef
        {
            public string Id, Icon, Effect, Info, Condition;
            public int EffectType, Price, PriceType, GivePric, UpPrice, UpPriceType, Cap, MaxNum;
            public double Base, PerLevel;
            public bool Owned;
        }

        // Ids as the client knows them: mz1002 (HP %, HealthScript), mz1005 (use: gold), mz1008 (eat:
        // mood), mz1010 (bullet damage %, BulletScript). Prices in yuan go to the pay activity.
        static readonly GirlDef[] Girls =
        {
            new GirlDef { Id = "mz1002", Icon = "1", Effect = "船员生命+", EffectType = 2, Base = 0.05, PerLevel = 0.002, Price = 30, PriceType = 0, GivePric = 300, UpPrice = 2000, UpPriceType = 1, Cap = 200, Owned = true, Info = "港口酒馆的老板娘，照顾着每一位船员。", Condition = "" },
            new GirlDef { Id = "mz1005", Icon = "2", Effect = "每6小时可领取金币:", EffectType = 5, Base = 1000, PerLevel = 100, Price = 30, PriceType = 0, GivePric = 300, UpPrice = 20, UpPriceType = 0, Cap = 200, Owned = true, Info = "商会的千金，出手阔绰。", Condition = "" },
            new GirlDef { Id = "mz1008", Icon = "3", Effect = "恢复小兵心情个数:", EffectType = 8, Base = 2, PerLevel = 0.1, Price = 30, PriceType = 0, GivePric = 300, UpPrice = 3000, UpPriceType = 1, Cap = 50, Owned = true, Info = "村长的女儿，做得一手好菜。", Condition = "" },
            new GirlDef { Id = "mz1010", Icon = "4", Effect = "子弹伤害+", EffectType = 10, Base = 0.05, PerLevel = 0.002, Price = 68, PriceType = 0, GivePric = 680, UpPrice = 50, UpPriceType = 0, Cap = 200, Owned = false, MaxNum = 10, Info = "灯塔守望人，目光如炬。", Condition = "累计胜利10场" },
        };

        /// <summary>The config tables the client keeps, in the order configversion lists them.</summary>
        public static readonly string[] TableNames = { "conf_version", "config_weapon", "config_arms", "config_bullet", "config_flag", "config_boat", "config_integral", "config_map", "Conf_recharge", "Guide", "config_explore", "config_faq" };

        #endregion

        #region State

        class Soldier { public int Id, Level, ArmId, Mood = 20; }

        class Term
        {
            public int Code, Level = 1, ArmId, Type = 2;
            public double X, Y, Rotation, Scale = 1;
        }

        class Formation { public int BoatId; public List<Term> Terms = new List<Term>(); }

        class GirlOwn { public int Level = 1, LastUsed; public bool Owned; }

        class Account
        {
            public int Uid, Gold, Diamond, Integral, PosX = StartX, PosY = StartY, ArmsNum = StartArmsNum;
            public int ToGoldNum, ScNum, HzhjNum, LastTime, Wars, Wins, LastWay, CampReceived;
            public string Username, Password, Auth, Nickname = "", Face = "navyflag_1", GuideIds = "";
            public List<Soldier> Soldiers = new List<Soldier>();
            public List<int> Boats = new List<int>();
            public Formation Attack = new Formation(), Defend = new Formation();
            public HashSet<string> Opened = new HashSet<string>();
            public List<string> Boxes = new List<string>();
            public Dictionary<string, GirlOwn> Girls = new Dictionary<string, GirlOwn>();
            public HashSet<string> UsedCodes = new HashSet<string>();
            public HashSet<int> ClaimedExplore = new HashSet<int>();
            public List<int> ShopArms = new List<int>(), ShopBoats = new List<int>();
            public List<string> Logs = new List<string>();
        }

        class Camp { public int X, Y, Holder, ProtectUntil; }

        class TableFile { public DateTime Mtime; public long Length; public byte[] Bytes; public List<JsonData> Rows; }

        readonly string _res;
        readonly object _lock = new object();
        readonly Dictionary<int, Account> _byUid = new Dictionary<int, Account>();
        readonly Dictionary<string, Account> _byName = new Dictionary<string, Account>();
        readonly Dictionary<string, TableFile> _tables = new Dictionary<string, TableFile>(StringComparer.OrdinalIgnoreCase);
        readonly List<Camp> _camps = new List<Camp>();
        readonly List<JsonData> _board = new List<JsonData>();
        readonly Random _rnd = new Random(2026);
        int _nextUid = 10101, _nextSoldier = 1, _nextMsg = 1;
        bool _seeded;
        HttpListener _listener;

        #endregion

        public Server(string resourcesFolder)
        {
            _res = Path.GetFullPath(resourcesFolder);
        }

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port + "/api/app/"; } }

        #region Listener

        /// <summary>Listens on 127.0.0.1 only; port 0 picks a free one. Returns the port.</summary>
        public int Start(int port = 0)
        {
            lock (_lock) Seed();
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { listener.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { listener.Close(); continue; }
                _listener = listener;
                Port = p;
                break;
            }
            var l = _listener;
            Task.Run(() => Loop(l));
            return Port;
        }

        public void Stop()
        {
            var l = _listener;
            _listener = null;
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
        }

        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        async Task Loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { break; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                const string prefix = "/api/app/";
                string action = path.StartsWith(prefix) ? path.Substring(prefix.Length).Trim('/') : "";
                var form = new Dictionary<string, string>();
                ParseForm(ctx.Request.Url.Query.TrimStart('?'), form);
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    ParseForm(reader.ReadToEnd(), form);
                string text = Handle(action, form).ToJson();
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e.Message);
                try { ctx.Response.Abort(); } catch (Exception) { }
            }
        }

        static void ParseForm(string body, Dictionary<string, string> form)
        {
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }

        /// <summary>One request: the action and its form fields in, the whole reply out.</summary>
        public JsonData Handle(string action, Dictionary<string, string> form)
        {
            var q = new Req(form);
            try
            {
                lock (_lock)
                {
                    Seed();
                    if (action == "meizilist")
                    {
                        var a = Me(q);
                        var r = Obj("errorno", 0, "curtime", Now(), "list", GirlList(a));
                        return r;
                    }
                    return Obj("errorno", 0, "data", Dispatch(action, q));
                }
            }
            catch (Refusal r) { return Obj("errorno", r.Code, "msg", r.Message); }
        }

        JsonData Dispatch(string action, Req q)
        {
            switch (action)
            {
                case "configversion": return ConfigVersion();
                case "reload": _tables.Clear(); return "";
                case "config": return Config(q.Str("table"));
                case "login": return Login(q.Str("username"), null, false);
                case "weblogin": return Login(q.Str("username"), q.Str("password"), true);
                case "saveformationimg": return "";
            }
            var a = Me(q);
            switch (action)
            {
                case "editmember": return EditMember(a, q.Str("nickname").Trim());
                case "soldierlist": return Arr(a.Soldiers.Select(s => SoldierJson(a, s)));
                case "boatlist": return Arr(a.Boats.Select(b => (JsonData)b));
                case "openmaplist": return OpenMapList(a);
                case "getformation": return GetFormation(a, q.Str("type"));
                case "saveformation": return SaveFormation(a, q);
                case "buyflag": return BuyFlag(a, q.Int("id"));
                case "buyboat": return BuyBoat(a, q.Int("id"));
                case "buyarm": return BuyArm(a, q.Int("id"));
                case "flusharm": return FlushArm(a, q.Str("flush") == "1");
                case "flushboat": return FlushBoat(a, q.Str("flush") == "1");
                case "posinfo": return PosInfo(q.Int("posx"), q.Int("posy"));
                case "openmap": return OpenMap(a, q.Int("posx"), q.Int("posy"));
                case "moveto": a.PosX = q.Int("posx"); a.PosY = q.Int("posy"); return Obj("posx", a.PosX, "posy", a.PosY);
                case "findformation": return FindFormation(a, q, 0);
                case "findformationbyuid": return FindFormation(a, q, q.Int("duid"));
                case "startwar": return Obj("time", Now());
                case "saveresult": return SaveResult(a, q);
                case "dismiss": return Dismiss(a, q.Int("id"));
                case "eat": return Eat(a, q.Str("ids"));
                case "upgradearm": return UpgradeArm(a, q.Int("id"));
                case "extendarmsnum": return ExtendArmsNum(a);
                case "diamondtogold": return DiamondToGold(a);
                case "exchange": return Exchange(a, q.Str("code").Trim());
                case "getinfo": return Obj("diamond", a.Diamond, "gold", a.Gold, "integral", a.Integral);
                case "getattacklog": return Obj("logs", Arr(a.Logs.Select(s => (JsonData)s)));
                case "upgrademeizi": return UpgradeGirl(a, q.Str("meiziid"));
                case "usedmeizi": return UseGirl(a, q.Str("meiziid"));
                case "updateguide": return UpdateGuide(a, q.Int("id"));
                case "getgift": return GetGift(a);
                case "getleavemsg": return Arr(_board);
                case "leavemsg": return LeaveMsg(a, q.Str("msg"));
                case "getholdmapgift": return HoldMapGift(a, q.Int(q.Has("posx") ? "posx" : "x"), q.Int(q.Has("posy") ? "posy" : "y"));
                case "topinfo": return TopInfo(a, q.Str("way"));
            }
            throw new Refusal(1, "未知的请求：" + action);
        }

        class Req
        {
            readonly Dictionary<string, string> _f;
            public Req(Dictionary<string, string> f) { _f = f; }
            public bool Has(string k) { return _f.ContainsKey(k); }
            public string Str(string k) { string v; return _f.TryGetValue(k, out v) && v != null ? v : ""; }
            public int Int(string k)
            {
                int v;
                if (int.TryParse(Str(k).Trim(), out v)) return v;
                throw new Refusal(2, "参数错误：" + k);
            }
        }

        /// <summary>The account named by uid, if auth matches.</summary>
        Account Me(Req q)
        {
            int uid;
            Account a;
            if (!int.TryParse(q.Str("uid"), out uid) || !_byUid.TryGetValue(uid, out a) || a.Auth != q.Str("auth"))
                throw new Refusal(4, "登录已失效，请重新登录");
            return a;
        }

        #endregion

        #region Config tables

        /// <summary>The table file, re-read when it changed on disk (the tables may be rewritten while
        /// the server runs). Null when there is no such file.</summary>
        TableFile File(string name)
        {
            string path = Path.Combine(_res, name + ".txt");
            if (!System.IO.File.Exists(path) && Directory.Exists(_res))
                path = Directory.GetFiles(_res, "*.txt").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            if (path == null || !System.IO.File.Exists(path)) return null;
            var info = new FileInfo(path);
            TableFile t;
            if (_tables.TryGetValue(name, out t) && t.Mtime == info.LastWriteTimeUtc && t.Length == info.Length) return t;
            t = new TableFile { Mtime = info.LastWriteTimeUtc, Length = info.Length, Bytes = System.IO.File.ReadAllBytes(path), Rows = new List<JsonData>() };
            try
            {
                JsonData data = JsonMapper.ToObject(Encoding.UTF8.GetString(t.Bytes).TrimStart('\uFEFF'))["data"];
                for (int i = 0; i < data.Count; i++) t.Rows.Add(data[i]);
            }
            catch (Exception) { } // a table being written: no rows yet
            _tables[name] = t;
            return t;
        }

        List<JsonData> Rows(string name) { var t = File(name); return t == null ? new List<JsonData>() : t.Rows; }

        JsonData ConfigVersion()
        {
            var version = Obj("downurl", "", "updatecontent", "", "isMust", 0, "version", "1.0.0");
            foreach (JsonData row in Rows("conf_version"))
                foreach (string k in new[] { "downurl", "updatecontent", "isMust", "version" })
                    if (Has(row, k)) version[k] = row[k];
            var list = new List<JsonData>();
            foreach (string name in TableNames)
            {
                var t = File(name);
                if (t == null) continue;
                string md5 = Convert.ToHexString(MD5.HashData(t.Bytes)).ToLowerInvariant();
                list.Add(Obj("table", name, "value", md5));
            }
            return Obj("version", version, "configversion", Arr(list));
        }

        JsonData Config(string name)
        {
            string known = TableNames.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (known == null || File(known) == null) throw new Refusal(2, "配置表不存在：" + name);
            return Obj("table", known, "data", Arr(Rows(known)));
        }

        static bool Has(JsonData row, string k) { return row != null && row.IsObject && row.ContainsKey(k) && row[k] != null; }

        static int RI(JsonData row, string k, int def = 0)
        {
            if (!Has(row, k)) return def;
            JsonData v = row[k];
            if (v.IsInt) return (int)v;
            if (v.IsLong) return (int)(long)v;
            if (v.IsDouble) return (int)(double)v;
            if (v.IsBoolean) return (bool)v ? 1 : 0;
            int r;
            return v.IsString && int.TryParse((string)v, out r) ? r : def;
        }

        static double RD(JsonData row, string k)
        {
            if (!Has(row, k)) return 0;
            JsonData v = row[k];
            if (v.IsDouble) return (double)v;
            if (v.IsInt) return (int)v;
            if (v.IsLong) return (long)v;
            double r;
            return v.IsString && double.TryParse((string)v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : 0;
        }

        static string RS(JsonData row, string k) { return !Has(row, k) ? "" : row[k].IsString ? (string)row[k] : row[k].ToString(); }

        JsonData ArmRow(int armid, int level) { return Rows("config_arms").FirstOrDefault(r => RI(r, "armid") == armid && RI(r, "level") == level); }
        JsonData ArmRowById(int id) { return Rows("config_arms").FirstOrDefault(r => RI(r, "id") == id); }
        JsonData RowById(string table, int id) { return Rows(table).FirstOrDefault(r => RI(r, "id") == id); }

        /// <summary>Level-1 soldier rows that a shop sells (not chest, flag or ships).</summary>
        List<JsonData> ShopArmRows()
        {
            return Rows("config_arms").Where(r => RI(r, "level") == 1 && RI(r, "price") > 0 && RI(r, "soldierType") > 0 && !SpecialArms.Contains(RI(r, "armid"))).ToList();
        }

        /// <summary>The shield soldier (名字带"盾"), else the first soldier: the starting and gifted one.</summary>
        JsonData ShieldRow()
        {
            var rows = ShopArmRows();
            return rows.FirstOrDefault(r => RS(r, "name").Contains("盾")) ?? rows.FirstOrDefault();
        }

        /// <summary>Cells of config_map ("x,y"): the map's islands, counted for exploration.</summary>
        HashSet<string> MapCells() { return new HashSet<string>(Rows("config_map").Select(r => RI(r, "posx") + "," + RI(r, "posy"))); }

        int Easy(int x, int y) { return RI(Rows("config_map").FirstOrDefault(r => RI(r, "posx") == x && RI(r, "posy") == y), "easy"); }

        #endregion

        #region JSON helpers

        static JsonData Obj(params object[] kv)
        {
            var d = new JsonData();
            d.SetJsonType(JsonType.Object);
            for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = J(kv[i + 1]);
            return d;
        }

        static JsonData J(object v)
        {
            if (v == null || v is JsonData) return (JsonData)v;
            if (v is int) return new JsonData((int)v);
            if (v is long) return new JsonData((long)v);
            if (v is double) return new JsonData((double)v);
            if (v is bool) return new JsonData((bool)v);
            return new JsonData(v.ToString());
        }

        static JsonData Arr(IEnumerable<JsonData> items)
        {
            var d = new JsonData();
            d.SetJsonType(JsonType.Array);
            foreach (var i in items) d.Add(i);
            return d;
        }

        static int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        JsonData SoldierJson(Account a, Soldier s)
        {
            bool used = a.Attack.Terms.Concat(a.Defend.Terms).Any(t => t.Code == s.Id);
            return Obj("id", s.Id, "level", s.Level, "armid", s.ArmId, "mood", s.Mood,
                "type", RI(ArmRow(s.ArmId, s.Level), "soldierType"), "isUsed", used ? 1 : 0);
        }

        static JsonData TermJson(Term t)
        {
            return Obj("code", t.Code, "level", t.Level, "armid", t.ArmId, "type", t.Type,
                "x", t.X, "y", t.Y, "rotation", t.Rotation, "scale", t.Scale);
        }

        static JsonData TermsJson(Formation f) { return Arr(f.Terms.Select(TermJson)); }

        static Term ParseTerm(JsonData j)
        {
            return new Term { Code = RI(j, "code"), Level = RI(j, "level", 1), ArmId = RI(j, "armid"), Type = RI(j, "type"),
                X = RD(j, "x"), Y = RD(j, "y"), Rotation = RD(j, "rotation"), Scale = Has(j, "scale") ? RD(j, "scale") : 1 };
        }

        #endregion

        #region Accounts and seeds

        Account NewAccount(string username, string password)
        {
            var a = new Account { Uid = _nextUid++, Username = username, Password = password, Gold = StartGold, Diamond = StartDiamond };
            a.Auth = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            foreach (var g in Girls) a.Girls[g.Id] = new GirlOwn { Owned = g.Owned };
            a.Opened.Add(StartX + "," + StartY);
            a.Boxes.Add((StartX + 1) + "," + (StartY - 1) + ",1"); // boxes: "x,y,real"
            a.Boxes.Add(StartX + "," + (StartY + 1) + ",0");
            var firstBoat = Rows("config_boat").FirstOrDefault();
            if (firstBoat != null) a.Boats.Add(RI(firstBoat, "id"));
            var shield = ShieldRow();
            var soldiers = new List<Soldier>();
            if (shield != null) soldiers.Add(AddSoldier(a, RI(shield, "armid"), RI(shield, "level", 1)));
            a.Attack = StartFormation(a, soldiers);
            a.Defend = StartFormation(a, soldiers);
            a.ShopArms = RandomShop(shield);
            _byUid[a.Uid] = a;
            _byName[username] = a;
            return a;
        }

        Soldier AddSoldier(Account a, int armid, int level)
        {
            var s = new Soldier { Id = _nextSoldier++, ArmId = armid, Level = level };
            a.Soldiers.Add(s);
            return s;
        }

        /// <summary>The hull of the first boat (its template terms from config_boat, else a flag and
        /// a chest) with the soldiers standing on it.</summary>
        Formation StartFormation(Account a, List<Soldier> soldiers)
        {
            var f = new Formation { BoatId = a.Boats.Count > 0 ? a.Boats[0] : 1 };
            var row = RowById("config_boat", f.BoatId);
            try
            {
                JsonData data = Has(row, "data") ? (row["data"].IsString ? JsonMapper.ToObject((string)row["data"]) : row["data"]) : null;
                for (int i = 0; data != null && data.IsArray && i < data.Count; i++)
                {
                    var t = ParseTerm(data[i]);
                    t.Code = 0; t.Type = 2;
                    f.Terms.Add(t);
                }
            }
            catch (Exception) { }
            if (!f.Terms.Any(t => t.ArmId == 10000)) f.Terms.Add(new Term { ArmId = 10000, X = 0, Y = 0.2 });
            if (!f.Terms.Any(t => t.ArmId == 10100)) f.Terms.Add(new Term { ArmId = 10100, X = -1.5, Y = 1.5 });
            foreach (var t in f.Terms.Where(t => t.ArmId == 10100)) t.Level = 1; // the main page finds "10100_1_0"
            double minX = f.Terms.Min(t => t.X), maxX = f.Terms.Max(t => t.X), y = f.Terms.First(t => t.ArmId == 10000).Y; // on deck, as the chest
            if (maxX - minX < 2) { minX -= 1.5; maxX += 1.5; }
            for (int i = 0; i < soldiers.Count; i++)
            {
                var s = soldiers[i];
                double x = Math.Round(minX + (maxX - minX) * (i + 1) / (soldiers.Count + 1), 2);
                f.Terms.Add(new Term { Code = s.Id, ArmId = s.ArmId, Level = s.Level, Type = 1, X = x, Y = Math.Round(y, 2), Rotation = 0, Scale = 1 });
            }
            return f;
        }

        List<int> RandomShop(JsonData first)
        {
            var rows = ShopArmRows().OrderBy(r => _rnd.Next()).Select(r => RI(r, "id")).ToList();
            if (first != null) { rows.Remove(RI(first, "id")); rows.Insert(0, RI(first, "id")); }
            return rows.Take(6).ToList();
        }

        /// <summary>The seeded players (fleets to search, rows to rank) and the camps. Tables that
        /// are not there yet give them a fleet of flag and chest only.</summary>
        void Seed()
        {
            if (_seeded) return;
            _seeded = true;
            foreach (var c in CampSeed) _camps.Add(new Camp { X = c[0], Y = c[1], Holder = c[2] });
            var flags = Rows("config_flag").Select(r => RS(r, "icon")).Where(s => s.Length > 0).ToList();
            string navyFlag = flags.FirstOrDefault(f => f.StartsWith("navyflag")) ?? "navyflag_1";
            string pirateFlag = flags.FirstOrDefault(f => !f.StartsWith("navyflag")) ?? "pirateflag_1";
            var arms = ShopArmRows();
            var seeds = new[]
            {
                new { Uid = 10001, Name = "海军上将", Integral = 120, X = 51, Y = 50, Gold = 80000, Navy = true },
                new { Uid = 10002, Name = "黑胡子", Integral = -80, X = 50, Y = 51, Gold = 150000, Navy = false },
                new { Uid = 10003, Name = "蓝鲸舰长", Integral = 15, X = 49, Y = 50, Gold = 8000, Navy = true },
                new { Uid = 10004, Name = "独眼杰克", Integral = -300, X = 51, Y = 51, Gold = 600000, Navy = false },
                new { Uid = 10005, Name = "红胡子", Integral = -20, X = 50, Y = 49, Gold = 3000, Navy = false },
            };
            int saveNext = _nextUid;
            for (int n = 0; n < seeds.Length; n++)
            {
                var s = seeds[n];
                _nextUid = s.Uid;
                var a = NewAccount("seed" + (n + 1), "123456");
                a.Nickname = s.Name; a.Integral = s.Integral; a.PosX = s.X; a.PosY = s.Y; a.Gold = s.Gold;
                a.Face = s.Navy ? navyFlag : pirateFlag;
                a.GuideIds = string.Concat(Rows("Guide").Select(r => RI(r, "ID") + ","));
                var soldiers = new List<Soldier>(a.Soldiers);
                for (int i = 0; i < 2 + n % 3 && arms.Count > 0; i++)
                {
                    var row = arms[(n * 3 + i) % arms.Count];
                    int level = 1 + (n + i) % 3;
                    soldiers.Add(AddSoldier(a, RI(row, "armid"), ArmRow(RI(row, "armid"), level) != null ? level : 1));
                }
                a.Attack = StartFormation(a, soldiers);
                a.Defend = StartFormation(a, soldiers);
                a.Logs.Add("港口平安无事。");
            }
            _nextUid = saveNext;
        }

        JsonData Login(string username, string password, bool web)
        {
            if (string.IsNullOrWhiteSpace(username)) throw new Refusal(2, "用户名不能为空");
            if (web && string.IsNullOrEmpty(password)) throw new Refusal(2, "账号密码不能为空！");
            Account a;
            if (!_byName.TryGetValue(username, out a)) a = NewAccount(username, password);
            else if (web && a.Password != null && a.Password != password) throw new Refusal(3, "密码错误");
            else if (web && a.Password == null) a.Password = password;
            var boxes = new List<JsonData>(a.Boxes.Select(b => (JsonData)b)) { "-1,-1," + a.CampReceived };
            return Obj("uid", a.Uid, "username", a.Username, "nickname", a.Nickname, "face", a.Face, "auth", a.Auth,
                "glod", a.Gold, "diamond", a.Diamond, "integral", a.Integral, "posx", a.PosX, "posy", a.PosY,
                "armsnum", a.ArmsNum, "guideids", a.GuideIds, "togoldnum", a.ToGoldNum, "togoldtolnum", ToGoldTotal,
                "scnum", a.ScNum, "hzhjnum", a.HzhjNum, "lasttime", a.LastTime, "warState", WarState(a),
                "giftsmaps", Arr(boxes), "holdmappct", HoldMapPct(), "mzlist", GirlList(a));
        }

        JsonData EditMember(Account a, string nickname)
        {
            if (nickname.Length <= 2) throw new Refusal(2, "名字太短");
            if (nickname.Length > 8) throw new Refusal(2, "名字太长");
            if (_byUid.Values.Any(o => o != a && o.Nickname == nickname)) throw new Refusal(2, "名字已被使用");
            a.Nickname = nickname;
            return Obj("uid", a.Uid, "nickname", a.Nickname, "face", a.Face);
        }

        static bool IsNavy(Account a) { return a.Integral >= 0; }

        void Charge(Account a, int price, bool diamonds)
        {
            if (diamonds)
            {
                if (a.Diamond < price) throw new Refusal(6, "钻石不足");
                a.Diamond -= price;
            }
            else
            {
                if (a.Gold < price) throw new Refusal(5, "金币不足");
                a.Gold -= price;
            }
        }

        #endregion

        #region Port: soldiers, boats, formations

        JsonData GetFormation(Account a, string type)
        {
            bool attack = type == "attack" || type == "1";
            var f = attack ? a.Attack : a.Defend;
            return Obj("type", attack ? "attack" : "deffend", "boatid", f.BoatId, "list", TermsJson(f));
        }

        JsonData SaveFormation(Account a, Req q)
        {
            string type = q.Str("type");
            if (type != "1" && type != "2" && type != "attack" && type != "deffend") throw new Refusal(2, "阵型类型错误");
            var terms = new List<Term>();
            try
            {
                JsonData data = JsonMapper.ToObject(q.Str("data"));
                for (int i = 0; i < data.Count; i++) terms.Add(ParseTerm(data[i]));
            }
            catch (Exception) { throw new Refusal(2, "阵型数据错误"); }
            foreach (var t in terms.Where(t => t.Code != 0))
            {
                var s = a.Soldiers.FirstOrDefault(x => x.Id == t.Code);
                if (s == null) throw new Refusal(2, "小兵不存在：" + t.Code);
                t.ArmId = s.ArmId; t.Level = s.Level; t.Type = 1;
            }
            if (terms.Where(t => t.Code != 0).GroupBy(t => t.Code).Any(g => g.Count() > 1)) throw new Refusal(2, "同一个小兵不能重复放置");
            var f = new Formation { BoatId = q.Has("boatid") ? q.Int("boatid") : 0, Terms = terms };
            if (type == "1" || type == "attack") a.Attack = f; else a.Defend = f;
            return Obj("type", type == "1" || type == "attack" ? "attack" : "deffend", "boatid", f.BoatId, "num", terms.Count);
        }

        Soldier OwnSoldier(Account a, int id)
        {
            var s = a.Soldiers.FirstOrDefault(x => x.Id == id);
            if (s == null) throw new Refusal(2, "小兵不存在");
            return s;
        }

        void RemoveSoldier(Account a, Soldier s)
        {
            a.Soldiers.Remove(s);
            a.Attack.Terms.RemoveAll(t => t.Code == s.Id);
            a.Defend.Terms.RemoveAll(t => t.Code == s.Id);
        }

        JsonData Dismiss(Account a, int id)
        {
            RemoveSoldier(a, OwnSoldier(a, id));
            return Obj("id", id);
        }

        JsonData Eat(Account a, string ids)
        {
            var soldiers = ids.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => { int i; int.TryParse(s, out i); return OwnSoldier(a, i); }).Distinct().ToList();
            if (soldiers.Count == 0) throw new Refusal(2, "没有选择小兵");
            int price = soldiers.Sum(s => RI(ArmRow(s.ArmId, s.Level), "moodprice") * (20 - Math.Min(20, s.Mood)));
            Charge(a, price, false);
            foreach (var s in soldiers) s.Mood = 20;
            return Obj("gold", a.Gold, "price", price, "ids", string.Join(",", soldiers.Select(s => s.Id)) + ",", "mood", 20);
        }

        /// <summary>Merge: the soldier "id" gains a level, another of the same arm and level is used
        /// up ("delid"); the next level's price is paid in gold.</summary>
        JsonData UpgradeArm(Account a, int id)
        {
            var s = OwnSoldier(a, id);
            var next = ArmRow(s.ArmId, s.Level + 1);
            if (s.Level >= 10 || next == null) throw new Refusal(7, "小兵等级已经达到上限！");
            var other = a.Soldiers.Where(x => x != s && x.ArmId == s.ArmId && x.Level == s.Level)
                .OrderBy(x => a.Attack.Terms.Concat(a.Defend.Terms).Any(t => t.Code == x.Id) ? 1 : 0).ThenBy(x => x.Id).FirstOrDefault();
            if (other == null) throw new Refusal(7, "兵营里没有同类型同等级的小兵！");
            Charge(a, RI(next, "price"), false);
            RemoveSoldier(a, other);
            s.Level++;
            foreach (var t in a.Attack.Terms.Concat(a.Defend.Terms).Where(t => t.Code == s.Id)) t.Level = s.Level;
            return Obj("id", s.Id, "delid", other.Id, "level", s.Level, "gold", a.Gold);
        }

        JsonData ExtendArmsNum(Account a)
        {
            Charge(a, 10 * (a.ArmsNum - 19) * 2, true);
            a.ArmsNum++;
            return a.Diamond;
        }

        /// <summary>Priced in config_arms: pricetype 1 diamonds, otherwise gold (as CityPanel checks).</summary>
        JsonData BuyArm(Account a, int id)
        {
            var row = ArmRowById(id);
            if (row == null || SpecialArms.Contains(RI(row, "armid"))) throw new Refusal(2, "没有这个小兵");
            if (a.Soldiers.Count >= a.ArmsNum) throw new Refusal(7, "兵营仓库已达上限，请升级仓库后购买");
            bool diamonds = RI(row, "pricetype") == 1;
            Charge(a, RI(row, "price"), diamonds);
            a.ShopArms.Remove(id);
            var s = AddSoldier(a, RI(row, "armid"), RI(row, "level", 1));
            return Obj("id", s.Id, "level", s.Level, "armid", s.ArmId, "mood", s.Mood, "gold", a.Gold, "diamond", a.Diamond);
        }

        JsonData BuyBoat(Account a, int id)
        {
            var row = RowById("config_boat", id);
            if (row == null) throw new Refusal(2, "没有这艘船");
            if (a.Boats.Contains(id)) throw new Refusal(7, "已经拥有这艘船");
            Charge(a, RI(row, "price"), RI(row, "pricetype") == 1);
            a.Boats.Add(id);
            a.ShopBoats.Remove(id);
            return Obj("id", id, "gold", a.Gold, "diamond", a.Diamond);
        }

        JsonData FlushArm(Account a, bool paid)
        {
            if (paid) { Charge(a, FlushPrice, true); a.ShopArms = RandomShop(null); }
            else if (a.ShopArms.Count == 0) a.ShopArms = RandomShop(null);
            return Obj("flush", 1, "flushprice", FlushPrice, "diamond", a.Diamond, "ids", string.Join(",", a.ShopArms));
        }

        JsonData FlushBoat(Account a, bool paid)
        {
            if (paid) Charge(a, FlushPrice, true);
            if (paid || a.ShopBoats.Count == 0)
                a.ShopBoats = Rows("config_boat").Select(r => RI(r, "id")).Where(i => !a.Boats.Contains(i)).OrderBy(i => _rnd.Next()).Take(4).ToList();
            return Obj("flush", 1, "flushprice", FlushPrice, "diamond", a.Diamond, "ids", string.Join(",", a.ShopBoats));
        }

        JsonData BuyFlag(Account a, int id)
        {
            var row = RowById("config_flag", id);
            if (row == null) throw new Refusal(2, "没有这面旗帜");
            if (RS(row, "icon") == a.Face) throw new Refusal(7, "无法更换相同的旗帜");
            Charge(a, RI(row, "price"), true);
            a.Face = RS(row, "icon");
            return a.Diamond;
        }

        JsonData DiamondToGold(Account a)
        {
            if (a.ToGoldNum >= ToGoldTotal) throw new Refusal(7, "今日兑换次数已用完");
            Charge(a, 100, true);
            a.Gold += 100000;
            a.ToGoldNum++;
            return Obj("tolnum", ToGoldTotal, "curnum", a.ToGoldNum, "gold", a.Gold, "diamond", a.Diamond);
        }

        JsonData Exchange(Account a, string code)
        {
            if (!string.Equals(code, RedeemCode, StringComparison.OrdinalIgnoreCase)) throw new Refusal(8, "兑换码无效");
            if (!a.UsedCodes.Add(RedeemCode)) throw new Refusal(8, "兑换码已使用");
            var alist = new List<JsonData>();
            foreach (var row in new[] { ShieldRow(), ShopArmRows().FirstOrDefault(r => r != ShieldRow()) }.Where(r => r != null))
                alist.Add(SoldierJson(a, AddSoldier(a, RI(row, "armid"), RI(row, "level", 1))));
            a.Gold += 50000;
            a.Diamond += 200;
            var r = Obj("alist", Arr(alist), "gold", 50000, "diamond", 200);
            int boat = Rows("config_boat").Select(b => RI(b, "id")).FirstOrDefault(b => !a.Boats.Contains(b));
            if (boat != 0) { a.Boats.Add(boat); a.ShopBoats.Remove(boat); r["boat"] = boat; } // none left to give: no boat
            return r;
        }

        #endregion

        #region Sea: map, camps, search, battle

        static string Key(int x, int y) { return x + "," + y; }

        Camp CampAt(int x, int y) { return _camps.FirstOrDefault(c => c.X == x && c.Y == y); }

        /// <summary>"x,y,flag[,camp]": flag 1 for an opened island cell (in config_map); camps carry
        /// their holder (1 navy, 0 pirate) and are listed opened or not.</summary>
        JsonData OpenMapList(Account a)
        {
            var land = MapCells();
            var list = new List<JsonData>();
            foreach (string cell in a.Opened)
            {
                var p = cell.Split(',');
                var camp = CampAt(int.Parse(p[0]), int.Parse(p[1]));
                list.Add(cell + "," + (land.Contains(cell) ? 1 : 0) + (camp != null ? "," + camp.Holder : ""));
            }
            foreach (var c in _camps.Where(c => !a.Opened.Contains(Key(c.X, c.Y))))
                list.Add(Key(c.X, c.Y) + ",0," + c.Holder);
            return Arr(list);
        }

        string HoldMapPct()
        {
            int navy = _camps.Count(c => c.Holder == 1), all = Math.Max(1, _camps.Count);
            return navy * 100 / all + "," + (_camps.Count - navy) * 100 / all;
        }

        string WarState(Account a)
        {
            int navy = _camps.Count(c => c.Holder == 1), pirate = _camps.Count - navy;
            bool win = IsNavy(a) ? navy > pirate : pirate > navy;
            return a.Wars + "," + (win ? 1 : 0);
        }

        JsonData HoldMap()
        {
            return Arr(_camps.Select(c => (JsonData)(Key(c.X, c.Y) + "," + c.Holder + "," + (c.Holder == 1 ? "navy" : "pirate") + "_0_1")));
        }

        JsonData PosInfo(int x, int y)
        {
            var here = _byUid.Values.Where(o => o.PosX == x && o.PosY == y && o.Nickname != "").ToList();
            var camp = CampAt(x, y);
            return Obj("easy", Easy(x, y), "hjnum", here.Count(IsNavy), "hznum", here.Count(o => !IsNavy(o)),
                "holdtype", camp == null ? -1 : camp.Holder, "time", camp == null ? 0 : Math.Max(0, camp.ProtectUntil - Now()),
                "x", x, "y", y);
        }

        JsonData OpenMap(Account a, int x, int y)
        {
            bool isNew = a.Opened.Add(Key(x, y));
            var boats = _byUid.Values.Where(o => o != a && o.PosX == x && o.PosY == y && o.Nickname != "")
                .Select(o => Obj("uid", o.Uid, "nickname", o.Nickname, "integral", o.Integral, "face", o.Face, "posx", o.PosX, "posy", o.PosY));
            return Obj("isok", isNew ? 1 : 0, "x", x, "y", y, "flag", MapCells().Contains(Key(x, y)) ? 1 : 0, "list", Arr(boats));
        }

        /// <summary>way 0 private ships (any other player), 1 navy, 2 and more pirates; duid given:
        /// the same fleet again, not counted as a search.</summary>
        JsonData FindFormation(Account a, Req q, int duid)
        {
            int x = q.Int("posx"), y = q.Int("posy");
            Account target;
            if (duid != 0)
            {
                if (!_byUid.TryGetValue(duid, out target) || target == a) throw new Refusal(2, "目标船队不存在");
            }
            else
            {
                int way = q.Has("way") ? q.Int("way") : 0;
                if ((way == 0 ? a.ScNum : a.HzhjNum) >= SearchLimit) throw new Refusal(7, "今日搜索次数已用完");
                var candidates = _byUid.Values.Where(o => o != a && o.Nickname != "" && (way == 0 || (way == 1) == IsNavy(o))).ToList();
                if (candidates.Count == 0) throw new Refusal(7, "附近没有发现船只");
                var near = candidates.Where(o => o.PosX == x && o.PosY == y).ToList();
                var pool = near.Count > 0 ? near : candidates;
                target = pool[_rnd.Next(pool.Count)];
                if (way == 0) a.ScNum++; else a.HzhjNum++;
                a.LastWay = way;
            }
            return Obj("duid", target.Uid, "nickname", target.Nickname, "integral", target.Integral, "list", TermsJson(target.Defend),
                "boatid", target.Defend.BoatId, "flag", target.Face, "pos", Key(x, y), "gold", target.Gold,
                "hzhjnum", a.HzhjNum, "scnum", a.ScNum);
        }

        /// <summary>A won fight against navy (way 1) moves the integral towards pirate, against
        /// pirates towards navy (the win screen's "-1"/"+1"), by WinIntegral; a lost one leaves it; private ships (way 0) pay a bonus by the
        /// sea's difficulty (attglod). A win opens the cell and takes a camp there.</summary>
        JsonData SaveResult(Account a, Req q)
        {
            bool win = q.Str("iswin") == "1";
            Account target;
            _byUid.TryGetValue(q.Has("attackuid") ? q.Int("attackuid") : 0, out target);
            int way = a.LastWay, gold = 0, attglod = 0, now = Now();
            if (win)
            {
                if (way == 1) a.Integral -= WinIntegral; else if (way >= 2) a.Integral += WinIntegral;
                if (way == 0) { attglod = 200 * (Easy(a.PosX, a.PosY) + 1); gold = 1000 + attglod; }
                else
                {
                    int loot = target == null ? 0 : Math.Min(target.Gold / 10, 20000);
                    if (target != null) target.Gold -= loot;
                    gold = 500 + loot;
                }
                a.Gold += gold;
                a.Wins++;
            }
            var alive = new HashSet<string>(q.Str("aliveids").Split(',', StringSplitOptions.RemoveEmptyEntries));
            foreach (var t in a.Attack.Terms.Where(t => t.Code != 0))
            {
                var s = a.Soldiers.FirstOrDefault(x => x.Id == t.Code);
                if (s != null) s.Mood = Math.Max(0, s.Mood - (alive.Contains(t.Code.ToString()) ? 1 : 2));
            }
            var pos = Obj("isok", 0, "x", 0, "y", 0);
            var p = q.Str("pos").Split(',', '_');
            int px, py;
            if (p.Length >= 2 && int.TryParse(p[0], out px) && int.TryParse(p[1], out py))
            {
                pos["x"] = px; pos["y"] = py;
                if (win && a.Opened.Add(Key(px, py))) pos["isok"] = 1;
                var camp = CampAt(px, py);
                if (win && camp != null && camp.ProtectUntil <= now) { camp.Holder = IsNavy(a) ? 1 : 0; camp.ProtectUntil = now + 3600; }
            }
            a.Wars++;
            a.LastTime = now;
            string when = DateTimeOffset.FromUnixTimeSeconds(now).ToLocalTime().ToString("MM-dd HH:mm");
            string them = target == null ? "私船" : target.Nickname;
            a.Logs.Insert(0, when + " 你攻击了[" + them + "]，" + (win ? "胜利，获得金币" + gold : "失败") + "。");
            if (target != null)
                target.Logs.Insert(0, when + " [" + a.Nickname + "]攻击了你的船队，" + (win ? "你失败了" : "你防守成功") + "。");
            var r = Obj("integral", a.Integral, "gold", gold, "pos", pos, "holdmap", HoldMap(), "warState", WarState(a), "lasttime", a.LastTime);
            if (win && way == 0) r["attglod"] = attglod;
            return r;
        }

        /// <summary>A box of giftsmaps at (x, y) (third part 1 holds gold), else the camp reward,
        /// once, for a player whose camp holds more camps.</summary>
        JsonData HoldMapGift(Account a, int x, int y)
        {
            string box = a.Boxes.FirstOrDefault(b => b.StartsWith(Key(x, y) + ","));
            if (box != null)
            {
                a.Boxes.Remove(box);
                int gold = box.EndsWith(",1") ? 5000 : 0;
                a.Gold += gold;
                return Obj("x", x, "y", y, "gold", gold, "diamond", 0, "isok", gold > 0 ? 1 : 0);
            }
            if (a.CampReceived != 0) throw new Refusal(7, "已经领取过了");
            if (WarState(a).EndsWith(",0")) throw new Refusal(7, "本阵营占领的营地不足，无法领取");
            a.CampReceived = 1;
            a.Gold += 10000;
            a.Diamond += 20;
            return Obj("x", x, "y", y, "gold", 10000, "diamond", 20, "isok", 1);
        }

        /// <summary>Explored share: opened island cells over all cells of config_map (a fraction, or
        /// a percent when the milestones are written in percent).</summary>
        JsonData GetGift(Account a)
        {
            var land = MapCells();
            double share = land.Count == 0 ? 0 : (double)a.Opened.Count(land.Contains) / land.Count;
            var rows = Rows("config_explore");
            double scale = rows.Any(r => RD(r, "percent") > 1) ? 100 : 1;
            var got = rows.Where(r => share > 0 && RD(r, "percent") <= share * scale + 1e-9 && !a.ClaimedExplore.Contains(RI(r, "id"))).ToList();
            if (got.Count == 0) throw new Refusal(7, "当前不可领取");
            string ids = "";
            foreach (var r in got)
            {
                a.ClaimedExplore.Add(RI(r, "id"));
                a.Diamond += RI(r, "diamond");
                ids += RI(r, "id") + ",";
            }
            a.GuideIds += ids;
            return ids;
        }

        JsonData TopInfo(Account a, string way)
        {
            bool navy = way != "2";
            var list = _byUid.Values.Where(o => o.Nickname != "" && IsNavy(o) == navy)
                .OrderBy(o => navy ? -o.Integral : o.Integral).ThenBy(o => o.Uid).ToList();
            var rows = list.Take(50).Select((o, i) => Obj("no", i + 1, "uid", o.Uid, "nickname", o.Nickname, "integral", o.Integral, "face", o.Face)).ToList();
            if (IsNavy(a) == navy && a.Nickname != "" && list.IndexOf(a) >= 50)
                rows.Add(Obj("no", 0, "uid", a.Uid, "nickname", a.Nickname, "integral", a.Integral, "face", a.Face));
            return Obj("way", navy ? 1 : 2, "list", Arr(rows));
        }

        JsonData LeaveMsg(Account a, string msg)
        {
            msg = msg.Trim();
            if (msg.Length == 0) throw new Refusal(2, "留言不能为空！");
            if (msg.Length > 100) throw new Refusal(2, "留言太长了！最多发100字");
            _board.Insert(0, Obj("msg", msg, "uid", a.Uid, "id", _nextMsg++, "integral", a.Integral, "nickname", a.Nickname));
            if (_board.Count > 50) _board.RemoveAt(_board.Count - 1);
            return Arr(_board);
        }

        #endregion

        #region Guide and girls

        JsonData UpdateGuide(Account a, int id)
        {
            string step = id + ",";
            bool isNew = !("," + a.GuideIds).Contains("," + step);
            int gold = 0;
            if (isNew)
            {
                a.GuideIds += step;
                GuideGold.TryGetValue(id, out gold);
                a.Gold += gold;
            }
            var r = Obj("guideids", a.GuideIds, "gold", gold);
            var shield = ShieldRow();
            if (isNew && id == GiftStep && shield != null)
                r["arm"] = SoldierJson(a, AddSoldier(a, RI(shield, "armid"), RI(shield, "level", 1)));
            return r;
        }

        JsonData GirlJson(Account a, GirlDef g)
        {
            var own = a.Girls[g.Id];
            double value = Math.Round(g.Base + g.PerLevel * (own.Level - 1), 4);
            var j = Obj("id", g.Id, "icon", g.Icon, "effect", g.Effect, "effectType", g.EffectType, "effectvalue", value,
                "information", g.Info, "condition", g.Condition, "isme", own.Owned ? 1 : 0, "level", own.Level,
                "price", g.Price, "priceType", g.PriceType, "givePric", g.GivePric,
                "upprice", g.UpPrice * (1 + (own.Level - 1) / 10), "uppriceType", g.UpPriceType, "lastusedtime", own.LastUsed);
            if (!own.Owned)
                j["state"] = Obj("canopend", a.Wins >= g.MaxNum ? 1 : 0, "curnum", Math.Min(a.Wins, g.MaxNum), "maxnum", g.MaxNum);
            return j;
        }

        JsonData GirlList(Account a) { return Arr(Girls.Select(g => GirlJson(a, g))); }

        GirlDef OwnGirl(Account a, string id)
        {
            var g = Girls.FirstOrDefault(x => x.Id == id);
            if (g == null || !a.Girls[id].Owned) throw new Refusal(2, "还没有得到她的芳心");
            return g;
        }

        JsonData UpgradeGirl(Account a, string id)
        {
            var g = OwnGirl(a, id);
            var own = a.Girls[id];
            if (own.Level >= g.Cap) throw new Refusal(7, "等级已达到上限，无法升级");
            Charge(a, g.UpPrice * (1 + (own.Level - 1) / 10), g.UpPriceType != 1);
            own.Level++;
            var j = GirlJson(a, g);
            j["gold"] = a.Gold;
            j["diamond"] = a.Diamond;
            return j;
        }

        /// <summary>mz1005 pays gold, mz1008 feeds soldiers back to full mood; 6 h cooldown.</summary>
        JsonData UseGirl(Account a, string id)
        {
            var g = OwnGirl(a, id);
            var own = a.Girls[id];
            if (id != "mz1005" && id != "mz1008" && id != "mz1012") throw new Refusal(2, "她没有可使用的能力");
            int now = Now();
            if (own.LastUsed > 0 && now - own.LastUsed <= GirlCooldown) throw new Refusal(7, "还在休息中，请稍后再来");
            own.LastUsed = now;
            int value = (int)Math.Round(g.Base + g.PerLevel * (own.Level - 1));
            int gold = 0;
            var list = new List<JsonData>();
            if (id == "mz1008")
            {
                foreach (var s in a.Soldiers.Where(s => s.Mood < 20).OrderBy(s => _rnd.Next()).Take(value).ToList())
                {
                    s.Mood = 20;
                    list.Add(SoldierJson(a, s));
                }
            }
            else gold = value;
            a.Gold += gold;
            return Obj("meiziid", id, "lastusedtime", now, "gold", gold, "diamond", 0, "list", Arr(list));
        }

        #endregion
    }
}
