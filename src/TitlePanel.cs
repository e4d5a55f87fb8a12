/*
 * Builds a title ranking list. TitlePanel.Init picks the list by type: type 1 takes config entries
 * with integral at least 0, any other type those below 0. It shows the player's integral and
 * attack bonus and clones the TitleInfo template once per entry into the grid. Each row shows the
 * entry's nickname and dec, and the current title's row is tinted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TitleInfo:MonoBehaviour
{
    public Text title, number, maohao;
    public GameObject BG;
    public void InitInfo(Assets.Scripts.Game.Framework.Integral info, bool showUI,bool red=false)
    {
        title.text = info.nickname;
        number.text = info.dec.ToString();
        // BG is toggled per row to give striped backgrounds.
        BG.SetActive(showUI);
        // The row of the player's current title is tinted dark red (167,0,0).
        if (red)
        {
            Color darkRed = new Color(167/255f, 0f, 0f);
            title.color = darkRed;
            number.color = darkRed;
            maohao.color = darkRed;
        }
    }
}

public class TitlePanel :GsUIForm
{
    public GridLayoutGroup UIgrid;
    public TitleInfo titleInfo;
    public Button Btn_Close;
    public Text tTitle, integral, AddAttack;

    private bool  showUI;

    public  override void Awake()
    {
        EventTriggerListener.Get(Btn_Close.gameObject).onClick = OnClose;
    }

    public void Init(int type)
    {
        tTitle.text = type == 1 ? "海军·正义榜" : "海贼·邪恶榜";
        integral.text = Singleton<GsGameData>.Instance.player.integral.ToString();
        AddAttack.text = Singleton<ToolCode>.Instance.Convert(Singleton<GsGameData>.Instance.IntegAddattack);
        for (int i = 0; i <Singleton<GsGameData>.Instance.integCfg .Count ; i++)
        {
            if (type==1)
            {
                if (Singleton<GsGameData>.Instance.integCfg[i].integral >= 0) AddTitleRow(i);
            }
            else
            {
                if (Singleton<GsGameData>.Instance.integCfg[i].integral < 0) AddTitleRow(i);
            }
        }
    }


    private void AddTitleRow(int index)
    {
        // Clones the template at its own position and rotation; SetParent with false keeps local
        // values under the grid, whose layout places the row.
        GameObject item = Instantiate(titleInfo.gameObject, titleInfo.transform.position, titleInfo.transform.rotation);
        if (item != null)
        {
            item.SetActive(true);
            item.transform.SetParent(UIgrid.transform, false);
            // Stripes follow the index in integCfg, not the row's place in the list: rows from
            // indices 3, 4 and 5 get backgrounds off, on, off.
            if (index%2==0)
            {
                showUI = true;
            }
            else
            {
                showUI = false;
            }
            // The current title is matched by comparing the entry's id with IntegId.
            if (Singleton<GsGameData>.Instance.integCfg[index].id== Singleton<GsGameData>.Instance.IntegId)
            {
                item.GetComponent<TitleInfo>().InitInfo(Singleton<GsGameData>.Instance.integCfg[index], showUI, true);
            }
            else
            {
                item.GetComponent<TitleInfo>().InitInfo(Singleton<GsGameData>.Instance.integCfg[index], showUI, false);
            }
        }
    }

    public override void OnDestory()
    {

    }

}
