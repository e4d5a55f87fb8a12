/*
 * Fills a grid with one card per entry of the shared girlList, each cloned from a template child
 * named homeInfo. The return button goes back to the main scene. Start triggers the first build,
 * and each build clears the grid, sorts the list in place, then instantiates, initialises and
 * activates one card per entry.
 */
using Assets.Scripts.Game.Framework;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Homeland : Singleton<Homeland> {

    public homeInfo goHomeInfo;        //待生成的
    public GridLayoutGroup UIgrid;
    public Button btnReturn;
    Hashtable table;

    void Awake() {
        UIgrid = transform.GetComponentInChildren<GridLayoutGroup>();
        goHomeInfo = transform.Find("homeInfo").GetComponentInChildren<homeInfo>();
        btnReturn = transform.Find("btnReturn").GetComponentInChildren<Button>();
        btnReturn.onClick.AddListener(Return);

        table = new Hashtable();
    }
    // Use this for initialization
    void Start() {
        OnLoadmeizilist();
    }

    void gridClear(Transform trans) {
        // Destroy is deferred to the end of the frame, so childCount and the indices stay stable
        // through the loop.
        for (int i = 0; i < trans.childCount; i++) {                    //将子集克隆体移除
            Destroy(trans.GetChild(i).gameObject);
        }
    }

    //排序
    int SortHomeList(GirlInfo info1, GirlInfo info2) {
        // Higher isme comes first, then icon compared as an integer ascending, so icon "3" comes
        // before "12"; every icon must parse as an int.
        if (info1.isme > info2.isme) 
            return -1;
        if (info1.isme < info2.isme)
            return 1;
        if (int.Parse(info1.icon) > int.Parse(info2.icon))
            return 1;
        if (int.Parse(info1.icon) < int.Parse(info2.icon))
            return -1;
        return 0;
    }

    public void OnLoadmeizilist() {
        gridClear(UIgrid.transform);
        Singleton<GsGameData>.Instance.girlList.Sort(this.SortHomeList);                     //在此之前进行排序
        for (int index = 0; index < Singleton<GsGameData>.Instance.girlList.Count; index++)
        {
            CreateHomeInfo(Singleton<GsGameData>.Instance.girlList [index]);
         
        }
    }


    public void CreateHomeInfo(GirlInfo info) {
        // The clone is reparented to the grid keeping its local layout, and it is shown only after
        // HomeInfoInit has run.
        GameObject go = Instantiate(goHomeInfo.gameObject, goHomeInfo.transform.position, goHomeInfo.transform.rotation);
        if (go != null) {
            go.transform.SetParent(UIgrid.transform, false);
            go.GetComponent<homeInfo>().HomeInfoInit(info);
            go.gameObject.SetActive(true);
            go.name = info.icon;
        }
    }

    public void Return() {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, true, false);
    }
    public void OnDestroy() {
        Resources.UnloadUnusedAssets();
        btnReturn.onClick.RemoveListener(Return);
        table.Clear();
    }
}
