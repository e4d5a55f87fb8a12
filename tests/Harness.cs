using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One fresh game world per test: the engine reset, the start's declarations, a new data folder,
/// and the server stand-in (one per run, in-process on a free loopback port).
/// </summary>
public class Game : IDisposable
{
    static GameServer.Server server;
    static int users;
    public static string Url;
    readonly StringWriter screen = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Game(string platform = null)
    {
        if (server == null)
        {
            server = new GameServer.Server(Resources.Folder);
            server.Start(0);
            Url = server.Url;
        }
        Engine.Reset();
        typeof(Messenger).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, new System.Collections.Generic.Dictionary<string, Delegate>());
        Console.SetOut(screen);
        string data = Path.Combine(Path.GetTempPath(), "navy-test-" + Guid.NewGuid().ToString("N"));
        GameStart.Setup(Url, platform, data, null);
    }

    public GsGameData Data { get { return Singleton<GsGameData>.Instance; } }

    /// <summary>What the screen printed so far (texts, tips, logs).</summary>
    public string Screen { get { return screen.ToString(); } }

    /// <summary>A nickname no other test has taken (the server refuses a name in use).</summary>
    public static string NewNickname() { return "Cap" + Guid.NewGuid().ToString("N").Substring(0, 5); }

    public static string NewUser() { return "tester" + (++users) + "_" + Guid.NewGuid().ToString("N").Substring(0, 6); }

    public void Until(Func<bool> done, float seconds = 20)
    {
        Assert.True(Engine.StepUntil(done, seconds), "timed out; screen:\n" + Tail());
    }

    public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

    public void Do(string command) { Engine.Execute(command); Engine.Step(); }

    public string Tail() { string s = Screen; return s.Length > 4000 ? s.Substring(s.Length - 4000) : s; }

    public static bool InScene(string name) { return SceneManager.GetActiveScene().name == name; }

    public T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

    /// <summary>Start-up through the logo scene to the login screen.</summary>
    public void ToLogin()
    {
        SceneManager.LoadScene(GameStart.FirstScene);
        Until(() => InScene("GsLogin"));
    }

    /// <summary>Logs a new editor player in, creates the nickname and waits for the main page.</summary>
    public string ToMain(string nickname = null)
    {
        ToLogin();
        string user = NewUser();
        Do("type UICanvas/txt_username " + user);
        Do("send UICanvas onBtnClick");
        Until(() => InScene("GsCreatePlayer"));
        Do("type UICanvas/input " + (nickname ?? NewNickname()));
        Do("click UICanvas/btn_ok");
        Until(() => InScene("GsMain"));
        Frames(2);
        return user;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
    }
}
