using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the game through the example's scenes, with its data in a fresh folder, and runs frames.</summary>
    public sealed class Play : IDisposable
    {
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public Play(string firstScene = "LogoScene")
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Scenes.Start(DataPath, firstScene);
        }

        public static string Scene { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
        public void Until(Func<bool> condition, float seconds = 60f)
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                Assert.True(Time.time < end, "timed out");
                Host.Frame();
            }
        }

        public void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
                Host.Frame();
        }

        public static T Find<T>(string name = null) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);
        }

        /// <summary>No exception or error was logged.</summary>
        public static void Clean()
        {
            Assert.Empty(Host.Log.Where(e => e.type == LogType.Exception || e.type == LogType.Error).Select(e => e.ToString()));
        }

        public void Dispose()
        {
            try { Directory.Delete(DataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
