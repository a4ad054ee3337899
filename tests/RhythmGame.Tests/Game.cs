using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RhythmGame.Tests
{
    /// <summary>
    /// The shared set-up of the tests: the game started as its start program does (the three scenes
    /// registered, the level server stand-in serving the shipped levels), on a data folder of its own,
    /// driven by the host's commands.
    /// </summary>
    public static class Game
    {
        public const string ServerAddress = "http://127.0.0.1:18765";
        static LevelServer levels;
        static string returningPlayer;
        static System.Collections.Generic.Dictionary<FieldInfo, object> firstValues;
        public static StringWriter Output;

        public static void ServerUp(bool up)
        {
            if (up && levels == null) levels = LevelServer.Start(Path.Combine(AppContext.BaseDirectory, "levels"), ServerAddress);
            if (!up && levels != null) { levels.Stop(); levels = null; }
        }

        /// <summary>A first launch on an empty data folder: the first scene runs and opens the tutorial.</summary>
        public static void FirstLaunch() => Launch(Directory.CreateTempSubdirectory("game").FullName);

        /// <summary>
        /// A later launch of a player who left the tutorial by pause and home (as a player does), so the
        /// menu opens; the folder is made once and copied for each test.
        /// </summary>
        public static void ReturningLaunch()
        {
            if (returningPlayer == null)
            {
                FirstLaunch();
                Do("wait 1", "click pauseButton onPauseClick", "click homeButton onHomeClick", "wait 1");
                Assert.Equal("menu", Scene);
                returningPlayer = Engine.DataPath;
                Engine.Reset();
            }
            string dir = Directory.CreateTempSubdirectory("game").FullName;
            foreach (string file in Directory.GetFiles(returningPlayer, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(dir, Path.GetRelativePath(returningPlayer, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Launch(dir);
        }

        /// <summary>Launches again on the same data folder (the game quit and started anew).</summary>
        public static void Relaunch() => Launch(Engine.DataPath);

        /// <summary>
        /// A launch is a new process: the game's static fields go back to the values they had at the
        /// first launch (read once, before any scene ran).
        /// </summary>
        static void ResetStatics()
        {
            if (firstValues == null)
            {
                firstValues = typeof(CameraScript).Assembly.GetTypes()
                    .Where(t => t.Namespace == null && !t.IsGenericTypeDefinition)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(f => !f.IsLiteral)
                    .ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (var first in firstValues)
            {
                // A read-only collection (such as the event listeners) is emptied instead.
                if (!first.Key.IsInitOnly) first.Key.SetValue(null, first.Value);
                else if (first.Value is System.Collections.IDictionary dictionary) dictionary.Clear();
            }
        }

        static void Launch(string dataDir)
        {
            ResetStatics();
            GameStart.Scenes.Register();
            ServerUp(true);
            Engine.ServerAddress = ServerAddress;
            Engine.DataPath = dataDir;
            Output = new StringWriter();
            Engine.Out = Output;
            Engine.Reset();
            Engine.LoadFirst("first");
            Do("wait 1");
        }

        /// <summary>Runs host commands; gives what they printed.</summary>
        public static string Do(params string[] commands)
        {
            string printed = string.Concat(commands.Select(Engine.Execute));
            Assert.Empty(Engine.Exceptions);
            return printed;
        }

        public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public static GameObject Obj(string name) => GameObject.Find(name);

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        public static string Text(string name) => Obj(name).GetComponent<UnityEngine.UI.Text>().text;

        public static bool Shown(string name) => Obj(name) != null;
    }
}
