/*
 * Central store for the session: player data, every config table loaded from files, and battle,
 * map and guide state that other scenes read and write. Awake creates every collection and
 * immediately loads the config-version and app-version files. The other tables load later, one per
 * call to loadGameCfg with an index from 0 to 10. Each loader reads a file through
 * FileUtils.ReadFile, parses its array with LitJson, converts each row to a model object, and adds
 * it to a dictionary or list. Collections are created once in Awake, so OnSubDiscard must clear
 * them before loading again, or duplicate keys make Add throw.
 */
using UnityEngine;
using DG.Tweening;

using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using LitJson;


/// <summary>
/// 游戏数据，配置加载
/// </summary>
public class GsGameData : Singleton<GsGameData>
{
    public sGameProperty GameProperty;
    /// <summary>
    /// 请求地址
    /// </summary>
    public string postUrl = "http://api.game.example:808/api/app/";
    /// <summary>
    /// 认证信息
    /// </summary>
    public string auth = string.Empty;
    /// <summary>
    /// 渠道Id
    /// </summary>
    public string apkChannel = "gw";

    public string apkDownLoadUrl = "http://download.game.example/app/app.apk";
    /// <summary>
    /// 用户名
    /// </summary>
    public string username;
    /// <summary>
    /// 账号信息
    /// </summary>
    public UserAccount useraccount = new UserAccount();

    public VersionCfg versionCfg;

    /// <summary>
    /// 玩家数据
    /// </summary>
    public PlayerInfo player;

    /// <summary>
    /// 小兵字典库  key:armid_level
    /// </summary>
    public Dictionary<string, SoldierInfo> soldierCfg_1;

    /// <summary>
    /// 小兵字典库  key:id
    /// </summary>
    public Dictionary<int, SoldierInfo> soldierCfg_2;

    /// <summary>
    /// 武器字典库
    /// </summary>
    public Dictionary<int, WeaponInfo> weaponCfg;

    /// <summary>
    /// 子弹字典库
    /// </summary>
    public Dictionary<int, BulletInfo> bulletCfg;

    /// <summary>
    /// 旗帜字典库
    /// </summary>
    public Dictionary<int, FlagInfo> flagCfg;

    /// <summary>
    /// 船字典库
    /// </summary>
    public Dictionary<int, BoatInfo> boatCfg;

    /// <summary>
    /// 积分字典库
    /// </summary>
    public List<Integral> integCfg;

    /// <summary>
    /// 攻击用的船
    /// </summary>
    public int nAttackBoadId;
    /// <summary>
    /// 防守用的船
    /// </summary>
    public int nDefenseBoadId;
    /// <summary>
    /// 地图字典库
    /// </summary>
    public Dictionary<string, MapItem> mapitemCfg;
    public List<string> strConfig;
    public bool IsCanLoad = false;

    /// <summary>
    /// 充值字典库
    /// </summary>
    public  Dictionary<int, Recharge> rechargeCfg;

    public Dictionary<int, XploreCfg> DicXploreCfg;

    public Dictionary<int, FAQCfg> DicFAQCfg;

    /// <summary>
    /// Set by Config.getTitleByIntegral from the matched integral row, together with IntegId; both
    /// keep their previous values when no row matches.
    /// </summary>
    public float IntegAddattack = 0;

    /// <summary>
    /// Set by Config.GetFlagHp to the addhp of the flag whose icon matches player.face.
    /// </summary>
    public int FlagHp = 0;
    public int IntegId = 0;

    /// <summary>
    /// 阵营军部
    /// </summary>
    public List<string> NavalCamp;
    public List<string> PirateCamp;
    public int lasttime;
    public string PVPCount;
    public int IsCampWin;
    public int IsCampReceive;
    public List<string> BoxGiftList;

    /// <summary>
    /// 地侧攻打防守的小兵数据
    /// </summary>
    public    List<TermInfo> attackTerms ;
    public    List<TermInfo> defendTerms ;

    /// <summary>
    /// 军备背包
    /// </summary>
    public Dictionary<int, PropInfo> propArmData ;

    /// <summary>
    /// 道具背包
    /// </summary>
    public List<int> propBoatData ;

    /// <summary>
    /// 解锁地图
    /// </summary>
    public List<string> openMapList;
    public SearchInfo searchinfo;
    /// <summary>
    /// 攻打时的船的方向
    /// </summary>
    public float fDegree;

    /// <summary>
    /// 解锁海域塞网
    /// </summary>
    public bool IsReceive;
    /// <summary>
    /// 攻打他人
    /// </summary>
    public string offenBoatData;
    /// <summary>
    /// 攻打他人的旗帜
    /// </summary>
    public string offenBoatFlag;

    public List<GirlInfo> girlList;
    public int nCurtime;
    public string strPos;

    /// <summary>
    /// 场景 0 航行 1 攻击 2 防御
    /// </summary>
    public  SceneManage.SceneId Scene;
    public bool IsSearch = true;
    public   bool IsClickArm = true;
    public  bool IsSail = true;
    public int nBoat = 1;
    /// <summary>
    /// 新手引导
    /// </summary>
    public Dictionary<int, zGuideCfg> guideCfgMap;
    public string strGuideid;
    public bool IsNoviceGuide = false;
    public int nStep;
    public  bool bgmSwitch = true;
    public  bool effetMusicSwitch = true;
    public  bool IsGuide = true;

    public Dictionary<string, ConfigVersion> configCfgMap;

    /// <summary>
    /// Every collection must exist before a loader adds to it, so the two loaders run last, and
    /// FileUtils' instance must already be available by then. runInBackground keeps the game
    /// updating while unfocused, and the frame rate is capped at 45.
    /// </summary>
    void Awake()
    {
        Debug.Log(SystemInfo.deviceUniqueIdentifier);
        Debug.Log("加载GsGameData");
        Application.runInBackground = true;
        Application.targetFrameRate = 45;
        player = new PlayerInfo();
        player.uid = string.Empty;

        soldierCfg_1 = new Dictionary<string, SoldierInfo>();
        soldierCfg_2 = new Dictionary<int, SoldierInfo>();

        weaponCfg = new Dictionary<int, WeaponInfo>();
        bulletCfg = new Dictionary<int, BulletInfo>();

        flagCfg = new Dictionary<int, FlagInfo>();
        integCfg = new List<Integral>();
        boatCfg = new Dictionary<int, BoatInfo>();

        mapitemCfg = new Dictionary<string, MapItem>();

        rechargeCfg = new Dictionary<int, Recharge>();

        DicFAQCfg = new Dictionary<int, FAQCfg>();


        attackTerms = new List<TermInfo>();
        defendTerms = new List<TermInfo>();
        propArmData = new Dictionary<int, PropInfo>();
        propBoatData = new List<int>();
        openMapList = new List<string>();
        searchinfo = new SearchInfo();


        girlList = new List<GirlInfo>();

        configCfgMap = new Dictionary<string,ConfigVersion>();
        strConfig = new List<string>();

        guideCfgMap = new Dictionary<int, zGuideCfg>();

        versionCfg = new VersionCfg();

        DicXploreCfg = new Dictionary<int, XploreCfg>();

        PirateCamp = new List<string>();
        NavalCamp = new List<string>();
        BoxGiftList = new List<string>();
        LoadConfigCfg();
        LoadVersionCfg();

    }

    /// <summary>
    /// Each row overwrites versionCfg, so the last row of data wins. When the text is empty, the
    /// blank VersionCfg created in Awake stays.
    /// </summary>
    public void LoadVersionCfg()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("conf_version");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            for (int i = 0; i < jsonData["data"].Count; i++)
            {
                versionCfg = JsonUtility.FromJson<VersionCfg>(jsonData["data"][i].ToJson());
            }
        }
    }

    /// <summary>
    /// Reads the configversion array, not data, and casts table and value as strings, so both must
    /// be JSON strings. A repeated table name makes Add throw. Because Awake already calls this, a
    /// second call without clearing configCfgMap throws on the first row.
    /// </summary>
    public void LoadConfigCfg()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("configversion");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData data = jsonData["configversion"];
            for (int i = 0; i < data.Count; i++)
            {
                ConfigVersion cfg = new ConfigVersion();
                cfg.table = (string)data[i]["table"];
                cfg.value = (string)data[i]["value"];
                configCfgMap.Add(cfg.table, cfg);               
            }

        }
    }

   
    /// <summary>
    ///  武器加载
    /// </summary>
    public  void LoadWeaponCfg()
    {
        // Each row is turned back into JSON with ToJson and parsed again by JsonUtility into a
        // WeaponInfo. The loaders below follow the same pattern and differ only in file name,
        // target type and key.
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_weapon");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                WeaponInfo info = JsonUtility.FromJson<WeaponInfo>(mapRow[i].ToJson());
                // Add throws on a repeated id, whether it comes from the file or from a second
                // load without OnSubDiscard.
                weaponCfg.Add(info.id, info);
            }

        }
        
        Debug.Log("武器加载完毕");
    }

    /// <summary>
    /// 小兵加载
    /// </summary>
    public void LoadArmsCfg()
    {
        
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_arms");

        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData data = jsonData["data"];
            for (int i = 0; i < data.Count; i++)
            {
                SoldierInfo info = JsonUtility.FromJson<SoldierInfo>(data[i].ToJson());
                // The same object is stored under two keys, e.g. armid 3 at level 2 as "3_2" in
                // soldierCfg_1 and under its id in soldierCfg_2, so a change through one
                // dictionary shows in the other. If only the id repeats, soldierCfg_1 ends up with
                // one more entry than soldierCfg_2 before the exception.
                soldierCfg_1.Add(info.armid + "_" + info.level, info);
                soldierCfg_2.Add(info.id, info);
            }
        }
        
        Debug.Log("小兵加载完毕");
    }

    /// <summary>
    /// 子弹加载
    /// </summary>
    public  void LoadBulletCfg()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_bullet");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                BulletInfo info = JsonUtility.FromJson<BulletInfo>(mapRow[i].ToJson());
                bulletCfg.Add(info.id, info);
            }
        }
        Debug.Log("子弹加载完毕");
    }

    /// <summary>
    /// 旗帜加载
    /// </summary>
    public  void LoadFlagCfg()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_flag");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                // Flag rows go through LitJson's ToObject<FlagInfo> instead of JsonUtility; it
                // also maps each JSON key onto the public field of the same name.
                FlagInfo info = LitJson.JsonMapper.ToObject<FlagInfo>(mapRow[i].ToJson());
                flagCfg.Add(info.id, info);
            }
        }
        Debug.Log("旗帜加载完毕");
    }

    /// <summary>
    /// 船加载
    /// </summary>
    public  void LoadBoatCfg()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_boat");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                BoatInfo info = JsonUtility.FromJson<BoatInfo>(mapRow[i].ToJson());
                boatCfg.Add(info.id ,info);
            }
        }
        Debug.Log("船加载完毕");
    }

    /// <summary>
    /// 积分加载
    /// </summary>
    public   void LoadIntegralCfg()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_integral");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                Integral info = JsonUtility.FromJson<Integral>(mapRow[i].ToJson());
               // integCfg is a list, so every row is kept with no key check;
               // Config.getTitleByIntegral sorts a copy of it on each call.
               integCfg.Add(info);
            }
        }
        Debug.Log("积分加载完毕");
    }

    /// <summary>
    /// 地图加载
    /// </summary>
    public   void LoadMapCfg()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_map");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                MapItem info = JsonUtility.FromJson<MapItem>(mapRow[i].ToJson());
                // Keyed by position, e.g. posx 12 and posy 5 give "12_5"; two rows at one position
                // make Add throw.
                mapitemCfg.Add( info.posx + "_" + info.posy, info);
            }
        }
        Debug.Log("地图加载完毕");
    }

    /// <summary>
    /// 充值加载
    /// </summary>
    public void LoadRechargeCfg()
    {

        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("Conf_recharge");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                Recharge info = JsonUtility.FromJson<Recharge>(mapRow[i].ToJson());
                // Recharge rows are keyed by code, not by amount.
                rechargeCfg.Add(info.code ,info);
			}
        }
        Debug.Log("充值加载完毕");
    }

    /// <summary>
    /// 新手引导
    /// </summary>
    public   void LoadguideCfgMap()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("Guide");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                zGuideCfg info = JsonUtility.FromJson<zGuideCfg>(mapRow[i].ToJson());
                // Keyed by zGuideCfg.ID.
                guideCfgMap.Add(info.ID, info);
            }
        }
        Debug.Log("新手引导加载完毕");
    }
    /// <summary>
    /// 海域探索完成度配置加载
    /// </summary>
    public void LoadeXplore()
    {
        string cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_explore");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                XploreCfg info = JsonUtility.FromJson<XploreCfg>(mapRow[i].ToJson());
                // Keyed by the armament id, so a repeated id throws.
                DicXploreCfg.Add(info.id,info );
            }
        }
        Debug.Log("海域探索完成度配置加载完毕");
    }

    public void LoadeFaq()
    {

        // Follows the same pattern as the loaders above, keyed by FAQ id.
        var cfg_txt = Singleton<FileUtils>.Instance.ReadFile("config_faq");
        if (cfg_txt != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(cfg_txt);
            JsonData mapRow = jsonData["data"];
            for (int i = 0; i < mapRow.Count; i++)
            {
                FAQCfg info = JsonUtility.FromJson<FAQCfg>(mapRow[i].ToJson());
                DicFAQCfg.Add(info.id, info);
            }
        }


        Debug.Log("小提示配置加载完毕");
    }




     /// <summary>
     /// Maps index 0 to 10 to one loader each: weapons, soldiers, bullets, flags, boats, integral,
     /// map, recharge, guide, explore and FAQ. Any other index does nothing, so a caller can step
     /// an index past 10 without an error. Calling one index twice without OnSubDiscard repeats
     /// keys and throws.
     /// </summary>
     public void loadGameCfg(int index)
    {
        switch (index)
        {
            case 0:
                LoadWeaponCfg();
                break;
            case 1:
                LoadArmsCfg();
                break;
            case 2:
                LoadBulletCfg();
                break;
            case 3:
                LoadFlagCfg();
                break;
            case 4:
                LoadBoatCfg();
                break;
            case 5:
                LoadIntegralCfg();
                break;
            case 6:
                LoadMapCfg();
                break;
            case 7:
                LoadRechargeCfg();
                break;
            case 8:
                LoadguideCfgMap();
                break;
            case 9:
                LoadeXplore();
                break;
            case 10:
                LoadeFaq();
                break;
            default:
                break;
        }
    }
    
     /// <summary>
     /// Empties every collection Awake created so the loaders can run again, and resets guide
     /// progress and IsCanLoad. player, FlagHp, IntegAddattack, versionCfg and searchinfo keep
     /// their values. configCfgMap is emptied too, so it stays empty until LoadConfigCfg runs
     /// again. DOTween.Clear kills every active tween.
     /// </summary>
     public override void OnSubDiscard()
	{	
         soldierCfg_1.Clear();
        soldierCfg_2.Clear();

        weaponCfg.Clear();
        bulletCfg.Clear();

        flagCfg.Clear();
        integCfg.Clear();
        boatCfg.Clear();

        mapitemCfg.Clear();

        rechargeCfg.Clear();

        DicFAQCfg.Clear();


         PirateCamp.Clear();
         NavalCamp.Clear();
        BoxGiftList.Clear();
        attackTerms.Clear();
        defendTerms.Clear();
        propArmData.Clear();
        propBoatData.Clear();
        openMapList.Clear();


        girlList.Clear();

        configCfgMap.Clear();
        strConfig.Clear();

        guideCfgMap.Clear();
        DicXploreCfg.Clear();
        IsNoviceGuide = false;
        strGuideid = null;
        nStep = 0;
        DOTween.Clear();
        IsCanLoad = false;



	}

}
