/*
 * On Start, adds one RechargeInfo row to the grid for each value in rechargeCfg, cloning the
 * template and filling it before activating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RechargePanel : Singleton<RechargePanel>
{
    public GridLayoutGroup UIgrid;
    public RechargeInfo rechargeinfo;

	void Start () 
    {
        InitRecharge();
	}

    //初始化充值
    public void InitRecharge()
    {
        // Nothing is cleared first, so a second call appends another copy of every offer.
        foreach (var item in Singleton<GsGameData>.Instance.rechargeCfg.Values)
        {
            CreateRechargeInfo(item);
        }
    }

    //创建充值界面
    public void CreateRechargeInfo(Assets.Scripts.Game.Framework.Recharge info)
    {
        GameObject go = Instantiate(rechargeinfo.gameObject, rechargeinfo.transform.position, rechargeinfo.transform.rotation);
        if (go != null)
        {
            go.transform.SetParent(UIgrid.transform, false);
            go.GetComponent<RechargeInfo>().InitInfo(info);
            go.gameObject.SetActive(true);
        } 
    }
}
