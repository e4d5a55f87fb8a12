// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and UnityEngine.AsyncOperation: a
// scene is what the start declared for its name (SceneManager.Declare); loading destroys every root
// not kept by DontDestroyOnLoad and builds the new one (its objects are placeholders, their scripts
// wake once it is built). LoadSceneAsync's progress stops at 0.9 while allowSceneActivation is false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool allow = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get => allow; set => allow = value; }
        internal string scene;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> declared = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
        static string active = "";
        static string pending;

        /// <summary>What a scene holds: build runs when the scene loads. Objects made in it are
        /// placeholders, components added in it are the stand-in's (their null serialized fields
        /// filled), and every lifecycle call waits until build returns.</summary>
        public static void Declare(string sceneName, Action build) => declared[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Loads at the end of the current (or, from a console command, the next) frame; at
        /// once when called from outside the player loop (the start, a test).</summary>
        public static void LoadScene(string sceneName)
        {
            if (!declared.ContainsKey(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been declared by the start."); return; }
            if (Engine.inFrame || Engine.inCommand) pending = sceneName; else LoadNow(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            if (!declared.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been declared by the start.");
                op.isDone = true; op.progress = 1;
                return op;
            }
            loading.Add(op);
            return op;
        }

        /// <summary>Each frame an async load gets 0.3 further, up to 0.9; then it activates once allowed.</summary>
        internal static void Tick()
        {
            foreach (AsyncOperation op in loading.ToArray())
            {
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation) pending ??= op.scene;
            }
        }

        internal static void EndOfFrame()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            LoadNow(name);
            foreach (AsyncOperation op in loading.Where(o => o.scene == name && o.allowSceneActivation).ToArray())
            {
                op.progress = 1; op.isDone = true; loading.Remove(op);
            }
        }

        static void LoadNow(string name)
        {
            foreach (GameObject root in Engine.Roots().ToArray())
                if (!root.keepOnLoad) Engine.DestroyNow(root);
            active = name;
            Engine.BeginBuild();
            try { declared[name](); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { Engine.EndBuild(); }
        }

        internal static void ResetAll() { declared.Clear(); loading.Clear(); active = ""; pending = null; }
    }
}
