/*
 * Shows a loading overlay that, if still enabled after 8 seconds, displays a disconnection message
 * and lets the close button destroy it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour {

    public Button btn_Close;
    //加载时间长度
    private float time = 8.0f;
    //是否响应点击
    bool IsClick = true;
	// Use this for initialization
	void OnEnable () {
        time = 8.0f;
	}
	
	// Update is called once per frame
	void Update () {
        // IsClick becomes false after the timeout and is not reset in OnEnable.
        if (IsClick && time > 0)
        {
            time -= Time.deltaTime;
            if (time <=0)
            {
                Singleton<UIManager>.Instance.ShowMessage("网络断开链接，点击屏幕继续操作!",0);
                btn_Close.onClick.AddListener(OnClickClose);
                IsClick = false;
            }
        }
	}

    public void OnClickClose()
    {
        Destroy(this.gameObject);
    }
}
