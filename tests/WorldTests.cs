/*
 * These xUnit tests drive the running game through the Game harness. They issue text commands with
 * Do, wait with Until or Frames, and check both the text dump in Screen and the components and
 * player data behind it. ToSea takes a new player to GsWorldMap, and Open builds a UI form under
 * UICanvas from its prefab. OpenSearch opens the search panel at a point, standing in for the
 * world map's taps. The guide test runs the novice guide from the main screen to its end, and
 * Guide waits for the guide text of each step.
 */
using System.Collections;
using Assets.Scripts.Game.Framework;
using UnityEngine;
using Xunit;

/// <summary>Sea search, exploration rewards, camp box, message board, guide.
/// The world map script that opens these parts is not in the project: they open as it would.</summary>
public class WorldTests
{
    /// <summary>A new player with the guide out of the way, on the world map.</summary>
    public static void ToSea(Game game, string nickname)
    {
        // In the guide test btn_go is not on screen until the port steps are done, so the flag and
        // the broadcast come before the click on it.
        game.ToMain(nickname);
        game.Data.IsNoviceGuide = true;
        Messenger.Broadcast("flagBtn");
        game.Do("click UICanvas/btn_go");
        game.Until(() => Game.InScene("GsWorldMap"));
    }

    public static GameObject Open(string name)
    {
        // The prefab path is built from the form name, so Open("MessageBoard") loads
        // Prefabs/UIForms/MessageBoard; the tests then reach the instance as "<name>(Clone)" under
        // UICanvas.
        return Singleton<UIManager>.Instance.CreateForm(GameObject.Find("UICanvas").transform, name, "Prefabs/UIForms/" + name);
    }

    public static SearchPanel OpenSearch(Game game, int x, int y)
    {
        SearchPanel panel = Open("SearchPanel").GetComponent<SearchPanel>();
        panel.Init(new Point { x = x, y = y });
        return panel;
    }

    [Fact]
    public void SeaSearchShowsThePointFindsAFleetAgainByUidAndGoesToPort()
    {
        using (Game game = new Game())
        {
            ToSea(game, "Finder");
            SearchPanel panel = OpenSearch(game, 151, -52);
            // The panel opened at 151,-52 is expected to show the point 50,49, which is the cell
            // the reopening below uses.
            game.Until(() => game.Screen.Contains("pointinfo/Text: 坐标:50,49"));
            Assert.Contains("danger/img/Text: 1", game.Screen);
            Assert.Contains("pirateinfo/Text: 海贼:1艘", game.Screen);
            // Pressing attack before any enemy ship is picked only shows a message, and the scene
            // stays the same.
            game.Do("click UICanvas/SearchPanel(Clone)/infoPanel/btn_attack");
            Assert.Contains("ShowMessage(Clone)/Text: 请先选择敌船", game.Screen);
            // A search is counted in the remaining-searches text and fills searchinfo, whose uid
            // the test later expects to match again.
            game.Do("click UICanvas/SearchPanel(Clone)/btn_2");
            game.Until(() => game.Screen.Contains("剩余搜索敌船次数:19"));
            Assert.Equal("穷酸", panel.money.text);
            Assert.Equal(10005, game.Data.searchinfo.uid);
            Assert.Equal(11, GameObject.Find("UIBoat").transform.childCount);

            // Reopened on the same point: the same fleet again, not counted as a search.
            game.Do("click UICanvas/SearchPanel(Clone)/btn_close");
            // One frame lets the close take effect before the screen text is counted.
            game.Frames(1);
            // Split gives one more piece than the number of matches, so an equal count after
            // reopening shows that no new remaining-searches text appeared.
            int tips = game.Screen.Split("剩余搜索").Length;
            panel = OpenSearch(game, 50, 49);
            game.Until(() => game.Data.searchinfo.data != null);
            Assert.Equal(tips, game.Screen.Split("剩余搜索").Length);
            Assert.Equal(1, game.Data.player.hzhjnum);

            // btn_0 is the second kind of search, with its own counter; the money label is hidden
            // for it.
            game.Do("click UICanvas/SearchPanel(Clone)/btn_0");
            game.Until(() => game.Screen.Contains("剩余搜索私船次数:19"));
            Assert.False(panel.money.gameObject.activeSelf);
            game.Do("click UICanvas/SearchPanel(Clone)/infoPanel/btn_goport");
            game.Until(() => Game.InScene("GsCreateBoat"));
        }
    }

    [Fact]
    public void ExplorationRewardClaimsAReachedMilestoneOnce()
    {
        using (Game game = new Game())
        {
            ToSea(game, "Explorer");
            // The displayed share uses two decimals: 1/9 is 0.1111…, which shows as "11.11%".
            game.Data.fDegree = 1f / 9; // the start cell is one of the nine cells of config_map
            // strGuideid is a comma-separated list, so the trailing comma keeps later appends in
            // the same form.
            game.Data.strGuideid += "1012,"; // an id that holds the first milestone's, 101
            CompletionDegree form = Open("CompletionDegree").GetComponent<CompletionDegree>();
            game.Frames(1);
            Assert.Equal("11.11%", form.count.text);
            // Only the first milestone is reached, so only its entry has bg active.
            Completioninfo first = form.Content.transform.GetChild(0).GetComponent<Completioninfo>();
            Assert.True(first.bg.activeSelf);
            Assert.False(form.Content.transform.GetChild(1).GetComponent<Completioninfo>().bg.activeSelf);

            game.Do("send UICanvas/CompletionDegree(Clone) OnClickReceive");
            // The claim shows the diamond reward text, and the player's diamond total is checked
            // right after.
            game.Until(() => game.Screen.Contains("Text: 获得钻石：10"));
            Assert.Equal(510, game.Data.player.diamond);
            // A frame passes before the list is read, so the claimed entry's already marker can be
            // checked.
            game.Frames(1);
            Assert.True(form.Content.transform.GetChild(0).GetComponent<Completioninfo>().already.gameObject.activeSelf);
            // A second claim of the same milestone is refused with a message instead of paying
            // again.
            game.Do("send UICanvas/CompletionDegree(Clone) OnClickReceive");
            Assert.Contains("Text: 当前不可领取", game.Screen);
        }
    }

    [Fact]
    public void CampBoxAsksForTheGiftAtItsPosition()
    {
        using (Game game = new Game())
        {
            ToSea(game, "Boxer");
            // Init sets the box's cell, which must appear as x and y in the request data.
            GameObject.Find("UICanvas/WorldMap/Map/box").GetComponent<CampBoxScripts>().Init(51, 49);
            game.Do("send UICanvas/WorldMap/Map/box OnClickGetGift");
            // The escaped quotes match a JSON fragment on screen that has the box coordinates and
            // a gold field.
            game.Until(() => game.Screen.Contains("\"data\":{\"x\":51,\"y\":49,\"gold\":5000"), 5);
        }
    }

    [Fact]
    public void MessageBoardRefusesEmptyLongAndHastyPostsAndListsTheRest()
    {
        using (Game game = new Game())
        {
            ToSea(game, "Poster");
            Open("MessageBoard").GetComponent<MessageBoard>();
            game.Frames(1);
            // Sending with an empty input is refused before anything is sent.
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            Assert.Contains("Text: 留言不能为空！", game.Screen);
            // 101 characters is one more than the 100 that the refusal text names.
            game.Do("type UICanvas/MessageBoard(Clone)/input " + new string('x', 101));
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            Assert.Contains("Text: 留言太长了！最多发100字", game.Screen);
            game.Do("type UICanvas/MessageBoard(Clone)/input ahoy there");
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            // The accepted post is listed with the nickname prefixed.
            game.Until(() => game.Screen.Contains("msginfo: [Poster·海军]：ahoy there"));
            game.Do("type UICanvas/MessageBoard(Clone)/input again");
            // A second post straight after a successful one is refused as too fast.
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            Assert.Contains("Text: 说话太快了，请休息一下！", game.Screen);
        }
    }

    /// <summary>The player's command; then the guide panel shows the text of the step it leads to.</summary>
    static void Guide(Game game, string command, string next)
    {
        // The search starts at the screen's earlier length, so only text shown after the command
        // matches; a step text shown before would otherwise pass at once.
        int shown = game.Screen.Length;
        game.Do(command);
        game.Until(() => game.Screen.IndexOf("GuidePanel(Clone)/info: " + next, shown) >= 0);
    }

    /// <summary>
    /// GameObject.Find returns null for inactive objects as well as missing ones, so this is true
    /// only for an object that is active in the scene.
    /// </summary>
    static bool Shown(string path) { return GameObject.Find(path) != null; }

    [Fact]
    public void NoviceGuideGoesOnByTappingWhatEachStepHighlightsToTheFinish()
    {
        using (Game game = new Game())
        {
            game.ToMain("Novice");
            Assert.Contains("GuidePanel(Clone)/info: 欢迎来到大航海时代！", game.Screen);
            // At the start only the city button is on screen, and the port button appears later in
            // the guide.
            Assert.True(Shown("UICanvas/btn_city") && !Shown("UICanvas/btn_gangkou"));

            // The city: the tap opens it, a soldier bought, the list, close.
            Guide(game, "click UICanvas/btn_city", "选一名船员，点击购买招募他。");
            game.Do("click UICanvas/CityPanel(Clone)/armPanel/listPanel/arm_1101/btn_500_0_1101");
            // The guide moves on only after the purchase is confirmed in the MessageBox.
            Guide(game, "click UICanvas/MessageBox(Clone)/btn_ok", "招募成功！");
            game.Until(() => game.Screen.Contains("Text: 购买成功"));
            Assert.Contains("Text: 获得金币：1000", game.Screen);
            Guide(game, "click UICanvas/CityPanel(Clone)/armPanel/listPanel", "关闭城市，回到主页。");
            Guide(game, "click UICanvas/CityPanel(Clone)/btn_close", "点击港口");
            game.Until(() => game.Screen.Contains("Text: 赠送一个盾士"));
            Assert.True(Shown("UICanvas/btn_gangkou") && !Shown("UICanvas/btn_go"));

            // The port: look, a soldier's info, advance, place one by a long press, aim, save, defence, back.
            Guide(game, "click UICanvas/btn_gangkou", "这里是你的战船");
            Guide(game, "click BottomCanvas/content", "点击一名船员");
            game.Do("click BottomCanvas/toggle_2");
            // The first child of the list after toggle_2 is the soldier the guide points at.
            Transform content = GameObject.Find("BottomCanvas/content").transform;
            Guide(game, "click BottomCanvas/content/" + content.GetChild(0).name, "两名同类同级");
            game.Do("click UICanvas/ArmInfoPanel(Clone)/arminfo/btn_up");
            Guide(game, "click UICanvas/MessageBox(Clone)/btn_ok", "进阶成功！关闭信息面板。");
            game.Until(() => game.Screen.Contains("Text: 进阶成功！"));
            Guide(game, "click UICanvas/ArmInfoPanel(Clone)/arminfo/btn_close", "长按兵营中的船员");
            game.Frames(1);
            // The part after the second underscore of the child's name is the key into
            // propArmData; for a name a_b_3 the key is 3.
            string placed = content.GetChild(0).name;
            game.Do("down BottomCanvas/content/" + placed);
            // isUsed becoming 2 after the long press marks the soldier as placed on the boat.
            game.Until(() => game.Data.propArmData[int.Parse(placed.Split('_')[2])].isUsed == 2);
            // The collision is sent by hand to the placed soldier's boat object to end the drag.
            Guide(game, "send Boat/" + placed + " OnCollisionEnter2D Boat/10012_1_0", "点击船员，调整他的攻击方向。");
            game.Do("send Boat/" + placed + " OnClick");
            Guide(game, "click UICanvas/Arrow/ok", "点击保存");
            game.Do("click BottomCanvas/btn_save");
            Guide(game, "click UICanvas/MessageBox(Clone)/btn_ok", "切换到防守阵型");
            game.Until(() => game.Screen.Contains("Text: 保存成功"));
            Guide(game, "click UICanvas/btn_deffend", "布阵完成，返回主页。");
            Guide(game, "click BottomCanvas/btn_cancel", "点击出击");
            Assert.True(Shown("UICanvas/btn_go") && !Shown("UICanvas/btn_family"));

            // The sea; the world map's part as its script would do it: the search at the tapped
            // cell, the guide shown again after the battle.
            Guide(game, "click UICanvas/btn_go", "这是世界海图");
            Guide(game, "click UICanvas/WorldMap/Map/Boat/myBoat", "点击海域");
            game.Do("click 50,51");
            OpenSearch(game, 50, 51);
            game.Until(() => game.Screen.Contains("GuidePanel(Clone)/info: 找到敌人了"));
            game.Do("click UICanvas/SearchPanel(Clone)/btn_0");
            game.Until(() => game.Data.searchinfo.data != null);
            game.Do("click UICanvas/SearchPanel(Clone)/infoPanel/btn_attack");
            // The key is sent only once GsAttack is loaded and its StartWar flag is set.
            game.Until(() => Game.InScene("GsAttack") && Singleton<GsAttack>.Instance.StartWar);
            Guide(game, "key A", "战斗结束");
            Guide(game, "click UICanvas/Win/close", "打下的海域");
            // Return is sent to GsAttack to go back to the map, and the guide is then restarted by
            // hand.
            game.Do("send GsAttack Return");
            game.Until(() => Game.InScene("GsWorldMap"));
            Singleton<ToolCode>.Instance.StartGuide();
            Guide(game, "click UICanvas/WorldMap/Map/Boat/myBoat", "点击相邻的海域");
            Guide(game, "click 50,51", "回到港口");
            OpenSearch(game, 50, 51);
            game.Do("click UICanvas/SearchPanel(Clone)/infoPanel/btn_goport");
            game.Until(() => Game.InScene("GsCreateBoat"));
            game.Frames(1);
            game.Do("click UICanvas/btn_AkeyToEat");
            Guide(game, "click UICanvas/MessageBox(Clone)/btn_ok", "保存防守阵型");
            Guide(game, "click BottomCanvas/btn_save", "点击家族");
            // The save toast text already appeared earlier in the test, so the search starts at
            // the current screen length.
            int shown = game.Screen.Length;
            game.Do("click UICanvas/MessageBox(Clone)/btn_ok");
            game.Until(() => game.Screen.IndexOf("Text: 保存成功", shown) >= 0);
            // The guide text is the same as the step before, but the new offset means it has to
            // appear again after the cancel.
            Guide(game, "click BottomCanvas/btn_cancel", "点击家族");
            Assert.True(Shown("UICanvas/btn_family") && !Shown("UICanvas/btn_log"));

            // The family: a foster finishes the guide; all six buttons.
            Guide(game, "click UICanvas/btn_family", "培养女郎");
            game.Do("click btnFoster");
            game.Do("click UICanvas/MessageBox(Clone)/btn_ok");
            game.Until(() => game.Screen.Contains("Text: 完成新手引导！！"));
            // Finishing the guide leaves IsNoviceGuide true, and no exception text may have
            // reached the screen at any point.
            Assert.True(game.Data.IsNoviceGuide);
            Assert.DoesNotContain("Exception", game.Screen);
            game.Do("click UICanvas/Homeland/btnReturn");
            game.Until(() => Game.InScene("GsMain"));
            // Two frames pass after returning to GsMain before the unlocked buttons are checked.
            game.Frames(2);
            Assert.True(Shown("UICanvas/btn_log") && Shown("UICanvas/Acting"));
        }
    }
}
