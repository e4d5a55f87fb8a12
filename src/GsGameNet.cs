/*
 * Signs and posts form requests to the game server, parses the JSON replies and routes each one by
 * its action name into shared game data, UI panels or Messenger broadcasts. Each send method first
 * checks reachability and adds ukey and a time stamp, plus uid and auth for player calls. It then
 * sorts the keys and signs with an MD5 of the sorted values followed by API_KEY. A coroutine posts
 * the form and, when errorno is 0, switches on the action. The config update runs
 * OnRecvConfigVersion, OnReload, OnRetuenLoad, SendConfig and OnRecvConfig in turn, sharing table,
 * strConfig, _isDone and _updataCount.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using System.Net;
using System.Security.Cryptography;
using System.Text;

using Assets.Scripts.Game.Framework;
using UnityEngine;

#endregion

/// <summary>
/// 与服务器通讯处理
/// </summary>
public class GsGameNet : Singleton<GsGameNet>
{
    HttpWebRequest http;
    /// <summary>
    /// Replaced with a new WWWForm on every send, so a coroutine still waiting on an earlier
    /// request keeps its own form instead of one being refilled.
    /// </summary>
    private WWWForm _form;
    /// <summary>
    /// Signature source buffer shared by all send methods; it is emptied before each use, and each
    /// send builds its whole form before returning, so calls never interleave in it.
    /// </summary>
    private StringBuilder _strbuild; //网络参数
    /// <summary>
    /// Body for the blocking HTTP path in GetGameData11: the key=value pairs plus the sign field,
    /// without API_KEY.
    /// </summary>
    private StringBuilder _postData;
    /// <summary>
    /// Scratch list of the caller's table keys, cleared and sorted on each send so the signed
    /// values always follow ascending key order.
    /// </summary>
    private List<string> _keylist; //key
    /// <summary>
    /// Sent to the server as the ukey field and also part of the signed values.
    /// </summary>
    static string U_KEY = "YOUR_U_KEY";
    /// <summary>
    /// Appended to the signature source only; it is never added as a form field, so the server must
    /// hold the same key to check sign.
    /// </summary>
    static string API_KEY = "YOUR_API_KEY";
    /// <summary>
    /// errorno of the most recently parsed reply; every coroutine writes it, so with several
    /// requests in flight it holds whichever finished last.
    /// </summary>
    private int _code; //code

    public GsGameNet()
    {
    }

    /// <summary>
    /// Last panel object looked up from UIManager.UIFormMap when a reply is handed to a panel
    /// component.
    /// </summary>
    private GameObject uiform; //界面

    #region Data Define Define

    /// <summary>
    /// Parameter table reused by the config update chain; OnReload and SendConfig clear it before
    /// each request, and the send methods then add ukey and time to it.
    /// </summary>
    Hashtable table; //请求时的参数
    /// <summary>
    /// The whole configversion reply, kept until every changed table is saved and then written to
    /// configversion.txt.
    /// </summary>
    LitJson.JsonData JsData; //版本信息
    /// <summary>
    /// Number of config tables saved by OnRecvConfig, compared with strConfig.Count to detect the
    /// last one.
    /// </summary>
    private int _updataCount;
    /// <summary>
    /// Set by OnRetuenLoad once every changed table has been requested.
    /// </summary>
    private bool _isDone;

    #endregion

    #region Logic Fun Define

    /// <summary>
    /// Allocates the shared buffers and tables; the send methods and OnRecvConfigVersion use them
    /// without null checks.
    /// </summary>
    private void Awake()
    {
        _strbuild = new StringBuilder();
        _postData = new StringBuilder();
        _keylist = new List<string>();
        _form = new WWWForm();
        table = new Hashtable();
        JsData = new LitJson.JsonData();
    }

        #region 网络请求
        /// <summary>
        /// 获取游戏数据
        /// </summary>
        IEnumerator PostRequest(string action, WWWForm form)
        {
            // The action name is appended to postUrl to form the endpoint, e.g. action
            // configversion posts to postUrl followed by configversion.
            WWW www = new WWW(Singleton<GsGameData>.Instance.postUrl + action, form);

            // Yields until the download completes; the rest runs in a later frame, after the
            // caller's form-building code has returned.
            yield return www;

            if (www.isDone)
            {
                // On a transport error only a log line is written and no handler runs, so the
                // caller gets no callback.
                if (www.error != null)
                {
                    Debug.Log(action + www.error);
                }
                else
                {
                    LitJson.JsonData json = LitJson.JsonMapper.ToObject(www.text);
                    Debug.Log(json.ToJson());
                    _code = (int) json["errorno"];

                    if (_code == 0)
                    {
                        LitJson.JsonData myjson = json["data"];

                        // Only three actions are routed here: saveformationimg is logged,
                        // configversion starts the version comparison and reload fans out the
                        // table downloads; a nonzero errorno reaches none of them.
                        switch (action) //根据回传命令字执行不同内容
                        {
                            case "saveformationimg": //保存部队编号信息
                                Debug.Log(www.text);
                                break;
                            case "configversion": //判断配置是否有更新
                                OnRecvConfigVersion(myjson);
                                break;
                            case "reload": //有配置更新直接重新加载配置
                                Debug.Log("服务器更新配置");
                                OnRetuenLoad();
                                break;
                        }
                    }
                }
            }
        }

        #endregion


    #region 获取配置

    /// <summary>
    /// Used for requests whose replies PostRequest handles, such as configversion and reload. The
    /// caller's table is changed in place: ukey and time are added with Hashtable.Add, which throws
    /// if either key is already present, so a reused table must be cleared first, as OnReload does.
    /// </summary>
    public void GetConfigDataVersion(string tbname, Hashtable table)
    {

        if (!CheckNet()) //检测网络连接状态
            return;

        _form = new WWWForm();
        table.Add("ukey", U_KEY);
        // Whole seconds since the Unix epoch: the epoch is converted to local time and subtracted
        // from the local clock, so the zone offset cancels, and the result is cut to int and sent
        // as a string.
        table.Add("time", ((int) (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds).ToString());

        _keylist.Clear();
        foreach (string head in table.Keys)
        {
            _keylist.Add(head);
        }
        // Keys are sorted with the default string comparer, and the server must use the same order
        // to recompute sign.
        _keylist.Sort();
        _strbuild.Remove(0, _strbuild.Length);

        foreach (string head in _keylist)
        {
            // Only values are joined, with no keys or separators; each value also becomes a form
            // field, and the cast means every table value must be a string.
            _strbuild.Append(table[head]);
            _form.AddField(head, (string) table[head]);
        }
        _strbuild.Append(API_KEY);

        // The hex digest is added as the extra sign field, which is not itself part of the signed
        // text.
        string sign = MD5(_strbuild.ToString());

        _form.AddField("sign", sign);

        // Posts to postUrl plus tbname, so here tbname names the action rather than a table.
        StartCoroutine(PostRequest(tbname, _form));
    }

    #endregion

    #region 通过Post提交

    /// <summary>
    /// Same signing as GetConfigDataVersion, but the reply goes to GetCfgRequest2, which always
    /// posts to the config endpoint and uses tbname only to pick how to handle the reply.
    /// </summary>
    public void GetConfigData(string tbname, Hashtable table)
    {
        if (!CheckNet()) //检测网络连接状态
            return;

        _form = new WWWForm();
        table.Add("ukey", U_KEY);
        table.Add("time", ((int) (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds).ToString());


        _keylist.Clear();
        foreach (string head in table.Keys)
        {
            _keylist.Add(head);
        }
        // Example from SendConfig with config_arms: keys table, time and ukey sort in that order,
        // so the signed text is config_arms, then the time string, then U_KEY, then API_KEY.
        _keylist.Sort();
        _strbuild.Remove(0, _strbuild.Length);

        foreach (string head in _keylist)
        {
            _strbuild.Append(table[head]);
            _form.AddField(head, (string) table[head]);
        }
        _strbuild.Append(API_KEY);

        string sign = MD5(_strbuild.ToString());

        _form.AddField("sign", sign);

        StartCoroutine(GetCfgRequest2(tbname, _form));
    }

        /// <summary>
        /// 获取配置数据
        /// </summary>
        IEnumerator GetCfgRequest2(string tbname, WWWForm form)
        {
            Debug.Log("下载数据");
            // The endpoint is fixed to config; the requested table travels in the form's table
            // field set by SendConfig.
            WWW www = new WWW(Singleton<GsGameData>.Instance.postUrl + "config", form);

            yield return www;

            if (www.isDone)
            {
                if (www.error != null)
                {
                    Debug.Log(tbname + www.error);
                }
                else
                {
                    LitJson.JsonData json = LitJson.JsonMapper.ToObject(www.text);
                    Debug.Log(json.ToJson());
                    _code = (int)json["errorno"];

                    if (_code == 0)
                    {
                        LitJson.JsonData myjson = json["data"];

                        // Every listed table name goes to OnRecvConfig; a name not listed is
                        // parsed but ignored, so that table is never counted and the update chain
                        // never reaches onLoadCfg.
                        switch (tbname)
                        {
                            case "config_arms":
                                OnRecvConfig(myjson);
                                break;

                            
                            case "config_weapon":
                                OnRecvConfig(myjson);
                                break;

                            case "config_bullet":
                                OnRecvConfig(myjson);
                                break;

                            case "config_flag":
                                OnRecvConfig(myjson);
                                break;

                            case "config_boat":
                                OnRecvConfig(myjson);
                                break;

                            case "config_integral":
                                OnRecvConfig(myjson);
                                break;
                            case "config_map":
                                OnRecvConfig(myjson);
                                break;
                            case "conf_version": //版本信息
                            case "Conf_recharge": //充值配置
                            case "Guide": //新手引导配置
                            case "config_explore": //海域探索完成度配置
                            case "config_faq": //常见问题
                                OnRecvConfig(myjson);
                                break;
                        }
                    }
                    else
                    {
                        // On a server error the message is only logged; that table is not counted,
                        // so the final load in OnRecvConfig does not fire.
                        Debug.Log(json["msg"].ToString());
                    }
                }
            }
        }

    

        #region 已弃
        /// <summary>
        /// 获取配置数据
        /// </summary>
        IEnumerator GetCfgRequest(string tbname, WWWForm form)
        {
            Debug.Log("下载数据");
            WWW www = new WWW(Singleton<GsGameData>.Instance.postUrl + "config", form);

            yield return www;

            if (www.isDone)
            {
                if (www.error != null)
                {
                    Debug.Log(tbname + www.error);
                }
                else
                {
                    LitJson.JsonData json = LitJson.JsonMapper.ToObject(www.text);

                    Debug.Log(json.ToJson());

                    _code = (int)json["errorno"];

                    if (_code == 0)
                    {

                        LitJson.JsonData myjson = json["data"]["data"];

                        switch (tbname)
                        {
                            case "config_arms":
                                Debug.Log("加载士兵");
                                for (int i = 0; i < myjson.Count; i++)
                                {
                                    SoldierInfo info = JsonUtility.FromJson<SoldierInfo>(myjson[i].ToJson());

                                    Singleton<GsGameData>.Instance.soldierCfg_1.Add(info.armid + "_" + info.level, info);

                                    Singleton<GsGameData>.Instance.soldierCfg_2.Add(info.id, info);
                                }
                                break;

                            case "config_weapon":
                                Debug.Log("加载武器");
                                for (int i = 0; i < myjson.Count; i++)
                                {
                                    WeaponInfo info = JsonUtility.FromJson<WeaponInfo>(myjson[i].ToJson());
                                    Singleton<GsGameData>.Instance.weaponCfg.Add(info.id, info);
                                }
                                break;

                            case "config_bullet":
                                Debug.Log("加载子弹");
                                for (int i = 0; i < myjson.Count; i++)
                                {
                                    BulletInfo info = JsonUtility.FromJson<BulletInfo>(myjson[i].ToJson());
                                    Singleton<GsGameData>.Instance.bulletCfg.Add(info.id, info);
                                }

                                break;

                            case "config_flag":
                                Debug.Log("加载旗帜");
                                for (int i = 0; i < myjson.Count; i++)
                                {
                                    FlagInfo info = JsonUtility.FromJson<FlagInfo>(myjson[i].ToJson());
                                    Singleton<GsGameData>.Instance.flagCfg.Add(info.id, info);
                                }
                                break;

                            case "config_boat":
                                for (int i = 0; i < myjson.Count; i++)
                                {
                                    BoatInfo info = JsonUtility.FromJson<BoatInfo>(myjson[i].ToJson());
                                    Singleton<GsGameData>.Instance.boatCfg.Add(info.id, info);
                                }
                                break;
                            case "config_integral":
                                for (int i = 0; i < myjson.Count; i++)
                                {
                                    Integral info = JsonUtility.FromJson<Integral>(myjson[i].ToJson());
                                    Singleton<GsGameData>.Instance.integCfg.Add(info);
                                }
                                break;
                            case "config_map":
                                for (int i = 0; i < myjson.Count; i++)
                                {
                                    MapItem info = JsonUtility.FromJson<MapItem>(myjson[i].ToJson());
                                    Singleton<GsGameData>.Instance.mapitemCfg.Add(info.posx + "_" + info.posy, info);
                                }
                                break;
                        }
                        Messenger.Broadcast("config");

                    }
                    else
                    {
                        Debug.Log(json["msg"].ToString());
                    }
                }
            }
        }

        #endregion

    /// <summary>
    /// Used for player actions; besides ukey and time it adds uid and auth from GsGameData, so
    /// GsGameData.player must be set. Like the other send methods it changes the caller's table and
    /// throws on a key that is already present.
    /// </summary>
    public void GetGameData(string action, Hashtable table)
    {
        if (!CheckNet()) //检测网络连接状态
            return;

        _form = new WWWForm();
        table.Add("ukey", U_KEY);
        table.Add("time", ((int) (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds).ToString());
        table.Add("uid", Singleton<GsGameData>.Instance.player.uid);
        table.Add("auth", Singleton<GsGameData>.Instance.auth);

        _keylist.Clear();
        foreach (string head in table.Keys)
        {
            _keylist.Add(head);
        }
        _keylist.Sort();
        _strbuild.Remove(0, _strbuild.Length);

        foreach (string head in _keylist)
        {
            _strbuild.Append(table[head]);
            _form.AddField(head, (string) table[head]);
        }
        _strbuild.Append(API_KEY);

        // Trim removes only leading and trailing whitespace from the joined text before hashing.
        string sign = MD5(_strbuild.ToString().Trim());

        _form.AddField("sign", sign);

        StartCoroutine(GetGameRequest(action, _form));
    }

        /// <summary>
        /// 获取游戏数据
        /// </summary>
        IEnumerator GetGameRequest(string action, WWWForm form)
        {
            // Posts to postUrl plus action; the same action string then selects the handler below.
            WWW www = new WWW(Singleton<GsGameData>.Instance.postUrl + action, form);

            yield return www;

            if (www.isDone)
            {
                if (www.error != null)
                {
                    // EndWaiting runs on transport and server errors so a waiting indicator
                    // started by the caller is closed; on success only some cases below call it.
                    Singleton<UIManager>.Instance.EndWaiting();
                    Debug.Log(action + www.error);
                }
                else
                {
                    LitJson.JsonData json = LitJson.JsonMapper.ToObject(www.text);
                    Debug.Log(json.ToJson());
                    _code = (int)json["errorno"];

                    if (_code == 0)
                    {

                        // Most cases either store the data in GsGameData or rebroadcast json data
                        // through Messenger under a message name, usually the action itself;
                        // listeners must register that name with the same parameter type.
                        switch (action)
                        {
                            case "login": //重新登陆,data返回玩家信息 
                                Debug.Log("登陆成功");
                                Messenger.Broadcast<LitJson.JsonData>("login", json["data"]);
                                break;
                            case "editmember": //玩家创建角色返回data为玩家基本信息
                                Debug.Log("创建成功");
                                Singleton<GsGameData>.Instance.player.nickname = (string)json["data"]["nickname"];
                                Messenger.Broadcast("createplayer");
                                break;
                            case "soldierlist":
                                Debug.Log("获取玩家卡牌数据");

                                for (int i = 0; i < json["data"].Count; i++)
                                {
                                    PropInfo info = JsonUtility.FromJson<PropInfo>(json["data"][i].ToJson());
                                    // The soldier type is taken from soldierCfg_1 by armid and
                                    // level joined with an underscore, e.g. armid 3 level 2 gives
                                    // 3_2, so soldier config must be loaded before this list is
                                    // requested.
                                    info.type = Singleton<GsGameData>.Instance.soldierCfg_1[info.armid + "_" + info.level].soldierType;
                                    Singleton<GsGameData>.Instance.propArmData.Add(info.id, info);
                                }
                                break;
                            case "boatlist":

                                for (int i = 0; i < json["data"].Count; i++)
                                {
                                    // Each entry is a bare boat id, added to propBoatData as is.
                                    int boatid = (int)json["data"][i];
                                    Singleton<GsGameData>.Instance.propBoatData.Add(boatid);
                                }
                                break;
                            case "getformation":

                                // Only the attack type fills attackTerms; any other type value
                                // fills the defence data, and only that branch sets IsCanLoad.
                                if ((string)json["data"]["type"] == "attack")
                                {
                                    // Cleared first so a repeated request replaces the formation
                                    // instead of appending to it.
                                    Singleton<GsGameData>.Instance.attackTerms.Clear();
                                    Singleton<GsGameData>.Instance.nAttackBoadId = (int)json["data"]["boatid"];
                                    for (int i = 0; i < json["data"]["list"].Count; i++)
                                    {
                                        TermInfo info = JsonUtility.FromJson<TermInfo>(json["data"]["list"][i].ToJson());
                                        Singleton<GsGameData>.Instance.attackTerms.Add(info);
                                    }
                                }
                                else
                                {
                                    Singleton<GsGameData>.Instance.defendTerms.Clear();
                                    Singleton<GsGameData>.Instance.nDefenseBoadId = (int)json["data"]["boatid"];
                                    for (int i = 0; i < json["data"]["list"].Count; i++)
                                    {

                                        TermInfo info = JsonUtility.FromJson<TermInfo>(json["data"]["list"][i].ToJson());
                                        Singleton<GsGameData>.Instance.defendTerms.Add(info);
                                    }
                                    Singleton<GsGameData>.Instance.IsCanLoad = true;
                                }
                                break;


                            case "openmaplist":
                                for (int i = 0; i < json["data"].Count; i++)
                                {
                                    // Each entry is text x,y,flag with an optional fourth camp
                                    // field. Example 12,7,1,0: openMapList gets 12_7 because the
                                    // third field is 1, and since a fourth field exists and is not
                                    // 1, PirateCamp gets 12,7. Map keys use an underscore while
                                    // camp entries use a comma.
                                    string str = json["data"][i].ToString();
                                    string[] ss = str.Split(',');

                                    Point info = new Point();
                                    info.x = int.Parse(ss[0]);
                                    info.y = int.Parse(ss[1]);

                                    if (ss[2] == "1") //非全水点
                                    {
                                        Singleton<GsGameData>.Instance.openMapList.Add(info.x + "_" + info.y);
                                    }

                                    if (ss.Length >= 4) //是否是海盗营地
                                    {
                                        if (ss[3] == "1")
                                        {//正规军营地
                                            Singleton<GsGameData>.Instance.NavalCamp.Add(info.x + "," + info.y); //存储悬赏任务
                                        }
                                        else
                                        { //海盗营地
                                            Singleton<GsGameData>.Instance.PirateCamp.Add(info.x + "," + info.y); //存储悬赏任务
                                        }
                                    }
                                }

                                break;
                            case "buyflag":
                                Singleton<GsGameData>.Instance.player.diamond = (int)json["data"];
                                Messenger.Broadcast("buyflag");
                                break;
                            case "buyboat":
                                Messenger.Broadcast<LitJson.JsonData>("buyboat", json["data"]);
                                break;
                            case "buyarm":
                                Messenger.Broadcast<LitJson.JsonData>("buyarm", json["data"]);
                                break;

                            case "flusharm":
                                Messenger.Broadcast<LitJson.JsonData>("getarmlist", json["data"]);
                                break;
                            case "flushboat":
                                Messenger.Broadcast<LitJson.JsonData>("getboatlist", json["data"]);
                                break;
                            case "posinfo": //侦查信息
                                // posinfo reaches SearchPanel only when the panel is registered in
                                // UIFormMap; findformation and findformationbyuid below index the
                                // map without a ContainsKey check and so need the panel open.
                                if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("SearchPanel"))
                                {
                                    uiform = Singleton<UIManager>.Instance.UIFormMap["SearchPanel"];
                                    uiform.GetComponent<SearchPanel>().InitSeaInfo(json["data"]);
                                }
                                break;
                            case "saveformation":
                                Singleton<GsCreateBoat>.Instance.OnComleteUpLoad();
                                break;
                            case "openmap":
                                Messenger.Broadcast<LitJson.JsonData>("getmapboat", json["data"]);
                                break;
                            case "findformation":
                                uiform = Singleton<UIManager>.Instance.UIFormMap["SearchPanel"];
                                uiform.GetComponent<SearchPanel>().OnCompleteFound(json["data"]);
                                break;
                            case "findformationbyuid":
                                uiform = Singleton<UIManager>.Instance.UIFormMap["SearchPanel"];
                                uiform.GetComponent<SearchPanel>().OnCompleteFound(json["data"]);
                                break;
                            case "dismiss": //船队解散
                                // ArmInfoPanel must be in UIFormMap, since it is indexed without a
                                // ContainsKey check.
                                uiform = Singleton<UIManager>.Instance.UIFormMap["ArmInfoPanel"];
                                uiform.GetComponent<ArmInfo>().OnCompleteDelete();
                                break;
                            case "saveresult": //出征保存战报
                                Singleton<GsAttack>.Instance.OnCompleteSaveWar(json["data"]);
                                break;
                            case "eat": //士兵吃小鱼改变士兵等级
                                // With ArmInfoPanel open the result updates that panel; otherwise
                                // it goes to GsCreateBoat, so one eat reply serves both screens.
                                if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("ArmInfoPanel"))
                                {
                                    uiform = Singleton<UIManager>.Instance.UIFormMap["ArmInfoPanel"];
                                    uiform.GetComponent<ArmInfo>().OnCompleteEat(json["data"]);
                                }
                                else //创建界面，吃完马上变成蓝盾
                                {
                                    Singleton<GsCreateBoat>.Instance.OnCompleteEat(json["data"]);
                                }

                                break;
                            case "getattacklog": //大战记录
                                Messenger.Broadcast<LitJson.JsonData>("getattacklog", json["data"]);
                                break;

                            #region 美子
                            case "meizilist": //美子列表
                                Singleton<GsGameData>.Instance.girlList.Clear();
                                // Unlike the other actions, curtime and list are read from the top
                                // level of the reply, not from data.
                                Singleton<GsGameData>.Instance.nCurtime = (int)json["curtime"];
                                for (int i = 0; i < json["list"].Count; i++)
                                {
                                    GirlInfo info = JsonUtility.FromJson<GirlInfo>(json["list"][i].ToJson());
                                    string str = json["list"][i].ToJson();
                                    // A substring test on the serialized entry decides whether a
                                    // state is present; the nested state object is then read
                                    // separately into info.state.
                                    if (str.Contains("state"))
                                    {//美子状态
                                        info.state = JsonUtility.FromJson<GirlState>(json["list"][i]["state"].ToJson());
                                    }
                                    Singleton<GsGameData>.Instance.girlList.Add(info);
                                }
                                Messenger.Broadcast("meizilist");
                                break;
                            case "upgrademeizi": //提升美子
                                Messenger.Broadcast<LitJson.JsonData>("upgrademeizi", json["data"]);
                                break;
                            case "usedmeizi": //选用美子
                                Messenger.Broadcast<LitJson.JsonData>("usedmeizi", json["data"]);
                                break;
                            #endregion

                            case "diamondtogold": //钻石转金币
                                Messenger.Broadcast<LitJson.JsonData>("diamondtogold", json["data"]);
                                break;
                            case "extendarmsnum": //扩展士兵数量
                                Singleton<GsGameData>.Instance.player.diamond = (int)json["data"];
                                Messenger.Broadcast("extendarmsnum");
                                break;
                            case "upgradearm": //升级士兵
                                Messenger.Broadcast<LitJson.JsonData>("upgradearm", json["data"]);
                                break;
                            case "exchange": //兑换
                                Messenger.Broadcast<LitJson.JsonData>("exchange", json["data"]);
                                break;
                            case "getinfo": //士兵信息返回
                                Messenger.Broadcast<LitJson.JsonData>("getinfo", json["data"]);
                                break;
                            case "moveto":
                                Singleton<UIManager>.Instance.EndWaiting();
                                break;
                            case "updateguide": //更新新手引导步骤
                                Debug.Log("更新新手引导步骤成功");
                                string strdata = json["data"].ToJson();
                                // The guide id string from the server replaces the stored one
                                // entirely.
                                Singleton<GsGameData>.Instance.strGuideid = (string)json["data"]["guideids"];

                                int nGold = (int)json["data"]["gold"];
                                // Gold is added only when positive; the glodNum message tells
                                // listeners the gold total changed.
                                if (nGold > 0)
                                {
                                    Singleton<UIManager>.Instance.ShowMessage("获得金币：" + nGold);
                                    Singleton<GsGameData>.Instance.player.gold += nGold;
                                    Messenger.Broadcast("glodNum");
                                }

                                // A substring test on the serialized data: the gift soldier is
                                // added whenever the text contains arm anywhere, and its type is
                                // looked up the same way as in soldierlist.
                                if (strdata.Contains("arm"))
                                {
                                    PropInfo info = JsonUtility.FromJson<PropInfo>(json["data"]["arm"].ToJson());
                                    info.type = Singleton<GsGameData>.Instance.soldierCfg_1[info.armid + "_" + info.level].soldierType;
                                    Singleton<GsGameData>.Instance.propArmData.Add(info.id, info);
                                    Singleton<UIManager>.Instance.ShowMessage("赠送一个盾士", 0.3f);
                                }


                                // Runs before IsNoviceGuide is read; the branch below uses the
                                // flag as it stands after this call.
                                Singleton<ToolCode>.Instance.IsGuideComplete();
                                if (!Singleton<GsGameData>.Instance.IsNoviceGuide) //还处于新手引导
                                {
                                    Singleton<GsGameData>.Instance.IsGuide = false;

                                    // Below step 26 the guide goes on: the listed steps broadcast
                                    // flagBtn and every step except 3 and 20 restarts the guide;
                                    // from 26 up the guide panel is closed.
                                    if (Singleton<GsGameData>.Instance.nStep < 26)
                                    {
                                        if (Singleton<GsGameData>.Instance.nStep == 1 || Singleton<GsGameData>.Instance.nStep == 2
                                            || Singleton<GsGameData>.Instance.nStep == 6 || Singleton<GsGameData>.Instance.nStep == 16 || Singleton<GsGameData>.Instance.nStep == 25)  
                                        {
                                            Messenger.Broadcast("flagBtn"); //向下一步传送消息指示
                                        }
                                        if (Singleton<GsGameData>.Instance.nStep != 3 && Singleton<GsGameData>.Instance.nStep != 20)
                                        {
                                            Singleton<ToolCode>.Instance.StartGuide();
                                        }

                                        if (Singleton<GsGameData>.Instance.nStep == 22)
                                        {
                                            // The four paths are looked up with GameObject.Find,
                                            // which returns null for a missing or inactive object,
                                            // so each must exist and be active at step 22.
                                            string up = "50,51/ef_guide";
                                            string down = "50,49/ef_guide";
                                            string left = "49,50/ef_guide";
                                            string right = "51,50/ef_guide";

                                            GameObject.Find(up).SetActive(false);
                                            GameObject.Find(down).SetActive(false);
                                            GameObject.Find(left).SetActive(false);
                                            GameObject.Find(right).SetActive(false);
                                        }
                                    }
                                    else
                                    {
                                        Singleton<UIManager>.Instance.CloseForm("GuidePanel");
                                    }
                                }
                                else  //完成新手引导
                                {
                                    Singleton<UIManager>.Instance.CloseForm("GuidePanel");
                                    Singleton<UIManager>.Instance.ShowMessage("完成新手引导！！");
                                    // The arrow object must exist; its Canvas and GraphicRaycaster
                                    // are destroyed when the guide ends.
                                    GameObject go = GameObject.Find("UICanvas/WorldMap/Map/Boat/myBoat/Arrow");
                                    UnityEngine.Object.Destroy(go.GetComponent<UnityEngine.UI.GraphicRaycaster>());
                                    UnityEngine.Object.Destroy(go.GetComponent<Canvas>());
                                }

                                Singleton<UIManager>.Instance.EndWaiting();
                                break;
                            case "getgift": //返回礼物
                                // The raw data string is appended to strGuideid before being
                                // split.
                                Singleton<GsGameData>.Instance.strGuideid += (string)json["data"];
                                string st = (string)json["data"];
                                string[] strlist = st.Split(',');
                                float times = 0;
                                // The loop stops one short of the split count, which drops an
                                // empty last piece after a trailing comma: 3,5, splits into 3, 5
                                // and an empty string, so ids 3 and 5 are handled.
                                for (int i = 0; i < strlist.Length - 1; i++)
                                {
                                    int nDiamonds = Singleton<GsGameData>.Instance.DicXploreCfg[int.Parse(strlist[i])].diamond;
                                    if (nDiamonds > 0)
                                    {
                                        // The second argument grows by 0.4 only for gifts that
                                        // grant diamonds, so the first such message gets 0.4 and
                                        // the second 0.8.
                                        Singleton<UIManager>.Instance.ShowMessage("获得钻石：" + nDiamonds, times += 0.4f);
                                        Singleton<GsGameData>.Instance.player.diamond += nDiamonds;
                                    }
                                }

                                Messenger.Broadcast("flagSpecialEffects"); //发送消息确认开始顺序播放礼物添置
                            
                                Messenger.Broadcast("RefreshUI");
                                Singleton<GsGameData>.Instance.IsReceive = false;
                                Singleton<UIManager>.Instance.EndWaiting();
                                break;
                                #region WEB数据处理
                                case "weblogin":
                                    Messenger.Broadcast<LitJson.JsonData>("login", json["data"]);
                                    break;

                                case "getleavemsg": //获取留言
                                    Messenger.Broadcast<LitJson.JsonData>("getleavemsg", json["data"]);
                                    break;
                                case "leavemsg": //添加留言
                                    Messenger.Broadcast<LitJson.JsonData>("leavemsg", json["data"]);
                                    break;
                                case "getholdmapgift": //获取玩家占领地礼包
                                    Messenger.Broadcast<LitJson.JsonData>("getholdmapgift", json["data"]);
                                    break;
                                case "topinfo":
                                    Messenger.Broadcast<LitJson.JsonData>("topinfo", json["data"]);
                                    break;
                                #endregion
                        }
                    }
                    else
                    {
                        // Server errors close the waiting indicator and show the server's msg
                        // text.
                        Singleton<UIManager>.Instance.EndWaiting();
                        Singleton<UIManager>.Instance.ShowMessage(json["msg"].ToString());
                    }
                }
            }
        }


    #region Web数据处理

    /// <summary>
    /// Signs and sends synchronously through OpenReadWithHttps instead of a coroutine, so the
    /// calling thread waits for the reply. Unlike the other send methods the signed text includes
    /// the keys: with keys a and b it is a=1&amp;b=2&amp; followed by API_KEY.
    /// </summary>
    public void GetGameData11(string action, Hashtable table)
    {
        if (!CheckNet()) //检测网络连接状态
            return;

        table.Add("ukey", U_KEY);
        table.Add("time", ((int)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds).ToString());
        table.Add("uid", Singleton<GsGameData>.Instance.player.uid);
        table.Add("auth", Singleton<GsGameData>.Instance.auth);

        _keylist.Clear();
        foreach (string head in table.Keys)
        {
            _keylist.Add(head);
        }
        _keylist.Sort();
        _strbuild.Remove(0, _strbuild.Length);

        foreach (string head in _keylist)
        {
            _strbuild.Append(head + "=" + table[head] + "&");
        }
        // The post data: the same fields, without the key.
        _postData.Remove(0, _postData.Length).Append(_strbuild);
        // API_KEY is appended after the copy into _postData, so it is signed but not sent.
        _strbuild.Append(API_KEY);

        string sign = MD5(_strbuild.ToString().Trim());
        _postData.Append("&sign=" + sign);

        // The body is sent with UTF-8 encoding as form-urlencoded data to postUrl plus action.
        OpenReadWithHttps(Singleton<GsGameData>.Instance.postUrl + action, _postData.ToString(), "utf-8");

    }


    /// <summary>
    /// Blocking POST: writes the encoded body, waits for the response and returns its whole text,
    /// decoded with the same encoding. Network and HTTP errors surface as exceptions from
    /// GetRequestStream or GetResponse, since nothing here catches them.
    /// </summary>
    public string OpenReadWithHttps(string URL, string strPostdata, string strEncoding)
    {
        Encoding encoding = Encoding.GetEncoding(strEncoding);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
        request.Method = "post";
        request.Accept = "text/html, application/xhtml+xml, */*";
        request.ContentType = "application/x-www-form-urlencoded";

        byte[] buffer = encoding.GetBytes(strPostdata);
        // ContentLength is the byte count after encoding, not the character count, so multi-byte
        // text such as Chinese is measured correctly.
        request.ContentLength = buffer.Length;
        using (Stream stream = request.GetRequestStream())
        {
            stream.Write(buffer, 0, buffer.Length);
        }
        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(strEncoding)))
        {
            string result = reader.ReadToEnd();
            Debug.Log(result);
            return result;
        }

    }


    /// <summary>
    /// Returns the lowercase hex of the MD5 digest of the UTF-8 bytes of s. Each byte is formatted
    /// in base 16 and padded to two digits, e.g. 10 becomes 0a rather than a, so 16 digest bytes
    /// give 32 characters.
    /// </summary>
    public string MD5(string s)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] key = Encoding.UTF8.GetBytes(s);
        key = md5.ComputeHash(key);
        md5.Clear(); //释放缓存

        string md5key = string.Empty;
        for (int i = 0; i < key.Length; i++)
        {
            md5key += Convert.ToString(key[i], 16).PadLeft(2, '0');
        }

        return md5key.PadLeft(32, '0');
    }

    /// <summary>
    /// Decompresses a gzip byte array in 4096-byte reads until Read returns 0, then decodes all the
    /// output as UTF-8 text; the input must be complete gzip data.
    /// </summary>
    public string GzipOutputStream(byte[] press)
    {
        GZipInputStream gz = new GZipInputStream(new MemoryStream(press));
        MemoryStream msout = new MemoryStream();
        int count = 0;
        Byte[] data = new Byte[4096];
        while ((count = gz.Read(data, 0, data.Length)) != 0)
        {
            msout.Write(data, 0, count);
        }
        Byte[] recv = msout.ToArray();
        return Encoding.UTF8.GetString(recv);
    }

    #endregion

    #endregion

    #region 更新服务器配置信息

        //获取服务端版本信息
        public void OnRecvConfigVersion(LitJson.JsonData json)
        {
            // The previous JsData is cleared and replaced by this reply, which OnRecvConfig writes
            // out after the last table is saved.
            JsData.Clear();
            JsData = json;
            string tablename = string.Empty;
            string value = string.Empty;

            VersionCfg servVersion = JsonUtility.FromJson<VersionCfg>(json["version"].ToJson()); //获取服务器版本

            // The forced-update check runs only when a local conf_version config exists; otherwise
            // the tables are compared at once.
            if (Singleton<GsGameData>.Instance.configCfgMap.ContainsKey("conf_version"))
            {
                if (Application.platform == RuntimePlatform.WindowsEditor) //过滤
                {
                    // The editor has no Android activity to download with, so a forced version is
                    // not applied there and the tables are checked as usual.
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    // An update is forced only when the version differs and isMust is nonzero; the
                    // activity's download method is then called and the table comparison is
                    // skipped.
                    if (servVersion.version != Singleton<GsGameData>.Instance.versionCfg.version && servVersion.isMust != 0) //需要更新
                    {
                        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        {
                            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                            {
                                // apkDownLoadUrl takes priority when set; otherwise the download
                                // URL from the local version config is used.
                                if (Singleton<GsGameData>.Instance.apkDownLoadUrl == null) //启动资源有连接地址则使用，没有则使用配置信息
                                {
                                    jo.Call("download", Singleton<GsGameData>.Instance.versionCfg.downurl); //这是html5界面调用
                                }
                                else
                                {
                                    jo.Call("download", Singleton<GsGameData>.Instance.apkDownLoadUrl); //这是unity界面调用
                                }
                            }
                        }
                        return;
                    }
                }
                else if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    if (servVersion.version != Singleton<GsGameData>.Instance.versionCfg.version && servVersion.isMust != 0) //需要更新
                    {
                        // The page has no Android activity: its script is asked to download.
                        if (Singleton<GsGameData>.Instance.apkDownLoadUrl == null) //启动资源有连接地址则使用，没有则使用配置信息
                        {
                            Application.ExternalCall("download", Singleton<GsGameData>.Instance.versionCfg.downurl); //这是html5界面调用
                        }
                        else
                        {
                            Application.ExternalCall("download", Singleton<GsGameData>.Instance.apkDownLoadUrl); //这是unity界面调用
                        }
                        return;
                    }
                }
            }

            // Each entry names a table and its current value; a table is queued in strConfig only
            // if configCfgMap knows it and the stored value differs, so tables absent locally are
            // never downloaded. Example: local value 4 and server value 5 for config_map queues
            // config_map.
            LitJson.JsonData vjson = json["configversion"]; //不需要更新
            for (int i = 0; i < vjson.Count; i++)
            {
                tablename = (string)vjson[i]["table"];
                value = (string)vjson[i]["value"];
                if (Singleton<GsGameData>.Instance.configCfgMap.ContainsKey(tablename))
                {
                    if (Singleton<GsGameData>.Instance.configCfgMap[tablename].value != value)
                    {
                        Singleton<GsGameData>.Instance.strConfig.Add(tablename);
                    }
                }
            }
            
            // With nothing queued the local config loads at once; otherwise the reload round trip
            // fetches the queued tables first.
            if (Singleton<GsGameData>.Instance.strConfig.Count == 0)
            {
                onLoadCfg();
            }
            else
            {
                OnReload();
            }
        }

        //有更新的信息
        void OnReload()
        {
            // Sends the reload action with an empty parameter table; its successful reply reaches
            // OnRetuenLoad through PostRequest.
            Singleton<UIManager>.Instance.ShowMessage("正在更新配置...");
            table.Clear();
            Singleton<GsGameNet>.Instance.GetConfigDataVersion("reload", table);
        }

        /// <summary>
        /// Requests every queued table and only then sets _isDone. Replies arrive in later frames
        /// after each coroutine's yield, so _isDone is already true when OnRecvConfig counts them.
        /// </summary>
        void OnRetuenLoad()
        {
            for (int i = 0; i < Singleton<GsGameData>.Instance.strConfig.Count; i++)
            {
                SendConfig(Singleton<GsGameData>.Instance.strConfig[i]);
            }
            _isDone = true;
        }

        /// <summary>
        /// 当获取配置完毕后加载配置
        /// </summary>
        public void onLoadCfg()
        {
            Debug.Log("配置信息获取完毕后开始加载");
            // Needs an object named Main Camera that carries GsLogo, since GameObject.Find returns
            // null otherwise.
            GameObject.Find("Main Camera").GetComponent<GsLogo>().startLoadCfg();
        }
        /// <summary>
        /// 获取单个数据配置
        /// </summary>
        public void SendConfig(string name)
        {
            Debug.Log("获取配置：" + name);
            // The shared table is cleared and given only the table key; GetConfigData then adds
            // ukey and time before signing.
            table.Clear();
            table.Add("table", name);
            Singleton<GsGameNet>.Instance.GetConfigData(name, table);
        }
        /// <summary>
        /// 当收到服务器数据时执行
        /// </summary>
        public void OnRecvConfig(LitJson.JsonData json)
        {
            // The name comes from the reply's data, not from the request.
            string name = (string)json["table"];
            // The name must be a bare file name: a/b fails because GetFileName returns b, and
            // names with invalid file characters fail too, so the write always targets name.txt
            // with no directory part.
            if (string.IsNullOrEmpty(name) || Path.GetFileName(name) != name || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                Debug.Log("配置表名无效：" + name);
                return;
            }
            Singleton<FileUtils>.Instance.WriteFile(name + ".txt", json.ToJson());
            _updataCount++;
            // The final load runs when the saved count reaches the number queued and all requests
            // were sent. Example: with three tables queued, onLoadCfg runs on the third save and
            // configversion.txt is then written.
            if (_updataCount == Singleton<GsGameData>.Instance.strConfig.Count&& _isDone)
            {
                onLoadCfg();
                Singleton<FileUtils>.Instance.WriteFile("configversion.txt", JsData.ToJson());
            }
        }


    #endregion

    #region 检测网络状态
    /// <summary>
    /// Checks only that some network is reachable, not that the server answers; on failure it shows
    /// a message and the caller sends nothing.
    /// </summary>
    bool CheckNet()
    {
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            return true;
        }
        Singleton<UIManager>.Instance.ShowMessage("网络已断开,请打开本地数据连接或连上Wifi");
        return false;
    }
    #endregion

    #region 释放
    /// <summary>
    /// Empties the shared collections and drops the buffers; afterwards the send methods would find
    /// _strbuild null, so none may run after this.
    /// </summary>
    public override void OnSubDiscard() //释放函数
    {
        _keylist.Clear();
        JsData.Clear();
        table.Clear();
        _strbuild = null;
        _postData = null;
        _form = null;
    }

    #endregion

    #endregion

}
