/*
 * Handles nickname entry for a new account. A trimmed name of 3 to 8 characters is sent as
 * "editmember". When the "createplayer" message arrives, the main scene is opened and the same
 * initial data requests as login are sent.
 */
using System;
using System.Collections;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GsCreatePlayer : MonoBehaviour
{
    public Button btn_ok;

    public InputField input;

    private Hashtable table;

    public AudioSource audSource;

    private void Awake()
    {
        Messenger.AddListener("createplayer", OnCompleteCreate);
        table = new Hashtable();
        btn_ok.onClick.AddListener(OnLoginGame);
    }

    private void OnLoginGame()
    {
        audSource.Play();
        // Trimmed length decides: "ab" is rejected as too short, "abc" passes, and nine characters
        // are rejected as too long.
        if (input.text.Trim().Length <= 2)
        {
            Singleton<UIManager>.Instance.ShowMessage("名字太短");
            return;
        }
        if (input.text.Trim().Length > 8)
        {
            Singleton<UIManager>.Instance.ShowMessage("名字太长");
            return;
        }
        Hashtable hashtable = new Hashtable();
        hashtable.Add("nickname", input.text.Trim());
        Singleton<GsGameNet>.Instance.GetGameData("editmember", hashtable);
    }

    private void OnCompleteCreate()
    {
        // Unsubscribing first means a repeated message cannot switch scenes or send the requests
        // again.
        Messenger.RemoveListener("createplayer", OnCompleteCreate);
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, false, true);
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("soldierlist", table);
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("boatlist", table);
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("openmaplist", table);
        table.Clear();
        table.Add("type", "attack");
        Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
        table.Clear();
        table.Add("type", "deffend");
        Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
        // The table is emptied and dropped after the last request, because this screen sends
        // nothing more.
        table.Clear();
        table = null;
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("createplayer", OnCompleteCreate);
    }
}
