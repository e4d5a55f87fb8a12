/*
 * Signs the player in by a different path on each platform. In the Windows editor the typed name
 * is sent directly; on Android a native login activity returns its result through comleteLogin; on
 * WebGL the account and password are sent as "weblogin". The "login" reply fills the shared player
 * data, war state, box gifts, camp shares and girl list. It then opens player creation when the
 * nickname is empty, or the main scene followed by the initial data requests.
 */
using System;
using System.Collections;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GsLogin : MonoBehaviour
{
    public Button btn_login;

    public InputField txt_username;

    private string username;

    private string password;

    private Hashtable table;

    private bool Logined;

    /// <summary>
    /// Set from the Android login message and sent as loginsign; it stays empty in the editor.
    /// </summary>
    private string sign = string.Empty;

    public Transform windows;

    public Transform android;

    public Transform WebGL;

    public InputField inpAccountNumber;

    public InputField inpPassword;

    private void Awake()
    {
        Messenger.AddListener<JsonData>("login", onCompleteLogin);
        table = new Hashtable();
    }

    private void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            android.gameObject.SetActive(true);
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            windows.gameObject.SetActive(true);
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            WebGL.gameObject.SetActive(true);
            // A saved account name, when present, fills the account field with its newlines
            // removed.
            string tmpData = Singleton<FileUtils>.Instance.ReadFile("Account");
            if (tmpData != string.Empty && tmpData != null)
            {
                inpAccountNumber.text = tmpData.Replace("\n", string.Empty);
            }
        }
    }

    /// <summary>
    /// All listeners are removed from the login button, so it cannot send a second login while this
    /// one is pending.
    /// </summary>
    private void Login()
    {
        table.Clear();
        table.Add("username", username);
        table.Add("come", Singleton<GsGameData>.Instance.apkChannel);
        table.Add("loginsign", sign);
        btn_login.onClick.RemoveAllListeners();
        Singleton<GsGameNet>.Instance.GetGameData("login", table);
    }

    public void onBtnClick()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            username = txt_username.text;
            Singleton<GsGameData>.Instance.useraccount.userName = username;
            Login();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    androidJavaObject.Call("startLoginActivity");
                }
            }
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            // Both fields must be non-empty; otherwise a message is shown and nothing is sent.
            if ((inpAccountNumber.text != null) && (inpAccountNumber.text != string.Empty) && (inpPassword.text != null) && (inpPassword.text != string.Empty))
            {
                username = inpAccountNumber.text;
                password = inpPassword.text;
                Singleton<FileUtils>.Instance.WriteFile("Account.txt", username);
            }
            else
            {
                Singleton<UIManager>.Instance.ShowMessage("账号密码不能为空！");
                return;
            }
            table.Clear();
            table.Add("username", inpAccountNumber.text);
            table.Add("password", inpPassword.text);
            Singleton<GsGameNet>.Instance.GetGameData("weblogin", table);
        }
    }

    public void OnClickRegister()
    {
        // Calls the page's "toreg" function from the WebGL build.
        Application.ExternalCall("toreg");
    }

    public void onCompleteLogin(JsonData json)
    {
        // Unsubscribing first means a repeated reply is ignored.
        Messenger.RemoveListener<JsonData>("login", onCompleteLogin);
        Singleton<GsGameData>.Instance.player.uid = json["uid"].ToString();
        Singleton<GsGameData>.Instance.player.nickname = (string)json["nickname"];
        Singleton<GsGameData>.Instance.player.integral = (int)json["integral"];
        Singleton<GsGameData>.Instance.player.gold = (int)json["glod"];
        Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
        Singleton<GsGameData>.Instance.player.face = (string)json["face"];
        Singleton<GsGameData>.Instance.auth = (string)json["auth"];
        Singleton<GsGameData>.Instance.player.posx = (int)json["posx"];
        Singleton<GsGameData>.Instance.player.posy = (int)json["posy"];
        Singleton<GsGameData>.Instance.player.nCount = (int)json["togoldnum"];
        Singleton<GsGameData>.Instance.player.nTotal = (int)json["togoldtolnum"];
        Singleton<GsGameData>.Instance.player.Warehouse = (int)json["armsnum"];
        Singleton<GsGameData>.Instance.player.scnum = (int)json["scnum"];
        Singleton<GsGameData>.Instance.player.hzhjnum = (int)json["hzhjnum"];
        Singleton<GsGameData>.Instance.strGuideid = (string)json["guideids"];
        Singleton<GsGameData>.Instance.lasttime = (int)json["lasttime"];

        //国战信息
        string tmpStrWarState = (string)json["warState"];
        // warState is "count,win", for example "3,1": the first part stays a string and the second
        // is parsed as an int.
        string[] tmpAryWarState = tmpStrWarState.Split(',');
        Singleton<GsGameData>.Instance.PVPCount = tmpAryWarState[0];
        Singleton<GsGameData>.Instance.IsCampWin = int.Parse(tmpAryWarState[1]);
        //宝箱真伪信息
        for (int i = 0; i < json["giftsmaps"].Count; i++)
        {
            string tmpGift = json["giftsmaps"][i].ToString();
            string[] tmpAryGift = tmpGift.Split(',');
            if (tmpAryGift[0] != "-1" || tmpAryGift[1] != "-1")
            {
                Singleton<GsGameData>.Instance.BoxGiftList.Add(tmpGift);
            }
            else
            {
                Singleton<GsGameData>.Instance.IsCampReceive = int.Parse(tmpAryGift[2]);
            }
        }

        //获取国战信息
        string tmpStrhold = (string)json["holdmappct"];
        // holdmappct holds the naval share and then the pirate share, separated by a comma.
        string[] tmpAryhold = tmpStrhold.Split(',');
        Singleton<GsGameData>.Instance.player.NavalCamp = int.Parse(tmpAryhold[0]);
        Singleton<GsGameData>.Instance.player.PirateCamp = int.Parse(tmpAryhold[1]);
        //判断是否因为国战而触发引导
        Singleton<ToolCode>.Instance.IsGuideComplete();
        //加载妹子列表
        for (int i = 0; i < json["mzlist"].Count; i++)
        {
            GirlInfo girl = JsonUtility.FromJson<GirlInfo>(json["mzlist"][i].ToJson());
            string tmpStrGirl = json["mzlist"][i].ToJson();
            // GirlInfo is read with Unity's JsonUtility, and the nested state object is parsed on
            // its own when the element's JSON text contains "state".
            if (tmpStrGirl.Contains("state"))
            {
                girl.state = JsonUtility.FromJson<GirlState>(json["mzlist"][i]["state"].ToJson());        
            }
            Singleton<GsGameData>.Instance.girlList.Add(girl);
        }

        // An empty nickname marks a new account, which goes to player creation without the initial
        // data requests.
        if (json["nickname"].ToString().Length == 0)
        {
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsCreatePlayer, true, false);
            return;
        }
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, false, true);
        //加载用户信息：士兵
        table.Clear();
        // The data requests are sent after the scene change is started.
        Singleton<GsGameNet>.Instance.GetGameData("soldierlist", table);
        Debug.Log("加载用户信息： soldierlist");
        //加载用户信息：战船
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("boatlist", table);
        Debug.Log("加载用户信息： boatlist");
        //加载用户信息: 获取已开地图
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("openmaplist", table);
        Debug.Log("加载用户信息： openmaplist");
        //加载用户信息: 获取船队布局（攻击阵型）
        table.Clear();
        table.Add("type", "attack");
        Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
        Debug.Log("加载用户信息： getformation（attack）");
        //加载用户信息: 获取船队布局（防守阵型）
        table.Clear();
        table.Add("type", "deffend");
        Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
        Debug.Log("加载用户信息： getformation（deffend）");
        table.Clear();
        table = null;
    }

    #region 手机平台
    public void OnRegBtnClick()
    {
        using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                androidJavaObject.Call("startRegisterActivity");
            }
        }
    }

    public void OnBackBtnClick()
    {
        using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                androidJavaObject.Call("startLogout");
            }
        }
    }
   
    /// <summary>
    /// The message is split on '|': field 2 is the user name, and field 1 is both the secret user
    /// name and the login sign; for example "a|b|c" gives user c and sign b. Field 0 is not read.
    /// </summary>
    public void comleteLogin(string message)
    {
        string[] array = message.Split('|');

        username = array[2];
        Singleton<GsGameData>.Instance.useraccount.userName = array[2];
        Singleton<GsGameData>.Instance.useraccount.secretUserName = array[1];

        sign = array[1];
        Login();
        android.gameObject.SetActive(false);
    }

    #endregion
}
