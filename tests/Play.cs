using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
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
        /// <summary>
        /// A fresh folder per Play keeps one test's saved data from reaching another.
        /// </summary>
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public Play(string firstScene = "LogoScene")
        {
            Start(firstScene);
        }

        /// <summary>Starts the program anew, as a fresh process would: the game's static state is reset, the saved data stays.</summary>
        public void Start(string firstScene = "LogoScene")
        {
            Host.Reset(DataPath); // the objects of a run before go first, as they do when its process ends
            // Open generic types are skipped, since their static fields cannot be set without type
            // arguments.
            foreach (Type t in typeof(game.GameController).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters)
                    continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (t.TypeInitializer != null)
                {
                    // Rerunning the type initializer restores the fields that have initializers.
                    // Fields it does not assign stay at the default set above. skipVisibility lets
                    // it call the private .cctor.
                    var rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
                    ILGenerator il = rerun.GetILGenerator();
                    il.Emit(OpCodes.Call, t.TypeInitializer);
                    il.Emit(OpCodes.Ret);
                    ((Action)rerun.CreateDelegate(typeof(Action)))();
                }
            }
            // Every start uses the standard build. MapTests.Open sets another build afterwards.
            Scenes.BuildType = game.BUILDS_TYPE.STANDART;
            // Relative paths resolve against the test output folder, whatever the runner's
            // directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Scenes.Start(DataPath, firstScene);
        }

        public static string Scene { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
        public void Until(Func<bool> condition, float seconds = 60f)
        {
            Wait(condition, seconds, 1f / 60f);
        }

        /// <summary>Runs frames of the given length until the condition holds; fails after the given seconds of game time.</summary>
        public static void Wait(Func<bool> condition, float seconds, float frame)
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                // The check comes after the condition, so a condition already true never fails.
                Assert.True(Time.time < end, "timed out");
                Host.Frame(frame);
            }
        }

        public void Run(float seconds, float frame = 1f / 60f)
        {
            float end = Time.time + seconds;
            // Runs whole frames, overshooting by less than one: 0.5 s at 1/60 is about 30 frames.
            while (Time.time < end)
                Host.Frame(frame);
        }

        public static T Find<T>(string name = null) where T : Component
        {
            // First throws when nothing matches. A null name takes the first found of any name.
            return UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);
        }

        /// <summary>The player points at an object (Unity sends OnMouseEnter, then OnMouseOver each frame).</summary>
        public static void Hover(Component c)
        {
            c.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            c.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>The player clicks an object with the left button.</summary>
        public static void Click(Component c)
        {
            Hover(c);
            Host.MouseButton(0, true);
            c.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            Host.Frame();
            Host.MouseButton(0, false);
            // OnMouseUp follows the release, after one frame with the button held.
            c.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>The player clicks an object with the right button.</summary>
        public static void RightClick(Component c)
        {
            // Unity sends OnMouseDown and OnMouseUp only for the left button, so a right click
            // reaches the object only through OnMouseOver.
            Host.MouseButton(1, true);
            Host.Frame();
            Host.MouseButton(1, false);
            c.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>No exception or error was logged, but for the Windows-only calls that fail here as they would in Unity.</summary>
        public static void Clean()
        {
            // Errors always fail. Exceptions fail unless they are DllNotFoundException.
            string[] failures = Host.Log.Where(e => (e.type == LogType.Exception && !(e.exception is DllNotFoundException)) || e.type == LogType.Error)
                .Select(e => e + (e.exception != null ? "\n" + e.exception.StackTrace : "")).ToArray();
            Assert.True(failures.Length == 0, string.Join("\n", failures));
        }

        public void Dispose()
        {
            // A folder that cannot be removed is left in the temp path rather than failing the
            // test.
            try { Directory.Delete(DataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
