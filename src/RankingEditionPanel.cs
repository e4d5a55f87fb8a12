/*
 * Shows the leaderboard with navy and pirate tabs. Each tab swaps which of its two option objects
 * is visible, then sends a "topinfo" request through the shared table with way 1 for navy or 2 for
 * pirates. Start opens the navy tab. The reply arrives through the Messenger "topinfo" event,
 * which ends the waiting state and builds one row per entry in its list. The listener added in
 * Awake is removed in OnDestory.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using LitJson;

public class RankingEditionPanel : GsUIForm
{
    public RankingEditioninfo prefabs;
    public Transform parent;
    public Button btnNavy;
    public Button btnPirates;
    public GameObject navyOption1;
    public GameObject nacyOption2;

    public GameObject piratesOption1;
    public GameObject piratesOption2;
    public Button btn_close;
    private Hashtable table;

    void Awake()
    {
        Messenger.AddListener<JsonData>("topinfo", OnRankingInfo);
        table = new Hashtable();
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
    }

    void Start()
    {
        OnClickNavy();
    }

    //海军库
    public void OnClickNavy()
    {
        // Option1 and option2 of each tab are opposite states; the navy tab shows navyOption1 and
        // piratesOption2.
        navyOption1.SetActive(true);
        nacyOption2.SetActive(false);

        piratesOption2.SetActive(true);
        piratesOption1.SetActive(false);

        table.Clear();
        table.Add("way", "1");
        Singleton<GsGameNet>.Instance.GetGameData("topinfo", table);
        Singleton<UIManager>.Instance.StartWaiting();		
    }
    //海盗库
    public void OnClickPirates()
    {
        navyOption1.SetActive(false);
        nacyOption2.SetActive(true);

        piratesOption2.SetActive(false);
        piratesOption1.SetActive(true);

        table.Clear();
        table.Add("way", "2");
        Singleton<GsGameNet>.Instance.GetGameData("topinfo", table);
        Singleton<UIManager>.Instance.StartWaiting();		
    }

    private void OnRankingInfo(JsonData json)
    {
        gridClear(parent);
        Singleton<UIManager>.Instance.EndWaiting();
        // Rows get their list index so RankingEditioninfo can stripe even rows. Old rows are only
        // destroyed at the end of the frame, so until then they sit beside the new ones.
        for (int i = 0; i < json["list"].Count; i++)
        {
            RankingEditioninfo go = Instantiate(prefabs);
            if (go != null)
            {
                go.transform.SetParent(parent, false);
                go.gameObject.SetActive(true);
                go.InitInfo(json["list"][i], i);
            }
        }
        // Each row's title stored that row's bonus and id; the player's own are put back.
        Config.Instance.getTitleByIntegral(Singleton<GsGameData>.Instance.player.integral);
    }

    private void gridClear(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Destroy(trans.GetChild(i).gameObject);
        }
    }

    public override void OnDestory()
    {
        base.OnDestory();
        table.Clear();
        Messenger.RemoveListener<JsonData>("topinfo", OnRankingInfo);
	}
}
