/*
 * Runs the main harbour screen: it shows the player's flag, name, title, gold and diamonds, and
 * opens the other forms and scenes. Awake wires the buttons and the Messenger handlers and sets
 * the player's faceType. Start fills the header, builds the boat display and may start the step
 * guide. Gold, diamond and flag changes, the attack log and the recharge result arrive as
 * Messenger calls that refresh the matching UI. OnDestroy removes all of these registrations and
 * sets IsGuide back to true.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using DG.Tweening;

public class GsMainPage : SceneBehaviour
{


    public Transform Boat;  //船坞
    public Transform UICanvas; //UI容器
    public Transform midPanel;  //日志界面
    public Transform midMask;   //日志界面遮罩
    public Transform logPanel;  //日志
    public Transform RechargePanel; //充值界面
    public Transform scrollPanel;  //充值滚动界面
    public Image _headimg;//头像
    public Text _name;//名字
    public Text _title;//头衔
    public Text _gold;//金币
    public Text _diamond;//钻石
    public Text _log;//日志
    /// <summary>
    /// Reused request parameters for the getinfo call in comleteRecharge; it is cleared before each
    /// use, so the request always carries no entries.
    /// </summary>
    private Hashtable table;

    //金币加号按钮
    public Button btn_addgold;
    //钻石加号按钮
    public Button btn_adddiamond;
    //改头像按钮
    public Button btn_change;
    //设置按钮
    public Button btn_system;
    //到城市按钮
    public Button btn_city;
    //杆口按钮
    public Button btn_gangkou;
    //家族按钮
    public Button btn_family;
    //日志按钮
    public Button btn_log;
    //出击按钮
    public Button btn_go;
    //关闭充值界面按钮
    public Button btn_RechargeClose;
    //声音
    private AudioSource cameraSource;
    //称号按钮
    public Button btn_title;
    //按钮是否显示的列表集合
    public List<GameObject> ListButton;
    //活动
    public Button Acting;

    void Awake()
    {
        // Runs before Start and LoadBoat, which read faceType to colour the boat's flag.
        FaceType();
        btn_change.onClick.AddListener(onClickChangeHead);
        btn_city.onClick.AddListener(onClickToCity);
        btn_gangkou.onClick.AddListener(onClickToGangkou);
        btn_system.onClick.AddListener(onClickSys);
        btn_family.onClick.AddListener(onClickFamily);
        btn_log.onClick.AddListener(onClickLog);
        btn_go.onClick.AddListener(onClickToAttack);
        btn_addgold.onClick.AddListener(OnAddGold);
        btn_adddiamond.onClick.AddListener(OnAddDiamond);
        btn_title.onClick.AddListener(onClickTitle);
        Acting.onClick.AddListener(onClickActing);

        // A click on the dark mask behind the log panel slides the panel out, as the log has no
        // close button.
        EventTriggerListener.Get(midMask.gameObject).onClick = closeLog;
        Messenger.AddListener("glodNum", flushGlod);
        Messenger.AddListener("diamondNum", flushDiamond);
        Messenger.AddListener("flagChange", flushFlag);
        Messenger.AddListener("flagBtn", ShowBtn);
        // Registered under the same name that onClickLog passes to GetGameData.
        Messenger.AddListener<JsonData>("getattacklog", showLog);
        Messenger.AddListener<JsonData>("getinfo", OnLoadRecharge);
        table = new Hashtable();
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();

        //传入所在场景
        Singleton<GsGameData>.Instance.Scene = SceneManage.SceneId.GsMain;

    }
    // Use this for initialization
    void Start()
    {
        // Sets the time scale back to normal in case the scene that was left had paused or slowed
        // the game.
        Time.timeScale = 1;
        Debug.Log("旗帜:" + Singleton<GsGameData>.Instance.player.face);
        _headimg.sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
        _headimg.SetNativeSize();
        _name.text = Singleton<GsGameData>.Instance.player.nickname;
        _title.text = Config.Instance.getTitleByIntegral(Singleton<GsGameData>.Instance.player.integral);
        _gold.text = Singleton<GsGameData>.Instance.player.gold.ToString();
        _diamond.text = Singleton<GsGameData>.Instance.player.diamond.ToString();
        Config.Instance.GetFlagHp();
        LoadBoat();
        Singleton<SoundManage>.Instance.playAudio(cameraSource, "backgroung", (int)SoundType.music, true);

        //显示按钮
        ShowBtn();
        //如果是新手步骤
        if (Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            return;
        }

        //普通引导
        if (!Singleton<GsGameData>.Instance.IsGuide)
        {
            return;
        }

        //需要有引导
        if (Singleton<GsGameData>.Instance.nStep == 1 || Singleton<GsGameData>.Instance.nStep == 2 || Singleton<GsGameData>.Instance.nStep == 6 || Singleton<GsGameData>.Instance.nStep == 16 || Singleton<GsGameData>.Instance.nStep == 25)
        {
            Singleton<ToolCode>.Instance.StartGuide();
        }
    }

    /// <summary>
    /// Shows the first openbtn entries of ListButton for the current guide step, or the first six
    /// in the novice guide. For example, an openbtn of 3 shows ListButton[0] to ListButton[2]. It
    /// only turns buttons on, so buttons already shown stay visible when the "flagBtn" message
    /// calls it again.
    /// </summary>
    public void ShowBtn()
    {
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            for (int i = 0; i < Singleton<GsGameData>.Instance.guideCfgMap[Singleton<GsGameData>.Instance.nStep].openbtn; i++)
            {
                ListButton[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < 6; i++)
            {
                ListButton[i].SetActive(true);
            }
        }
    }

    public void onClickChangeHead()
    {
        GameObject UIform = Singleton<UIManager>.Instance.CreateForm(UICanvas, "SelectFlagPanel", "Prefabs/UIForms/FlagPanel/SelectFlagPanel");
    }


    //加载船坞
    private void LoadBoat()
    {
        GameObject obj;
        foreach (TermInfo term in Singleton<GsGameData>.Instance.attackTerms)
        {
            // The prefab path is built from the arm id, so arm 10100 loads
            // "Prefabs/arms/Arm_10100".
            obj = Instantiate(Resources.Load("Prefabs/arms/Arm_" + term.armid)) as GameObject;
            MonoBehaviour[] component = obj.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour com in component)
            {
                com.enabled = false;
            }
            // GetComponentsInChildren also returns the root's own behaviours, so the root is
            // covered again. With every script off, the arms only display and run none of their
            // own logic.
            component = obj.GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour com in component)
            {
                com.enabled = false;
            }
            // flushFlag finds the flag arm again by this name, so the format must stay
            // armid_level_code.
            obj.name = term.armid + "_" + term.level + "_" + term.code;
            // Passing false keeps the prefab's local values, so the localPosition set next is
            // relative to Boat.
            obj.transform.SetParent(Boat, false);
            obj.transform.localPosition = new Vector3(term.x, term.y, 0);
            // Only terms of type 1 get the term's rotation and a horizontal stretch or flip of
            // "body" by term.scale.
            if (term.type == 1)
            {
                obj.transform.Find("body").localEulerAngles = new Vector3(0, 0, term.rotation);
                obj.transform.Find("body").localScale = new Vector3(term.scale, 1, 1);
            }
            // The arm with id 10100 carries the player's flag. Its cloth colour follows faceType
            // and its icon uses the same sprite as the header.
            if (term.armid == 10100)
            {
                if (Singleton<GsGameData>.Instance.player.faceType == 1)
                {
                    obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
                }
                else
                {
                    obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);
                }

                obj.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
            }
        }
    }


    private void flushGlod()
    {
        _gold.text = Singleton<GsGameData>.Instance.player.gold.ToString();
    }
    private void flushDiamond()
    {
        _diamond.text = Singleton<GsGameData>.Instance.player.diamond.ToString();
    }

    /// <summary>
    /// Runs on "flagChange". It recomputes faceType from the new face, then updates both the header
    /// image and the flag arm already on the boat, with no rebuild.
    /// </summary>
    private void flushFlag()
    {
        FaceType();
        _headimg.sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
        _headimg.SetNativeSize();
        // This relies on the name LoadBoat gives each arm, armid_level_code, built here from the
        // flag arm's own term (armid 10100), whatever its level and code.
        TermInfo flag = Singleton<GsGameData>.Instance.attackTerms.Find(term => term.armid == 10100);
        Transform flagArm = Boat.Find(flag.armid + "_" + flag.level + "_" + flag.code);
        // Same colouring rule as in LoadBoat, so the boat looks the same as after a fresh load.
        if (Singleton<GsGameData>.Instance.player.faceType == 1)
        {
            flagArm.Find("flag").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
        }
        else
        {
            flagArm.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);
        }
        flagArm.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
    }

    //判断国家
    private void FaceType()
    {
        // The face id is split on '_', and only its first part is checked. For example,
        // "navyflag_3" gives faceType 1, "other_2" gives -1, and an id with no '_' is compared
        // whole.
        string[] FaceIDs = Singleton<GsGameData>.Instance.player.face.Split(new char[] { '_' });
        if (FaceIDs[0] == "navyflag")
        {
            Singleton<GsGameData>.Instance.player.faceType = 1;
        }
        else
        {
            Singleton<GsGameData>.Instance.player.faceType = -1;
        }
    }

    private void OnAddGold()
    {
        GameObject UIform = Singleton<UIManager>.Instance.CreateForm(UICanvas, "ExchangeMoney", "Prefabs/UIForms/ExchangeMoney");
    }
    //充值
    private void OnAddDiamond()
    {
        // The panel is shown first, so the slide of its scroll content to x 700 can be seen.
        this.RechargePanel.gameObject.SetActive(true);
        //充值滚动界面移动到中间
        scrollPanel.GetComponent<RectTransform>().DOLocalMoveX(700f, 0.5f).SetEase(Ease.InOutQuad);
        //监听充值滚动界面关闭按钮
        btn_RechargeClose.onClick.AddListener(closeRecharge);

    }
    //充值界面关闭
    void closeRecharge()
    {
        // The panel stays active until the slide back to x 1272 ends, and only then is it hidden.
        scrollPanel.GetComponent<RectTransform>().DOLocalMoveX(1272f, 0.5f).SetEase(Ease.Linear).OnComplete(OnCompleteCloseRecharge);

    }
    //关闭界面完成,执行此方法
    void OnCompleteCloseRecharge()
    {
        this.RechargePanel.gameObject.SetActive(false);
        //取消监听
        btn_RechargeClose.onClick.RemoveListener(closeRecharge);
    }

    public void OnClickRankingEdition()
    {
        GameObject UIform = Singleton<UIManager>.Instance.CreateForm(UICanvas, "RankingEditionPanel", "Prefabs/UIForms/RankingEditionPanel");
    }
    //进入活动
    public void onClickActing()
    {
        // Clearing offenBoatData means the attack scene opened from the activity button does not
        // reuse boat data left from an earlier attack.
        Singleton<GsGameData>.Instance.offenBoatData = null;
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsAttack, true, false);
        // After the first click the handler is removed, so more clicks during the scene change do
        // nothing.
        Acting.onClick.RemoveListener(onClickActing);
    }
    //设置
    public void onClickSys()
    {
        GameObject UIform = Singleton<UIManager>.Instance.CreateForm(UICanvas, "SystemSettings", "Prefabs/UIForms/SystemSettings");
    }
    //进入家族
    public void onClickFamily()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsHome, true, false);
    }
    //日志按钮
    public void onClickLog()
    {
        midPanel.gameObject.SetActive(true);
        // This local table hides the field, so the log request is sent with an empty parameter
        // table.
        Hashtable table = new Hashtable();
        Singleton<GsGameNet>.Instance.GetGameData("getattacklog", table);
        // The panel slides in at once, while the log text is filled later by showLog.
        logPanel.GetComponent<RectTransform>().DOLocalMoveX(648f, 0.5f).SetEase(Ease.InOutQuad);
    }
    //获取到日志信息
    private void showLog(JsonData json)
    {
        // The log text is rebuilt from scratch on each call. Each entry is followed by a blank
        // line, so logs ["a","b"] give "a\n\nb\n\n".
        _log.text = string.Empty;
        for (int i = 0; i < json["logs"].Count; i++)
        {
            _log.text += (string)json["logs"][i] + "\n\n";
        }
    }

    //关闭日志
    private void closeLog(GameObject go)
    {
        logPanel.GetComponent<RectTransform>().DOLocalMoveX(1272f, 0.5f).SetEase(Ease.Linear).OnComplete(OnCompleteCloseLog); ;
    }

    /// <summary>
    /// Hides the container only after the slide-out ends, so the animation stays visible.
    /// </summary>
    void OnCompleteCloseLog()
    {
        midPanel.gameObject.SetActive(false);
    }

    //城市按钮
    public void onClickToCity()
    {
        GameObject UIform = Singleton<UIManager>.Instance.CreateForm(UICanvas, "CityPanel", "Prefabs/UIForms/CityPanel/CityPanel");
    }
    //点击称号按钮
    public void onClickTitle()
    {
        GameObject title = Singleton<UIManager>.Instance.CreateForm(UICanvas, "TitlePanel", "Prefabs/UIForms/TitlePanel");
        title.GetComponent<TitlePanel>().Init(TitleType());
    }
    //判断称号类型
    private int TitleType()
    {
        // An integral of zero counts as 1, so only a negative integral gives -1.
        if (Singleton<GsGameData>.Instance.player.integral >= 0)
        {
            return 1;
        }
        else
            return -1;
    }
    //杆口
    public void onClickToGangkou()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsCreateBoat, true, false);
    }
    //出击按钮
    public void onClickToAttack()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsWorldMap, true, false);
    }


    /// <summary>
    /// Messenger handlers are registered through static calls, so each one is removed here.
    /// Otherwise a destroyed page would still be called.
    /// </summary>
    public override void OnDestroy()
    {
        Messenger.RemoveListener("glodNum", flushGlod);
        Messenger.RemoveListener("diamondNum", flushDiamond);
        Messenger.RemoveListener("flagChange", flushFlag);
        Messenger.RemoveListener("flagBtn", ShowBtn);
        Messenger.RemoveListener<JsonData>("getattacklog", showLog);
        Messenger.RemoveListener<JsonData>("getinfo", OnLoadRecharge);
        btn_change.onClick.RemoveListener(onClickChangeHead);
        btn_city.onClick.RemoveListener(onClickToCity);
        btn_gangkou.onClick.RemoveListener(onClickToGangkou);
        btn_system.onClick.RemoveListener(onClickSys);
        btn_family.onClick.RemoveListener(onClickFamily);
        btn_log.onClick.RemoveListener(onClickLog);
        btn_go.onClick.RemoveListener(onClickToAttack);
        btn_addgold.onClick.RemoveListener(OnAddGold);
        btn_adddiamond.onClick.RemoveListener(OnAddDiamond);
        btn_title.onClick.RemoveListener(onClickTitle);
        Acting.onClick.RemoveListener(onClickActing);

        // Makes Start run the normal guide checks again the next time this page loads.
        Singleton<GsGameData>.Instance.IsGuide = true;

        ListButton.Clear();
    }


    //充值完成
    public void comleteRecharge(string message)
    {
        // Clearing the table means the "getinfo" request carries no leftover entries.
        // OnLoadRecharge handles the reply.
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("getinfo", table);
    }
    private void OnLoadRecharge(JsonData json)
    {
        // The server's diamond count replaces the local value rather than being added to it, and
        // the header is then redrawn.
        Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
        flushDiamond();
    }

    public void completeLogout(string str)
    {
        // The scene change is started first, and then every open form is closed and the game data
        // is discarded.
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo, true, false);
        Singleton<UIManager>.Instance.CloseAllForm();
        Singleton<GsGameData>.Instance.OnSubDiscard();
    }
}
