/*
 * Exercises the game's support services through a running Game harness: the network layer's signed
 * posts, MD5 and gzip helpers, the file helpers under the persistent data folder, the screenshot
 * component, the title and flag rules held by Config, and the UI overlays. Each test drives the
 * game by pumping frames, by waiting on a condition with Until, and by reading game.Screen, a text
 * snapshot whose lines read as path/Component: value. Several assertions rest on exact frame
 * counts and reply strings, so changing the timing of an overlay or the text of a reply shows up
 * here first.
 */
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Server calls, files, screenshot, rules, overlays.</summary>
public class PartsTests
{
    /// <summary>
    /// A real HTTP post is captured at a local listener, its path and sign are checked, and then it
    /// gets a reply with a nonzero errorno, whose msg must come back on screen as a tip.
    /// </summary>
    [Fact]
    public void RequestsAreSignedAndErrorRepliesShowAsTips()
    {
        using (Game game = new Game())
        {
            GsGameNet net = Singleton<GsGameNet>.Instance;
            // A signed request, caught on its way: MD5 of the values in key order plus the key.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            // Binding to port 0 lets the operating system pick a free port, which is read back and
            // then released so that HttpListener can take it.
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener catcher = new HttpListener();
            // The prefix must end with a slash and must match postUrl, so that the request name
            // appended to it still falls under the listener.
            catcher.Prefixes.Add("http://127.0.0.1:" + port + "/api/app/");
            catcher.Start();
            // The wait for a request begins before the game sends one, so the post finds something
            // listening.
            var context = catcher.GetContextAsync();
            game.Data.postUrl = "http://127.0.0.1:" + port + "/api/app/";
            game.Data.player.uid = "7";
            game.Data.auth = "secret";
            // The request name is appended to postUrl, which gives the path checked below as
            // /api/app/usedmeizi.
            net.GetGameData("usedmeizi", new Hashtable { { "meiziid", "mz1005" } });
            // Until keeps pumping frames, so the game's send and the listener's receive can both
            // move forward.
            game.Until(() => context.IsCompleted);
            // The body is form-encoded, so parsing it as a query string gives the time and sign
            // fields.
            var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(context.Result.Request.InputStream).ReadToEnd());
            Assert.Equal("/api/app/usedmeizi", context.Result.Request.Url.AbsolutePath);
            // The keys in alphabetical order are auth, meiziid, time and uid, so the values join
            // as "secret", then "mz1005", then the sent time, then "7", before the constant
            // suffix.
            Assert.Equal(net.MD5("secretmz1005" + form["time"] + "7YOUR_U_KEYYOUR_API_KEY"), form["sign"]);
            // Any errorno other than zero is treated as a failure, and its msg text is what the
            // player sees.
            byte[] reply = Encoding.UTF8.GetBytes("{\"errorno\":7,\"msg\":\"还在休息中\"}");
            context.Result.Response.OutputStream.Write(reply, 0, reply.Length);
            // Closing the response sends the body and finishes the exchange that the game is
            // waiting on.
            context.Result.Response.Close();
            game.Until(() => game.Screen.Contains("UIManager/ShowMessage(Clone)/Text: 还在休息中"));
            catcher.Stop();

            // The digest comes back as 32 lowercase hex characters.
            Assert.Equal("00411460f7c92d2124a67ea0f4cb5f85", net.MD5("363"));
            MemoryStream packed = new MemoryStream();
            // Disposing the GZipStream flushes the last compressed block before ToArray reads the
            // buffer. The non-ASCII text checks that the result is decoded as UTF-8.
            using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress)) gzip.Write(Encoding.UTF8.GetBytes("航海 ahoy"));
            Assert.Equal("航海 ahoy", net.GzipOutputStream(packed.ToArray()));
        }
    }

    /// <summary>
    /// GetGameData11 posts without WWW, and its raw JSON reply ends up in the screen text, which
    /// shows that it reached the test server.
    /// </summary>
    [Fact]
    public void PostsWithoutWWWReachTheServer()
    {
        using (Game game = new Game())
        {
            game.ToMain("Parts27");
            Singleton<GsGameNet>.Instance.GetGameData11("getinfo", new Hashtable());
            Assert.Contains("{\"errorno\":0,\"data\":{\"diamond\":500,\"gold\":20000", game.Screen);
        }
    }

    /// <summary>
    /// WriteFile and ReadFile work under Application.persistentDataPath. Each write adds a trailing
    /// newline.
    /// </summary>
    [Fact]
    public void FilesAreWrittenAndReadUnderTheDataFolder()
    {
        using (Game game = new Game())
        {
            FileUtils files = Singleton<FileUtils>.Instance;
            string dir = Application.persistentDataPath;
            // With no flag, WriteFile overwrites the file; passing false appends to it. Here "one"
            // followed by an append of "two" gives "one\ntwo\n", and the later plain write of
            // "three" gives "three\n".
            files.WriteFile("log.txt", "one");
            files.WriteFile("log.txt", "two", false);
            Assert.Equal("one\ntwo\n", files.LoadFile("log.txt"));
            files.WriteFile("log.txt", "three");
            Assert.Equal("three\n", files.LoadFile("log.txt"));
            // A file that is missing reads as an empty string rather than throwing.
            Assert.Equal("", files.LoadFile("none.txt"));
            // A second CreateFile with the same name replaces the content instead of appending to
            // it.
            files.CreateFile(dir, "made.txt", "a");
            files.CreateFile(dir, "made.txt", "b");
            Assert.Equal("b\n", File.ReadAllText(Path.Combine(dir, "made.txt")));

            // A table not yet downloaded comes from Resources; a downloaded one from the data folder.
            Assert.Equal(File.ReadAllText(Path.Combine(Resources.Folder, "config_faq.txt")).TrimStart('\uFEFF'), files.ReadFile("config_faq"));
            // The table is saved with its .txt extension but is read by its bare name. From now on
            // the copy in the data folder wins over the one in Resources.
            files.WriteFile("config_faq.txt", "{\"data\":[]}");
            Assert.Equal("{\"data\":[]}\n", files.ReadFile("config_faq"));

            // Here the file loads as non-null although it is plain text; a name with no file
            // behind it gives null.
            Assert.NotNull(files.LoadLocalBundle(dir, "made.txt"));
            Assert.Null(files.LoadLocalBundle(dir, "none.bundle"));

            // A downloaded bundle replaces the file of its name; a failed download saves nothing.
            System.Func<string, string, IEnumerator> download = (url, name) => (IEnumerator)typeof(FileUtils)
                .GetMethod("LoadBundleFromWWW", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(files, new object[] { url, name });
            // A stale file is seeded first, so the download has something to replace.
            files.WriteFile("configversion", "old");
            bool done = false;
            // A single coroutine runs both downloads in turn, because Unity waits for a nested
            // IEnumerator when it is yielded.
            IEnumerator Downloads()
            {
                yield return download(Game.Url, "configversion");
                // Nothing answers on loopback port 1, so this download fails.
                yield return download("http://127.0.0.1:1", "none.bundle");
                done = true;
            }
            // Coroutines need a MonoBehaviour to run on, and FileUtils serves as that host.
            files.StartCoroutine(Downloads());
            game.Until(() => done);
            // The content served at Game.Url contains the key "configversion", which proves the
            // stale "old" text was overwritten.
            Assert.Contains("\"configversion\"", File.ReadAllText(Path.Combine(dir, "configversion")));
            Assert.False(File.Exists(Path.Combine(dir, "none.bundle")));
        }
    }

    /// <summary>
    /// The camera is assigned before startShoot, and the capture is given two frames to finish and
    /// write its file.
    /// </summary>
    [Fact]
    public void ScreenShotWritesA240By135Png()
    {
        using (Game game = new Game())
        {
            GameObject go = new GameObject("Shot");
            ScreenShot shot = go.AddComponent<ScreenShot>();
            shot.camera = go.AddComponent<Camera>();
            shot.startShoot("boat.png");
            game.Frames(2);
            byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "boat.png"));
            // These are the fixed 8-byte PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, png[..8]);
            // In a PNG, bytes 16 to 23 are the big-endian width and height inside IHDR, so this
            // checks a 240 by 135 image.
            Assert.Equal(new byte[] { 0, 0, 0, 240, 0, 0, 0, 135 }, png[16..24]);
        }
    }

    /// <summary>
    /// Loading the first scene is what brings up the persistent GsCommon object that carries
    /// Config.
    /// </summary>
    [Fact]
    public void TitlesFollowTheIntegralBandsAndFlagsGiveHp()
    {
        using (Game game = new Game())
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(GameStart.FirstScene);
            // The Config singleton is the component that lives on GsCommon, and no separate
            // instance is created.
            Assert.Same(GameObject.Find("GsCommon").GetComponent<Config>(), Config.Instance);
            game.Until(() => Game.InScene("GsLogin"));
            Config config = Config.Instance;
            // Integral at zero or above maps to the navy titles, and negative integral maps to the
            // pirate titles.
            Assert.Equal("见习水兵", config.getTitleByIntegral(0));
            Assert.Equal("海军上士", config.getTitleByIntegral(100));
            Assert.Equal("海军元帅", config.getTitleByIntegral(2000));
            // Each title lookup also stores the data of its band in game.Data. This value
            // therefore comes from the 2000 lookup, and IntegId below comes from the -100 lookup.
            Assert.Equal(0.2f, game.Data.IntegAddattack);
            Assert.Equal("小海贼", config.getTitleByIntegral(-1));
            Assert.Equal("海贼头目", config.getTitleByIntegral(-100));
            Assert.Equal(6, game.Data.IntegId);

            // The flag's HP is taken from the player's face. A pirateflag_3 face gives 50.
            game.Data.player.face = "pirateflag_3";
            config.GetFlagHp();
            Assert.Equal(50, game.Data.FlagHp);

            // An int and a string are set under the same key and each reads back as it was set. An
            // unset key reads as 0 and as "".
            sGameProperty property = new sGameProperty();
            property.SetIntValue("integral", 120);
            property.SetStringValue("integral", "120");
            Assert.Equal(120, property.GetIntValue("integral"));
            Assert.Equal("120", property.GetStringValue("integral"));
            Assert.Equal(0, property.GetIntValue("uid"));
            Assert.Equal("", property.GetStringValue("uid"));
        }
    }

    [Fact]
    public void OverlaysWaitConfirmAndTip()
    {
        using (Game game = new Game())
        {
            UIManager ui = Singleton<UIManager>.Instance;
            // During the first 350 frames, clicking close on the loading overlay leaves it in
            // place.
            ui.StartWaiting();
            game.Frames(350);
            game.Do("click UIManager/Loading(Clone)/btn_Close");
            Assert.NotNull(ui.transform.Find("Loading(Clone)"));
            // The close button only takes effect once the disconnect tip has appeared.
            game.Until(() => game.Screen.Contains("ShowMessage(Clone)/Text: 网络断开链接，点击屏幕继续操作!"));
            game.Do("click UIManager/Loading(Clone)/btn_Close");
            Assert.Null(ui.transform.Find("Loading(Clone)"));

            // During the novice guide only OK leaves the box; afterwards cancel closes it too.
            int oks = 0;
            // The callback counts OK presses, so the test can tell OK apart from cancel.
            ui.ShowMessageBox("开战？", go => oks++);
            game.Frames(1);
            Transform box = GameObject.Find("UICanvas/MessageBox(Clone)").transform;
            // With IsNoviceGuide false, both cancel and close are hidden, which leaves OK as the
            // only way out.
            Assert.False(box.Find("btn_cancel").gameObject.activeSelf || box.Find("btn_close").gameObject.activeSelf);
            game.Do("click UICanvas/MessageBox(Clone)/btn_ok");
            Assert.Equal(1, oks);
            // This is the same flag that the port tests set to clear the guide out of the way;
            // with it set, cancel becomes active.
            game.Data.IsNoviceGuide = true;
            ui.ShowMessageBox("开战？", go => oks++);
            game.Frames(1);
            game.Do("click UICanvas/MessageBox(Clone)/btn_cancel");
            game.Frames(1);
            Assert.Equal(1, oks);
            // Cancel destroys the box without calling back, which leaves UICanvas with no
            // children.
            Assert.Equal(0, GameObject.Find("UICanvas").transform.childCount);

            // The second argument delays the tip. At the 45 frames a second that UnitTests.Wait
            // assumes, 1 second falls between frame 30 and frame 50.
            ui.ShowMessage("稍后", 1);
            game.Frames(30);
            Assert.DoesNotContain("Text: 稍后", game.Screen);
            game.Frames(20);
            Assert.Contains("ShowMessage(Clone)/Text: 稍后", game.Screen);
            // After 150 frames in all, the tip has destroyed itself.
            game.Frames(100);
            Assert.Null(ui.transform.Find("ShowMessage(Clone)"));

            // MyUICamera forces a 16:9 aspect on the Camera that sits beside it.
            GameObject camera = new GameObject("UICamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<MyUICamera>();
            game.Frames(1);
            Assert.Equal(16f / 9f, camera.GetComponent<Camera>().aspect);
        }
    }
}
