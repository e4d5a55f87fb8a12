/*
 * Drives the battle scene through the in-process game. A helper picks a sea point and a boat
 * button on the search panel, then waits until the war has started. Two live tests follow: one
 * checks a win's rewards and the camp changing side on the map, the other checks a gold count-up
 * with bonus and a war lost on time. A third test checks that practice from the main page fields
 * both own lists and reports no result.
 */
using UnityEngine;
using Xunit;

/// <summary>The battle, live after a search and as practice from the main page.</summary>
public class BattleTests
{
    /// <summary>
    /// Notes the screen length first so the wait below matches only a coordinate line printed by
    /// this search, not one left over from an earlier attack on the same point; it returns once
    /// StartWar is set, so a caller can press keys at once.
    /// </summary>
    static GsAttack Attack(Game game, int x, int y, string boats)
    {
        int shown = game.Screen.Length;
        WorldTests.OpenSearch(game, x, y);
        game.Until(() => game.Screen.IndexOf("pointinfo/Text: 坐标:" + x + "," + y, shown) >= 0);
        game.Do("click UICanvas/SearchPanel(Clone)/" + boats);
        game.Until(() => game.Data.searchinfo.data != null);
        game.Do("click UICanvas/SearchPanel(Clone)/infoPanel/btn_attack");
        game.Until(() => Game.InScene("GsAttack"));
        game.Until(() => Singleton<GsAttack>.Instance.StartWar);
        return Singleton<GsAttack>.Instance;
    }

    [Fact]
    public void ALiveWinTakesTheCampThatTheSearchPanelThenShows()
    {
        using (Game game = new Game())
        {
            WorldTests.ToSea(game, "Raider");
            // Gold is read before the attack so the win panel's gold text can be checked against
            // the actual gain.
            int gold = game.Data.player.gold;
            GsAttack attack = Attack(game, 49, 49, "btn_1");
            Assert.Equal(10100, game.Data.attackTerms[0].armid);
            game.Do("key A");
            game.Until(() => attack.Win.gameObject.activeSelf);
            Assert.Equal((game.Data.player.gold - gold).ToString(), attack.gold.text);
            Assert.Equal("-1", attack.teCount.text);
            // Taking the navy camp costs 10 integral; the map check after the return relies on the
            // player now counting as a pirate.
            Assert.Equal(-10, game.Data.player.integral);
            Assert.Equal(19, game.Data.propArmData[game.Data.attackTerms.Find(t => t.code != 0).code].mood);
            Assert.Contains("49_49", game.Data.openMapList);

            // Now a pirate, the player took the navy camp of 49,49: the map shows it as pirate.
            game.Do("send GsAttack Return");
            game.Until(() => Game.InScene("GsWorldMap"));
            SearchPanel panel = WorldTests.OpenSearch(game, 49, 49);
            // Waits for the search reply carrying holdtype 0, then one frame so the panel has
            // applied it before its attribute toggles are read.
            game.Until(() => game.Screen.Contains("\"holdtype\":0"));
            game.Frames(1);
            Assert.True(panel.transform.Find("infoPanel/scrollview/attribute/pirate").gameObject.activeSelf);
            Assert.False(panel.transform.Find("infoPanel/scrollview/attribute/navy").gameObject.activeSelf);
            Assert.StartsWith("00:59:", panel.teTime.text);
        }
    }

    [Fact]
    public void APrivateShipWinCountsTheBonusUpAndAWarOutOfTimeIsLost()
    {
        using (Game game = new Game())
        {
            WorldTests.ToSea(game, "Corsair");
            GsAttack attack = Attack(game, 50, 50, "btn_0");
            game.Do("key A");
            // The count-up ends at 1200, the base 1000 plus the 200 bonus line; 1123 is one of the
            // in-between values it prints.
            game.Until(() => attack.gold.text == "1200");
            Assert.Contains("UICanvas/Win/gold: 1000", game.Screen);
            Assert.Contains("UICanvas/Win/gold: 1123", game.Screen);
            Assert.Contains("Text: 海域难度X0额外获得金币：200", game.Screen);
            Assert.False(attack.goLawful.activeSelf);
            // A win against a private ship leaves integral at 0 and the lawful marker hidden.
            Assert.Equal(0, game.Data.player.integral);

            game.Do("send GsAttack Return");
            game.Until(() => Game.InScene("GsWorldMap"));
            int gold = game.Data.player.gold;
            attack = Attack(game, 50, 50, "btn_0");
            // toPlay runs the war at a time scale of 4, so within the 30 s wait the timer runs
            // down to 00:00:00 and the war is lost without the key A win.
            game.Do("click GsAttack/toPlay");
            game.Frames(1);
            Assert.Equal(4, Time.timeScale);
            game.Until(() => attack.Fail.gameObject.activeSelf, 30);
            Assert.Contains("GsAttack/Ttime: 00:00:00", game.Screen);
            // A lost war pays nothing: gold equals the value read before this second attack.
            Assert.Equal(gold, game.Data.player.gold);
            Assert.Equal(18, game.Data.propArmData[game.Data.attackTerms.Find(t => t.code != 0).code].mood);
        }
    }

    [Fact]
    public void PracticeSetsTheOwnAttackAgainstTheOwnDefenceAndReportsNothing()
    {
        using (Game game = new Game())
        {
            game.ToMain("Drill");
            // Marking the guide done and broadcasting flagBtn shows every main button, as the main
            // page test checks, so Acting can be clicked.
            game.Data.IsNoviceGuide = true;
            Messenger.Broadcast("flagBtn");
            game.Do("click UICanvas/Acting");
            game.Until(() => Game.InScene("GsAttack"));
            GsAttack attack = Singleton<GsAttack>.Instance;
            game.Until(() => attack.StartWar);
            Assert.True(attack.ActingReturn.activeSelf);
            Assert.Equal(game.Data.attackTerms.Count, attack.PlayerBoat.childCount);
            Assert.Equal(game.Data.defendTerms.Count, attack.EnemyBoat.childCount);
            // Only text printed after the key press is searched, so an earlier warState cannot
            // match; 60 frames give a live war time to report.
            int sent = game.Screen.Length;
            game.Do("key A");
            game.Frames(60);
            Assert.DoesNotContain("\"warState\"", game.Screen.Substring(sent));
            Assert.False(attack.Win.gameObject.activeSelf);
            game.Do("click GsAttack/Btn_ActingReturn");
            game.Until(() => Game.InScene("GsMain"));
        }
    }
}
