/*
 * Tests the main page and each panel it opens through the in-process game, with a fresh player per
 * test from the Main helper and the novice guide closed unless a test needs it. Each test clicks
 * by scene path, then checks the player data, the printed screen and panel positions. Success
 * flows come first, then refusals for missing gold, diamonds, room or choice. A new player starts
 * with 20000 gold and 500 diamonds, the base of the worked totals below.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main page and what it opens (log, recharge, flags, exchange, settings,
/// titles, ranking, city).</summary>
public class MainPageTests
{
    /// <summary>A new player on the main page; with noGuide the novice guide is out of the way.</summary>
    static string Main(Game game, string prefix, bool noGuide = true)
    {
        // A prefix plus four hex characters keeps nicknames distinct across tests, since the
        // create-player screen needs a name not yet in use.
        string nick = "mp" + prefix + System.Guid.NewGuid().ToString("N").Substring(0, 4);
        game.ToMain(nick);
        if (noGuide) NoGuide(game);
        return nick;
    }

    /// <summary>
    /// Marks the guide done, closes its panel and sends ShowBtn so the page's buttons are active
    /// for the clicks that follow.
    /// </summary>
    static void NoGuide(Game game)
    {
        game.Data.IsNoviceGuide = true;
        Singleton<UIManager>.Instance.CloseForm("GuidePanel");
        game.Do("send UICanvas ShowBtn");
    }

    static GsMainPage Page(Game game) { return game.Find<GsMainPage>("UICanvas"); }
    static string Text(Game game, string path) { return game.Find<Text>(path).text; }
    static void Tip(Game game, string msg) { Assert.Contains("ShowMessage(Clone)/Text: " + msg, game.Screen); }
    static void Ok(Game game) { game.Do("click UICanvas/MessageBox(Clone)/btn_ok"); }
    static AudioSource Music() { return GameObject.Find("Main Camera").GetComponent<AudioSource>(); }
    /// <summary>
    /// The colour of the player's own title rows, compared exactly.
    /// </summary>
    static readonly Color Red = new Color(167 / 255f, 0f, 0f);

    [Fact]
    public void MainPageShowsThePlayerTheDockedBoatAndTheButtonsOfTheGuideStep()
    {
        using (Game game = new Game())
        {
            // noGuide false keeps the guide on, so only the first ListButton is active until the
            // flag and broadcast below.
            string nick = Main(game, "5", false);
            GsMainPage page = Page(game);
            Assert.Equal(new[] { nick, "见习水兵", "20000", "500" }, new[] { page._name, page._title, page._gold, page._diamond }.Select(t => t.text));
            Assert.Equal(game.Data.attackTerms.Count, page.Boat.childCount);
            Assert.Equal(new Color(255, 255, 255), page.Boat.Find("10100_1_0/flag").GetComponent<SpriteRenderer>().color);
            Assert.Equal(new[] { true, false, false, false, false, false }, page.ListButton.Select(b => b.activeSelf));
            Assert.True(Music().isPlaying && Music().loop);
            game.Data.IsNoviceGuide = true;
            Messenger.Broadcast("flagBtn");
            Assert.All(page.ListButton, b => Assert.True(b.activeSelf));
        }
    }

    [Fact]
    public void AttackLogSlidesInWithTheLogsAndTheMaskSlidesItAway()
    {
        using (Game game = new Game())
        {
            game.ToLogin();
            game.Do("type UICanvas/txt_username seed5"); // a seeded captain with a log line
            game.Do("send UICanvas onBtnClick");
            // The seeded login already has a nickname, so it goes straight to GsMain with no
            // create-player screen.
            game.Until(() => Game.InScene("GsMain"));
            game.Frames(2);
            NoGuide(game);
            GsMainPage page = Page(game);
            game.Do("click UICanvas/btn_log");
            // The wait covers both the log text and the slide: the panel is in once its x reaches
            // 648, and the mask click moves it back to 1272.
            game.Until(() => page._log.text.Contains("港口平安无事。\n\n") && page.logPanel.localPosition.x == 648f);
            Assert.True(page.midPanel.gameObject.activeSelf);
            game.Do("click UICanvas/midMask");
            game.Until(() => !page.midPanel.gameObject.activeSelf);
            Assert.Equal(1272f, page.logPanel.localPosition.x);
        }
    }

    [Fact]
    public void RechargeListsThePacksLeavesThePaymentUnpaidAndTheCallbackRefreshesDiamonds()
    {
        using (Game game = new Game())
        {
            Main(game, "7");
            GsMainPage page = Page(game);
            game.Do("click UICanvas/btn_adddiamond");
            // The pack list is open once its scroll panel reaches x 700.
            game.Until(() => page.scrollPanel.localPosition.x == 700f);
            Assert.Equal(game.Data.rechargeCfg.Count, page.RechargePanel.GetComponent<RechargePanel>().UIgrid.transform.childCount);
            Assert.Contains("rechargeinfo(Clone)/RMB: ￥30\nUICanvas/RechargePanel/UIgrid/rechargeinfo(Clone)/Diamonds: 300", game.Screen);
            game.Do("click UICanvas/RechargePanel/UIgrid/rechargeinfo(Clone)/btn_Buy");
            // The first pack prints a payment call with price 6 and the account name; nothing is
            // credited, as the unchanged 500 after 20 frames shows.
            Assert.Contains("startPayActivity(BDJT, 6, s1, " + game.Data.useraccount.userName + ", 钻石, 1)", game.Screen);
            game.Frames(20);
            Assert.Equal(500, game.Data.player.diamond);
            game.Data.player.diamond = 0; // what the page held before the payment came
            // The payment callback refetches diamonds from the server, which still holds 500, so
            // the value goes from 0 back to 500.
            game.Do("send UICanvas comleteRecharge ok");
            game.Until(() => game.Data.player.diamond == 500);
            game.Do("click UICanvas/RechargePanel/scrollPanel/btn_close");
            game.Until(() => !page.RechargePanel.gameObject.activeSelf);
            Assert.Equal(1272f, page.scrollPanel.localPosition.x);
        }
    }

    const string Flags = "UICanvas/SelectFlagPanel(Clone)/";

    [Fact]
    public void FlagShopListsAFlagTypeAndBuysAFlagForTheFaceAndTheDockedBoat()
    {
        using (Game game = new Game())
        {
            Main(game, "8");
            game.Data.attackTerms.Find(t => t.armid == 10100).level = 2; // a flag arm of another level is docked too
            // Reloading GsMain redraws the docked boats, so the flag arm now appears as 10100_2_0.
            SceneManager.LoadScene("GsMain");
            game.Until(() => Game.InScene("GsMain"));
            game.Frames(2);
            game.Do("click UICanvas/btn_change");
            game.Do("click " + Flags + "toggle_3");
            game.Frames(1);
            // toggle_3 fills _content with only the flags of that type.
            Assert.Equal(new[] { "flag_7_3", "flag_8_3" }, game.Find<FlagPanelScript>(Flags.TrimEnd('/'))._content.Cast<Transform>().Select(t => t.name));
            game.Do("click " + Flags + "toggle_1");
            game.Do("click " + Flags + "_content/flag_4_1");
            Assert.Equal("50", Text(game, Flags + "flagprice"));
            game.Do("click " + Flags + "btn_save");
            Assert.Contains("是否消耗50钻石进行更换? \n\n效果:战船木板生命 +20", game.Screen);
            Ok(game);
            // The face switching to pirateflag_2 marks the server reply; diamonds drop by the
            // price, 500 - 50 = 450, and the flag's effect lands in FlagHp as 20.
            game.Until(() => game.Data.player.face == "pirateflag_2");
            Tip(game, "更换成功");
            Assert.Equal("450", Page(game)._diamond.text);
            Assert.Equal(20, game.Data.FlagHp);
            Assert.Same(Singleton<GsResourceManager>.Instance.IconFlags["pirateflag_2"], Page(game)._headimg.sprite);
            // The docked boat's flag is black after the change; the first test sees it white
            // before any change.
            Assert.Equal(new Color(0, 0, 0), Page(game).Boat.Find("10100_2_0/flag").GetComponent<SpriteRenderer>().color);
        }
    }

    [Fact]
    public void FlagShopRefusesNoChoiceTheWornFlagAndTooFewDiamonds()
    {
        using (Game game = new Game())
        {
            Main(game, "fr");
            game.Do("click UICanvas/btn_change");
            // Saving with nothing chosen, then with the worn navyflag_1, is refused before any
            // confirmation.
            game.Do("click " + Flags + "btn_save");
            Tip(game, "先选中所要购买的旗帜");
            game.Do("click " + Flags + "_content/flag_1_1");
            game.Do("click " + Flags + "btn_save");
            Tip(game, "无法更换相同的旗帜");
            // 49 diamonds is one short of the 50 price; the refusal follows the confirmation, and
            // 20 frames later nothing is spent and the face is unchanged.
            game.Data.player.diamond = 49;
            game.Do("click " + Flags + "_content/flag_3_1");
            game.Do("click " + Flags + "btn_save");
            Ok(game);
            Tip(game, "钻石不足");
            game.Frames(20);
            Assert.Equal(49, game.Data.player.diamond);
            Assert.Equal("navyflag_1", game.Data.player.face);
        }
    }

    [Fact]
    public void ExchangeTrades100DiamondsFor100000GoldAndRefusesUnder100()
    {
        using (Game game = new Game())
        {
            Main(game, "9");
            game.Do("click UICanvas/btn_addgold");
            // teCount is the number of exchanges left: 5, then 4 after one.
            Assert.Equal("5", Text(game, "UICanvas/ExchangeMoney(Clone)/teCount"));
            game.Do("click UICanvas/ExchangeMoney(Clone)/btn_exchange");
            // 20000 + 100000 = 120000 gold, and 500 - 100 = 400 diamonds.
            game.Until(() => game.Data.player.gold == 120000);
            Assert.Equal("4", Text(game, "UICanvas/ExchangeMoney(Clone)/teCount"));
            Assert.Equal(new[] { "120000", "400" }, new[] { Page(game)._gold.text, Page(game)._diamond.text });
            Tip(game, "获得金币：100000");
            // 99 diamonds is under the 100 one exchange takes; gold stays at 120000.
            game.Data.player.diamond = 99;
            game.Do("click UICanvas/ExchangeMoney(Clone)/btn_exchange");
            Tip(game, "钻石不足！");
            game.Frames(20);
            Assert.Equal(120000, game.Data.player.gold);
        }
    }

    [Fact]
    public void SettingsSwitchMusicAndSoundAndRedeemTheCodeOnce()
    {
        using (Game game = new Game())
        {
            Main(game, "10");
            game.Do("click UICanvas/btn_city"); // the ship list is drawn before the redeem
            game.Do("click " + City + "btn_buyboat");
            game.Until(() => game.Screen.Contains(City + "boatPanel/listPanel/listPanel_child1/name: "));
            game.Do("click " + City + "btn_close");
            game.Do("click UICanvas/btn_system");
            const string form = "UICanvas/SystemSettings(Clone)/";
            SystemSettings settings = game.Find<SystemSettings>(form.TrimEnd('/'));
            // One click turns music off and checks the data switch, the camera's AudioSource and
            // both markers together; a second click turns it back on.
            game.Do("click " + form + "tog_Music");
            Assert.False(game.Data.bgmSwitch || Music().isPlaying || settings.musicOpen.activeSelf || !settings.musicClose.activeSelf);
            game.Do("click " + form + "tog_Music");
            Assert.True(game.Data.bgmSwitch && Music().isPlaying && settings.musicOpen.activeSelf);
            game.Do("click " + form + "tog_Sound");
            Assert.False(game.Data.effetMusicSwitch || settings.SoundOpen.activeSelf);
            // An empty code is refused first; a valid one gives a ship, two soldiers, 50000 gold
            // and 200 diamonds in one reply.
            game.Do("click " + form + "btn_receive");
            Tip(game, "兑换码不能为空！！");
            game.Do("type " + form + "input NAVY2026");
            game.Do("click " + form + "btn_receive");
            game.Until(() => game.Screen.Contains("获得一艘船！"));
            Tip(game, "获得2小兵");
            Tip(game, "获得金币：50000");
            Tip(game, "获得钻石：200");
            // Arms go from 1 to 3 with the two soldiers, and boats reach 2 with the ship.
            Assert.Equal(new[] { 3, 2 }, new[] { game.Data.propArmData.Count, game.Data.propBoatData.Count });
            // A second use of the same code is refused and adds no arms.
            game.Do("click " + form + "btn_receive");
            game.Until(() => game.Screen.Contains("兑换码已使用"));
            Assert.Equal(3, game.Data.propArmData.Count);
            // The redeemed ship is no longer for sale.
            game.Do("click " + form + "btn_SettingClose");
            // Only text printed after this point is searched, so the list print from before the
            // redeem cannot end the wait.
            int seen = game.Screen.Length;
            game.Do("click UICanvas/btn_city");
            game.Do("click " + City + "btn_buyboat");
            game.Until(() => game.Screen.Substring(seen).Contains("boatPanel/listPanel/listPanel_child0/name: "));
            game.Frames(5);
            Transform boats = game.Find<CityPanelScript>(City.TrimEnd('/')).boatPanel.Find("listPanel");
            // Child 2 of each active entry carries its btn_ name; the single btn_200_1_3 left
            // shows the redeemed ship is gone.
            Assert.Equal(new[] { "btn_200_1_3" }, boats.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetChild(2).name));
        }
    }

    /// <summary>
    /// Opens the title panel and returns its rows in grid order.
    /// </summary>
    static TitleInfo[] OpenTitles(Game game)
    {
        game.Do("click UICanvas/btn_title");
        return game.Find<TitlePanel>("UICanvas/TitlePanel(Clone)").UIgrid.GetComponentsInChildren<TitleInfo>();
    }

    [Fact]
    public void TitlesListTheNavyOrPirateBandsWithThePlayersTitleInRed()
    {
        using (Game game = new Game())
        {
            Main(game, "11");
            game.Do("click UICanvas/btn_ranking"); // other players' titles leave the player's own
            game.Do("click UICanvas/RankingEditionPanel(Clone)/btnPirates");
            game.Until(() => game.Screen.Contains("独眼杰克"));
            game.Do("click UICanvas/RankingEditionPanel(Clone)/btn_close");
            TitleInfo[] rows = OpenTitles(game);
            // At 0 integral the player is in the navy band with a 0% attack bonus, and the first
            // navy title is red.
            Assert.Equal(new[] { "海军·正义榜", "0%" }, new[] { "tTitle", "AddAttack" }.Select(t => Text(game, "UICanvas/TitlePanel(Clone)/" + t)));
            Assert.Equal(new[] { "见习水兵", "海军上士", "海军上校", "海军元帅" }, rows.Select(r => r.title.text));
            Assert.Equal(Red, rows[0].title.color);
            Assert.NotEqual(Red, rows[1].title.color);
            game.Data.player.integral = -150; // back from a battle that made the player a pirate
            // Reloading GsMain makes the page read the new integral; -150 falls in the pirate band
            // on the second row, with a 5% bonus.
            SceneManager.LoadScene("GsMain");
            game.Until(() => Game.InScene("GsMain"));
            game.Frames(2);
            Assert.Equal("海贼头目", Page(game)._title.text);
            rows = OpenTitles(game);
            Assert.Equal(new[] { "海贼·邪恶榜", "-150", "5%" }, new[] { "tTitle", "integral", "AddAttack" }.Select(t => Text(game, "UICanvas/TitlePanel(Clone)/" + t)));
            Assert.Equal(new[] { "小海贼", "海贼头目", "海贼船长", "海贼王" }, rows.Select(r => r.title.text));
            Assert.Equal(Red, rows[1].number.color);
        }
    }

    [Fact]
    public void RankingShowsTheNavyAndPirateListsWithRankFontsTitlesAndTheOwnRowInRed()
    {
        using (Game game = new Game())
        {
            string nick = Main(game, "12");
            game.Do("click UICanvas/btn_ranking");
            // The row search starts at the panel's parent, so it also finds rows that sit beside
            // the panel rather than under it.
            Transform list = game.Find<RankingEditionPanel>("UICanvas/RankingEditionPanel(Clone)").parent;
            System.Func<RankingEditioninfo[]> rows = () => list.GetComponentsInChildren<RankingEditioninfo>();
            // The list comes from a server reply, so the wait is for the player's own row.
            game.Until(() => rows().Any(r => r.teName.text == nick));
            RankingEditioninfo first = rows()[0], own = rows().Single(r => r.teName.text == nick);
            Assert.Equal(new[] { "海军上将", "海军上士 120" }, new[] { first.teName.text, first.teIntegral.text });
            // The top row uses the num2 font and the yellow marker; the player's own row uses the
            // red one.
            Assert.Same(first.num2, first.teRanking.font);
            Assert.True(first.goYellow.activeSelf && !first.goRed.activeSelf);
            Assert.Equal("见习水兵 0", own.teIntegral.text);
            Assert.True(own.goRed.activeSelf && !own.goYellow.activeSelf);
            game.Do("click UICanvas/RankingEditionPanel(Clone)/btnPirates");
            game.Until(() => rows().Any(r => r.teName.text == "独眼杰克"));
            Assert.Equal("海贼头目 -300", rows()[0].teIntegral.text);
            // The pirate list holds no row for the navy player, and no row is marked red.
            Assert.DoesNotContain(rows(), r => r.teName.text == nick || r.goRed.activeSelf);
        }
    }

    /// <summary>
    /// Arms is the soldier list path under the city panel.
    /// </summary>
    const string City = "UICanvas/CityPanel(Clone)/", Arms = City + "armPanel/listPanel/";

    [Fact]
    public void CityListsSoldiersBuysOneRefreshesShowsADescriptionAndBuysAShip()
    {
        using (Game game = new Game())
        {
            Main(game, "13");
            game.Do("click UICanvas/btn_city");
            // The list fills one slot a frame: the two tapped below are in first.
            game.Until(() => game.Screen.Contains("listPanel/arm_1301/name: 法师") && game.Screen.Contains("listPanel/arm_1101/name: 火枪手"));
            Assert.Equal("50", Text(game, Arms + "arm_1301/price/Text"));
            // Button names read price, currency and id: 1 means diamonds here and 0 means gold, as
            // the refusals in the last test show.
            game.Do("click " + Arms + "arm_1301/btn_50_1_1301");
            Assert.Contains("是否消耗50钻石进行购买?", game.Screen);
            Ok(game);
            // The purchase lands as a second entry in propArmData with armid 10003, and diamonds
            // drop to 500 - 50 = 450.
            game.Until(() => game.Data.propArmData.Count == 2);
            Tip(game, "购买成功");
            Assert.Equal(10003, game.Data.propArmData.Values.Last().armid);
            Assert.Equal("450", Page(game)._diamond.text);
            Transform list = GameObject.Find(City + "armPanel/listPanel").transform;
            // The bought slot is hidden from the list.
            Assert.False(list.Find("arm_1301").gameObject.activeSelf);
            game.Do("click " + Arms + "arm_1101");
            Assert.Equal(game.Data.soldierCfg_2[1101].desc, Text(game, City + "ArmText"));
            // The description panel is closed by sending OnClickArmClose to the city panel.
            game.Do("send " + City.TrimEnd('/') + " OnClickArmClose");
            Assert.False(game.Find<CityPanelScript>(City.TrimEnd('/')).ArmInfo.activeSelf);
            game.Do("click " + City + "armPanel/btn_flush");
            Ok(game);
            // A confirmed refresh costs 20 diamonds, 450 - 20 = 430, and redraws five active
            // slots.
            game.Until(() => game.Data.player.diamond == 430 && list.Cast<Transform>().Count(t => t.gameObject.activeSelf) == 5);
            game.Do("click " + City + "btn_buyboat");
            game.Until(() => game.Screen.Contains("boatPanel/listPanel/listPanel_child1/name"));
            // btn_5000_0_2 is ship 2 at 5000 gold, so 20000 - 5000 = 15000.
            game.Do("click btn_5000_0_2");
            Ok(game);
            game.Until(() => game.Data.propBoatData.Contains(2));
            Assert.Equal("15000", Page(game)._gold.text);
        }
    }

    [Fact]
    public void CityTabsKeepTheirOwnListsWhenSwitchedBeforeTheReply()
    {
        using (Game game = new Game())
        {
            Main(game, "ct");
            game.Do("click UICanvas/btn_city");
            game.Do("click " + City + "btn_buyboat");
            CityPanelScript city = game.Find<CityPanelScript>(City.TrimEnd('/'));
            Transform arms = city.armPanel.Find("listPanel");
            // Switching to the ship tab right after opening leaves the soldier reply in flight,
            // yet the arms list still fills to five arm_ entries.
            game.Until(() => arms.Cast<Transform>().Count(t => t.name.StartsWith("arm_") && t.gameObject.activeSelf) == 5);
            game.Frames(10);
            // Ten frames later the ship list has printed and holds no soldier entries.
            Assert.Contains(City + "boatPanel/listPanel/listPanel_child0/name: ", game.Screen);
            Assert.DoesNotContain(city.boatPanel.Find("listPanel").Cast<Transform>(), t => t.name.StartsWith("arm_"));
        }
    }

    [Fact]
    public void CityRefusesTooLittleGoldOrDiamondsAFullWarehouseAndAnUnpaidRefresh()
    {
        using (Game game = new Game())
        {
            Main(game, "cr");
            game.Do("click UICanvas/btn_city");
            game.Until(() => game.Screen.Contains("listPanel/arm_1501/name") && game.Screen.Contains("listPanel/arm_1101/name"));
            // Each balance is set one below its price: 599 gold for 600, 39 diamonds for 40, and
            // 19 for the 20-diamond refresh.
            game.Data.player.gold = 599;
            game.Do("click " + Arms + "arm_1201/btn_600_0_1201");
            Tip(game, "金币不足");
            game.Data.player.diamond = 39;
            game.Do("click " + Arms + "arm_1501/btn_40_1_1501");
            Tip(game, "钻石不足");
            game.Data.player.diamond = 19;
            game.Do("click " + City + "armPanel/btn_flush");
            // Three pieces mean the diamond refusal printed twice, once for the soldier and once
            // for the refresh.
            Assert.Equal(3, game.Screen.Split("Text: 钻石不足").Length);
            game.Data.player.Warehouse = 1; // as many places as soldiers
            game.Do("click " + Arms + "arm_1101/btn_500_0_1101");
            Tip(game, "兵营仓库已达上限，请升级仓库后购买");
            // The full warehouse is refused before any confirmation box opens, and the single
            // starting soldier is all that is held.
            Assert.DoesNotContain(GameObject.Find("UICanvas").transform.Cast<Transform>(), t => t.name == "MessageBox(Clone)");
            Assert.Single(game.Data.propArmData);
        }
    }
}
