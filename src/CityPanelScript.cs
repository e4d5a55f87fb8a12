/*
 * Runs a city shop screen where the player recruits soldiers or buys ships for gold or diamonds.
 * Clicking a tab shows its panel and sends a list request with flush "0". The reply handler hides
 * every row and shows the refresh price, then a coroutine fills one row per id, one row each
 * frame. Each row's buy button carries its price, currency type and id in its name, and the click
 * handlers split that name for the balance checks and the purchase request. currentObj holds the
 * row being bought until the purchase reply hides it.
 */
using Assets.Scripts.Game.Framework;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// City screen with two tabs, soldiers and ships. Both tabs share listPanel, btn_flush and text,
/// which are rebound on every tab switch; each list reply fills its own tab's panel, whichever tab
/// is showing when it comes.
/// </summary>
public class CityPanelScript : GsUIForm 
{
    /// <summary>
    /// Currency icons indexed by a config's pricetype; the click handlers treat 0 as gold and 1 as
    /// diamonds.
    /// </summary>
    public Sprite[] SpOfprice;
    public Transform armPanel;
    public Transform boatPanel;
    public Button btn_buyboat;
    public Button btn_buyarm;

    public Button btn_close;
    private Transform listPanel;
    private Button btn_flush;
    private Text text;
    /// <summary>
    /// Reused parameter table for requests; each sender clears it before adding its keys.
    /// </summary>
    private Hashtable table;

    /// <summary>
    /// Parent row of the clicked buy button, set on click and hidden then cleared when the purchase
    /// reply comes.
    /// </summary>
    GameObject currentObj;

    public GameObject ArmInfo;
    public Text ArmText;

    /// <summary>
    /// Awake runs before Start, so the reply handlers are registered before Start sends the first
    /// list request.
    /// </summary>
    void Awake()
    {
        Messenger.AddListener<JsonData>("getarmlist", OnLoadArmList);
        Messenger.AddListener<JsonData>("getboatlist", OnLoadBoatList);
        Messenger.AddListener<JsonData>("buyarm", OnCompleteRecruit);
        Messenger.AddListener<JsonData>("buyboat", OnCompleteBuild);

        table = new Hashtable();
        myParentPanel = transform;

        btn_buyarm.onClick.AddListener(OnClickJiuGuna);
        btn_buyboat.onClick.AddListener(OnClickDock);
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// Opens on the soldier tab. Outside the novice guide, the guide resumes here only when IsGuide
    /// is set and the step is 4 or 5; during the novice guide nothing starts here.
    /// </summary>
    void Start()
    {
        OnClickJiuGuna();

        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if (!Singleton<GsGameData>.Instance.IsGuide)
            {
                return;
            }
            if (Singleton<GsGameData>.Instance.nStep == 4 || Singleton<GsGameData>.Instance.nStep == 5)
            {
                Singleton<ToolCode>.Instance.StartGuide();
            }
        }
    }

    /// <summary>
    /// Soldier tab: swaps panels, turns off the Image child on the active tab's button and on for
    /// the other, points the shared fields at the soldier panel, wires its refresh button and asks
    /// for the list with flush "0". The waiting indicator stays up until OnLoadArmList ends it.
    /// </summary>
    void OnClickJiuGuna()
    {
        armPanel.gameObject.SetActive(true);
        boatPanel.gameObject.SetActive(false);

        btn_buyarm.transform.Find("Image").gameObject.SetActive(false);
        btn_buyboat.transform.Find("Image").gameObject.SetActive(true);

        listPanel = armPanel.Find("listPanel");
        btn_flush = armPanel.Find("btn_flush").GetComponent<Button>();
        text = armPanel.Find("text/Text").GetComponent<Text>();
        EventTriggerListener.Get(btn_flush.gameObject).onClick = OnClickFlushArm;

        table.Clear();
        table.Add("flush", "0");
        Singleton<GsGameNet>.Instance.GetGameData("flusharm", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }

    /// <summary>
    /// The shown refresh price is flushprice when the reply's flush count is above zero and "0"
    /// otherwise; OnClickFlushArm later parses this text as the diamond cost.
    /// </summary>
    void OnLoadArmList(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        Transform listPanel = armPanel.Find("listPanel");
        Text text = armPanel.Find("text/Text").GetComponent<Text>();

        // Hiding every row first keeps rows beyond the new id count hidden.
        for (int i = 0; i < listPanel.childCount; i++)
        {
            listPanel.GetChild(i).gameObject.SetActive(false);
        }
        if ((int)json["flush"] > 0)
        {
            text.text = json["flushprice"].ToString();
        }
        else
        {
            text.text = "0";
        }
        // A diamond balance in the reply replaces the player's and is broadcast so diamond
        // displays refresh.
        if (json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }
        StartCoroutine(startLoadArm((string)json["ids"]));
    }

    /// <summary>
    /// Fills row i from the i-th id; empty entries are dropped, so "3,,5," fills two rows. The
    /// panel must hold at least as many rows as ids.
    /// </summary>
    IEnumerator startLoadArm(string ids)
    {
        Transform listPanel = armPanel.Find("listPanel");
        string[] str = ids.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < str.Length; i++)
        {
            SoldierInfo info = Singleton<GsGameData>.Instance.soldierCfg_2[int.Parse(str[i])];
            Transform trans = listPanel.GetChild(i);
            // The name "arm_<id>" is what OnArmInfo splits to find the soldier.
            trans.name = "arm_" + info.id;

            EventTriggerListener.Get(trans.gameObject).onClick = OnArmInfo;

            trans.Find("price/image").GetComponent<Image>().sprite = SpOfprice[info.pricetype];
            trans.Find("price/Text").GetComponent<Text>().text = info.price.ToString();
            trans.Find("name").GetComponent<Text>().text = info.name;
            Debug.Log("pic_" + info.armid);
            trans.Find("head/icon").GetComponent<Image>().sprite
            = Singleton<GsResourceManager>.Instance.IconArms["pic_" + info.armid];

            // New recruits always show level 1.
            setLevel(trans.Find("level"), 1);

            // The buy button is found by position, child 4 of the row. Its name encodes price,
            // pricetype and id: price 500, type 1, id 12 gives "btn_500_1_12".
            Button btn = trans.GetChild(4).GetComponent<Button>();
            btn.name = "btn_" + info.price + "_" + info.pricetype + "_" + info.id;
            EventTriggerListener.Get(btn.gameObject).onClick = OnClickRecruit;

            trans.gameObject.SetActive(true);
            // Yields a frame after each row, so the list appears row by row.
            yield return 0;
        }
        yield return new WaitForSeconds(0.1f);
        // After all rows are filled and a short wait, guide steps 2 and 3 both become step 3 and
        // the guide is started.
        if (Singleton<GsGameData>.Instance.nStep == 3 || Singleton<GsGameData>.Instance.nStep == 2)
        {
            Singleton<GsGameData>.Instance.nStep = 3;
            Singleton<ToolCode>.Instance.StartGuide();
        }

        StopCoroutine(startLoadArm(ids));
    }

    /// <summary>
    /// Shows the description of the clicked soldier; str[1] is the id from the "arm_&lt;id&gt;" row
    /// name.
    /// </summary>
    void OnArmInfo(GameObject go)
    {
        ArmInfo.SetActive(true);
        string[] str = go.name.Split(new char[] { '_' });
        SoldierInfo info = Singleton<GsGameData>.Instance.soldierCfg_2[int.Parse(str[1])];
        ArmText.text = info.desc;
    }

    public void OnClickArmClose()
    {
        ArmInfo.SetActive(false);
    }

    /// <summary>
    /// Turns off img under the first level stars and on under the rest up to star_10; level 1 hides
    /// star_1's img and shows those of star_2 to star_10. The row needs children star_1 to star_10.
    /// </summary>
    void setLevel(Transform trans, int level)
    {
        for (int i = 0; i < level; i++)
        {
            trans.Find("star_" + (i + 1) + "/img").gameObject.SetActive(false);
        }
        for (int i = level; i < 10; i++)
        {
            trans.Find("star_" + (i + 1) + "/img").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ship tab counterpart of OnClickJiuGuna: the shared fields point at boatPanel and list
    /// requests go out as "flushboat".
    /// </summary>
    void OnClickDock()
    {
        armPanel.gameObject.SetActive(false);
        boatPanel.gameObject.SetActive(true);

        btn_buyarm.transform.Find("Image").gameObject.SetActive(true);
        btn_buyboat.transform.Find("Image").gameObject.SetActive(false);

        listPanel = boatPanel.Find("listPanel");
        btn_flush = boatPanel.Find("btn_flush").GetComponent<Button>();
        text = boatPanel.Find("text/Text").GetComponent<Text>();
        EventTriggerListener.Get(btn_flush.gameObject).onClick = OnClickFlushBoat;

        table.Clear();
        table.Add("flush", "0");
        Singleton<GsGameNet>.Instance.GetGameData("flushboat", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }

    /// <summary>
    /// Same steps as OnLoadArmList on boatPanel: hide all rows, set the refresh price, take the
    /// diamond balance, then fill rows.
    /// </summary>
    void OnLoadBoatList(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        Transform listPanel = boatPanel.Find("listPanel");
        Text text = boatPanel.Find("text/Text").GetComponent<Text>();

        for (int i = 0; i < listPanel.childCount; i++)
        {
            listPanel.GetChild(i).gameObject.SetActive(false);
        }
        if ((int)json["flush"] > 0)
        {
            text.text = json["flushprice"].ToString();
        }
        else
        {
            text.text = "0";
        }
        if (json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }
        StartCoroutine(startLoadBoat((string)json["ids"]));
    }

    /// <summary>
    /// Like startLoadArm, but rows keep their names and get no info click, the buy button is child
    /// 2, the icon comes from the ship config, and no guide step follows.
    /// </summary>
    IEnumerator startLoadBoat(string ids)
    {
        Transform listPanel = boatPanel.Find("listPanel");
        string[] str = ids.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < str.Length; i++)
        {
            BoatInfo info = Singleton<GsGameData>.Instance.boatCfg[int.Parse(str[i])];
            Transform trans = listPanel.GetChild(i);
            trans.Find("price/image").GetComponent<Image>().sprite = SpOfprice[info.pricetype];
            trans.Find("price/Text").GetComponent<Text>().text = info.price.ToString();
            trans.Find("boat").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconBoats[info.icon];
            trans.Find("name").GetComponent<Text>().text = info.name;

            Button btn = trans.GetChild(2).GetComponent<Button>();
            btn.name = "btn_" + info.price + "_" + info.pricetype + "_" + info.id;
            EventTriggerListener.Get(btn.gameObject).onClick = OnClickBuild;
            trans.gameObject.SetActive(true);
            yield return 0;
        }
        StopCoroutine(startLoadBoat(ids));
    }

    /// <summary>
    /// Checks warehouse space, then the balance in the encoded currency, before asking for
    /// confirmation; the buy request is sent only from the confirm callback.
    /// </summary>
    void OnClickRecruit(GameObject go)
    {
        // A purchase is refused when the warehouse is full: its capacity is no more than the
        // number of soldiers already owned.
        if (Singleton<GsGameData>.Instance.player.Warehouse <= Singleton<GsGameData>.Instance.propArmData.Count)
        {
            Singleton<UIManager>.Instance.ShowMessage("兵营仓库已达上限，请升级仓库后购买");
            return;
        }
        // str[1] is the price, str[2] the currency type (0 gold, 1 diamonds), str[3] the config
        // id; any other type skips both balance checks.
        string[] str = go.name.Split(new char[] { '_' });
        currentObj = go.transform.parent.gameObject;
        Debug.Log(str[2]);

        int price = int.Parse(str[1]);
        int type = int.Parse(str[2]);
        if (type == 0 && Singleton<GsGameData>.Instance.player.gold < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("金币不足");
            return;
        }
        if (type == 1 && Singleton<GsGameData>.Instance.player.diamond < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }

        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + price + (type == 0 ? "金币" : "钻石") + "进行购买?", (obj) =>
        {
            Singleton<UIManager>.Instance.StartWaiting();
            table.Clear();
            table.Add("id", str[3]);
            Singleton<GsGameNet>.Instance.GetGameData("buyarm", table);
            // During guide step 3 the purchase also sends updateguide with the step, id "3", in a
            // separate table.
            if (Singleton<GsGameData>.Instance.nStep == 3)
            {
                Hashtable hash1 = new Hashtable();
                hash1.Clear();
                hash1.Add("id", Singleton<GsGameData>.Instance.nStep.ToString());
                Singleton<GsGameNet>.Instance.GetGameData("updateguide", hash1);
                Singleton<UIManager>.Instance.StartWaiting();
            }
        });
    }

    /// <summary>
    /// Hides and releases the bought row, records the new soldier and copies any returned balances.
    /// The soldier type comes from soldierCfg_1 keyed "armid_level": armid 7 at level 1 reads
    /// "7_1".
    /// </summary>
    void OnCompleteRecruit(JsonData json)
    {
        if (currentObj != null)
        {
            currentObj.SetActive(false);
        }

        PropInfo info = new PropInfo()
        {
            id = (int)json["id"],
            level = (int)json["level"],
            armid = (int)json["armid"],
            mood = (int)json["mood"],
            isUsed = 0
        };
        info.type = Singleton<GsGameData>.Instance.soldierCfg_1[info.armid + "_" + info.level].soldierType;

        Singleton<GsGameData>.Instance.propArmData.Add(info.id, info);
        if (json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }
        if (json.ContainsKey("gold"))
        {
            Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
            Messenger.Broadcast("glodNum");
        }
        Singleton<UIManager>.Instance.ShowMessage("购买成功");
        currentObj = null;

        // Ends the waiting indicator started by the purchase confirmation.
        Singleton<UIManager>.Instance.EndWaiting();
    }

    /// <summary>
    /// Checks diamonds against the refresh price in text, which points at the tab last opened, then
    /// sends flush "1" after confirmation.
    /// </summary>
    void OnClickFlushArm(GameObject go)
    {
        if (Singleton<GsGameData>.Instance.player.diamond < int.Parse(text.text))
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }
        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + text.text + "钻石进行刷新?", (obj) =>
        {
            table.Clear();
            table.Add("flush", "1");
            Singleton<GsGameNet>.Instance.GetGameData("flusharm", table);
            Singleton<UIManager>.Instance.StartWaiting();
        });
    }

    /// <summary>
    /// Ship purchase: same name parsing and balance checks as OnClickRecruit, but no warehouse
    /// check, and the confirmed request starts no waiting indicator.
    /// </summary>
    void OnClickBuild(GameObject go)
    {
        string[] str = go.name.Split(new char[] { '_' });
        currentObj = go.transform.parent.gameObject;
        Debug.Log(str[2]);

        int price = int.Parse(str[1]);
        int type = int.Parse(str[2]);
        if (type == 0 && Singleton<GsGameData>.Instance.player.gold < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("金币不足");
            return;
        }
        if (type == 1 && Singleton<GsGameData>.Instance.player.diamond < price)
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }

        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + price + (type == 0 ? "金币" : "钻石") + "进行购买?", (obj) =>
        {
            table.Clear();
            table.Add("id", str[3]);
            Singleton<GsGameNet>.Instance.GetGameData("buyboat", table);
        });
    }

    /// <summary>
    /// Records the bought ship's id in propBoatData, hides and releases its row and copies any
    /// returned balances; it ends no waiting indicator.
    /// </summary>
    void OnCompleteBuild(JsonData json)
    {
        if (currentObj != null)
        {
            currentObj.SetActive(false);
        }
        int id = (int)json["id"];

        Singleton<GsGameData>.Instance.propBoatData.Add(id);
        if (json.ContainsKey("diamond"))
        {
            Singleton<GsGameData>.Instance.player.diamond = (int)json["diamond"];
            Messenger.Broadcast("diamondNum");
        }
        if (json.ContainsKey("gold"))
        {
            Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
            Messenger.Broadcast("glodNum");
        }
        Singleton<UIManager>.Instance.ShowMessage("购买成功");
        currentObj = null;
    }

    /// <summary>
    /// Ship refresh: same diamond check as OnClickFlushArm, but the confirmed request starts no
    /// waiting indicator.
    /// </summary>
    void OnClickFlushBoat(GameObject go)
    {
        if (Singleton<GsGameData>.Instance.player.diamond < int.Parse(text.text))
        {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足");
            return;
        }
        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + text.text + "钻石进行刷新?", (obj) =>
        {
            table.Clear();
            table.Add("flush", "1");
            Singleton<GsGameNet>.Instance.GetGameData("flushboat", table);
        });
    }

    /// <summary>
    /// Removes the four listeners added in Awake so later replies no longer reach this form.
    /// </summary>
    public override void OnDestory()
    {
        base.OnDestory();

        table.Clear();
        Messenger.RemoveListener<JsonData>("getarmlist", OnLoadArmList);
        Messenger.RemoveListener<JsonData>("getboatlist", OnLoadBoatList);
        Messenger.RemoveListener<JsonData>("buyarm", OnCompleteRecruit);
        Messenger.RemoveListener<JsonData>("buyboat", OnCompleteBuild);
    }
}
