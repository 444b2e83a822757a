using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quarriers;
using Xunit;

namespace Quarriers.Tests
{
    /// <summary>
    /// One game for the whole test run, started as Program.Main starts it, with a save folder of
    /// its own. Keys are pressed through MonoGame's own keyboard list, as the window would.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public QuarriersGame Game { get; }
        public ScreenManager ScreenManager { get; }
        /// <summary>The title menu that the game reached by itself after its start.</summary>
        internal MainMenuScreen FirstMenu { get; }
        readonly List<Keys> keys;
        /// <summary>Runs the work that other threads left for the UI thread (textures that a load
        /// thread creates); the window's own loop calls it after each frame, RunOneFrame does not.</summary>
        readonly Action runUIThreadWork;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "quarriers-tests-" + Environment.ProcessId));
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Game = new QuarriersGame();
            runUIThreadWork = (Action)typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                .GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static).CreateDelegate(typeof(Action));
            Frames(1);
            ScreenManager = Game.Components.OfType<ScreenManager>().Single();
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FirstMenu = WaitFor<MainMenuScreen>();
        }

        public string SaveFile => Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Quarriers", "SaveData.bin");

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.RunOneFrame();
                runUIThreadWork();
            }
        }

        /// <summary>Holds the keys down for one frame, then lets them go for another.</summary>
        public void Press(params Keys[] pressed)
        {
            keys.AddRange(pressed);
            Frames(1);
            keys.Clear();
            Frames(1);
        }

        /// <summary>Holds the keys down for the given number of frames, then lets them go for one.</summary>
        public void Hold(int frames, params Keys[] held)
        {
            keys.AddRange(held);
            Frames(frames);
            keys.Clear();
            Frames(1);
        }

        public T Top<T>() where T : GameScreen => ScreenManager.GetScreens().OfType<T>().LastOrDefault();

        /// <summary>Runs frames until a screen of type T is on the stack and active.</summary>
        public T WaitFor<T>(int maxFrames = 600) where T : GameScreen
        {
            for (int i = 0; i < maxFrames; i++)
            {
                T screen = Top<T>();
                if (screen != null && screen.IsActive)
                    return screen;
                Frames(1);
            }
            throw new Xunit.Sdk.XunitException(typeof(T).Name + " did not appear; screens: " +
                string.Join(", ", ScreenManager.GetScreens().Select(s => s.GetType().Name)));
        }

        /// <summary>A new save file (none on disk), the trial unless fullGame, and the title menu alone on the stack.</summary>
        internal MainMenuScreen Title(Action<SaveData> prepare = null, bool fullGame = false)
        {
            TrialMode.SetFullGameForTest(fullGame);
            if (File.Exists(SaveFile))
                File.Delete(SaveFile);
            HighScoreScreen.ClearStorage();
            HighScoreScreen.LoadHighscores(PlayerIndex.One);
            prepare?.Invoke(HighScoreScreen.saveData);
            foreach (GameScreen screen in ScreenManager.GetScreens())
                ScreenManager.RemoveScreen(screen);
            ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), null);
            ScreenManager.AddScreen(new MainMenuScreen(), null);
            return WaitFor<MainMenuScreen>();
        }

        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>Sets a field of the target or of one of its base types, as Field reads it.</summary>
        public static void SetField(object target, string name, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
