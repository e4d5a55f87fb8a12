/*
 * Settings form that shows the player's uid, switches background music and sound effects, redeems
 * exchange codes and handles relogin. Toggle changes write bgmSwitch and effetMusicSwitch in
 * GsGameData and swap the on/off icons; music also pauses or resumes the main camera's
 * AudioSource. A code is sent as an "exchange" request. The reply arrives through Messenger in
 * OnExchange, which adds soldiers, gold, diamonds or a boat to the game data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;

public class SystemSettings : GsUIForm
{
    /// <summary>
    /// Shared request payload, cleared before each exchange request.
    /// </summary>
    Hashtable table;

    public Text input;
    public Text myID;

    public Button btn_SettingClose;
    public Button btn_Relogin;//重新登录
    public Button btn_receive;//奖励领取

    public Toggle tog_Music;//背景音乐开关
    public Toggle tog_Sound;//音效开关   

    public GameObject musicOpen, musicClose, SoundOpen, soundClose;

    private AudioSource cameraSource;

    public override void Awake()
    {
        table = new Hashtable();
        EventTriggerListener.Get(btn_SettingClose.gameObject).onClick = OnClose;
        // The new value is ignored; OnMusic and OnSound read isOn themselves.
        tog_Music.onValueChanged.AddListener((bool d) => { OnMusic(); });
        tog_Sound.onValueChanged.AddListener((bool d) => { OnSound(); });
        btn_Relogin.onClick.AddListener(OnRelogin);
        btn_receive.onClick.AddListener(OnReceive);
        Messenger.AddListener<JsonData>("exchange", new Callback<JsonData>(OnExchange));
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }



    void Start()
    {
        myID.text = Singleton<GsGameData>.Instance.player.uid.ToString();
        // Only switches off. Setting isOn to false fires onValueChanged if the toggle was on,
        // which runs OnMusic or OnSound to swap icons and pause the music. A stored true leaves
        // the toggle as it was set in the scene.
        if (!Singleton<GsGameData>.Instance.bgmSwitch)//是否开启背景音乐
        {
            tog_Music.isOn = false;
        }
        if (!Singleton<GsGameData>.Instance.effetMusicSwitch)//是否开启音效
        {
            tog_Sound.isOn = false;
        }
    }

    /// <summary>
    /// 开关背景声音
    /// </summary>
    void OnMusic()
    {
        if(tog_Music.isOn)
        {
            Singleton<GsGameData>.Instance.bgmSwitch = true;
            Singleton<SoundManage>.Instance.continuePlayAudio(cameraSource);
            musicOpen.SetActive(true);
            musicClose.SetActive(false);
        }
        else
        {
            Singleton<GsGameData>.Instance.bgmSwitch = false;//false代表关闭
            Singleton<SoundManage>.Instance.pausePlayAudio(cameraSource);
            musicClose.SetActive(true);
            musicOpen.SetActive(false);
        }
    }

    /// <summary>
    /// Only stores the flag and swaps icons; it plays or stops nothing itself.
    /// </summary>
    void OnSound()
    {
        if(tog_Sound.isOn)
        {
            Singleton<GsGameData>.Instance.effetMusicSwitch = true;
            SoundOpen.SetActive(true);
            soundClose.SetActive(false);
        }
        else
        {
            Singleton<GsGameData>.Instance.effetMusicSwitch = false;
            soundClose.SetActive(true);
            SoundOpen.SetActive(false);
        }

    }

    /// <summary>
    /// 领取奖励
    /// </summary>
    void OnReceive()
    {
        table.Clear();
        string exchangeCode;
        exchangeCode = input.text;//兑换码
        // An empty code stops here with a message and sends nothing.
        if (exchangeCode== string.Empty || exchangeCode==null)
        {
            Singleton<UIManager>.Instance.ShowMessage("兑换码不能为空！！",0);
            return;
        }
        table.Add("code", exchangeCode);
        Singleton<GsGameNet>.Instance.GetGameData("exchange", table);
    }
    /// <summary>
    /// Reward keys are optional, so each is looked up among the reply's keys before indexing it.
    /// </summary>
    void OnExchange(JsonData json)
    {
        int gold = 0;
        int dia = 0;
        float time = 0;
        if (json.ContainsKey("alist"))
        {
            for (int i = 0; i < json["alist"].Count; i++)
            {
                // Each soldier's type comes from soldierCfg_1 keyed armid_level, e.g. armid 3 at
                // level 2 looks up "3_2". The soldier is then stored in propArmData under its id.
                Assets.Scripts.Game.Framework.PropInfo soldier = JsonUtility.FromJson<Assets.Scripts.Game.Framework.PropInfo>(json["alist"][i].ToJson());
                soldier.type = Singleton<GsGameData>.Instance.soldierCfg_1[soldier.armid + "_" + soldier.level].soldierType;
                Singleton<GsGameData>.Instance.propArmData.Add(soldier.id, soldier);
            }
            Singleton<UIManager>.Instance.ShowMessage("获得" + json["alist"].Count + "小兵", 0);
        }

        // Messages are staggered by 0.5 s each, in the order gold, diamond, boat, counting only
        // those shown: all three present gives 0.5, 1.0 and 1.5. The soldier message uses 0.
        if (json.ContainsKey("gold"))
        {
            gold = (int)json["gold"];
            if (gold > 0)
            {
                time += 0.5f;
                Singleton<UIManager>.Instance.ShowMessage("获得金币：" + gold, time);
            }
        }
        if (json.ContainsKey("diamond"))
        {
            dia = (int)json["diamond"];
            if (dia > 0)
            {
                time += 0.5f;
                Singleton<UIManager>.Instance.ShowMessage("获得钻石：" + dia, time);
            }
        }

        if (json.ContainsKey("boat"))
        {
            time += 0.5f;
            // The boat value is added to propBoatData as an int.
            Singleton<GsGameData>.Instance.propBoatData.Add((int)json["boat"]);
            Singleton<UIManager>.Instance.ShowMessage("获得一艘船！", time);
        }
    }

    /// <summary>
    /// 点击重新登录
    /// </summary>
    void OnRelogin()
    {
        // Editor and WebGL return to the logo scene, close every form and call OnSubDiscard.
        // Android hands logout to the activity's startLogout. Any other platform does nothing.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo, true, false);
            Singleton<UIManager>.Instance.CloseAllForm();
            Singleton<GsGameData>.Instance.OnSubDiscard();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // The using blocks dispose the Java references once the call returns.
            using (AndroidJavaClass jcls_UnityPlayerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = jcls_UnityPlayerActivity.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    currentActivity.Call("startLogout");
                }
            }
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo, true, false);
            Singleton<UIManager>.Instance.CloseAllForm();
            Singleton<GsGameData>.Instance.OnSubDiscard();
        }
    }

    public override void OnDestory()
    {
        btn_Relogin.onClick.RemoveListener(OnRelogin);
        btn_receive.onClick.RemoveListener(OnReceive);
        // Unsubscribes the exchange reply so it no longer reaches this form after it closes.
        Messenger.RemoveListener<JsonData>("exchange", new Callback<JsonData>(OnExchange));
        table.Clear();
    }
}
