// Console start of the stand-in game server (see Server.cs): GameServer [port] [resourcesFolder].
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [port] [resourcesFolder]");
                return 2;
            }
            string res = args.Length > 1 ? args[1] : FindResources();
            if (res == null || !Directory.Exists(res))
            {
                Console.Error.WriteLine("resources folder not found (give it as the second argument): " + res);
                return 2;
            }
            var server = new Server(res);
            server.Start(port);
            Console.WriteLine("GameServer on " + server.Url + " (tables from " + Path.GetFullPath(res) + ")");
            // Runs until killed, or until standard input closes. Input that is /dev/null (a
            // background job) would close at once, so then it only waits to be killed.
            if (StdinIsDevNull()) Thread.Sleep(Timeout.Infinite);
            while (Console.In.ReadLine() != null) { }
            server.Stop();
            return 0;
        }

        /// <summary>src/Assets/Resources, looked for from the current directory upwards.</summary>
        static string FindResources()
        {
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "src", "Assets", "Resources");
                if (Directory.Exists(path)) return path;
            }
            return null;
        }

        static bool StdinIsDevNull()
        {
            try
            {
                var link = new FileInfo("/proc/self/fd/0").LinkTarget;
                return link == "/dev/null";
            }
            catch (Exception) { return false; }
        }
    }
}
