/*
 * Shows the completion degree on a slider and as text, and lists one Completioninfo row per
 * exploration milestone config. The list is rebuilt on each "RefreshUI" message, while the slider
 * and text are set only once, in Start. The claim button sends "getgift" only when a row has set
 * IsReceive and the degree is at least 0.0002.
 */
using Assets.Scripts.Game.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CompletionDegree : GsUIForm
{
    public Slider slider;
    public GameObject prefab;

    public Text count;
    Hashtable table;
    public Button btn_close;
    public GridLayoutGroup Content;

    void Awake()
    {
        table = new Hashtable();

        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        Messenger.AddListener("RefreshUI", Init);
    }

    void Start()
    {
        slider.value = Singleton<GsGameData>.Instance.fDegree;
        count.text = Singleton<ToolCode>.Instance.Convert(Singleton<GsGameData>.Instance.fDegree);
        Init();
    }

    /// <summary>
    /// Destroy takes effect at frame end, so children keep their indices while the loop runs over
    /// the old count.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < Content.transform.childCount; i++)
        {
            Destroy(Content.transform.GetChild(i).gameObject);
        }
        foreach (XploreCfg Xplore in Singleton<GsGameData>.Instance.DicXploreCfg.Values)
        {
            GameObject obj = Instantiate(prefab);
            if (obj != null)
            {
                obj.SetActive(true);
                obj.transform.SetParent(Content.transform, false);
                obj.GetComponent<Completioninfo>().InitInfo(Xplore);

            }
        }
        // The grid's constraint count equals the number of milestones.
        Content.constraintCount = Singleton<GsGameData>.Instance.DicXploreCfg.Count;
    }

    public void OnClickReceive()
    {
        if (!Singleton<GsGameData>.Instance.IsReceive
            || Singleton<GsGameData>.Instance.fDegree < 0.0002f)
        {
            Singleton<UIManager>.Instance.ShowMessage("当前不可领取");
            return;
        }
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("getgift", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }

    public void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener("RefreshUI", Init);
    }
}
