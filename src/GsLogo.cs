/*
 * Asks the server for the config version when the scene starts. startLoadCfg is then called to
 * load each config by index, one per frame, while the slider and an "i/n" counter update. After
 * the last config it opens the login scene.
 */
using System.Collections;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GsLogo : MonoBehaviour
{
    public Slider slider;

    public Text text;

    public string[] configs;

    public int currentNum;

    private void Start()
    {
        Debug.Log("GsLogo");
        SendGetClientVersion();
    }

    public void SendGetClientVersion()
    {
        Hashtable hashtable = new Hashtable();
        Singleton<GsGameNet>.Instance.GetConfigDataVersion("configversion", hashtable);
    }

    public void startLoadCfg()
    {
        Singleton<UIManager>.Instance.ShowMessage("正在加载配置中...");
        StartCoroutine(LoadCfg());
    }

    private IEnumerator LoadCfg()
    {
        for (int i = 0; i < configs.Length; i++)
        {
            Singleton<GsGameData>.Instance.loadGameCfg(i);
            // With 4 configs, the first pass sets the slider to 0.25 and the text to "1/4".
            slider.value = (float)(i + 1) / (float)configs.Length;
            text.text = i + 1 + "/" + configs.Length;
            // Yielding after each config lets the slider and text redraw between loads.
            yield return null;
        }
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogin, true, false);
        StopCoroutine(LoadCfg());
    }
}
