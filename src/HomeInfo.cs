/*
 * Drives one girl card on the home screen: HomeInfoInit copies a GirlInfo into fields and picks
 * which panel and buttons to show, depending on whether the girl is owned (isme == 1). Button
 * handlers send "upgrademeizi", "usedmeizi" or an Android payment call. Replies come back through
 * Messenger to OnmeiziInfo and OnUsemeizi. Every card instance hears every reply, so each handler
 * compares the reply's id with this card's id before updating this card's fields and texts.
 * IsCanFoster blocks repeat upgrades between request and reply, and nTime with IsUse drive the
 * six-hour use countdown that Update redraws each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using LitJson;

public class homeInfo : MonoBehaviour
{
    public GameObject goOpen, goNotActivated, goProgress;
    public Transform tUpLevel;//升级显示界面
    public Button btnFoster, btnActivate, btnUseGirl, btnFoster1,btnEat;
    public Image head;
    public Text tExplain, tNOExplain, information, tLevel, maxnum, curnum;//维度值，妹子解锁条件
    private bool IsCanFoster = true;
    private string id;
    private int price;
    private int upprice;
    private int uppriceType;
    private int givePric;
    private int nlevel;
    /// <summary>
    /// Shared request payload, cleared before each request, so it carries only the girl id.
    /// </summary>
    private Hashtable table;
    private string effect;
    private int effectType;
    /// <summary>
    /// Server timestamp of the last use, in the units ConvertDateTimeInt returns; the cooldown ends
    /// at nTime + 21600.
    /// </summary>
    private int nTime;// 倒计时
    private int currentTime;//当前时间
    public Text teTime;//显示时间
    /// <summary>
    /// True once the cooldown is over; while false, Update rewrites teTime every frame.
    /// </summary>
    private bool IsUse;//能否使用
    private AudioSource cameraSource;
    void Awake()
    {
        table = new Hashtable();
        // Every card instance subscribes, so a reply for one girl reaches all cards; OnDestroy
        // removes these listeners.
        Messenger.AddListener<JsonData>("upgrademeizi", new Callback<JsonData>(OnmeiziInfo));
        Messenger.AddListener<JsonData>("usedmeizi", new Callback<JsonData>(OnUsemeizi));
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }

    public void HomeInfoInit(Assets.Scripts.Game.Framework.GirlInfo info)
    {
        id = info.id;
        price = info.price;
        uppriceType = info.uppriceType;
        upprice = info.upprice;
        givePric = info.givePric;
        nlevel = info.level;
        effect = info.effect;
        effectType = info.effectType;
        // Owned girl: show effect, portrait, level and a foster button; otherwise show the locked
        // panel with its unlock progress.
        if (info.isme == 1)
        {
            goOpen.SetActive(true);
            // These effect types are shown as a percentage through Convert, e.g. effectvalue 0.5
            // shows "50%"; other types show the raw value. OnmeiziInfo repeats the same list of
            // types.
            if (info.effectType == 2 ||info.effectType == 3 || info.effectType == 4 || info.effectType == 6 || info.effectType == 7||info.effectType==9 || info.effectType == 10)
            {
                tExplain.text = info.effect + Convert(info.effectvalue);
            }
            else
            {
                tExplain.text = info.effect + info.effectvalue;
            }
            head.sprite = Singleton<GsResourceManager>.Instance.IconGirl[info.icon];
            tLevel.text = info.level.ToString();
            information.text = info.information;

            // Only these three ids get a use button and the use cooldown; mz1008 gets btnEat
            // instead of btnUseGirl, both wired to OnClickUseGirl. Other owned girls only get
            // btnFoster1.
            if (info.id == "mz1005" || info.id == "mz1008" || info.id == "mz1012")
            {
                if (info.id == "mz1008")//吃饭，只有村长的妹子有
                {
                    btnEat.gameObject.SetActive(true);
                    btnEat.onClick.AddListener(OnClickUseGirl);
                }
                else
                {
                    btnUseGirl.gameObject.SetActive(true);
                    btnUseGirl.onClick.AddListener(OnClickUseGirl);
                }
                btnFoster.gameObject.SetActive(true);
                btnFoster.onClick.AddListener(OnClickFoster);
                //计算倒计时
                if (info.lastusedtime>0)//是否使用过
                {
                    // Usable again once more than 21600 seconds have passed since the last use:
                    // used 30000 seconds ago gives true and the timer hides; used 3600 seconds ago
                    // gives false and Update counts down the remaining 18000.
                    IsUse = (int)Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now) - info.lastusedtime >21600 ? true : false;
                    nTime = info.lastusedtime;
                    Debug.Log(Singleton<ToolCode>.Instance.ConvertIntDateTime(nTime));
                    if (IsUse)
                    {
                        teTime.gameObject.SetActive(false);
                    }
                    else
                    {
                        teTime.gameObject.SetActive(true);
                    }
                }
                else if (info.lastusedtime==0)
                {
                    teTime.gameObject.SetActive(false);
                }
            }
            else
            {
                btnFoster1.gameObject.SetActive(true);
                btnFoster1.onClick.AddListener(OnClickFoster);
            }
        }
        else
        {
            // Activation is only wired when the server marks the girl as openable (canopend == 1);
            // the condition text and the curnum/maxnum progress show either way.
            if (info.state.canopend == 1)
            {
                btnActivate.onClick.AddListener(OnClickActivate);
            }
            tNOExplain.text = info.condition;
            goProgress.SetActive(true);
            goNotActivated.SetActive(true);
            maxnum.text = info.state.maxnum.ToString();
            curnum.text = info.state.curnum.ToString();
        }
    }

    /// <summary>
    /// 转换成百分比
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    private string Convert(float num)
    {
        // Multiplies by 100 and appends "%", e.g. 0.25 becomes "25%".
        return num * 100 + "%";
    }
    /// <summary>
    /// 培养
    /// </summary>
    public void OnClickFoster()
    {
        Debug.Log("点击了培养,妹子ID：" + id);
        OnUpLevelShow();
        // IsCanFoster stays false from sending an upgrade until the reply, so a second request
        // cannot be queued.
        if (!IsCanFoster)
        {
            Singleton<UIManager>.Instance.ShowMessage("点击的太快了！！",0);
            return;
        }
        // The level cap depends on the id: mz1008 stops at 50 and every other girl at 200. The
        // check is an equality test, made before any confirmation box opens.
        if (id== "mz1008")
        {
            if (nlevel == 50)
            {
                Singleton<UIManager>.Instance.ShowMessage("等级已达到上限，无法升级",0);
                return;
            }
        }
        else
        {
            if (nlevel == 200)
            {
                Singleton<UIManager>.Instance.ShowMessage("等级已达到上限，无法升级",0);
                return;
            }
        }
        // uppriceType 1 is priced in gold and any other value in diamonds, matching the branch in
        // OnSureFoster. The box names the next level, e.g. a level 9 girl reads level 10.
        string currencyName = (uppriceType == 1 ? "金币" : "钻石");
        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + upprice + currencyName + "升至等级：" + (nlevel + 1),OnSureFoster);

    }
    private void OnSureFoster(GameObject go)
    {
        // The cost is deducted from the local player before the request is sent; if funds are
        // short, nothing is deducted and no request goes out.
        if (uppriceType == 1)//金币
        {
            if (Singleton<GsGameData>.Instance.player.gold < upprice)
            {
                Singleton<UIManager>.Instance.ShowMessage("金币不足！",0);
                return;
            }
            else
            {
                Singleton<GsGameData>.Instance.player.gold -= upprice;
            }
        }
        else//钻石
        {
            if (Singleton<GsGameData>.Instance.player.diamond < upprice)
            {
                Singleton<UIManager>.Instance.ShowMessage("钻石不足！",0);
                return;
            }
            else
            {
                Singleton<GsGameData>.Instance.player.diamond -= upprice;
            }
        }

        table.Clear();
        table.Add("meiziid", id.ToString());
        // The server's reply is handled by OnmeiziInfo, which also unlocks fostering again.
        Singleton<GsGameNet>.Instance.GetGameData("upgrademeizi", table);
        Singleton<UIManager>.Instance.StartWaiting();
        IsCanFoster = false;//完成培养前，不让点击

        //新手引导
        if(!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            // When the novice guide is at step 26, the step is also reported through
            // "updateguide". That request uses a new local table rather than the shared field.
            if (Singleton<GsGameData>.Instance.nStep ==26)
            {
                Hashtable table = new Hashtable();
                table.Clear();
                table.Add("id", Singleton<GsGameData>.Instance.nStep.ToString());
                Singleton<GsGameNet>.Instance.GetGameData("updateguide", table);
                Singleton<UIManager>.Instance.StartWaiting();
            }
        }
    }
    
    /// <summary>
    /// 点击了激活
    /// </summary>
    public void OnClickActivate()
    {
        Debug.Log("点击了激活");
          // Confirming runs OnSureActivate, which hands the price to the Android payment activity.
          Singleton<UIManager>.Instance.ShowMessageBox("追求人物需要消耗" + price + "元,追求成功后，赠送"+ givePric + "钻石", OnSureActivate);
    }

    private void SendDataToAndroid()
    {
        // Gets the running Android activity from UnityPlayer and calls its startPayActivity with
        // fixed strings, the price, the user name and the girl id; this only has meaning on an
        // Android player.
        AndroidJavaClass jcls_UnityPlayerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jcls_UnityPlayerActivity.GetStatic<AndroidJavaObject>("currentActivity");
        string strID = id.ToString();
        string strPrice = price.ToString();
        string strUserName = Singleton<GsGameData>.Instance.useraccount.userName;
        string strAccount = "妹子";
        currentActivity.Call("startPayActivity", "BDJT", strPrice, "s1", strUserName, strAccount, strID);

    }

    /// <summary>
    /// 确定激活
    /// </summary>
    /// <param name="go"></param>
    private void OnSureActivate(GameObject go)
    {
        SendDataToAndroid();
    }

    /// <summary>
    /// 使用妹子
    /// </summary>
    public void OnClickUseGirl()
    {
        Debug.Log("点击了使用");
        // Asks the server to use the girl; the new last-use time, the rewards and the mood changes
        // arrive in OnUsemeizi.
        table.Clear();
        table.Add("meiziid", id.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("usedmeizi", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }

    void Update()
    {
        currentTime =(int) Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now);
        // Once the six hours are over the card can be used again and the countdown hides.
        if (!IsUse && currentTime - nTime > 21600)
        {
            IsUse = true;
            teTime.gameObject.SetActive(false);
        }
        if (!IsUse)
        {
            // Remaining seconds until the cooldown ends: with nTime = 1000 and now = 1600, this
            // gives 1000 + 21600 - 1600 = 21000.
            teTime.text = Singleton<ToolCode>.Instance.GenerateCoolDownTime_hms(nTime + 21600 - currentTime);
        }
    }

    private void OnmeiziInfo(JsonData json)
    {
        // Runs for every card on every upgrade reply. The waiting indicator ends, the level sound
        // plays, and IsCanFoster resets at the end even when the reply is for another girl.
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<SoundManage>.Instance.playAudio(cameraSource, "level", (int)SoundType.music, false);
        Assets.Scripts.Game.Framework.GirlInfo info = JsonUtility.FromJson<Assets.Scripts.Game.Framework.GirlInfo>(json.ToJson());
        if (info.id == id)
        {
            uppriceType = info.uppriceType;
            upprice = info.upprice;
            nlevel = info.level;
            // Uses the effect and effectType saved in HomeInfoInit; only effectvalue comes from
            // the reply.
            if (effectType ==2 || effectType == 3||effectType == 4 || effectType == 6 || effectType == 7 || effectType == 9 || effectType == 10)
            {
                tExplain.text = effect + Convert(info.effectvalue);
            }
            else
            {
                tExplain.text = effect + info.effectvalue;
            }
            // Shows the upgrade panel, updates the level text at 1.8 s, then hides the panel at
            // 2.2 s.
            tUpLevel.gameObject.SetActive(true);
            Invoke("OnUpLevelShow", 2.2f);
            Invoke("ChangeLevel", 1.8f);
        }

        // Keeps the shared girl list in step with the reply, so cards built later start from the
        // new level and cost.
        foreach (var item in Singleton<GsGameData>.Instance.girlList)
        {
            if (item.id == info.id)
            {
                item.uppriceType = info.uppriceType;
                item.upprice = info.upprice;
                item.level = info.level;
                item.effectvalue = info.effectvalue;
            }
        }
        IsCanFoster = true;//培养完成，可以点击培养按钮
    }

    /// <summary>
    /// 升级显示
    /// </summary>
    private void OnUpLevelShow()
    {
        tUpLevel.gameObject.SetActive(false);
    }

    /// <summary>
    /// 改变等级
    /// </summary>
    private void ChangeLevel()
    {
        tLevel.text = nlevel.ToString();
    }

    /// <summary>
    /// 使用妹子接收
    /// </summary>
    private void OnUsemeizi(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        int gold = 0;
        int diamond = 0;
        // Only the card whose id matches reacts; the waiting indicator above ends on every card.
        if (json["meiziid"].ToString() == id)
        {
            Debug.Log("使用妹子");
            for (int i = 0; i < Singleton<GsGameData>.Instance.girlList.Count; i++)
            {
                if (Singleton<GsGameData>.Instance.girlList[i].id == id)
                {
                    Singleton<GsGameData>.Instance.girlList[i].lastusedtime =(int)json["lastusedtime"];
                }
            }
            nTime = (int)json["lastusedtime"];
            Debug.Log(Singleton<ToolCode>.Instance.ConvertIntDateTime(nTime));
            // A hidden timer means the card was usable; showing it and clearing IsUse starts a
            // fresh countdown from the new nTime in Update.
            if (!teTime.gameObject.activeInHierarchy)//第一次使用妹子后，出现时间
            {
                teTime.gameObject.SetActive(true);
                IsUse = false;
            }

            gold = (int)json["gold"];
            if(gold>0)
            {
                Singleton<UIManager>.Instance.ShowMessage("获得金币：" + gold, 0);
                Singleton<GsGameData>.Instance.player.gold += gold;
            }

            diamond = (int)json["diamond"];
            if(diamond>0)
            {
                Singleton<UIManager>.Instance.ShowMessage("获得钻石：" + diamond,0);
                Singleton<GsGameData>.Instance.player.diamond += diamond;
            }

            //恢复海贼心情
            int m = 0;
            for (int i = 0; i < json["list"].Count; i++)
            {
                Assets.Scripts.Game.Framework.PropInfo soldier = JsonUtility.FromJson<Assets.Scripts.Game.Framework.PropInfo>(json["list"][i].ToJson());
                foreach (var s in Singleton<GsGameData>.Instance.propArmData.Values)
                {
                    if (soldier.id==s.id)
                    {
                        m = soldier.mood-s.mood;
                        s.mood = soldier.mood;
                    }
                }
            }
            if(json["list"].Count>0)
            {
                Singleton<UIManager>.Instance.ShowMessage("随机恢复" + json["list"].Count + "个小兵"+m+"点心情！",0);
            }

            Singleton<SoundManage>.Instance.playAudio(cameraSource, "gold", (int)SoundType.music, false);
        }
    }


    public void OnDestroy()
    {
        // Removes the Messenger subscriptions so replies stop reaching this destroyed card.
        Messenger.RemoveListener<JsonData>("upgrademeizi", new Callback<JsonData>(OnmeiziInfo));
        Messenger.RemoveListener<JsonData>("usedmeizi", new Callback<JsonData>(OnUsemeizi));
        btnActivate.onClick.RemoveListener(OnClickActivate);
        btnFoster.onClick.RemoveListener(OnClickFoster);
        btnUseGirl.onClick.RemoveListener(OnClickUseGirl);
        table.Clear();
    }
}
