using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    // Starts the game as the Unity player does: in its own folder, in the first scene, then runs frames.
    // Prints each scene the game moves to and each exception or error the game logs.
    //   dotnet run --project example [-- --seconds N] [--data DIR] [--scene NAME] [--verbose]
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
                else if (args[i] == "--verbose")
                    verbose = true;
            }
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
            Scenes.Start(data ?? Application.persistentDataPath, scene);
            int printed = 0;
            // frames of real time: a paused game (Time.timeScale 0) still runs its frames
            for (float played = 0f; played < seconds && Scenes.Unbuilt == null && !Host.QuitRequested; played += 1f / 60f)
            {
                Host.Frame();
                for (; printed < Host.Log.Count; printed++)
                {
                    Host.Entry e = Host.Log[printed];
                    if (verbose || e.type == LogType.Exception || e.type == LogType.Error)
                        Console.WriteLine("  " + e + (e.exception != null ? "\n" + e.exception.StackTrace : ""));
                }
                Scenes.Watch();
            }
            if (Scenes.Unbuilt != null)
                Console.WriteLine("scene " + Scenes.Unbuilt + " is not built yet: the run ends here");
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "stopped after {0:0.0} s of game time in {1}", Time.time, SceneManager.GetActiveScene().name));
            return 0;
        }
    }
}
