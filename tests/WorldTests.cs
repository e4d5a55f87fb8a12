using System.Collections;
using Assets.Scripts.Game.Framework;
using UnityEngine;
using Xunit;

/// <summary>Jobs 19–22 and 26: sea search, exploration rewards, camp box, message board, guide.
/// The world map script that opens these parts is not in the project: they open as it would.</summary>
public class WorldTests
{
    /// <summary>A new player with the guide out of the way, on the world map.</summary>
    public static void ToSea(Game game, string nickname)
    {
        game.ToMain(nickname);
        game.Data.IsNoviceGuide = true;
        Messenger.Broadcast("flagBtn");
        game.Do("click UICanvas/btn_go");
        game.Until(() => Game.InScene("GsWorldMap"));
    }

    public static GameObject Open(string name)
    {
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
            game.Until(() => game.Screen.Contains("pointinfo/Text: 坐标:50,49"));
            Assert.Contains("danger/img/Text: 1", game.Screen);
            Assert.Contains("pirateinfo/Text: 海贼:1艘", game.Screen);
            game.Do("click UICanvas/SearchPanel(Clone)/infoPanel/btn_attack");
            Assert.Contains("ShowMessage(Clone)/Text: 请先选择敌船", game.Screen);
            game.Do("click UICanvas/SearchPanel(Clone)/btn_2");
            game.Until(() => game.Screen.Contains("剩余搜索敌船次数:19"));
            Assert.Equal("穷酸", panel.money.text);
            Assert.Equal(10005, game.Data.searchinfo.uid);
            Assert.Equal(11, GameObject.Find("UIBoat").transform.childCount);

            // Reopened on the same point: the same fleet again, not counted as a search.
            game.Do("click UICanvas/SearchPanel(Clone)/btn_close");
            game.Frames(1);
            int tips = game.Screen.Split("剩余搜索").Length;
            panel = OpenSearch(game, 50, 49);
            game.Until(() => game.Data.searchinfo.data != null);
            Assert.Equal(tips, game.Screen.Split("剩余搜索").Length);
            Assert.Equal(1, game.Data.player.hzhjnum);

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
            game.Data.fDegree = 1f / 9; // the start cell is one of the nine cells of config_map
            CompletionDegree form = Open("CompletionDegree").GetComponent<CompletionDegree>();
            game.Frames(1);
            Assert.Equal("11.11%", form.count.text);
            Completioninfo first = form.Content.transform.GetChild(0).GetComponent<Completioninfo>();
            Assert.True(first.bg.activeSelf);
            Assert.False(form.Content.transform.GetChild(1).GetComponent<Completioninfo>().bg.activeSelf);

            game.Do("send UICanvas/CompletionDegree(Clone) OnClickReceive");
            game.Until(() => game.Screen.Contains("Text: 获得钻石：10"));
            Assert.Equal(510, game.Data.player.diamond);
            game.Frames(1);
            Assert.True(form.Content.transform.GetChild(0).GetComponent<Completioninfo>().already.gameObject.activeSelf);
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
            GameObject.Find("UICanvas/WorldMap/Map/box").GetComponent<CampBoxScripts>().Init(51, 49);
            game.Do("send UICanvas/WorldMap/Map/box OnClickGetGift");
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
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            Assert.Contains("Text: 留言不能为空！", game.Screen);
            game.Do("type UICanvas/MessageBoard(Clone)/input " + new string('x', 101));
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            Assert.Contains("Text: 留言太长了！最多发100字", game.Screen);
            game.Do("type UICanvas/MessageBoard(Clone)/input ahoy there");
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            game.Until(() => game.Screen.Contains("msginfo: [Poster·海军]：ahoy there"));
            game.Do("type UICanvas/MessageBoard(Clone)/input again");
            game.Do("send UICanvas/MessageBoard(Clone) OnClickSendMessage");
            Assert.Contains("Text: 说话太快了，请休息一下！", game.Screen);
        }
    }

    [Fact]
    public void NoviceGuideStepsGiveGoldASoldierButtonsAndTheFinish()
    {
        using (Game game = new Game())
        {
            game.ToMain("Novice");
            Assert.Equal(1, game.Data.nStep);
            Assert.Contains("GuidePanel(Clone)/info: 欢迎来到大航海时代！", game.Screen);
            Assert.True(GameObject.Find("UICanvas/btn_city").activeSelf);
            Assert.Null(GameObject.Find("UICanvas/btn_gangkou"));
            int soldiers = game.Data.propArmData.Count;

            // Each screen reports its steps; they are sent from the world map, where no screen of
            // the port or the city hides an object a step highlights.
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsWorldMap, true, false);
            game.Until(() => Game.InScene("GsWorldMap"));
            // A step reported before the ones ahead of it moves the guide past it.
            Singleton<GsGameNet>.Instance.GetGameData("updateguide", new Hashtable { { "id", "3" } });
            game.Until(() => game.Data.nStep == 4);
            for (int id = 1; id <= 26; id++)
            {
                if (id == 3)
                {
                    continue;
                }
                Singleton<GsGameNet>.Instance.GetGameData("updateguide", new Hashtable { { "id", id.ToString() } });
                string done = "," + id + ",";
                game.Until(() => ("," + game.Data.strGuideid).EndsWith(done));
                game.Frames(1);
                if (id == 17)
                {
                    Assert.Contains("GuidePanel(Clone)/info: 点击海域，搜索可以攻打的船队。", game.Screen);
                }
            }
            game.Frames(1);
            Assert.DoesNotContain("Exception", game.Screen);
            Assert.Contains("Text: 获得金币：1000", game.Screen);
            Assert.Contains("Text: 赠送一个盾士", game.Screen);
            Assert.Contains("Text: 完成新手引导！！", game.Screen);
            Assert.True(game.Data.IsNoviceGuide);
            Assert.Equal(25000, game.Data.player.gold);
            Assert.Equal(soldiers + 1, game.Data.propArmData.Count);
            Assert.False(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("GuidePanel"));
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, true, false);
            game.Until(() => Game.InScene("GsMain"));
            game.Frames(2);
            Assert.True(GameObject.Find("UICanvas/btn_family").activeSelf);
        }
    }
}
