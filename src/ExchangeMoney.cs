/*
 * Exchanges diamonds for gold. A tap on exchange checks for at least 100 diamonds, sends a
 * diamondtogold request and shows a waiting indicator. The server's reply arrives through the
 * Messenger in OnMoneyInfo, which supplies the total and used exchange counts. From these it shows
 * the remaining count, adjusts the local diamond and gold totals, and writes them to the top-panel
 * texts found in Awake.
 */
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExchangeMoney: GsUIForm {

    public Text teCount;
    private Text teGold;
    private Text teDiamond;
    public Button btnClose;
    private Hashtable table;

    public override void Awake() {
        Messenger.AddListener<JsonData>("diamondtogold", OnMoneyInfo);
        table = new Hashtable();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
        teGold = GameObject.Find("UICanvas/topPanel/Gold/Text").GetComponent<Text>();
        teDiamond = GameObject.Find("UICanvas/topPanel/Diamond/Text").GetComponent<Text>();
    }

    // Use this for initialization
    void Start () {
        // Remaining exchanges are total minus used, e.g. nTotal 5 and nCount 2 show 3.
        teCount.text =( Singleton<GsGameData>.Instance.player.nTotal - Singleton<GsGameData>.Instance.player.nCount).ToString();
    }


    void InitMoneyInfo() {
        if (Singleton<GsGameData>.Instance.player.diamond >= 100) {
            table.Clear();
            Singleton<GsGameNet>.Instance.GetGameData("diamondtogold", table);
            Singleton<UIManager>.Instance.StartWaiting();
        }
        else {
            Singleton<UIManager>.Instance.ShowMessage("钻石不足！", 0);
        }
    }

    void OnMoneyInfo(JsonData json) {
        Singleton<UIManager>.Instance.EndWaiting();

        Singleton<GsGameData>.Instance.player.nTotal = (int)json ["tolnum"];
        Singleton<GsGameData>.Instance.player.nCount= (int)json ["curnum"];
        teCount.text = (Singleton<GsGameData>.Instance.player.nTotal - Singleton<GsGameData>.Instance.player.nCount).ToString ();
		// Balances change locally by fixed amounts, 100 diamonds out and 100000 gold in, matching
		// the local 100-diamond check.
		Singleton<GsGameData>.Instance.player.diamond -= 100;
		Singleton<GsGameData>.Instance.player.gold += 100000;                                                                                //兑换成功

		teGold.text = Singleton<GsGameData>.Instance.player.gold.ToString();
		teDiamond.text = Singleton<GsGameData>.Instance.player.diamond.ToString();
        Singleton<UIManager>.Instance.ShowMessage("获得金币：100000", 0);

    }
	
    public void OnClickExchange() {
        InitMoneyInfo();
    }

    public override void OnDestory() {
        base.OnDestory();
        table.Clear();
        Messenger.RemoveListener<JsonData>("diamondtogold", OnMoneyInfo);
    }

}
