using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    // Starts the game as the Unity player does: in its own folder, in the first scene, then runs frames.
    // Prints each scene the game moves to and each exception or error the game logs.
    //   dotnet run --project example [-- --seconds N] [--data DIR] [--scene NAME] [--press STEPS] [--play] [--cheats] [--collector] [--verbose]
    // --play: the host plays as a player would where a scene knows how (see Scenes.AutoPlay).
    // --cheats: the game is a build with cheats, --collector the collector's edition (GameController's build type). --seconds counts the frames' time, paused or not.
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = 120f;
            string data = null, scene = "LogoScene";
            bool verbose = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length)
                    seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--data" && i + 1 < args.Length)
                    data = Path.GetFullPath(args[++i]);
                else if (args[i] == "--scene" && i + 1 < args.Length)
                    scene = args[++i];
                else if (args[i] == "--play")
                    Scenes.AutoPlay = true;
                else if (args[i] == "--cheats")
                    Scenes.BuildType = game.BUILDS_TYPE.CHEATS;
                else if (args[i] == "--collector")
                    Scenes.BuildType = game.BUILDS_TYPE.COLLECTION;
                else if (args[i] == "--press" && i + 1 < args.Length)
                    Player.Plan(args[++i]);
                else if (args[i] == "--verbose")
                    verbose = true;
            }
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
            Scenes.Start(data ?? Application.persistentDataPath, scene);
            int printed = 0;
            float played = 0f; // frames run, paused time included: a scene that sets timeScale to 0 still ends
            while (played < seconds && Scenes.Unbuilt == null && !Host.QuitRequested)
            {
                Host.Frame();
                played += Time.unscaledDeltaTime;
                for (; printed < Host.Log.Count; printed++)
                {
                    Host.Entry e = Host.Log[printed];
                    if (verbose || e.type == LogType.Exception || e.type == LogType.Error)
                        Console.WriteLine("  " + e + (e.exception != null ? "\n" + (verbose ? e.exception.StackTrace : e.exception.StackTrace.Split('\n')[0]) : ""));
                }
                Scenes.Watch();
                Player.Step();
            }
            if (Scenes.Unbuilt != null)
                Console.WriteLine("scene " + Scenes.Unbuilt + " is not built yet: the run ends here");
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "stopped after {0:0.0} s of game time in {1}", Time.time, SceneManager.GetActiveScene().name));
            return 0;
        }
    }
}
