/*
 * Starts battles from the main scene, either practice or against stored data, and triggers unit
 * behaviour by sending engine callbacks such as OnTriggerEnter2D and OnCollisionEnter2D by name,
 * and by calling health methods directly. crews gives each test's player a new name, and code
 * holds that player's shield soldier id; the soldier appears on both boats, so Mine and Theirs
 * address it. Wait turns seconds into frames at 45 a second, plus one frame to get past the limit.
 * Many numbers below are HP, damage and cooldown figures traced in the comments next to them.
 */
using System.Linq;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The units in battle, through the engine callbacks the battle would get.</summary>
public class UnitTests
{
    /// <summary>
    /// This counter makes each ToMain player name distinct.
    /// </summary>
    static int crews;
    static int code; // the new player's shield soldier, on both boats of a practice battle
    static string Mine => "PlayerBoat/10002_1_" + code;
    static string Theirs => "EnemyBoat/10002_1_" + code;

    /// <summary>
    /// Player sets up a fresh player and records the id of the first shield term in its attack
    /// formation.
    /// </summary>
    static Game Player(Game game)
    {
        game.ToMain("Crew" + (++crews));
        code = game.Data.attackTerms.First(t => t.armid == 10002).code;
        return game;
    }

    /// <summary>The practice battle ("Acting") with extra soldiers of the given arms placed on the
    /// attack boat; waits until the war has started.</summary>
    static GsAttack Battle(Game game, params int[] armids)
    {
        Player(game);
        game.Data.IsNoviceGuide = true;
        // The guide panel is closed so that it does not block the Acting button.
        Singleton<UIManager>.Instance.CloseForm("GuidePanel");
        game.Do("send UICanvas ShowBtn");
        game.Data.FlagHp = 50; // as a bought flag gives
        // Extra soldiers get ids from 900 upward, so the first one is named armid_1_900. They
        // stand one unit apart at the plank height of 0.55.
        for (int i = 0; i < armids.Length; i++)
            game.Data.attackTerms.Add(new TermInfo { code = 900 + i, level = 1, armid = armids[i], type = 1, x = i + 1, y = 0.55, scale = 1 });
        game.Do("click UICanvas/Acting");
        // A battle counts as under way only once StartWar is set, and not merely when the scene
        // has loaded.
        game.Until(() => Game.InScene("GsAttack") && Singleton<GsAttack>.Instance.StartWar);
        return Singleton<GsAttack>.Instance;
    }

    /// <summary>
    /// For 2.1 seconds, 2.1 × 45 = 94.5, which truncates to 94; adding 1 gives 95 frames.
    /// </summary>
    static void Wait(Game game, float seconds) { game.Frames((int)(seconds * 45) + 1); }

    static HealthScript Unit(string path) { return GameObject.Find(path).GetComponent<HealthScript>(); }

    /// <summary>
    /// Velocities are compared to 3 decimal places.
    /// </summary>
    static void Moving(Rigidbody2D body, float x, float y)
    {
        Assert.Equal(x, body.velocity.x, 3);
        Assert.Equal(y, body.velocity.y, 3);
    }

    /// <summary>
    /// The shield soldier has 150 HP.
    /// </summary>
    [Fact]
    public void HealthTakesTheBonusesCapsHealingAndDies()
    {
        using (Game game = new Game())
        {
            GsAttack attack = Battle(game);
            HealthScript mine = Unit(Mine), theirs = Unit(Theirs);
            mine.beHurted(149);
            // Healing stops at the maximum, so the next 149 again leaves exactly 1.
            mine.beAddHp(1000);
            mine.beHurted(149);
            Assert.True(attack.attackTerms.ContainsKey(code));
            // Death takes the soldier out of attackTerms and turns its collider into a trigger.
            mine.beHurted(1);
            Assert.False(attack.attackTerms.ContainsKey(code));
            Assert.True(mine.GetComponent<BoxCollider2D>().isTrigger);
            theirs.beHurted(156); // 150 + 5% of the owned mz1002 girl
            // The player's planks get the flag's extra HP, so they survive 349, while the enemy's
            // survive only below 300.
            Unit("PlayerBoat/10012_1_0").beHurted(349); // 300 + the flag's 50
            Unit("EnemyBoat/10012_1_0").beHurted(300);
            // Dead units stay in the scene for up to 2.1 seconds before they are destroyed.
            Wait(game, 2.1f);
            Assert.True(mine == null);
            Assert.False(theirs == null);
            Assert.Equal(5, GameObject.Find("PlayerBoat").GetComponentsInChildren<HealthScript>().Count(h => h.name.StartsWith("10012")));
            Assert.Equal(4, GameObject.Find("EnemyBoat").GetComponentsInChildren<HealthScript>().Count(h => h.name.StartsWith("10012")));
        }
    }

    /// <summary>
    /// A fire spell cast by the enemy side hits, returns to the pool, and spawns a blast that also
    /// does damage.
    /// </summary>
    [Fact]
    public void FireSpellHitsAndExplodesBarrierStopsItAndThePoolReusesIt()
    {
        using (Game game = new Game())
        {
            GsAttack attack = Battle(game);
            // A pooled bullet is started by OnInit, which takes its side, its caster's transform
            // and two more arguments.
            GameObject fire = PoolBullet.Get("huobaoshu_10008");
            fire.GetComponent<BulletScript>().OnInit(true, GameObject.Find(Theirs + "/body").transform, 1, 1);
            game.Frames(1);
            game.Do("send huobaoshu_10008(Clone) OnTriggerEnter2D " + Mine);
            // A hit deactivates the bullet so it can go back into the pool, rather than destroying
            // it.
            Assert.False(fire.activeSelf);
            GameObject blast = GameObject.Find("baozha(Clone)");
            Assert.True(blast.GetComponent<AudioSource>().isPlaying); // OnEnable ran after Awake
            game.Do("send baozha(Clone) OnTriggerEnter2D " + Mine);
            Wait(game, 0.7f);
            // The blast switches itself off within 0.7 seconds.
            Assert.False(blast.activeSelf);
            HealthScript mine = Unit(Mine);
            mine.beHurted(99); // 150 - 25 - 25
            Assert.True(attack.attackTerms.ContainsKey(code));

            GameObject again = PoolBullet.Get("huobaoshu_10008");
            // The pool hands back the same deactivated object.
            Assert.Same(fire, again);
            Wait(game, 5); // the shield soldier's barrier comes up every 5 s
            // The shield's barrier bullet destroys the fire spell outright, so it is no longer
            // pooled.
            game.Do("send " + Mine + "/body/hand/jiejie_10007/Bullet_10007(Clone) OnTriggerEnter2D huobaoshu_10008(Clone)");
            game.Frames(1);
            Assert.True(again == null);
            mine.beHurted(1);
            Assert.False(attack.attackTerms.ContainsKey(code));
        }
    }

    /// <summary>
    /// The extra medic stands at id 900.
    /// </summary>
    [Fact]
    public void MedicHealsTheCrewInRangeEveryCooldown()
    {
        using (Game game = new Game())
        {
            GsAttack attack = Battle(game, 10004);
            HealthScript shield = Unit(Mine);
            // Taking 60 leaves the shield at 90.
            shield.beHurted(60);
            Wait(game, 3);
            // After 3 seconds the medic's healing effect exists under its hand, and that effect
            // heals.
            GameObject kit = GameObject.Find("PlayerBoat/10004_1_900/body/hand/medic_10011/zhiliaoshu(Clone)");
            Assert.NotNull(kit.GetComponent<Treatment>());
            shield.beHurted(109); // 90 + 20
            Assert.True(attack.attackTerms.ContainsKey(code));
            Wait(game, 2);
            // Two seconds later the effect is inactive and has not healed again, so the last point
            // of damage still kills.
            Assert.False(kit.activeSelf);
            shield.beHurted(1);
            Assert.False(attack.attackTerms.ContainsKey(code));
        }
    }

    /// <summary>
    /// The hopper is at 900 and the diver at 901.
    /// </summary>
    [Fact]
    public void HoppersJumpFromAFootholdDiversSwimOnceInTheSeaOthersSink()
    {
        using (Game game = new Game())
        {
            Battle(game, 10001, 10005);
            Rigidbody2D hopper = GameObject.Find("PlayerBoat/10001_1_900").GetComponent<Rigidbody2D>();
            Rigidbody2D diver = GameObject.Find("PlayerBoat/10005_1_901").GetComponent<Rigidbody2D>();
            Wait(game, 4.1f);
            Moving(hopper, 0, 0);
            // The hopper jumps when its foot touches the sea, aiming at the enemy chest with
            // velocity (2.4, 4), and stays a trigger while it is in the air.
            game.Do("send PlayerBoat/10001_1_900/foot OnTriggerEnter2D Sea");
            game.Do("send PlayerBoat/10005_1_901 OnTriggerEnter2D Sea");
            Moving(hopper, 2.4f, 4); // toward the enemy chest
            Assert.True(hopper.GetComponent<BoxCollider2D>().isTrigger);
            // The diver stays still at first and only swims after its cooldown of about 4.2
            // seconds.
            Moving(diver, 0, 0);
            Wait(game, 4.2f);
            Assert.False(hopper.GetComponent<BoxCollider2D>().isTrigger);
            Moving(diver, 3.6f, 0);
            // A shield has no way to move through water, so touching the sea turns it into a
            // trigger and it sinks.
            game.Do("send " + Mine + " OnTriggerEnter2D Sea");
            Assert.True(GameObject.Find(Mine).GetComponent<BoxCollider2D>().isTrigger);
        }
    }

    /// <summary>
    /// With no chest to head for, movers fall back to solid colliders once their penetration time
    /// runs out.
    /// </summary>
    [Fact]
    public void WithNoChestToHeadForMoversTurnSolidAgainAndAFloatingBarrelStaysPut()
    {
        using (Game game = new Game())
        {
            Battle(game, 10001, 10005);
            BoxCollider2D hopper = GameObject.Find("PlayerBoat/10001_1_900").GetComponent<BoxCollider2D>();
            BoxCollider2D diver = GameObject.Find("PlayerBoat/10005_1_901").GetComponent<BoxCollider2D>();
            // The other side is a boat with no chest (the scene's boat is a placeholder, which would
            // make a blank one when asked).
            Transform noChest = new GameObject("NoChest").transform;
            // Both movers are pointed at an empty object instead of the scene's enemy boat.
            hopper.GetComponent<MoveScript>().EnemyBoat = noChest;
            diver.GetComponent<DivingScript>().EnemyBoat = noChest;
            Wait(game, 4.1f);
            game.Do("send PlayerBoat/10001_1_900/foot OnTriggerEnter2D Sea");
            game.Do("send PlayerBoat/10005_1_901 OnTriggerEnter2D Sea");
            Assert.True(hopper.isTrigger);
            Wait(game, 1.2f); // its penetration time
            Assert.False(hopper.isTrigger);
            Wait(game, 5.1f); // the diver's cooldown after sinking, then its penetration time
            Assert.False(diver.isTrigger);

            // A barrel whose config has canFloat set stays where it is when it touches the sea.
            game.Data.soldierCfg_1["9000_1"].canFloat = 1;
            GameObject barrel = new GameObject("9000_1_0");
            barrel.AddComponent<BoxCollider2D>();
            barrel.AddComponent<PlayerManage>().OnInit(0, false);
            game.Do("send 9000_1_0 OnTriggerEnter2D Sea");
            // Exceptions appear in the screen text, so this checks that the floating path raises
            // none.
            Assert.DoesNotContain("Exception:", game.Screen);
        }
    }

    /// <summary>
    /// Bullets reused from the pool must reset their side, motion, life timer and effects with each
    /// OnInit.
    /// </summary>
    [Fact]
    public void PooledBulletsStartEachShotAfresh()
    {
        using (Game game = new Game())
        {
            Battle(game);
            Transform mine = GameObject.Find(Mine + "/body").transform, theirs = GameObject.Find(Theirs + "/body").transform;
            // The enemy's fire spell flies a second and hits; the player fires it again from the pool.
            GameObject fire = PoolBullet.Get("huobaoshu_10008");
            fire.GetComponent<BulletScript>().OnInit(true, theirs, 1, 1);
            Wait(game, 1);
            game.Do("send huobaoshu_10008(Clone) OnTriggerEnter2D " + Mine);
            // The hit returns the same object to the pool.
            Assert.Same(fire, PoolBullet.Get("huobaoshu_10008"));
            // The bullet is fired again, this time on the player's side.
            fire.GetComponent<BulletScript>().OnInit(false, mine, 1, 1);
            float y = fire.transform.position.y, t = Time.fixedTime;
            game.Frames(3);
            // It climbs as the player's shots do, from the top of its arc: 2 × its speed 8.
            Assert.InRange((fire.transform.position.y - y) / (Time.fixedTime - t), 15.9f, 16f);
            // The life timer restarted with OnInit, so the bullet outlives what was left of the
            // first shot.
            Wait(game, 1.5f); // past the end of the first shot's life
            Assert.True(fire.activeSelf);

            // An ice arrow that hits twice within half a second gives back both of its effects.
            GameObject ice = PoolBullet.Get("bingjian_10009");
            // Two hits follow each other closely, and each one is fired from the pool again.
            for (int i = 0; i < 2; i++)
            {
                ice.GetComponent<BulletScript>().OnInit(false, mine, 1, 1);
                game.Frames(1);
                game.Do("send bingjian_10009(Clone) OnTriggerEnter2D " + Theirs);
                Assert.Same(ice, PoolBullet.Get("bingjian_10009"));
            }
            Wait(game, 0.6f);
            // The hit effects are pooled under this key. They must hold no duplicates and none may
            // still be active after 0.6 seconds.
            System.Collections.ArrayList effects = PoolBullet.dic["prefabs(Clone)"];
            Assert.Equal(effects.Count, effects.Cast<GameObject>().Distinct().Count());
            Assert.DoesNotContain(effects.Cast<GameObject>(), e => e.activeSelf);

            // A crystal that rested on the sea flies again as a trigger.
            GameObject crystal = PoolBullet.Get("jiejing_10006");
            crystal.GetComponent<BulletScript>().OnInit(false, mine, 1, 1);
            game.Frames(1);
            game.Do("send jiejing_10006(Clone) OnTriggerEnter2D Sea");
            // Landing on the sea made the crystal a solid collider.
            Assert.False(crystal.GetComponent<BoxCollider2D>().isTrigger);
            Wait(game, 1.7f); // its life ends in an explosion
            Assert.Same(crystal, PoolBullet.Get("jiejing_10006"));
            crystal.GetComponent<BulletScript>().OnInit(false, mine, 1, 1);
            // Restarting it from the pool makes it a trigger again.
            Assert.True(crystal.GetComponent<BoxCollider2D>().isTrigger);
        }
    }

    /// <summary>
    /// The boats drift toward each other at 1 unit a second.
    /// </summary>
    [Fact]
    public void BoatsDriftTogetherStopAndBounceOffTheBorder()
    {
        using (Game game = new Game())
        {
            GsAttack attack = Battle(game);
            // The drift begins a couple of frames after the war starts.
            game.Frames(2);
            Rigidbody2D mine = attack.PlayerBoat.GetComponent<Rigidbody2D>(), theirs = attack.EnemyBoat.GetComponent<Rigidbody2D>();
            Moving(mine, 1, 0);
            Moving(theirs, -1, 0);
            // Each boat is sent the collision with the other, and both stop.
            attack.PlayerBoat.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = attack.EnemyBoat.GetComponent<BoxCollider2D>() });
            attack.EnemyBoat.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = attack.PlayerBoat.GetComponent<BoxCollider2D>() });
            game.Frames(2);
            Moving(mine, 0, 0);
            Moving(theirs, 0, 0);
            // Touching the border starts both drifting again at their former velocities.
            Collision2D border = new Collision2D { collider = GameObject.Find("Border").GetComponent<BoxCollider2D>() };
            attack.PlayerBoat.gameObject.SendMessage("OnCollisionEnter2D", border);
            attack.EnemyBoat.gameObject.SendMessage("OnCollisionEnter2D", border);
            game.Frames(2);
            Moving(mine, 1, 0);
            Moving(theirs, -1, 0);
        }
    }

    /// <summary>
    /// The keg belongs to the enemy side.
    /// </summary>
    [Fact]
    public void GunpowderHurtsOnlyTheOtherSideAndTenSpellsSinkTheChest()
    {
        using (Game game = new Game())
        {
            GsAttack attack = Battle(game);
            Transform caster = GameObject.Find(Theirs + "/body").transform;
            GameObject keg = new GameObject("gunpowder_10001");
            keg.AddComponent<Rigidbody2D>();
            keg.AddComponent<GunPowderScript>().OnInit(true, caster);
            game.Frames(1);
            // A keg that touches a unit of its own side survives.
            game.Do("send gunpowder_10001 OnTriggerEnter2D " + Theirs);
            Assert.False(keg == null);
            // It is destroyed on touching the other side.
            game.Do("send gunpowder_10001 OnTriggerEnter2D " + Mine);
            Assert.True(keg == null);
            Unit(Mine).beHurted(129); // 150 - 20
            Assert.True(attack.attackTerms.ContainsKey(code));

            // The chest has 10 points, and each fire spell takes 1.
            HealthOfBoatScript box = attack.PlayerBoat.GetComponentInChildren<HealthOfBoatScript>();
            string chest = "PlayerBoat/" + box.name;
            // StartWar is checked before every hit, so the war lasts until the tenth hit.
            for (int i = 1; i <= 10; i++)
            {
                Assert.True(attack.StartWar);
                PoolBullet.Get("huobaoshu_10008").GetComponent<BulletScript>().OnInit(true, caster, 1, 1);
                game.Frames(1);
                game.Do("send huobaoshu_10008(Clone) OnTriggerEnter2D " + chest); // 1 point of its 10
            }
            // The tenth hit sinks the chest and stops the war.
            Assert.False(attack.StartWar);
            Assert.True(box == null);
        }
    }

    /// <summary>
    /// A live battle is set up from stored boat data instead of Acting.
    /// </summary>
    [Fact]
    public void AChestOnTheBottomBorderEndsALiveWarOnceWithAWin()
    {
        using (Game game = new Game())
        {
            Player(game);
            // As the sea search leaves it for an attack on a found fleet.
            game.Data.offenBoatData = JsonMapper.ToJson(game.Data.defendTerms);
            game.Data.offenBoatFlag = "navyflag_1";
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsAttack, true, false);
            game.Until(() => Game.InScene("GsAttack") && Singleton<GsAttack>.Instance.StartWar);
            int gold = game.Data.player.gold;
            string chest = "EnemyBoat/" + GameObject.Find("EnemyBoat").GetComponentInChildren<HealthOfBoatScript>().name;
            // Execute sends without pumping frames, so both messages arrive in one physics step.
            Engine.Execute("send BottomBorder OnTriggerEnter2D " + chest); // both in one physics step
            Engine.Execute("send " + chest + " OnTriggerEnter2D BottomBorder");
            // A third touch of the border after the war has ended must not end it again.
            game.Do("send BottomBorder OnTriggerEnter2D " + Mine);
            // IsCollider records that the chest reaching the border has been handled.
            Assert.True(Singleton<GsAttack>.Instance.IsCollider);
            game.Until(() => Singleton<GsAttack>.Instance.Win.gameObject.activeSelf);
            Assert.Contains("UICanvas/Win/gold: 1000", game.Screen); // 1200 less the 200 bonus still to count up
            // Exactly one line of the screen text contains "holdmap", which shows the result was
            // saved once.
            Assert.Single(game.Screen.Split('\n'), line => line.Contains("\"holdmap\"")); // one saveresult
            Assert.Equal(gold + 1200, game.Data.player.gold);
            // A new soldier starts with 20 mood, as the port tests show, and it drops by 2 over
            // the battle.
            Assert.Equal(18, game.Data.propArmData[code].mood);
        }
    }
}
