/*
 * Drives the boat-building screen. It lists barracks items from the shared game data by install
 * position, or lists the available hulls. A long press places an item onto the boat, a short tap
 * opens its info panel, and save uploads the layout. Item state lives in each PropInfo's isUsed
 * value (0 listed, 2 placed but unsaved, 1 saved), and placed objects are kept in GsCreateBoat's
 * buildObjList keyed by item id. Screen objects carry underscore-separated names whose fields are
 * parsed back into ids, so naming and parsing must stay in step.
 */
using Assets.Scripts.Game.Framework;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CreatBoat : MonoBehaviour {
    /// <summary>
    /// Mood icons from lowest to highest; setMood indexes 0 to 4, so at least five sprites are
    /// needed.
    /// </summary>
    public Sprite[] moods = null;
    private Transform bottomCanvas;
    private Transform UICanvas;
    public Transform content;

    public Transform content_1;

    private Transform _MyParentTrans;
    public Text _label;
    public Transform Boat;
    public Button btn_reset;
    public Button btn_cancel;
    public Button btn_save;           //保存
    /// <summary>
    /// Tab number parsed from the selected toggle's name; 5 means the hull view, 1 to 4 an install
    /// position.
    /// </summary>
    private int currentNum = 1;

    /// <summary>
    /// Category currently displayed, reused by FlushUI and OnClickReset to rebuild the same list.
    /// </summary>
    public int currentType = 1;

    /// <summary>
    /// Instances currently under content or content_1, destroyed and cleared before each rebuild.
    /// </summary>
    List<GameObject> itemObjList;
    GameObject obj;
    private Toggle currentItem;
    private GameObject currentObj;
    /// <summary>
    /// Hull id passed to UpLoadTerms on save; it stays 0 until a hull is loaded through
    /// OnClickBoat.
    /// </summary>
    private int nBoatId;
    private Hashtable table;

    void Awake() {
        Messenger.AddListener("FlushUI", FlushUI);             //刷新数据
        bottomCanvas = GameObject.Find("BottomCanvas").transform;
        UICanvas = GameObject.Find("UICanvas").transform;
        _MyParentTrans = transform;
        itemObjList = new List<GameObject>();
        btn_reset.onClick.AddListener(OnClickReset);
        btn_cancel.onClick.AddListener(OnClickCancel);
        btn_save.onClick.AddListener(OnClickSave);
        table = new Hashtable();

        Messenger.AddListener("extendarmsnum", OnExpand);       //扩充读取背包格子增加成功
        Messenger.AddListener("selectItem", selectItem);        //自动调整查看界面
    }

    // Use this for initialization
    void Start() {
        FlushText();                                              //船只数首次加载
        // Items left at 2 (placed but unsaved) go back to 0, and any item with mood below 2
        // becomes listable again even if it was saved as used.
        foreach (PropInfo info in Singleton<GsGameData>.Instance.propArmData.Values) {
            if (info.isUsed == 2)
                info.isUsed = 0;
            if (info.mood < 2) {
                info.isUsed = 0;//把兵营心情不好的解锁
            }
        }

    }
    void FlushText() {
        // Shows stored item count over warehouse capacity, e.g. 12 items and capacity 20 give
        // "12/20".
        _label.text = Singleton<GsGameData>.Instance.propArmData.Count + "/" + Singleton<GsGameData>.Instance.player.Warehouse;
    }
    private void setMood(Image _mood, int mood) {
        // Mood 1 or less uses index 0, 2-5 index 1, 6-10 index 2, 11-15 index 3 and above 15 index
        // 4; mood 7 gives index 2.
        if (mood <= 1) {
            _mood.sprite = moods[0];
            return;
        }
        if (mood <= 5) {
            _mood.sprite = moods[1];
            return;
        }
        if (mood <= 10) {
            _mood.sprite = moods[2];
            return;
        }
        if (mood <= 15) {
            _mood.sprite = moods[3];
            return;
        }
        _mood.sprite = moods[4];
    }

    /// <summary>
    /// 按钮事件
    /// </summary>
    public void selectByItem(Toggle go) {
        // Repeated events from the same toggle are ignored; the toggle's name must hold the tab
        // number after its first underscore, so a name ending in _3 shows position 3.
        if (currentItem == go)
            return;
        currentItem = go;
        if (go.isOn) {
            string[] data = go.name.Split('_');
            currentNum = int.Parse(data[1]);
            selectItem();
        }
    }

    /// <summary>
    /// 代码调整
    /// </summary>
    public void selectItem() {
        // Tab 5 lists hulls; every other number lists items of that install position.
        if (currentNum != 5)
            selectByType(currentNum);
        else
            selectBoat();
    }
    /// <summary>
    /// 查看兵营
    /// </summary>
    /// <param name="type">安装位置 1左 2上 3右 4下 5原件</param>

    //查看兵营
    public void selectByType(int type = 1) {
        _label.gameObject.SetActive(true);
        // Called with 5, e.g. from FlushUI while the hull view is open, it only re-shows the count
        // label and leaves the hull list in place.
        if (type == 5)
            return;
        if (itemObjList.Count > 0) {
            ClearList(itemObjList);
        }
        currentType = type;
        // Only unused items of the requested position are listed, lowest level first.
        var ListPropArmData = Singleton<GsGameData>.Instance.propArmData.Values
.Where(prop => prop.type == type && prop.isUsed == 0)
.OrderBy(prop => prop.level);                                       //显示有士兵可以出战并且类型为所需类型的兵营
        foreach (PropInfo item in ListPropArmData) {
            obj = Instantiate(Resources.Load("Prefabs/Box_Arm")) as GameObject;
            obj.transform.SetParent(content, false);
            // The name format is armid_level_id. OnClickInfo, DoCreate and UseArm read field 2 as
            // the propArmData key, and DoCreate reads field 0 as the prefab suffix.
            obj.name = item.armid + "_" + item.level + "_" + item.id;    //兵营的名字
            obj.GetComponent<ArmIcon>().Init(item.armid, item.level);
            setMood(obj.transform.Find("mood/img").GetComponent<Image>(), item.mood);
            // Both handlers are needed: onDown starts the hold timer and onClick decides between a
            // tap and a hold.
            EventTriggerListener.Get(obj).onClick = OnClickInfo;
            EventTriggerListener.Get(obj).onDown = OnClickDown;
            itemObjList.Add(obj);
        }
    }

    /// <summary>
    /// 查看船
    /// </summary>
    public void selectBoat() {
        _label.gameObject.SetActive(false);
        if (itemObjList.Count > 0) {
            ClearList(itemObjList);
        }
        currentType = 5;
        // Hulls go under content_1 rather than content; each name is boat_ plus the hull id that
        // OnClickBoat parses back.
        for (int i = 0; i < Singleton<GsGameData>.Instance.propBoatData.Count; i++) {                          //遍历获取的船只
            obj = Instantiate(Resources.Load("Prefabs/Box_Boat")) as GameObject;
            obj.transform.SetParent(content_1, false);
            obj.name = "boat_" + Singleton<GsGameData>.Instance.propBoatData[i];
            obj.GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconBoats[Singleton<GsGameData>.Instance.propBoatData[i].ToString()];
            obj.transform.Find("name").GetComponent<Text>().text = Singleton<GsGameData>.Instance.boatCfg[Singleton<GsGameData>.Instance.propBoatData[i]].name;
            EventTriggerListener.Get(obj).onClick = OnClickBoat;
            itemObjList.Add(obj);
        }
    }

    //刷新
    void FlushUI() {
        selectByType(currentType);
        FlushText();
    }
    /// <summary>
    /// 船只选择
    /// </summary>
    private void OnClickBoat(GameObject go) {
        string[] data = go.name.Split('_');
        int boatId = int.Parse(data[1]);
        // The boat id is saved once the prompt is confirmed, so that OnClickSave uploads under the
        // last hull the player loaded.
        Singleton<UIManager>.Instance.ShowMessageBox("确定清空现有船只数据,加载新的船只吗?", delegate (GameObject d) {
            nBoatId = boatId;
            Singleton<GsCreateBoat>.Instance.LoadBoatInfo(nBoatId);            
        });
    }
    //重置
    public void OnClickReset() {
        // The current list is rebuilt right after ResetBoat so the panel reflects whatever
        // ResetBoat changed in propArmData.
        Singleton<GsCreateBoat>.Instance.ResetBoat();
        selectByType(currentType);
    }
    /// <summary>
    /// 扩充格子
    /// </summary>
    public void OnClickExpand() {
        Singleton<UIManager>.Instance.ShowMessageBox("扩充第" + (Singleton<GsGameData>.Instance.player.Warehouse + 1) + "格兵营需要消耗" + ExpandPrice() + "钻石，是确定扩充？", delegate (GameObject d) {
            // Diamonds are checked only after the player confirms; capacity grows in OnExpand once
            // the extendarmsnum reply arrives.
            if (Singleton<GsGameData>.Instance.player.diamond < ExpandPrice()) {
                Singleton<UIManager>.Instance.ShowMessage("钻石不足！", 0);
                return;
            }
            table.Clear();
           Singleton<GsGameNet>.Instance.GetGameData("extendarmsnum", table);
        });
    }

    int ExpandPrice() {
        int result = 0;
        // The cost grows linearly with capacity: 20 slots cost 10*1*2 = 20 diamonds, and 25 slots
        // cost 10*6*2 = 120.
        result = 10 * (Singleton<GsGameData>.Instance.player.Warehouse - 20 + 1) * 2;
        return result;
    }

    void OnExpand() {
        Singleton<GsCreateBoat>.Instance.setDiamond();
        // Capacity is increased locally rather than reloaded, and the label is rewritten in
        // FlushText's format.
        Singleton<GsGameData>.Instance.player.Warehouse++;
        _label.text = Singleton<GsGameData>.Instance.propArmData.Count + "/" + Singleton<GsGameData>.Instance.player.Warehouse;                       //刷新扩充后背包的显示
        Singleton<UIManager>.Instance.ShowMessage("扩建成功", 0);
    }

    /// <summary>
    /// 取消按钮
    /// </summary>
    public void OnClickCancel() {
        Singleton<SceneManage>.Instance.ChangeScene(Singleton<GsGameData>.Instance.Scene, true, false);
    }

    /// <summary>
    /// 保存按钮
    /// </summary>
    public void OnClickSave() {
        Singleton<UIManager>.Instance.ShowMessageBox("确定上传保存吗?", delegate (GameObject d) {
            // UseArm runs before the upload so placed items are already marked 1 and survive the
            // reset of 2s in the next Start.
            UseArm();

            Singleton<GsCreateBoat>.Instance.UpLoadTerms(nBoatId);
            // Guide step 13 is reported to the server only when IsNoviceGuide is false, with a
            // waiting indicator for the reply.
            if (!Singleton<GsGameData>.Instance.IsNoviceGuide) {
                if (Singleton<GsGameData>.Instance.nStep == 13) {       //新手指引
                    Hashtable table2 = new Hashtable();
                    table2.Clear();
                    table2.Add ("id",Singleton<GsGameData>.Instance.nStep.ToString());
                    Singleton<GsGameNet>.Instance.GetGameData("updateguide", table2);
                    Singleton<UIManager>.Instance.StartWaiting();
                }
            }
        });
    }

    /// <summary>
    /// 将已使用的设置为使用中
    /// </summary>
    void UseArm() {
        foreach (var item in Singleton<GsCreateBoat>.Instance.buildObjList.Values) {
            string[] armInfo = item.name.Split('_');
            // Field 2 of the placed object's name is the propArmData key; DoCreate copies the list
            // icon's name so this matches.
            Singleton<GsGameData>.Instance.propArmData[int.Parse(armInfo[2])].isUsed = 1;
        }
    }

    void ClearList(List<GameObject> list) {
        for (int i = 0; i < list.Count; i++) {
            Destroy(list[i]);
        }
        // Emptying the list after destroying its objects keeps stale references from being
        // destroyed again on the next rebuild.
        list.Clear();
    }

    //点击部件查看
    public void OnClickInfo(GameObject go) {
        Debug.Log("click");
        // This returns before the timer is cancelled, so on guide step 11 a tap still ends in
        // DoCreate placing the item.
        if (Singleton<GsGameData>.Instance.nStep == 11)                                 //新手指引，不开放船只配置
            return;
        // A pending DoCreate means the press lasted under 0.3 s, so it counts as a tap: placement
        // is cancelled and the info panel opens for the item id in field 2.
        if (IsInvoking("DoCreate")) {
            CancelInvoke("DoCreate");
            string[] armInfo = go.name.Split('_');
            GameObject go1 = Singleton<UIManager>.Instance.CreateForm(UICanvas, "ArmInfoPanel", "Prefabs/UIForms/ArmInfoPanel");
            go1.GetComponent<ArmInfo>().InitArm(int.Parse(armInfo[2]), 0);
        }
    }
    /// <summary>
    /// 长按
    /// </summary>
    /// <param name="go"></param>
    public void OnClickDown(GameObject go) {
        currentObj = go;
        // Holding for 0.3 s lets DoCreate run; an earlier release is caught by OnClickInfo.
        Invoke("DoCreate", 0.3f);
    }
    //在船上创建部件
    void DoCreate() {
        // Clears any further queued calls, e.g. from a second press within 0.3 s, so one hold
        // places one item.
        CancelInvoke("DoCreate");
        string[] armInfo = currentObj.name.Split('_');

        // Items with mood below 2 are refused and stay in the list with their state unchanged.
        if (Singleton<GsGameData>.Instance.propArmData[int.Parse(armInfo[2])].mood < 2) {
            Singleton<UIManager>.Instance.ShowMessage("士兵心情太低,无法出战", 0);
            return;
        }
        obj = Instantiate(Resources.Load("Prefabs/arms/arm_" + armInfo[0])) as GameObject;
        obj.name = currentObj.name;
        obj.transform.SetParent(Boat, false);
        // Marked 2 so the item drops out of later list rebuilds until it is saved (1) or reset by
        // Start.
        Singleton<GsGameData>.Instance.propArmData[int.Parse(armInfo[2])].isUsed = 2;
        Singleton<GsCreateBoat>.Instance.buildObjList.Add(int.Parse(armInfo[2]), obj);
        Destroy(currentObj);                                                    // 删除预创建的组件   
        //将物体转换到相机屏幕的坐标
        Vector3 posi = Camera.main.WorldToScreenPoint(obj.transform.position);
        //重新创建个新的矢量，将转换后的三维坐标给矢量，再将矢量重新转换到相机坐标
        obj.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, posi.z));
        //关闭子集的脚本
        MonoBehaviour[] scripts = obj.GetComponents<MonoBehaviour>();
        // The placed copy's own behaviours, then those of its children, are disabled so it stays
        // inert while being arranged; DoMove and clickAugel are added afterwards and so stay
        // enabled.
        foreach (MonoBehaviour s in scripts) {
            s.enabled = false;
        }
        scripts = obj.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour s in scripts) {
            s.enabled = false;
        }
        //添加脚本用于在编辑状态下点击炮弹修改方向
        if (obj.GetComponent<Rigidbody2D>() != null) {
             // Zero gravity keeps a physics-driven item from falling while it is arranged.
             obj.GetComponent<Rigidbody2D>().gravityScale = 0;
            obj.AddComponent<clickAugel>();
        }
        //可移动的脚本
        obj.AddComponent<DoMove>();

        // Outside the novice guide the item gets the Guide tag and a GuideCollision component.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide) {
            obj.tag = "Guide";
            obj.AddComponent<GuideCollision>();
        }
    }

    public void OnDestroy() {
        // Listeners are removed so the Messenger and the buttons no longer call into this
        // destroyed screen.
        itemObjList.Clear();
        table.Clear();
        //其他事件
        Messenger.RemoveListener("FlushUI", FlushUI);                         //刷新数据
        Messenger.RemoveListener("extendarmsnum", OnExpand);                   //扩充读取背包格子增加成功
        Messenger.RemoveListener("selectItem", selectItem);                    //自动调整查看界面
        //按钮事件
        btn_reset.onClick.RemoveListener(OnClickReset);
        btn_cancel.onClick.RemoveListener(OnClickCancel);
        btn_save.onClick.RemoveListener(OnClickSave);

        Resources.UnloadUnusedAssets();                                     //清理assets资源
    }
}
