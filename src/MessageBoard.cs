/*
 * Shows a scrolling list of player messages and sends new ones with a 30-second cooldown. A send
 * passes three checks, puts the trimmed text in the shared table and requests "leavemsg". The
 * reply comes back through the Messenger event of the same name. That event restarts the cooldown,
 * clears the list and, 0.1 s later, rebuilds it with InitInfo. InitInfo stacks rows downward by
 * their text heights, and UpdateHeight later sizes the content to fit them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using LitJson;

public class MessageBoard : MonoBehaviour {

    public GameObject goMessageBoardInfo;
    public Transform content;
    public InputField input;

    private Hashtable table;
    private float posx = 0;
    private float posy = 0;
    /// <summary>
    /// Seconds left before sending is allowed again; it starts at 30 while IsSendOut starts true,
    /// so the first message can go out at once.
    /// </summary>
    private float TimeCD = 30;
    private bool IsSendOut = true;
    private JsonData messages = new JsonData();

    void Awake()
    {
        table = new Hashtable();
        Messenger.AddListener<JsonData>("leavemsg", OnCompleteMessage);
    }

    void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener<JsonData>("leavemsg", OnCompleteMessage);
    }

    //清除子物体
    private void gridClear(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Destroy(trans.GetChild(i).gameObject);
        }
    }

    public void InitInfo(JsonData json)
    {
        gridClear(content);
        for (int i = 0; i < json.Count; i++)
        {
            MessBoardInfo info = JsonUtility.FromJson<MessBoardInfo>(json[i].ToJson());
            GameObject go = Instantiate(goMessageBoardInfo);
            go.SetActive(true);
            go.GetComponent<MessageBoardInfo>().InitInfo(info);

            if (i == 0)
            {
                go.transform.position = new Vector3(35, 0, 0);
                posx = 35;
                posy = -14;
            }
            else
            {
                // Each row's y is the running y less the preferred height plus 30 of every Text
                // child of the previous row; e.g. a first row with one 40-high text puts the
                // second row at -14 - 70 = -84. Every child of a row needs a Text component.
                Transform goinfo = content.GetChild(i - 1);
                for (int j = 0; j < goinfo.childCount; j++)
                {
                    posy -= goinfo.GetChild(j).GetComponent<Text>().preferredHeight + 30;
                }
                go.transform.position = new Vector3(35, posy, 0);
            }
            // With worldPositionStays false, the position set above becomes the row's local
            // position inside content.
            go.transform.SetParent(content, false);
        }
        Invoke("UpdateHeight", 0.3f);		
    }

    //计算content高度
    private void UpdateHeight()
    {
        // Sums the same height-plus-30 per Text child as the row layout, then adds a 50 margin;
        // two texts of 40 and 60 give 70 + 90 + 50 = 210.
        float nTotle = 0;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform goinfo = content.GetChild(i);
            for (int j = 0; j < goinfo.childCount; j++)
            {
                nTotle += goinfo.GetChild(j).GetComponent<Text>().preferredHeight + 30;
            }
        }
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(590, nTotle + 50);
    }

    void Update()
    {
        if (TimeCD > 0)
        {
            TimeCD -= Time.deltaTime;
            if (TimeCD <= 0)
            {
                IsSendOut = true;
            }
        }
    }

    //发送留言
    public void OnClickSendMessage()
    {
        if (!IsSendOut)
        {
            Singleton<UIManager>.Instance.ShowMessage("说话太快了，请休息一下！", 0);
            return;
        }
        else if (input.text == null || input.text.Trim() == string.Empty)
        {
            Singleton<UIManager>.Instance.ShowMessage("留言不能为空！", 0);
            return;
        }
        else if (input.text.Trim().Length > 100)
        {
            Singleton<UIManager>.Instance.ShowMessage("留言太长了！最多发100字", 0);
            return;
        }
        table.Clear();
        table.Add("msg",input.text.Trim());
        Singleton<GsGameNet>.Instance.GetGameData("leavemsg", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }

    private void OnCompleteMessage(JsonData json)
    {
        // The cooldown starts from the server reply, not from the click.
        IsSendOut = false;
        TimeCD = 30;
        input.text = string.Empty;
        Singleton<UIManager>.Instance.EndWaiting();
        gridClear(content);
        messages = json;
        // The 0.1 s delay lets the rows cleared above be destroyed first: Destroy takes effect at
        // the end of the frame, and InitInfo reads the previous row by child index.
        Invoke("ShowInfo", 0.1f);
    }

    private void ShowInfo()
    {
        InitInfo(messages);
    }

}
