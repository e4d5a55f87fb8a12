/*
 * Inspects one world-map point and searches it for enemy fleets. Init wraps the point into 0–100
 * and requests "posinfo". InitSeaInfo fills danger, camp, ship counts and protection timer from a
 * point reply, and repeats the last search by uid when that search was made at this point. A
 * ship-type button, or guide step 19 in Start, requests "findformation"; OnCompleteFound stores
 * the result in GsGameData.searchinfo and builds a static preview under UIBoat. Attack copies the
 * stored fleet into offenBoatData and offenBoatFlag and changes to the attack scene; OnDestory
 * restores the player's boat and clears the preview.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using LitJson;

/// <summary>
/// 搜索界面
/// </summary>
public class SearchPanel : GsUIForm
{
    private Text _danger;
    private Transform _attrinavy;
    private Transform _attripirate;
    private Text _navyinfo;
    private Text _pirateinfo;
    private Text _pointinfo;
    private RawImage preview;
    private Hashtable table;

    Button btn_close,btn_attack,btn_goport;
    public Button btn_navy, btn_seaPoacher, btn_Privateer;
    private Transform _boat;
    private Transform playerboat;
    private Point cuurentPoint;

    public Text money;
    public GameObject toggle;
    public Point attackPoint;

    public Text teTime;
    private bool IsShowTime;
    private float nTime;
    /// <summary>
    /// False after InitSeaInfo and true after OnCompleteFound; when a found reply arrives while it
    /// is true, the coordinate text shows attackPoint instead of the point.
    /// </summary>
    private bool IsShow = true;//用于计价搜索以及隐藏舰船
    /// <summary>
    /// True after a ship-type search and false after the repeat-by-uid search in InitSeaInfo;
    /// OnCompleteFound updates and announces the remaining search count only when it is true.
    /// </summary>
    public bool IsShowNum = true;//用于判断是否是计价敌船，显示搜索次数专用
    /// <summary>
    /// Every spawned preview ship is added, and the list is only emptied in OnDestory, so it keeps
    /// ships that LoadWarBoat has since destroyed.
    /// </summary>
    public List<GameObject> go = new List<GameObject>();

    public override void Awake()
    {
        myParentPanel = transform;
        table = new Hashtable();
        cuurentPoint = new Point();
        attackPoint = new Point();
        // These paths must exist under the form, and GameObject.Find only returns active objects,
        // so UIBoat and myBoat must be active when Awake runs.
        _danger = myParentPanel.Find("infoPanel/scrollview/danger/img/Text").GetComponent<Text>();
        _attrinavy = myParentPanel.Find("infoPanel/scrollview/attribute/navy");
        _attripirate = myParentPanel.Find("infoPanel/scrollview/attribute/pirate");
        _navyinfo = myParentPanel.Find("infoPanel/scrollview/navyinfo/Text").GetComponent<Text>();
        _pirateinfo = myParentPanel.Find("infoPanel/scrollview/pirateinfo/Text").GetComponent<Text>();
        _pointinfo = myParentPanel.Find("infoPanel/scrollview/pointinfo/Text").GetComponent<Text>();
        preview = myParentPanel.Find("infoPanel/RawImage").GetComponent<RawImage>();
        _boat = GameObject.Find("UIBoat").transform;
        playerboat = GameObject.Find("UICanvas/WorldMap/Map/Boat/myBoat").transform;

        btn_close = myParentPanel.Find("btn_close").GetComponent<Button>();
        btn_attack = myParentPanel.Find("infoPanel/btn_attack").GetComponent<Button>();
        btn_goport = myParentPanel.Find("infoPanel/btn_goport").GetComponent<Button>();

        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        EventTriggerListener.Get(btn_navy.gameObject).onClick = OnClickItem;
        EventTriggerListener.Get(btn_seaPoacher.gameObject).onClick = OnClickItem;
        EventTriggerListener.Get(btn_Privateer.gameObject).onClick = OnClickItem;
        btn_attack.onClick.AddListener(OnClickAttack);
        btn_goport.onClick.AddListener(OnClickGoPort);
    }

    void Start()
    {
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if (!Singleton<GsGameData>.Instance.IsGuide)
                return;

            if (Singleton<GsGameData>.Instance.nStep == 18
                || Singleton<GsGameData>.Instance.nStep == 22)
            {
                Singleton<ToolCode>.Instance.StartGuide();
            }
            else if (Singleton<GsGameData>.Instance.nStep == 19)
            {
                // Step 19 runs a private-ship search (way 0) at cuurentPoint, so Init must already
                // have set the point when Start runs.
                preview.gameObject.SetActive(false);
                Singleton<GsGameData>.Instance.IsSearch = true;
                Singleton<GsGameData>.Instance.searchinfo.data = null;
                Singleton<GsGameData>.Instance.searchinfo.flag = null;
                Singleton<GsGameData>.Instance.strPos = string.Empty;
                Singleton<GsGameData>.Instance.nBoat = 0;
                table.Clear();
                table.Add("posx", cuurentPoint.x.ToString());
                table.Add("posy", cuurentPoint.y.ToString());
                table.Add("way", Singleton<GsGameData>.Instance.nBoat.ToString());
                Singleton<GsGameNet>.Instance.GetGameData("findformation", table);
                Singleton<UIManager>.Instance.StartWaiting();
                IsShowNum = true;
            }
        }
    }

    //初始化基本信息
    public void Init(Point point)
    {
        int x = point.x; int y = point.y;
        // C# % keeps the sign of the left operand, so negatives are shifted into 0–100: -3 stays
        // -3 and becomes 98, 205 gives 3, and -101 gives 0.
        x = x % 101; y = y % 101;
        x = x >= 0 ? x : 101 + x;
        y = y >= 0 ? y : 101 + y;

        cuurentPoint.x = x;  cuurentPoint.y = y;
        table.Clear();
        table.Add("posx", x.ToString());
        table.Add("posy", y.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("posinfo", table);
        print("目标点" + cuurentPoint.x + "," + cuurentPoint.y);
    }

    //隐藏按钮
    public void HideUI()
    {
        toggle.SetActive(false);
    }

    public void InitSeaInfo(JsonData json)
    {
        ShowEasy(((int)json["easy"]).ToString());
        int nnum = (int)json["hjnum"];
        int pnum = (int)json["hznum"];

        string point = cuurentPoint.x + "," + cuurentPoint.y;
        // Camp lists hold "x,y" strings; the pirate list is checked first, so a point in both
        // shows as pirate.
        if (Singleton<GsGameData>.Instance.PirateCamp.Contains(point))
        {
            _attrinavy.gameObject.SetActive(false);
            _attripirate.gameObject.SetActive(true);
        }
        else if (Singleton<GsGameData>.Instance.NavalCamp.Contains(point))
        {
            _attrinavy.gameObject.SetActive(true);
            _attripirate.gameObject.SetActive(false);
        }
        else
        {
            _attrinavy.gameObject.SetActive(false);
            _attripirate.gameObject.SetActive(false);
        }

        // With holdtype -1 the timer isn't switched on. ProtectionTime only sets IsShowTime when
        // isShow is true, so a timer started earlier keeps counting.
        if ((int)json["holdtype"] != -1)
        {
            ProtectionTime((int)json["time"], true);
        }
        else
        {
            ProtectionTime((int)json["time"], false);
        }

        _navyinfo.text = "海军:" + nnum + "艘";
        _pirateinfo.text = "海贼:" + pnum + "艘";
        _pointinfo.text = "坐标:" + cuurentPoint.x + "," + cuurentPoint.y;

        //重新搜索
        if (Singleton<GsGameData>.Instance.IsSearch
            && Singleton<GsGameData>.Instance.searchinfo.x == cuurentPoint.x
            && Singleton<GsGameData>.Instance.searchinfo.y == cuurentPoint.y)
        {
            // A search already made at this same point is redone by the stored uid, and IsShowNum
            // false stops its reply from updating the remaining-count message.
            table.Clear();
            table.Add("posx", cuurentPoint.x.ToString());
            table.Add("posy", cuurentPoint.y.ToString());
            table.Add("duid", Singleton<GsGameData>.Instance.searchinfo.uid.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("findformationbyuid", table);
            Singleton<UIManager>.Instance.StartWaiting();
            IsShowNum = false;
        }
        IsShow = false;
    }

    //显示危险度
    public void ShowEasy(string str)
    {
        _danger.text = str;
    }

    //显示阵营
    public void ShowCamp(int num)
    {
        // 1 shows the navy marker, 0 the pirate marker, and any other value hides both.
        if (num == 1)
        {
            _attrinavy.gameObject.SetActive(true);
            _attripirate.gameObject.SetActive(false);
        }
        else if (num == 0)
        {
            _attrinavy.gameObject.SetActive(false);
            _attripirate.gameObject.SetActive(true);
        }
        else
        {
            _attrinavy.gameObject.SetActive(false);
            _attripirate.gameObject.SetActive(false);
        }
    }

    //显示保护时间
    public void ProtectionTime(int time,bool isShow)
    {
        // nTime is always replaced, even when isShow is false and the timer stays hidden.
        nTime = time;
        if (isShow)
        {
            teTime.transform.parent.gameObject.SetActive(true);
            IsShowTime = isShow;
        }
    }

    void Update()
    {
        if (IsShowTime)
        {
            nTime -= Time.deltaTime;
            // The cast truncates, so 59.7 s left is shown as 59.
            teTime.text = Singleton<ToolCode>.Instance.GenerateCoolDownTime_hms((int)nTime);
        }
    }

    //点击捕猎船组
    public void OnClickItem(GameObject go)
    {
        preview.gameObject.SetActive(false);
        // Clearing data and flag first keeps Attack blocked until this search's reply has been
        // stored.
        Singleton<GsGameData>.Instance.IsSearch = true;
        Singleton<GsGameData>.Instance.searchinfo.data = null;
        Singleton<GsGameData>.Instance.searchinfo.flag = null;
        Singleton<GsGameData>.Instance.strPos = string.Empty;

        // The ship type is the part of the button name between its first and second underscore;
        // e.g. a button named btn_2 searches way 2. A name without an underscore, or with a
        // non-number there, throws.
        string[] strs = go.name.Split('_');
        Singleton<GsGameData>.Instance.nBoat = int.Parse(strs[1]);
        table.Clear();
        table.Add("posx", cuurentPoint.x.ToString());
        table.Add("posy", cuurentPoint.y.ToString());
        table.Add("way", strs[1]);
        Singleton<GsGameNet>.Instance.GetGameData("findformation", table);
        Singleton<UIManager>.Instance.StartWaiting();
        IsShowNum = true;
    }

    //搜索成功调用
    public void OnCompleteFound(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        // The player's own boat on the map is hidden while a searched fleet is previewed;
        // OnDestory shows it again.
        playerboat.gameObject.SetActive(false);

        if (IsShow)
        {
            _pointinfo.text = "坐标:" + attackPoint.x + "," + attackPoint.y;
        }

        //初始化数据
        Singleton<GsGameData>.Instance.searchinfo.x = cuurentPoint.x;
        Singleton<GsGameData>.Instance.searchinfo.y = cuurentPoint.y;
        Singleton<GsGameData>.Instance.searchinfo.uid = (int)json["duid"];
        Singleton<GsGameData>.Instance.searchinfo.data = json["list"].ToJson();
        Singleton<GsGameData>.Instance.searchinfo.flag = (string)json["flag"];
        Singleton<GsGameData>.Instance.strPos = (string)json["pos"];

        // nBoat 0 is the private-ship search; any other type shows a wealth label and uses the
        // enemy-ship count. The message shows 20 minus the count from the reply, e.g. hzhjnum 7
        // shows 13.
        if (Singleton<GsGameData>.Instance.nBoat != 0)
        {
            money.gameObject.SetActive(true);
            money.text = MoneyLev((int)json["gold"]);
            if (IsShowNum)
            {
                Singleton<GsGameData>.Instance.player.hzhjnum = (int)json["hzhjnum"];//剩余搜索敌船次数
                Singleton<UIManager>.Instance.ShowMessage("剩余搜索敌船次数:" + (20 - Singleton<GsGameData>.Instance.player.hzhjnum), 0);
            }
        }
        else
        {
            money.gameObject.SetActive(false);
            if (IsShowNum)
            {
                Singleton<GsGameData>.Instance.player.scnum = (int)json["scnum"];//剩余搜索私船次数
                Singleton<UIManager>.Instance.ShowMessage("剩余搜索私船次数:" + (20 - Singleton<GsGameData>.Instance.player.scnum), 0);
            }
        }

        LoadWarBoat(json["list"], (string)json["flag"]);
        IsShow = true;

        //搜索开启
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 19)
        {
            // Guide step 19 waits for the first search result before moving on.
            Singleton<ToolCode>.Instance.StartGuide();
        }
    }

    //加载战船
    public void LoadWarBoat(JsonData json, string flag)
    {
        preview.gameObject.SetActive(true);
        for (int i = 0; i < _boat.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so old preview ships still exist while
            // the new ones are added.
            Destroy(_boat.GetChild(i).gameObject);
        }
        for (int i = 0; i < json.Count; i++)
        {
            TermInfo term = JsonMapper.ToObject<TermInfo>(json[i].ToJson());
            // Each term loads Prefabs/arms/Arm_<armid> from Resources; a missing prefab returns
            // null, and Instantiate then throws.
            GameObject arm = Instantiate(Resources.Load("Prefabs/arms/Arm_" + term.armid)) as GameObject;
            go.Add(arm);
            MonoBehaviour[] script = arm.GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour item in script)
            {
                // Every MonoBehaviour on the copy is disabled, so the preview shows the ship
                // without running its scripts.
                item.enabled = false;
            }
            // The name is armid_level_code, e.g. 10100_3_7.
            arm.name = term.armid + "_" + term.level + "_" + term.code;
            arm.transform.SetParent(_boat, false);
            arm.transform.localPosition = new Vector3(term.x, term.y);
            // Only type 1 terms turn and stretch their body child, by rotation around z and scale
            // along x.
            if (term.type == 1)
            {
                arm.transform.Find("body").localEulerAngles = new Vector3(0, 0, term.rotation);
                arm.transform.Find("body").localScale = new Vector3(term.scale, 1, 1);
            }
            // Armid 10100 carries the flag, whose icon is looked up by the flag key from the
            // reply.
            if (term.armid == 10100)
            {
                arm.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[flag];
            }
        }
    }

    /// <summary>
    /// Maps gold to a wealth word by the upper bounds 500, 1000, 5000, 10000, 50000, 100000,
    /// 500000, 1000000 and 5000000. E.g. 7500 gives 贫困, and exactly 5000000 still gives 富可敌国
    /// because that band is tested first.
    /// </summary>
    private string MoneyLev(int meney)
    {
        string str = null;

        if (meney <= 500)
        {
            str = "潦倒";
            return str;
        }
        else if (meney > 500 && meney <= 1000)
        {
            str = "艰难";
            return str;
        }
        else if (meney > 1000 && meney <= 5000)
        {
            str = "穷酸";
            return str;
        }
        else if (meney > 5000 && meney <= 10000)
        {
            str = "贫困";
            return str;
        }
        else if (meney > 10000 && meney <= 50000)
        {
            str = "温饱";
            return str;
        }
        else if (meney > 50000 && meney <= 100000)
        {
            str = "富裕";
            return str;
        }
        else if (meney > 100000 && meney <= 500000)
        {
            str = "富翁";
            return str;
        }
        else if (meney > 500000 && meney <= 1000000)
        {
            str = "家财万贯";
            return str;
        }
        else if (meney > 1000000 && meney <= 5000000)
        {
            str = "富可敌国";
            return str;
        }
        else if (meney >= 5000000)
        {
            str = "富甲天下";
            return str;
        }
        return string.Empty;
    }

    //准备进攻
    private void OnClickAttack()
    {
        // Both are null until a search reply arrives, and OnClickItem and OnDestory set them to
        // null again.
        if (Singleton<GsGameData>.Instance.searchinfo.data == null
            || Singleton<GsGameData>.Instance.searchinfo.flag == null)
        {
            Singleton<UIManager>.Instance.ShowMessage("请先选择敌船", 0);
            return;
        }
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("startwar", table);

        // The fleet is copied to offenBoatData and offenBoatFlag before the form closes; OnDestory
        // on this form sets searchinfo.data and flag to null.
        Singleton<GsGameData>.Instance.offenBoatData = Singleton<GsGameData>.Instance.searchinfo.data;
        Singleton<GsGameData>.Instance.offenBoatFlag = Singleton<GsGameData>.Instance.searchinfo.flag;
        OnClose(gameObject);
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsAttack, true, false);
    }

    //判断士气
    private bool Mood(List<TermInfo> termlist)
    {
        // Returns false as soon as a term with an armid other than 10000, 10012, 10013 and 10100
        // has a mood under 5, and true otherwise, including for an empty list. The mood is looked
        // up by attackTerms[i].code at the same index, so attackTerms must be at least as long as
        // termlist.
        for (int i = 0; i < termlist.Count; i++)
        {
            if (termlist[i].armid != 10000 && termlist[i].armid != 10012 && termlist[i].armid != 10013 && termlist[i].armid != 10100
                && Singleton<GsGameData>.Instance.propArmData[Singleton<GsGameData>.Instance.attackTerms[i].code].mood < 5)
            {
                return false;
            }
        }
        return true;
    }

    private void OnClickGoPort()
    {
        // Instantiated objects carry a "(Clone)" suffix, so the part before the first "(" is taken
        // as the form name; e.g. "SearchPanel(Clone)" closes "SearchPanel".
        string[] str = gameObject.name.Split('(');
        Singleton<UIManager>.Instance.CloseForm(str[0]);
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsCreateBoat, true, false);
        if (Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            Singleton<GsGameData>.Instance.Scene = SceneManage.SceneId.GsWorldMap;
        }
    }

    //窗体销毁
    public override void OnDestory()
    {
        // Clears the stored search so a later Attack needs a new one, removes the two Button
        // listeners, shows the player's boat again and destroys the preview ships.
        table.Clear();
        go.Clear();
        Singleton<GsGameData>.Instance.searchinfo.data = null;
        Singleton<GsGameData>.Instance.searchinfo.flag = null;
        btn_attack.onClick.RemoveListener(OnClickAttack);
        btn_goport.onClick.RemoveListener(OnClickGoPort);
        attackPoint = null;
        playerboat.gameObject.SetActive(true);
        for (int i = 0; i < _boat.childCount; i++)
        {
            Destroy(_boat.GetChild(i).gameObject);
        }
    }

}
