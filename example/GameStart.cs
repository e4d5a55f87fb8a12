/*
 * Builds the game's starting world: Setup applies the optional command-line settings, then passes
 * SceneManager.Declare a builder for each scene name and Resources a builder for each prefab path
 * the game's scripts load. Most builders create root objects, add the scripts and UI components
 * those scripts expect, and set the fields, hidden parts and click listeners a scene or prefab
 * would carry. Child, Root, Camera, Body, Soldier and Form are shared helpers. Child finds an
 * object under a parent by a slash-separated path. FirstScene names the scene Program loads right
 * after Setup.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What Unity would bring from the project's scenes and prefabs: the settings, the objects each
/// scene holds with their scripts and the values the scene sets, and the prefabs whose script no
/// line finds with GetComponent. Everything else is a placeholder (see DESIGN.md). Tests reuse it.
/// </summary>
public static class GameStart
{
    /// <summary>
    /// Setup does not load this scene; Program passes it to SceneManager.LoadScene after Setup, so
    /// GsCommon, with its Config and GsCommon scripts, is the first scene built.
    /// </summary>
    public const string FirstScene = "GsCommon";

    /// <summary>
    /// A null argument leaves that setting as it was. The platform must be a RuntimePlatform member
    /// name such as Android, or Enum.Parse throws and nothing after it runs. Paths are set before
    /// the declarations. The server URL is written last, through GsGameData's singleton, whose
    /// Instance finds the live object or makes one.
    /// </summary>
    public static void Setup(string server, string platform, string data, string resources)
    {
        if (platform != null)
        {
            Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
        }
        if (data != null)
        {
            // CreateDirectory also makes any missing parent folders and does nothing if the folder
            // exists, so persistentDataPath always names a folder that is there.
            Directory.CreateDirectory(data);
            Application.persistentDataPath = data;
        }
        if (resources != null)
        {
            Resources.Folder = resources;
        }
        DeclareScenes();
        DeclarePrefabs();
        if (server != null)
        {
            Singleton<GsGameData>.Instance.postUrl = server;
        }
    }

    /// <summary>
    /// path is relative to parent and may go several levels down, as in "Homeland/homeInfo/goOpen".
    /// </summary>
    static GameObject Child(GameObject parent, string path)
    {
        return parent.transform.Find(path).gameObject;
    }

    static GameObject Root(string name)
    {
        return new GameObject(name);
    }

    /// <summary>
    /// Every scene but GsCommon calls this; GsLogo also puts its own script on the returned camera.
    /// </summary>
    static GameObject Camera()
    {
        GameObject camera = Root("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        return camera;
    }

    /// <summary>A root with a collider and the tag the scripts compare.</summary>
    static GameObject Body(string name, string tag)
    {
        GameObject body = Root(name);
        body.tag = tag;
        body.AddComponent<BoxCollider2D>();
        return body;
    }

    static void DeclareScenes()
    {
        // GsCommon is the only scene without a camera; its single root carries Config and
        // GsCommon.
        SceneManager.Declare("GsCommon", () =>
        {
            GameObject common = Root("GsCommon");
            common.AddComponent<Config>();
            common.AddComponent<GsCommon>();
        });
        SceneManager.Declare("GsLogo", () =>
        {
            // The names are passed exactly as they stand, mixed casing included (Conf_recharge,
            // Guide).
            Camera().AddComponent<GsLogo>().configs = new string[]
            {
                "config_weapon", "config_arms", "config_bullet", "config_flag", "config_boat", "config_integral",
                "config_map", "Conf_recharge", "Guide", "config_explore", "config_faq"
            };
        });
        SceneManager.Declare("GsLogin", () =>
        {
            Camera();
            Root("UICanvas").AddComponent<GsLogin>();
        });
        SceneManager.Declare("GsCreatePlayer", () =>
        {
            Camera();
            Root("UICanvas").AddComponent<GsCreatePlayer>();
        });
        SceneManager.Declare("GsLoading", () =>
        {
            Camera();
            Root("UICanvas").AddComponent<GsLoading>();
        });
        SceneManager.Declare("GsMain", DeclareMain);
        // GsWorldMap gets only its camera and two empty roots, UICanvas and UIBoat; no script is
        // added here.
        SceneManager.Declare("GsWorldMap", () =>
        {
            Camera();
            Root("UICanvas");
            Root("UIBoat");
        });
        SceneManager.Declare("GsAttack", () =>
        {
            Camera();
            GameObject canvas = Root("UICanvas");
            GsAttack attack = Root("GsAttack").AddComponent<GsAttack>();
            // Win and Fail are found under UICanvas and hidden, so neither result shows until
            // GsAttack turns one on; gold is the Text on Win/gold, inside the hidden Win.
            attack.Win = Child(canvas, "Win").transform;
            attack.Fail = Child(canvas, "fail").transform;
            attack.Win.gameObject.SetActive(false);
            attack.Fail.gameObject.SetActive(false);
            attack.gold = Child(canvas, "Win/gold").AddComponent<Text>();
            // The two boats face each other; the sea, the side wall they bounce from and the
            // bottom that kills what falls into it, tagged as the units compare them.
            attack.PlayerBoat = Body("PlayerBoat", "Player").transform;
            // The player boat sits at x = -4 and the enemy at x = 4: 8 units apart on the same
            // line, y = 0.
            attack.PlayerBoat.position = new Vector3(-4, 0, 0);
            attack.PlayerBoat.gameObject.AddComponent<PlayerBoatMove>();
            attack.EnemyBoat = Body("EnemyBoat", "Enemy").transform;
            attack.EnemyBoat.position = new Vector3(4, 0, 0);
            attack.EnemyBoat.gameObject.AddComponent<EnemyBoatMove>();
            Body("Sea", "Sea");
            Body("Border", "Border");
            // Only the bottom border gets ObjOfBorder; the sea and the side wall carry just their
            // tags and colliders.
            Body("BottomBorder", "BottomBorder").AddComponent<ObjOfBorder>();
        });
        SceneManager.Declare("GsCreateBoat", () =>
        {
            Camera();
            GameObject canvas = Root("UICanvas");
            GameObject bottom = Root("BottomCanvas");
            // The same Boat transform goes to both GsCreateBoat and CreatBoat, so both scripts
            // work on one boat object.
            Transform boat = Root("Boat").transform;
            GsCreateBoat createBoat = canvas.AddComponent<GsCreateBoat>();
            createBoat.Boat = boat;
            createBoat.BottomCanvas = bottom.transform;
            createBoat.btn_AkeyToEat = Child(canvas, "btn_AkeyToEat").AddComponent<Button>();
            createBoat.btn_AkeyToEat.onClick.AddListener(createBoat.quickEat);
            GameObject arrow = Child(canvas, "Arrow");
            arrow.SetActive(false);
            // Arrow starts hidden; the DestroyGameObject on the Sea root keeps its transform.
            Root("Sea").AddComponent<DestroyGameObject>().arrow = arrow.transform;
            CreatBoat creatBoat = bottom.AddComponent<CreatBoat>();
            creatBoat.Boat = boat;
            Child(bottom, "btn_expand").AddComponent<Button>().onClick.AddListener(creatBoat.OnClickExpand);
            ToggleGroup group = bottom.AddComponent<ToggleGroup>();
            // i runs 1 to 5 to match the names toggle_1 to toggle_5. toggle is declared inside the
            // loop, so each listener captures its own toggle, and selectByItem gets the toggle
            // that changed whatever its new value.
            for (int i = 1; i <= 5; i++)
            {
                Toggle toggle = Child(bottom, "toggle_" + i).AddComponent<Toggle>();
                toggle.group = group;
                toggle.onValueChanged.AddListener(on => creatBoat.selectByItem(toggle));
            }
        });
        SceneManager.Declare("GsHome", () =>
        {
            Camera();
            GameObject canvas = Root("UICanvas");
            GsHome home = canvas.AddComponent<GsHome>();
            home.goHomeLand = Child(canvas, "Homeland").AddComponent<Homeland>();
            // homeInfo and the listed parts are hidden before its homeInfo script is added at the
            // end, so the card starts closed.
            Child(canvas, "Homeland/homeInfo").SetActive(false);
            // The card's parts that HomeInfoInit switches on (owned or locked, the use buttons, the
            // cooldown) are hidden in the prefab.
            foreach (string part in new[] { "goOpen", "goNotActivated", "goProgress", "tUpLevel", "btnFoster", "btnUseGirl", "btnFoster1", "btnEat", "teTime" })
            {
                Child(canvas, "Homeland/homeInfo/" + part).SetActive(false);
            }
            Child(canvas, "Homeland/homeInfo").AddComponent<homeInfo>();
        });
    }

    /// <summary>
    /// The main page: the top bar that ExchangeMoney also writes, the recharge panel, and the
    /// buttons the guide unlocks (ListButton, hidden until ShowBtn).
    /// </summary>
    static void DeclareMain()
    {
        Camera();
        GameObject canvas = Root("UICanvas");
        GsMainPage main = canvas.AddComponent<GsMainPage>();
        main.UICanvas = canvas.transform;
        main._gold = Child(canvas, "topPanel/Gold/Text").AddComponent<Text>();
        main._diamond = Child(canvas, "topPanel/Diamond/Text").AddComponent<Text>();
        // RechargePanel starts hidden and carries its own RechargePanel script; main keeps its
        // transform, its scrollPanel child and the close button inside that child.
        GameObject recharge = Child(canvas, "RechargePanel");
        recharge.SetActive(false);
        recharge.AddComponent<RechargePanel>();
        main.RechargePanel = recharge.transform;
        main.scrollPanel = Child(recharge, "scrollPanel").transform;
        main.btn_RechargeClose = Child(recharge, "scrollPanel/btn_close").AddComponent<Button>();
        main.btn_city = Child(canvas, "btn_city").AddComponent<Button>();
        main.btn_gangkou = Child(canvas, "btn_gangkou").AddComponent<Button>();
        main.btn_go = Child(canvas, "btn_go").AddComponent<Button>();
        main.btn_log = Child(canvas, "btn_log").AddComponent<Button>();
        main.Acting = Child(canvas, "Acting").AddComponent<Button>();
        main.btn_family = Child(canvas, "btn_family").AddComponent<Button>();
        // ListButton holds the six buttons in this order: city, gangkou, go, family, log, Acting.
        // That differs from the order the fields are set above.
        main.ListButton = new System.Collections.Generic.List<GameObject>
        {
            main.btn_city.gameObject, main.btn_gangkou.gameObject, main.btn_go.gameObject,
            main.btn_family.gameObject, main.btn_log.gameObject, main.Acting.gameObject
        };
        foreach (GameObject button in main.ListButton)
        {
            button.SetActive(false);
        }
        // btn_ranking is not in ListButton, so it is visible from the start; its click calls
        // main.OnClickRankingEdition.
        Child(canvas, "btn_ranking").AddComponent<Button>().onClick.AddListener(main.OnClickRankingEdition);
    }

    static void DeclarePrefabs()
    {
        Form<ExchangeMoney>("Prefabs/UIForms/ExchangeMoney", "ExchangeMoney", form =>
            Child(form.gameObject, "btn_exchange").AddComponent<Button>().onClick.AddListener(form.OnClickExchange));
        Form<SystemSettings>("Prefabs/UIForms/SystemSettings", "SystemSettings", form =>
        {
            form.tog_Music = Child(form.gameObject, "tog_Music").AddComponent<Toggle>();
            form.tog_Sound = Child(form.gameObject, "tog_Sound").AddComponent<Toggle>();
            // Music and sound both start switched on.
            form.tog_Music.isOn = true;
            form.tog_Sound.isOn = true;
        });
        // CityPanel and Loading need no wiring, so setup is null and Form adds only the script.
        Form<CityPanelScript>("Prefabs/UIForms/CityPanel/CityPanel", "CityPanel", null);
        Form<RankingEditionPanel>("Prefabs/UIForms/RankingEditionPanel", "RankingEditionPanel", form =>
        {
            form.btnNavy = Child(form.gameObject, "btnNavy").AddComponent<Button>();
            form.btnNavy.onClick.AddListener(form.OnClickNavy);
            form.btnPirates = Child(form.gameObject, "btnPirates").AddComponent<Button>();
            form.btnPirates.onClick.AddListener(form.OnClickPirates);
            // The row template: its rank number, no-rank mark and backgrounds start hidden; InitInfo shows them.
            GameObject row = Child(form.gameObject, "prefabs");
            row.SetActive(false);
            form.prefabs = row.AddComponent<RankingEditioninfo>();
            foreach (string part in new[] { "teRanking", "text_rangk", "goYellow", "goRed" })
            {
                Child(row, part).SetActive(false);
            }
        });
        Form<FlagPanelScript>("Prefabs/UIForms/FlagPanel/SelectFlagPanel", "SelectFlagPanel", form =>
        {
            ToggleGroup group = form.gameObject.AddComponent<ToggleGroup>();
            // Three toggles fill the array: for i = 0 the object is toggle_1 and goes in
            // toggles[0], up to toggle_3 in toggles[2]. All three share one ToggleGroup on the
            // form, and each listener captures its own toggle.
            form.toggles = new Toggle[3];
            for (int i = 0; i < 3; i++)
            {
                Toggle toggle = Child(form.gameObject, "toggle_" + (i + 1)).AddComponent<Toggle>();
                toggle.group = group;
                toggle.onValueChanged.AddListener(on => form.SelectItem(toggle));
                form.toggles[i] = toggle;
            }
        });
        Form<Loading>("Prefabs/UIForms/Loading", "Loading", null);
        // OnClickItem reads the boat type from the button name "xxx_N": 1 navy, 2 pirates, 0 private ships.
        Form<SearchPanel>("Prefabs/UIForms/SearchPanel", "SearchPanel", form =>
        {
            // Only the three fields are set here; no click listeners are added.
            form.btn_navy = Child(form.gameObject, "btn_1").AddComponent<Button>();
            form.btn_seaPoacher = Child(form.gameObject, "btn_2").AddComponent<Button>();
            form.btn_Privateer = Child(form.gameObject, "btn_0").AddComponent<Button>();
        });
        DeclareUnits();
    }

    /// <summary>
    /// The battle's units (GsAttack names, tags and places them; the rest of a soldier is a
    /// placeholder): the chest holds only its health; the shield soldier's barrier and the medic's
    /// kit sit three levels down, where their scripts look for the unit; the fire spell and its
    /// explosion, taken from the pool by name.
    /// </summary>
    static void DeclareUnits()
    {
        // The chest gets health and a collider but none of a soldier's PlayerManage, HealthScript
        // or Rigidbody2D.
        Resources.DeclareWrittenPrefab("Prefabs/arms/arm_10000", () =>
        {
            GameObject chest = Root("arm_10000");
            chest.AddComponent<HealthOfBoatScript>();
            chest.AddComponent<BoxCollider2D>();
            return chest;
        });
        // These five ids get a plain soldier; 10002 and 10004 add a weapon below, and 10000 is the
        // chest. id is a local of each iteration, so each builder keeps its own number.
        foreach (int armid in new[] { 10001, 10003, 10005, 10012, 10013 })
        {
            int id = armid;
            Resources.DeclarePrefab("Prefabs/arms/arm_" + id, () => Soldier(id));
        }
        Resources.DeclarePrefab("Prefabs/arms/arm_10002", () =>
        {
            // The weapon sits three levels under the soldier root. The builder returns
            // transform.root, not the weapon, so whoever loads the prefab gets the whole soldier.
            GameObject weapon = Child(Soldier(10002), "body/hand/jiejie_10007");
            weapon.AddComponent<JiejieScript>();
            GameObject barrier = Child(weapon, "Bullet_10007");
            barrier.SetActive(false);
            barrier.AddComponent<jiejie>();
            barrier.AddComponent<BoxCollider2D>();
            return weapon.transform.root.gameObject;
        });
        Resources.DeclarePrefab("Prefabs/arms/arm_10004", () =>
        {
            GameObject weapon = Child(Soldier(10004), "body/hand/medic_10011");
            // The Load sits inside the builder, so it runs each time a medic is built, not when
            // the prefab is declared.
            weapon.AddComponent<MedicScript>().prefabs = Resources.Load<GameObject>("Prefabs/Bullet/zhiliaoshu");
            return weapon.transform.root.gameObject;
        });
        Resources.DeclarePrefab("Prefabs/Bullet/zhiliaoshu", () =>
        {
            GameObject effect = Root("zhiliaoshu");
            effect.AddComponent<Treatment>();
            return effect;
        });
        Resources.DeclarePrefab("Prefabs/Bullet/huobaoshu_10008", () =>
        {
            GameObject bullet = Body("huobaoshu_10008", "Magic");
            bullet.AddComponent<Rigidbody2D>();
            // Body has already given the spell the tag "Magic" and a collider; BulletScript's
            // prefabs is the baozha prefab, loaded each time a spell is built.
            bullet.AddComponent<BulletScript>().prefabs = Resources.Load<GameObject>("Prefabs/Bullet/baozha");
            return bullet;
        });
        Resources.DeclarePrefab("Prefabs/Bullet/baozha", () =>
        {
            GameObject effect = Body("baozha", "Untagged");
            effect.AddComponent<Explode>();
            return effect;
        });
    }

    /// <summary>A soldier or a hull part: its place in the battle, its health and its body.</summary>
    static GameObject Soldier(int armid)
    {
        // The root name is "arm_" plus the id: 10001 gives arm_10001, the same as the last part of
        // its Resources path.
        GameObject arm = Root("arm_" + armid);
        arm.AddComponent<PlayerManage>();
        arm.AddComponent<HealthScript>();
        arm.AddComponent<BoxCollider2D>();
        arm.AddComponent<Rigidbody2D>();
        return arm;
    }

    /// <summary>
    /// Declares a builder that makes a root named name, adds T, runs setup on that T when it is not
    /// null, and returns the root. name must agree with the form name the game passes to UIManager.
    /// GsUIForm.OnClose cuts the object name at the first "(", so an instance named
    /// "ExchangeMoney(Clone)" closes the map entry "ExchangeMoney".
    /// </summary>
    static void Form<T>(string path, string name, Action<T> setup) where T : Component
    {
        Resources.DeclarePrefab(path, () =>
        {
            T form = Root(name).AddComponent<T>();
            if (setup != null)
            {
                setup(form);
            }
            return form.gameObject;
        });
    }
}
