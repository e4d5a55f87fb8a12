/*
 * Lets the player browse flags by category and buy one with diamonds. Choosing a category toggle
 * rebuilds the list from flagCfg, and tapping an item fills the preview panel and sets
 * currentFlag. Saving confirms, checks diamonds and sends a buyflag request. The reply reaches
 * OnCompleteBuy through the Messenger, which sets the player's flag, recomputes the flag HP bonus
 * and broadcasts flagChange and diamondNum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FlagPanelScript : GsUIForm {
    public Toggle[] toggles;    //type 1物理1类 2物理2类 3vip
    public Transform _content;
    public Transform infoPanel;
    public Image preBgIcon;
    public Image preIcon;
    public Text flagprice;
    public Sprite[] fgSprite;
    public Button btn_cancel;
    public Button btn_save;
    public Button btn_close;
    private Toggle cuurentItem;
    private List<GameObject> contentObjs;
    private Hashtable table;
    /// <summary>
    /// Selected flag id; 0 means none has been chosen yet, and the value is kept across category
    /// switches.
    /// </summary>
    private int currentFlag;
   
    void Awake() {
        Messenger.AddListener("buyflag", OnCompleteBuy);         //购买成功
        myParentPanel = transform;
        contentObjs = new List<GameObject>();
        table = new Hashtable();
        btn_cancel.onClick.AddListener(OnClickCancel);
        btn_close.onClick.AddListener(OnClickCancel);
        btn_save.onClick.AddListener(OnClickSave);
    }
    // Use this for initialization
    void Start () {
        // Opens on the first category.
        toggles[0].isOn = true;
    }

    public void SelectItem(Toggle go) {
        Debug.Log("clickitem");
        if (go == cuurentItem)
            return;
        cuurentItem = go;
        // The category number is the second underscore field of the toggle's name; items of that
        // type are listed by ascending price, and type 1 uses its own prefab.
        if (go.isOn) {
            infoPanel.gameObject.SetActive(false);
            string[] data = go.name.Split('_');
            Debug.Log("select type " + data[1]);
            destroyListObj(contentObjs);
            var flagShow = Singleton<GsGameData>.Instance.flagCfg.Values.Where(flag => flag.type == int.Parse(data[1]))
.OrderBy(flag => flag.price);
            foreach (var flag in flagShow) {
                GameObject go1;
                if (flag.type == 1) {
                    go1= Instantiate(Resources.Load("Prefabs/UIForms/FlagPanel/flag_item_1")) as GameObject;
                }
                else {
                    go1 = Instantiate(Resources.Load("Prefabs/UIForms/FlagPanel/flag_item_2")) as GameObject;
                }
               
                go1.transform.SetParent(_content, false);
                // The name format is flag_id_type, which OnClickItem parses back.
                go1.name = "flag_" + flag.id + "_" + flag.type;
                // Sharing the content's ToggleGroup lets only one item be on at a time.
                go1.GetComponent<Toggle>().group = _content.GetComponent<ToggleGroup>();
                go1.transform.Find("icon").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[flag.icon];
                go1.transform.Find("icon").GetComponent<Image>().SetNativeSize();
                contentObjs.Add(go1);
                EventTriggerListener.Get(go1).onClick = OnClickItem;
            }

        }
    }

    void OnClickItem(GameObject go) {
		// Repeated taps on the selected flag do nothing; otherwise the preview background follows
		// the type, fgSprite[0] for type 1 and fgSprite[1] for the others.
		if (currentFlag == int.Parse (go.name.Split('_') [1]))
			return;
		currentFlag = int.Parse (go.name.Split('_') [1]);
		if (int.Parse (go.name.Split('_') [2]) == 1) {
			preBgIcon.sprite = fgSprite [0];
		} else {
			preBgIcon.sprite = fgSprite [1];
		}
		preIcon.sprite = Singleton<GsResourceManager>.Instance.IconFlags[ Singleton<GsGameData>.Instance.flagCfg[currentFlag].icon];
		preIcon.SetNativeSize();
		flagprice.text = Singleton<GsGameData>.Instance.flagCfg [currentFlag].price.ToString();
		infoPanel.gameObject.SetActive (true);
    }

    void destroyListObj(List<GameObject> list) {
        for (int i = 0; i < list.Count; i++) {
            Destroy(list[i]);
        }
        list.Clear();
    }
    
    public void OnClickCancel() {
        OnClose(gameObject);
    }

    public void OnClickSave() {
        // Buying before selecting is rejected, as is buying a flag whose icon the player already
        // uses.
        if (currentFlag == 0) {
            Singleton<UIManager>.Instance.ShowMessage("先选中所要购买的旗帜", 0);
            return;
        }

        if (Singleton<GsGameData>.Instance.player.face == Singleton<GsGameData>.Instance.flagCfg[currentFlag].icon) {
            Singleton<UIManager>.Instance.ShowMessage("无法更换相同的旗帜", 0);
            return;
        }
        int price = Singleton<GsGameData>.Instance.flagCfg[currentFlag].price;
        int addHP = Singleton<GsGameData>.Instance.flagCfg[currentFlag].addhp;
        Singleton<UIManager>.Instance.ShowMessageBox("是否消耗" + price + "钻石进行更换? \n\n效果:战船木板生命 +" + addHP, delegate (GameObject d) {
            // Diamonds are checked inside the confirm callback, against the price captured when
            // the box opened.
            if (Singleton<GsGameData>.Instance.player.diamond < price) {
                Singleton<UIManager>.Instance.ShowMessage("钻石不足", 0);
                return;
            }
            table.Clear();
            table.Add("id", currentFlag.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("buyflag", table);
            Singleton<UIManager>.Instance.StartWaiting();
        });
    }

    void OnCompleteBuy() {
        Singleton<UIManager>.Instance.EndWaiting();     
        Singleton<UIManager>.Instance.ShowMessage("更换成功",0);
        // The purchase is applied locally only once the server confirms, using whichever flag is
        // selected at that moment.
        Singleton<GsGameData>.Instance.player.face =Singleton<GsGameData>.Instance.flagCfg[currentFlag].icon;
        Config.Instance.GetFlagHp();
        Messenger.Broadcast("flagChange");
        Messenger.Broadcast("diamondNum");
    }

    
    public override void OnDestory() {
        contentObjs.Clear();
        contentObjs = null;
        table.Clear();
        table = null;
        Messenger.RemoveListener("buyflag", OnCompleteBuy);
        base.OnDestory();
    }

}
