using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: settings from the arguments, then the first scene and the player loop with its
/// console on standard input.
///   --server URL      the game server's API root (GsGameData.postUrl)
///   --platform NAME   WindowsEditor (default), Android or WebGLPlayer
///   --data DIR        persistentDataPath
///   --resources DIR   the Resources folder (default src/Assets/Resources)
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string server = null, platform = null, data = null, resources = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--server": server = args[i + 1]; break;
                case "--platform": platform = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--resources": resources = args[i + 1]; break;
                default:
                    Console.Error.WriteLine("unknown argument " + args[i]);
                    return 2;
            }
        }
        GameStart.Setup(server, platform, data, resources);
        SceneManager.LoadScene(GameStart.FirstScene);
        Engine.Run(Console.In);
        return 0;
    }
}
