/*
 * Runs one battle scene between a player fleet and an enemy fleet. Awake picks a random weather
 * look and creates the unit collections. Start then picks a mode. When GsGameData holds serialized
 * enemy boat data, both fleets are built, a countdown runs and the outcome is reported. Otherwise
 * the player's and the defenders' term lists are built with no timer and only a return button.
 * Each loader coroutine spawns one unit per frame and then increments loadedCount, and Update
 * starts the war once both have finished. OnWarOver sends the result through GsGameNet,
 * OnCompleteSaveWar applies the JSON answer to GsGameData, and WarOver shows the win or fail panel
 * 1.3 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;
using Assets.Scripts.Game.Framework;
using UnityEngine.UI;

public class GsAttack : Singleton<GsAttack>
{
    /// <summary>
    /// Length of the timed battle in seconds; Start copies it into currentWarTime, which Update
    /// counts down.
    /// </summary>
    private float warTime = 300f;
    /// <summary>
    /// Copied into Time.timeScale every frame in timed mode: Play sets it to 4 or 1, and running
    /// out of time sets it to 0.
    /// </summary>
    private int nTimeScale = 1;
    private float currentWarTime;
    private bool startWar = false;
    /// <summary>
    /// Set to true by OnWarOver and read by other classes.
    /// </summary>
    public bool IsCollider = false;

    //我方
    public Dictionary<int, GameObject> attackTerms;
   
    //敌方
    public Dictionary<int, GameObject> offenTerms;
  
    /// <summary>
    /// Units whose TermInfo type is not 1 go into these lists, while type 1 units go into the
    /// dictionaries above.
    /// </summary>
    public List<GameObject> attackBox;
    public List<GameObject> offenBox;

    public bool StartWar
    {
        get { return startWar; }
        set { startWar = value; }
    }

    public Transform PlayerBoat;
    public Transform EnemyBoat;
    /// <summary>
    /// Each loader coroutine adds one when it finishes; Update starts the war at 2 and resets it to
    /// 0 so the start runs once.
    /// </summary>
    private int loadedCount = 0;
    private bool _isEnemy;
    private int _code;
    /// <summary>
    /// Reused for the request parameters in OnWarOver and cleared before each fill.
    /// </summary>
    Hashtable table;
    public Transform Fail;
    public Transform Win;
    public Text gold;
    /// <summary>
    /// Gold shown on the result panel, without the extra gold that JumpNumber counts up afterwards.
    /// </summary>
    private int ngold;
    private bool IsWin;
    public Button Btn_ActingReturn;
    private bool _IsActing;
    public GameObject ActingReturn;
    public GameObject goLawful;
    public Text teCount;
    private AudioSource cameraSource;
    private AudioSource shengli;
    private AudioSource shibai;
    public AudioSource audRain;
    public Toggle toPlay;
    public GameObject goPlay;
    public GameObject goQuick;
    public GameObject goAttack;
    public Text Ttime;
    public SpriteRenderer background;
    public Sprite background_1;
    public Sprite background_3;
    public GameObject rain;
    public GameObject Sun;
    /// <summary>
    /// Extra gold read from the "attglod" field of the result.
    /// </summary>
    private int nExtraMoney;
    /// <summary>
    /// True from OnWarOver until OnCompleteSaveWar, so a timeout, the retreat dialog or the debug
    /// key cannot report a second result meanwhile.
    /// </summary>
    public bool IsSend;
    public Transform WaterPlane;

    private void Awake()
    {
        Btn_ActingReturn.onClick.AddListener(OnClickReturn);

        // The integer Random.Range excludes its upper bound, so n is 1 or 2: sunny or rainy with
        // equal chance.
        int n = UnityEngine.Random.Range(1, 3);
        if (n == 1)
        {
            background.sprite = background_1;
            Sun.SetActive(true);
        }
        else
        {
            background.sprite = background_3;
            rain.SetActive(true);
            Singleton<SoundManage>.Instance.playAudio(audRain, "rain", (int)SoundType.music, true);
        }
        
        table = new Hashtable();
        attackTerms = new Dictionary<int, GameObject>();
        offenTerms = new Dictionary<int, GameObject>();
        attackBox = new List<GameObject>();
        offenBox = new List<GameObject>();
        // Needs an object named "Main Camera" with an AudioSource; the battle music plays on it
        // and WarOver stops it.
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }

    void Start () {
        Singleton<SoundManage>.Instance.playAudio(cameraSource, "zhandou", (int)SoundType.music, true);
        currentWarTime = warTime;
        Singleton<UIManager>.Instance.StartWaiting();
        // Timed mode is chosen only when offenBoatData is neither null nor empty; otherwise
        // _IsActing stays false.
        if (Singleton<GsGameData>.Instance.offenBoatData != string.Empty && Singleton<GsGameData>.Instance.offenBoatData != null)
        {
            _IsActing = true;
        }
        if (_IsActing)
        {
            // Both loaders run side by side, one unit per frame. loadedCount tells Update when both
            // are done.
            StartCoroutine(LoadPlayerBoat(Singleton<GsGameData>.Instance.attackTerms));
            StartCoroutine(LoadEnemyBoat(Singleton<GsGameData>.Instance.offenBoatData));
            goAttack.SetActive(true);
        }
        else
        {
            StartCoroutine(LoadPlayerBoatActing(Singleton<GsGameData>.Instance.attackTerms));
            StartCoroutine(LoadEnemyBoatActing(Singleton<GsGameData>.Instance.defendTerms));
            ActingReturn.SetActive(true);
        }
        // The toggle's value is ignored here because Play reads toPlay.isOn itself.
        toPlay.onValueChanged.AddListener((bool t) => { Play(); });
    }

    /// <summary>
    /// Sorts the list in place, so the list held by GsGameData is reordered too; then spawns one
    /// unit per frame.
    /// </summary>
    IEnumerator LoadPlayerBoat(List<TermInfo> termlist)
    {
        termlist.Sort(SortList);
        for (int i = 0; i < termlist.Count; i++)
        {
            TermInfo info = termlist[i];
            LoadPlayerBoat(info);
            yield return 0;
        }
        loadedCount++;
    }

    /// <summary>
    /// Orders by armid from high to low; for example 10100, 10000 and 9000 are spawned in that
    /// order.
    /// </summary>
    private int SortList(TermInfo info1, TermInfo info2)
    {
        if (info1.armid > info2.armid)
        {
            return -1;
        }
        else if (info1.armid < info2.armid)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Parses a JSON array, round-trips each element through ToJson into a TermInfo, then spawns
    /// the units sorted like the player's. Null or empty data skips straight to the counter
    /// increment.
    /// </summary>
    IEnumerator LoadEnemyBoat(string data)
    {
        if (data != string.Empty && data != null)
        {
            List<TermInfo> termlist = new List<TermInfo>();
            JsonData json = JsonMapper.ToObject(data);
            for (int i = 0; i < json.Count; i++)
            {
                TermInfo info = JsonMapper.ToObject<TermInfo>(json[i].ToJson());
                termlist.Add(info);
            }
            termlist.Sort(SortList);
            for (int i = 0; i < termlist.Count; i++)
            {
                TermInfo info = termlist[i];
                GameObject arm = Instantiate(Resources.Load("Prefabs/arms/arm_" + info.armid), transform.position, Quaternion.identity) as GameObject;
                arm.name = info.armid + "_" + info.level + "_" + info.code;
                arm.transform.SetParent(EnemyBoat, false);
                arm.tag = "Enemy";
                if (arm.GetComponent<PlayerManage>())
                {
                    arm.GetComponent<PlayerManage>().OnInit(info.code,true);
                }
                if (arm.GetComponent<HealthScript>())
                {
                    arm.GetComponent<HealthScript>().IsEnemy = true;
                }
                // The final name ends with the index i in the sorted list and replaces the
                // code-based name set above.
                arm.name = info.armid + "_" + info.level + "_" + i;
                arm.transform.localPosition = new Vector3(info.x, info.y, 0);
                if (info.type == 1)
                {
                    arm.transform.Find("body").localEulerAngles = new Vector3(0, 0, info.rotation);
                    arm.transform.Find("body").localScale = new Vector3(info.scale, 1, 1);
                    // Enemy type 1 units are keyed by their list index, not by their code.
                    offenTerms.Add(i, arm);
                }
                else
                {
                    offenBox.Add(arm);
                }
                // armid 9000 colliders become triggers, so they report overlaps without a physical
                // collision response.
                if (info.armid == 9000)
                {
                    arm.GetComponent<BoxCollider2D>().isTrigger = true;
                }
                // armid 10000 gets its hit points from soldierCfg_2[10000], and its tag becomes
                // "Boat" in place of "Enemy".
                if (info.armid == 10000)
                {
                    arm.GetComponent<HealthOfBoatScript>().Init(Singleton<GsGameData>.Instance.soldierCfg_2[10000].Hp);
                    arm.GetComponent<HealthOfBoatScript>().IsEnemy = true;
                    arm.tag = "Boat";
                }
                if (info.armid == 10100)
                {
                    // The flag string is split on '_' and its first part picks the flag colour;
                    // the whole string is also the key into IconFlags.
                    string[] str = Singleton<GsGameData>.Instance.offenBoatFlag.Split('_');
                    if (str[0] == "navyflag")
                    {
                        arm.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
                    }
                    else
                    {
                        arm.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);
                    }
                    arm.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.offenBoatFlag];
                }
                yield return null;
            }
        }
        loadedCount++;
    }

    /// <summary>
    /// Spawns one player unit under PlayerBoat. Type 1 units are keyed by info.code, so two units
    /// with the same code make Dictionary.Add throw.
    /// </summary>
    private void LoadPlayerBoat(TermInfo info)
    {
        GameObject arm = Instantiate(Resources.Load("Prefabs/arms/arm_" + info.armid) as GameObject);
        arm.name = info.armid + "_" + info.level +"_"+info.code;
        arm.transform.SetParent(PlayerBoat, false);
        arm.transform.localPosition = new Vector3(info.x, info.y, 0);
        if (arm.GetComponent<PlayerManage>())
        {
            arm.GetComponent<PlayerManage>().OnInit(info.code, false);
            // The "Player" tag is set only on units that have a PlayerManage component.
            arm.tag = "Player";
        }
        if (arm.GetComponent<HealthScript>())
        {
            arm.GetComponent<HealthScript>().IsEnemy = false;
        }
        if (info.type == 1)
        {
            arm.transform.Find("body").localEulerAngles = new Vector3(0, 0, info.rotation);
            arm.transform.Find("body").localScale = new Vector3(info.scale, 1, 1);
            // OnWarOver reports the keys still present here as aliveids, and OnCompleteSaveWar
            // uses their presence to choose the mood loss.
            attackTerms.Add(info.code, arm);
        }
        else
        {
            attackBox.Add(arm);
        }
        if(info.armid == 9000)
        {
            arm.GetComponent<BoxCollider2D>().isTrigger = true;
        }
        if (info.armid == 10000)
        {
            arm.GetComponent<HealthOfBoatScript>().Init(Singleton<GsGameData>.Instance.soldierCfg_2[10000].Hp);
            arm.GetComponent<HealthOfBoatScript>().IsEnemy = false;
            arm.tag = "Boat";
        }
        if (info.armid == 10100)
        {
            // The player's faceType chooses the flag colour, and player.face is the key for the
            // flag icon.
            if(Singleton<GsGameData>.Instance.player.faceType == 1)
            {
                arm.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
            }
            else
            {
                arm.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);
            }
            arm.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
        }
    }

    /// <summary>
    /// Enemy counterpart used in the untimed mode. Type 1 units are posed but not added to
    /// offenTerms, and the flag uses the player's face data.
    /// </summary>
    private void LoadEnemyBoat(TermInfo info)
    {
        GameObject arm = Instantiate(Resources.Load("Prefabs/arms/arm_" + info.armid) as GameObject);
        arm.name = info.armid + "_" + info.level + "_" + info.code;
        arm.transform.SetParent(EnemyBoat, false);
        arm.transform.localPosition = new Vector3(info.x, info.y, 0);
        if (arm.GetComponent<PlayerManage>())
        {
            arm.GetComponent<PlayerManage>().OnInit(info.code, true);
            arm.tag = "Enemy";
        }
        if (arm.GetComponent<HealthScript>())
        {
            arm.GetComponent<HealthScript>().IsEnemy = true;
        }
        if (info.type == 1)
        {
            arm.transform.Find("body").localEulerAngles = new Vector3(0, 0, info.rotation);
            arm.transform.Find("body").localScale = new Vector3(info.scale, 1, 1);
        }
        else
        {
            offenBox.Add(arm);
        }
        if (info.armid == 9000)
        {
            arm.GetComponent<BoxCollider2D>().isTrigger = true;
        }
        if (info.armid == 10000)
        {
            arm.GetComponent<HealthOfBoatScript>().Init(Singleton<GsGameData>.Instance.soldierCfg_2[10000].Hp);
            arm.GetComponent<HealthOfBoatScript>().IsEnemy = true;
            arm.tag = "Boat";
        }
        if (info.armid == 10100)
        {
            if (Singleton<GsGameData>.Instance.player.faceType == 1)
            {
                arm.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
            }
            else
            {
                arm.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0);
            }
            arm.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
        }
    }

    /// <summary>
    /// Spawns the defenders in the order given, without sorting.
    /// </summary>
    IEnumerator LoadEnemyBoatActing(List<TermInfo> termlist)
    {
        for (int i = 0; i < termlist.Count; i++)
        {
            TermInfo info = termlist[i];
            LoadEnemyBoat(info);
            yield return null;
        }
        loadedCount++;
    }

    IEnumerator LoadPlayerBoatActing(List<TermInfo> termlist)
    {
        termlist.Sort(SortList);
        for (int i = 0; i < termlist.Count; i++)
        {
            TermInfo info = termlist[i];
            LoadPlayerBoat(info);
            yield return null;
        }
        loadedCount++;
    }

    // Update is called once per frame
    void Update ()
    {
        // Both loader coroutines have finished.
        if(loadedCount == 2)
        {
            // Normal speed is restored before the boats start moving.
            Time.timeScale = 1;
           
            Singleton<UIManager>.Instance.EndWaiting();
            startWar = true;
            loadedCount = 0;
            PlayerBoat.GetComponent<PlayerBoatMove>().Init();
            EnemyBoat.GetComponent<EnemyBoatMove>().Init();
        }
        // Only in timed mode. deltaTime follows timeScale, so at nTimeScale 4 the 300 second timer
        // runs out in about 75 real seconds.
        if (_IsActing && startWar)
        {
            Time.timeScale = nTimeScale;
            currentWarTime -= Time.deltaTime;
            // The cast drops the fraction, so 12.7 seconds left shows as 12.
            Ttime.text = Singleton<ToolCode>.Instance.GenerateCoolDownTime_hms((int)currentWarTime);
            if (currentWarTime <=0)
            {
                // Time running out counts as a loss unless a result was already sent.
                nTimeScale = 0;
                startWar = false;
                if (!IsSend)
                {
                    OnWarOver(false);
                }
            }
        }
    }

    private void OnGUI()
    {
        // Debug shortcuts. A forces a win, but only in debug builds. S spawns the explosion effect
        // and D pauses the game in any build. OnGUI can run several times per frame while a key is
        // held, and IsSend stops A from repeating.
        if(Debug.isDebugBuild && Input.GetKey(KeyCode.A) && !IsSend)
        {
            OnWarOver(true);
        }
        if(Input.GetKey(KeyCode.S))
        {
            GameObject exp = Resources.Load("Prefabs/SpecialEffects/baoxiangbaozha") as GameObject;
            GameObject effect = Instantiate(exp);
            effect.SetActive(true);
        }
        if (Input.GetKey(KeyCode.D))
        {
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// In the untimed mode this only stops the war. Otherwise it lists the surviving attackTerms
    /// keys with a trailing comma (codes 3 and 7 give "3,7,"), sends "saveresult" and pauses time
    /// until OnCompleteSaveWar runs.
    /// </summary>
    public void OnWarOver(bool isWin)
    {
        IsCollider = true;
        startWar = false;
        if (!_IsActing)
        {
            return;
        }
        IsSend = true;
        IsWin = isWin;
        string str = string.Empty;
        foreach (int code in attackTerms.Keys)
        {
            str += code + ",";
        }
        table.Clear();
        table.Add("attackuid", Singleton<GsGameData>.Instance.searchinfo.uid.ToString());
        table.Add("iswin", isWin ? "1" : "0");
        table.Add("aliveids",str);
        table.Add("pos", Singleton<GsGameData>.Instance.strPos);
        table.Add("lasttime", Singleton<GsGameData>.Instance.lasttime.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("saveresult", table);       
        Singleton<UIManager>.Instance.StartWaiting();
        Time.timeScale = 0;
    }

    /// <summary>
    /// Applies the saved result. Each nonzero code in GsGameData.attackTerms loses 1 mood if its
    /// unit is still in attackTerms and 2 if it is not; propArmData must hold an entry for every
    /// such code.
    /// </summary>
    public void OnCompleteSaveWar(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        Singleton<GsGameData>.Instance.IsSearch = false;
        // Time has to run again for the Invoke at the end of this method to fire.
        Time.timeScale = 1;
        IsSend = false;
        string str = json.ToJson();
        foreach (TermInfo info in Singleton<GsGameData>.Instance.attackTerms)
        {
            if(info.code != 0)
            {
                if (attackTerms.ContainsKey(info.code))
                {
                    Singleton<GsGameData>.Instance.propArmData[info.code].mood--;
                }
                else
                {
                    Singleton<GsGameData>.Instance.propArmData[info.code].mood -= 2;
                }
            }
            
        }
        Singleton<GsGameData>.Instance.player.integral = (int)json["integral"];
        // warState holds two comma-separated values: the first is stored as the PVP count string
        // and the second is parsed with int.Parse, which throws if it is not numeric.
        string war = (string)json["warState"];
        string[] ss = war.Split(',');
        Singleton<GsGameData>.Instance.PVPCount = ss[0];
        Singleton<GsGameData>.Instance.IsCampWin = int.Parse(ss[1]);
        int gold = (int)json["gold"];
        Singleton<GsGameData>.Instance.player.gold += gold;
        // The player's total receives the full gold, but the panel first shows it minus the extra
        // part. For example, gold 500 with attglod 123 shows 377, and JumpNumber later counts it
        // up.
        if (str.Contains("attglod"))
        {
            nExtraMoney = (int)json["attglod"];
            ngold = gold - nExtraMoney;
        }
        else
        {
            ngold = gold;
        }
        this.gold.text = ngold.ToString();
        // When pos.isok is 1, the cell "x_y" is added to the opened map list.
        if ((int)json["pos"]["isok"] == 1)
        {
            Point point = JsonUtility.FromJson<Point>(json["pos"].ToJson());
            Singleton<GsGameData>.Instance.openMapList.Add(point.x + "_" + point.y);
        }
        //占领区域军队信息：x,y,军队阵营,军队图标_军队emblem_阵营等级，x,y,军队阵营,军队图标_军队emblem_阵营等级
        for (int i = 0; i < json["holdmap"].Count; i++)
        {
            string str1 = json["holdmap"][i].ToString();
            string[] str2 = str1.Split(',');
            // A camp field of "1" records the "x,y" cell as naval; any other value records it as
            // pirate.
            if(str2[2] == "1")
            {
                Singleton<GsGameData>.Instance.NavalCamp.Add(str2[0] + "," + str2[1]);
            }
            else
            {
                Singleton<GsGameData>.Instance.PirateCamp.Add(str2[0] + "," + str2[1]);
            }
        }
        // Invoke uses scaled time, so this 1.3 second delay relies on timeScale having been set to
        // 1 above.
        Invoke("WarOver",1.3f);
    }

    /// <summary>
    /// Hides both fleets and the attack UI and stops the battle music; the win or fail panel is
    /// shown only in timed mode.
    /// </summary>
    private void WarOver()
    {
        goAttack.SetActive(false);
        EnemyBoat.gameObject.SetActive(false);
        PlayerBoat.gameObject.SetActive(false);
        Singleton<SoundManage>.Instance.stopPlayAudio(cameraSource);
        if (_IsActing)
        {
            if (IsWin)
            {
                Win.gameObject.SetActive(true);
                shengli = GameObject.Find("UICanvas/Win").GetComponent<AudioSource>();
                Singleton<SoundManage>.Instance.playAudio(cameraSource, "shengli", (int)SoundType.music, false);
                // nBoat 0 hides goLawful and counts up any extra gold, 1 shows "-1", and any other
                // value shows "+1"; the guide check below runs for every nBoat value.
                if(Singleton<GsGameData>.Instance.nBoat == 0)
                {
                    goLawful.SetActive(false);
                    if(nExtraMoney > 0)
                    {
                        StartCoroutine(JumpNumber());
                    }
                }
                else if (Singleton<GsGameData>.Instance.nBoat == 1)
                {
                    teCount.text = "-1";

                }
                    else
                    {
                        teCount.text = "+1";
                    }
                    if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 20)//引导20
                    {
                        Singleton<GuideManager>.Instance.StartGuide("UICanvas/Win/close", Singleton<GsGameData>.Instance.nStep);
                    }
            }
            else
            {
                Fail.gameObject.SetActive(true);
                shibai = GameObject.Find("UICanvas/fail").GetComponent<AudioSource>();
                Singleton<SoundManage>.Instance.playAudio(cameraSource, "shibai", (int)SoundType.music, false);
                if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 20)
                {
                    Singleton<GuideManager>.Instance.StartGuide("UICanvas/fail/close", Singleton<GsGameData>.Instance.nStep);
                }
            }
        }
    }

    /// <summary>
    /// Shows the extra gold message with the sea area's difficulty from mapitemCfg, keyed by the
    /// player's position. It then raises the shown gold by 123 per step and finally writes the
    /// exact total. For example, extra gold of 400 takes 3 steps and then jumps to ngold + 400.
    /// </summary>
    public IEnumerator JumpNumber()
    {
        yield return new WaitForSeconds(1.5f);
        Singleton<UIManager>.Instance.ShowMessage("海域难度X" + Singleton<GsGameData>.Instance.mapitemCfg[Singleton<GsGameData>.Instance.player.posx + "_" + Singleton<GsGameData>.Instance.player.posy].easy + "额外获得金币：" + nExtraMoney, 0);
        int count = ngold + nExtraMoney;

        for (int i = 1; i <= nExtraMoney / 123; i++)
        {
            ngold += 123;
            gold.text = ngold.ToString();
            // Each step waits at least one frame.
            yield return new WaitForSeconds(0.001f);
        }
        gold.text = count.ToString();
        StopCoroutine(JumpNumber());
    }

    /// <summary>
    /// Goes to the world map, while OnClickReturn, bound in Awake, goes to the main scene.
    /// </summary>
    public void Return()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsWorldMap, true, false);
    }

    public void OnClickReturn()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, true, false);
        Btn_ActingReturn.onClick.RemoveListener(OnClickReturn);
    }

    /// <summary>
    /// Fast forward sets the speed to 4 and turns off the Water2D component; turning it off
    /// restores speed 1 and the water. Only timed mode applies nTimeScale.
    /// </summary>
    public void Play()
    {
        if (toPlay.isOn)
        {
            Debug.Log("快进！");
            nTimeScale = 4;
            goQuick.SetActive(false);
            goPlay.SetActive(true);
            WaterPlane.GetComponent<Water2D>().enabled = false;
        }
        else
        {
            nTimeScale = 1;
            goQuick.SetActive(true);
            goPlay.SetActive(false);
            WaterPlane.GetComponent<Water2D>().enabled = true;
        }
    }

    /// <summary>
    /// Asks for confirmation first; retreating reports a loss unless a result was already sent.
    /// </summary>
    public void OnClickAttackReturn()
    {
        Singleton<UIManager>.Instance.ShowMessageBox("战斗未结束，现在返航战斗失败 是否选择返航?", delegate (GameObject go)
        {
            if (!IsSend)
            {
                OnWarOver(false);
            }
        });
    }

    /// <summary>
    /// Empties the unit collections and the request table, marks the guide flag in GsGameData and
    /// unbinds the return button.
    /// </summary>
    void OnDestroy()
    {
        OnDiscard();
        attackTerms.Clear();
        offenTerms.Clear();
        attackBox.Clear();
        offenBox.Clear();
        _IsActing = false;
        table.Clear();
        Singleton<GsGameData>.Instance.IsGuide = true;
        Btn_ActingReturn.onClick.RemoveListener(OnClickReturn);
    }

    public override void OnSubDiscard()
    {
    }
}
