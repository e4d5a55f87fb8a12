/*
 * Tests the home scene's four girls through the in-process game. A helper brings a new player from
 * the main page into the home scene and waits for its server reply. One test fosters, uses and
 * activates girls and checks gold, levels and countdowns. The other checks the foster refusals at
 * the level cap and on too little gold.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The girls of the home scene.</summary>
public class HomeTests
{
    const string Grid = "UICanvas/Homeland/UIgrid/";

    /// <summary>
    /// Waits for both the GsHome scene and a printed curtime field, then two frames, so the grid is
    /// filled before it is read; returns the login name for the pay check.
    /// </summary>
    static string ToHome(Game game, string nickname)
    {
        string user = game.ToMain(nickname);
        game.Data.IsNoviceGuide = true;
        game.Do("send UICanvas ShowBtn");
        game.Do("click UICanvas/btn_family");
        game.Until(() => Game.InScene("GsHome") && game.Screen.Contains("\"curtime\""));
        game.Frames(2);
        return user;
    }

    /// <summary>
    /// Reads the Text component under the home grid, so paths are relative to it, such as 1/tLevel.
    /// </summary>
    static string Text(Game game, string path) { return game.Find<Text>(Grid + path).text; }

    [Fact]
    public void FamilyShowsTheGirlsFostersUsesAndActivates()
    {
        using (Game game = new Game())
        {
            string user = ToHome(game, "Girls1");
            Transform grid = GameObject.Find(Grid).transform;
            Assert.Equal(4, grid.childCount);
            Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { grid.GetChild(0).name, grid.GetChild(1).name, grid.GetChild(2).name, grid.GetChild(3).name });
            Assert.Equal("船员生命+5%", Text(game, "1/tExplain"));
            Assert.Equal("每6小时可领取金币:1000", Text(game, "2/tExplain"));
            Assert.Equal("累计胜利10场", Text(game, "4/tNOExplain"));
            Assert.Equal("0", Text(game, "4/curnum"));
            Assert.False(grid.Find("1/teTime").gameObject.activeSelf);

            // Foster: gold charged, the new effect at once, the level after the effect.
            game.Do("click " + Grid + "1/btnFoster1");
            Assert.Contains("MessageBox(Clone)/content: 是否消耗2000金币升至等级：2", game.Screen);
            game.Do("click UICanvas/MessageBox(Clone)/btn_ok");
            // 20000 starting gold less the 2000 foster cost gives 18000.
            Assert.Equal(18000, game.Data.player.gold);
            // The effect text updates before the level text: the level still reads 1 until the
            // next wait ends.
            game.Until(() => Text(game, "1/tExplain").StartsWith("船员生命+5.2"));
            Assert.Equal("1", Text(game, "1/tLevel"));
            game.Until(() => Text(game, "1/tLevel") == "2");
            Assert.Equal(2, game.Data.girlList[0].level);

            // Use: gold paid, the 6 h countdown; again within the cooldown: the server's refusal.
            game.Do("click " + Grid + "2/btnUseGirl");
            game.Until(() => game.Screen.Contains("获得金币：1000"));
            game.Frames(1);
            // 18000 plus the 1000 from the use gives 19000.
            Assert.Equal(19000, game.Data.player.gold);
            Assert.True(grid.Find("2/teTime").gameObject.activeSelf);
            // The countdown starts near six hours; the pattern accepts hour 05 or 06, whichever
            // the first tick shows.
            Assert.Matches("^0[56]:[0-5][0-9]:[0-5][0-9]$", Text(game, "2/teTime"));
            game.Do("click " + Grid + "2/btnUseGirl");
            game.Until(() => game.Screen.Contains("ShowMessage(Clone)/Text: 还在休息中，请稍后再来"));
            // The refused second use leaves gold at 19000.
            Assert.Equal(19000, game.Data.player.gold);

            // Locked: activate does nothing below the condition; once it is met, the pay activity.
            game.Do("click " + Grid + "4/btnActivate");
            // The locked girl's activate click opens no prompt while the condition is unmet.
            Assert.DoesNotContain("追求人物", game.Screen);
            // Meets the condition locally and redraws the grid, so the second click reaches the
            // pay prompt.
            game.Data.girlList[3].state.canopend = 1;
            Singleton<Homeland>.Instance.OnLoadmeizilist();
            game.Frames(1);
            game.Do("click " + Grid + "4/btnActivate");
            Assert.Contains("content: 追求人物需要消耗68元,追求成功后，赠送680钻石", game.Screen);
            game.Do("click UICanvas/MessageBox(Clone)/btn_ok");
            // The confirmation prints a pay call carrying the login name returned by ToHome.
            Assert.Contains("startPayActivity(BDJT, 68, s1, " + user + ", 妹子, mz1010)", game.Screen);

            game.Do("click UICanvas/Homeland/btnReturn");
            game.Until(() => Game.InScene("GsMain"));
        }
    }

    [Fact]
    public void FosterRefusesTheLevelCapAndTooLittleGold()
    {
        using (Game game = new Game())
        {
            ToHome(game, "Girls2");
            // Level 50 on the third girl hits the cap; reloading redraws the grid before the
            // click, and the refusal comes with no cost prompt.
            game.Data.girlList[2].level = 50;
            Singleton<Homeland>.Instance.OnLoadmeizilist();
            game.Frames(1);
            game.Do("click " + Grid + "3/btnFoster");
            Assert.Contains("ShowMessage(Clone)/Text: 等级已达到上限，无法升级", game.Screen);
            Assert.DoesNotContain("是否消耗", game.Screen);

            // 1999 is one short of the 2000 foster cost; the refusal follows the confirmation, and
            // the ten frames give any request time to show before checking that gold, level and
            // the upgrade call are unchanged.
            game.Data.player.gold = 1999;
            game.Do("click " + Grid + "1/btnFoster1");
            game.Do("click UICanvas/MessageBox(Clone)/btn_ok");
            Assert.Contains("ShowMessage(Clone)/Text: 金币不足！", game.Screen);
            game.Frames(10);
            Assert.Equal(1999, game.Data.player.gold);
            Assert.Equal(1, game.Data.girlList[0].level);
            Assert.DoesNotContain("upgrademeizi", game.Screen);
        }
    }
}
