using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1–4 and 14: start-up, login, create player, loading, logout.</summary>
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
    public void LoginOfANewNameGoesThroughCreatePlayerAndLoadingToTheMainPage()
    {
        using (Game game = new Game())
        {
            game.ToMain("Nemo");
            Assert.Equal("Nemo", game.Find<Text>("UICanvas/_name").text);
            Assert.Equal("20000", game.Find<Text>("UICanvas/topPanel/Gold/Text").text);
            Assert.True(game.Data.IsCanLoad);
            Assert.NotEmpty(game.Data.attackTerms);
        }
    }
}
