/*
 * Each test starts its own Game, drives it with the helpers ToLogin and ToMain and with console
 * commands given to Do ("type" fills an input field, "send" calls a method on an object, "click"
 * presses a button), waits with Until or Frames, and then checks the printed Screen lines, the
 * loaded tables in game.Data and the files in Application.persistentDataPath. Disposing each Game
 * at the end of its using block keeps one test's state out of the next. The forced-update test
 * also starts a second GameServer.Server over a copy of the resource tables.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Start-up and config update, login, create player, loading, logout.</summary>
public class AccountTests
{
    [Fact]
    public void StartUpLoadsTheElevenTablesAndShowsTheLogin()
    {
        using (Game game = new Game())
        {
            game.ToLogin();
            Assert.Contains("Main Camera/text: 11/11", game.Screen);
            Assert.Equal(55, game.Data.soldierCfg_2.Count);
            Assert.Equal(26, game.Data.guideCfgMap.Count);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "configversion.txt")));
        }
    }

    [Fact]
    public void AnOutdatedTableIsDownloadedAndSavedWithTheNewVersions()
    {
        using (Game game = new Game())
        {
            // Overwriting the local version of these two entries makes them differ, so start-up
            // treats exactly these two as outdated: strConfig lists them in this order, their .txt
            // files are saved, and flagCfg is rebuilt from the downloaded config_flag.
            game.Data.configCfgMap["config_flag"].value = "old";
            game.Data.configCfgMap["Guide"].value = "old";
            game.ToLogin();
            Assert.Equal(new[] { "config_flag", "Guide" }, game.Data.strConfig);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Guide.txt")));
            string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "config_flag.txt"));
            Assert.Contains("navyflag_1", saved);
            Assert.Contains("\"configversion\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "configversion.txt")));
            Assert.Equal(8, game.Data.flagCfg.Count);
        }
    }

    [Fact]
    public void AForcedVersionHandsTheDownloadToTheActivityOrThePage()
    {
        // Copies every resource table into a fresh temporary folder, so the second server serves
        // the same tables as the normal one except for the conf_version written below.
        string folder = Path.Combine(Path.GetTempPath(), "navy-res-" + System.Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(Resources.Folder, "*.txt"))
        {
            Directory.CreateDirectory(folder);
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }
        // isMust 1 and a newer version number mark the update as forced, so start-up should hand
        // off the download instead of going on to load tables.
        File.WriteAllText(Path.Combine(folder, "conf_version.txt"),
            "{\"data\":[{\"downurl\":\"http://download.game.example/app/app.apk\",\"updatecontent\":\"new\",\"isMust\":1,\"version\":\"2.0.0\"}]}");
        GameServer.Server forced = new GameServer.Server(folder);
        forced.Start(0);
        try
        {
            // Android asks its activity, WebGL its page; both stay on the logo.
            foreach (string platform in new[] { "Android", "WebGLPlayer" })
            {
                using (Game game = new Game(platform))
                {
                    // The game is pointed at the forced server before the first scene loads, so
                    // the version check reaches that server and not the default one.
                    game.Data.postUrl = forced.Url;
                    UnityEngine.SceneManagement.SceneManager.LoadScene(GameStart.FirstScene);
                    // Android output names the activity's download call and WebGL an ExternalCall.
                    // The 30 extra frames then show that the game stays in GsLogo and never
                    // reaches the 11/11 table count.
                    game.Until(() => game.Screen.Contains(platform == "Android" ? "currentActivity.download(" : "ExternalCall download(http://download.game.example/"));
                    game.Frames(30);
                    Assert.True(Game.InScene("GsLogo"));
                    Assert.DoesNotContain("11/11", game.Screen);
                }
            }
        }
        finally
        {
            // Stopping the server in finally stops it even when an assertion above fails.
            forced.Stop();
        }
    }

    [Fact]
    public void LoginOfANewNameGoesThroughCreatePlayerAndLoadingToTheMainPage()
    {
        // ToMain goes through login, create-player and loading; a later test uses the user name it
        // returns to log in again.
        using (Game game = new Game())
        {
            game.ToMain();
            Assert.Equal(game.Data.player.nickname, game.Find<Text>("UICanvas/_name").text);
            Assert.Equal("20000", game.Find<Text>("UICanvas/topPanel/Gold/Text").text);
            Assert.True(game.Data.IsCanLoad);
            Assert.Single(game.Data.propArmData);
            Assert.Contains(game.Data.attackTerms, t => t.armid == 10100 && t.code == 0);
        }
    }

    [Fact]
    public void AnAccountWithANicknameGoesStraightToTheMainPage()
    {
        using (Game game = new Game())
        {
            game.ToLogin();
            // The account seed1 is expected to exist already with a nickname and uid 10001, so
            // login goes straight to GsMain without GsCreatePlayer.
            game.Do("type UICanvas/txt_username seed1");
            game.Do("send UICanvas onBtnClick");
            game.Until(() => Game.InScene("GsMain"));
            Assert.DoesNotContain("GsCreatePlayer", game.Screen);
            Assert.Equal("10001", game.Data.player.uid);
        }
    }

    [Fact]
    public void WebLoginRefusesAnEmptyPasswordThenSavesTheAccount()
    {
        using (Game game = new Game("WebGLPlayer"))
        {
            game.ToLogin();
            Assert.True(GameObject.Find("UICanvas/WebGL").activeSelf);
            // NewUser gives an account name not used before, so a successful login leads to
            // GsCreatePlayer.
            string user = Game.NewUser();
            game.Do("type UICanvas/inpAccountNumber " + user);
            game.Do("send UICanvas onBtnClick");
            // The password field is still empty at this point, so the first login attempt must
            // show the refusal message.
            Assert.Contains("账号密码不能为空！", game.Screen);
            game.Do("send UICanvas OnClickRegister");
            Assert.Contains("Application.ExternalCall toreg", game.Screen);
            game.Do("type UICanvas/inpPassword secret");
            game.Do("send UICanvas onBtnClick");
            game.Until(() => Game.InScene("GsCreatePlayer"));
            // Only after the password is filled in does the login go through and write the account
            // name to Account.txt.
            Assert.Equal(user, File.ReadAllText(Path.Combine(Application.persistentDataPath, "Account.txt")).Trim());
            Assert.DoesNotContain("Exception:", game.Screen);
        }
    }

    [Fact]
    public void AndroidLoginIsAskedOfTheActivityAndCompletedByItsCallback()
    {
        using (Game game = new Game("Android"))
        {
            game.ToLogin();
            game.Do("send UICanvas onBtnClick");
            Assert.Contains("currentActivity.startLoginActivity()", game.Screen);
            game.Do("send UICanvas OnRegBtnClick");
            game.Do("send UICanvas OnBackBtnClick");
            Assert.Contains("currentActivity.startRegisterActivity()", game.Screen);
            Assert.Contains("currentActivity.startLogout()", game.Screen);
            // The callback argument is split on "|": the second field must end up as
            // secretUserName, and the third is a fresh account, so the flow continues to
            // GsCreatePlayer.
            game.Do("send UICanvas comleteLogin x|secret|" + Game.NewUser());
            game.Until(() => Game.InScene("GsCreatePlayer"));
            Assert.Equal("secret", game.Data.useraccount.secretUserName);
        }
    }

    [Fact]
    public void CreatePlayerTrimsTheNameAndRefusesShortAndLongOnes()
    {
        using (Game game = new Game())
        {
            game.ToLogin();
            game.Do("type UICanvas/txt_username " + Game.NewUser());
            game.Do("send UICanvas onBtnClick");
            game.Until(() => Game.InScene("GsCreatePlayer"));
            // The leading and trailing spaces are trimmed, so "ab" is refused as too short,
            // "Barbarossa" is refused as too long, and the scene stays GsCreatePlayer.
            game.Do("type UICanvas/input  ab ");
            game.Do("click UICanvas/btn_ok");
            Assert.Contains("名字太短", game.Screen);
            game.Do("type UICanvas/input Barbarossa");
            game.Do("click UICanvas/btn_ok");
            Assert.Contains("名字太长", game.Screen);
            Assert.True(Game.InScene("GsCreatePlayer"));
            string name = Game.NewNickname();
            // A name padded with spaces is accepted, and the stored nickname must equal it without
            // the spaces.
            game.Do("type UICanvas/input  " + name + "  ");
            game.Do("click UICanvas/btn_ok");
            game.Until(() => Game.InScene("GsMain"));
            Assert.Equal(name, game.Data.player.nickname);
        }
    }

    [Fact]
    public void LoadingHoldsAtEightyUntilTheDefendFormationHasCome()
    {
        using (Game game = new Game())
        {
            game.ToMain();
            // With IsCanLoad false, loading must stop at 0.8 (compared to 3 decimal places) and
            // still be there after 150 frames; setting it back to true lets the load finish in
            // GsMain.
            game.Data.IsCanLoad = false;
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain, false, true);
            game.Until(() => Game.InScene("GsLoading"));
            game.Frames(150);
            Assert.True(Game.InScene("GsLoading"));
            Assert.Equal(0.8f, game.Find<Slider>("UICanvas/progressBar").value, 3);
            game.Data.IsCanLoad = true;
            game.Until(() => Game.InScene("GsMain"));
        }
    }

    [Fact]
    public void ReloginAndLogoutDiscardTheSessionAndLoginWorksAgain()
    {
        using (Game game = new Game())
        {
            string user = game.ToMain();
            game.Do("click UICanvas/btn_system");
            Assert.True(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("SystemSettings"));
            game.Do("click UICanvas/SystemSettings(Clone)/btn_Relogin");
            game.Until(() => Game.InScene("GsLogin"));
            // Relogin must close every open UI form and clear propArmData; after the same user
            // logs in again, propArmData is filled again.
            Assert.Empty(Singleton<UIManager>.Instance.UIFormMap);
            Assert.Empty(game.Data.propArmData);
            game.Do("type UICanvas/txt_username " + user);
            game.Do("send UICanvas onBtnClick");
            game.Until(() => Game.InScene("GsMain"));
            Assert.Single(game.Data.propArmData);
            // The logout callback also returns to GsLogin and must leave attackTerms empty.
            game.Do("send UICanvas completeLogout x");
            game.Until(() => Game.InScene("GsLogin"));
            Assert.Empty(game.Data.attackTerms);
        }
    }
}
