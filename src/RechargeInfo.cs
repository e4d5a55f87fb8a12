/*
 * Shows one recharge offer and starts the Android payment activity for it. InitInfo keeps the
 * amount and code. The Buy button is wired in Awake and unwired in OnDestroy. On click, it passes
 * the amount and code with the account user name to startPayActivity.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class RechargeInfo : MonoBehaviour {

    public Text goldMoney;
    public Text RMB;
    public Text Diamonds;
    public Button btn_Buy;

    private int nRMB;//充值金额
    private int id;

    void Awake()
    {
        btn_Buy.onClick.AddListener(OnClickBuy);
    }

    public void InitInfo(Recharge info)
    {
        nRMB = info.amount;
        id = info.code;
        RMB.text = "￥"+nRMB.ToString();
        Diamonds.text = info.diamond.ToString();
    }

    //购买按钮
    public void OnClickBuy()
    {
        Debug.Log("充值！！");
        AndroidJavaClass jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity=jo.GetStatic<AndroidJavaObject>("currentActivity");
        string payCode =  id.ToString();//商品id
        string payMoney = nRMB.ToString();//商品金额
        string username = Singleton<GsGameData>.Instance.useraccount.userName;//用户名

        string toolName = "钻石";//商品名称
        // The arguments go by position, so their order must match startPayActivity on the Java
        // side; AndroidJavaClass only works in the Android player.
        currentActivity.Call("startPayActivity", new object[] {"BDJT", payMoney, "s1", username , toolName, payCode});

    }

    public void OnDestroy()
    {
        btn_Buy.onClick.RemoveListener(OnClickBuy);
    }
}
