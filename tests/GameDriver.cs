using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Rolling_Thunder;
using Rolling_Thunder.Scenes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rolling_Thunder.Tests
{
    /// <summary>
    /// Runs a real GameCore frame by frame, with the storage root in a temporary folder and the
    /// keyboard set through MonoGame's internal key list.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        private static readonly MethodInfo s_setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        public readonly string StorageRoot = Path.Combine(Path.GetTempPath(), "rt-tests-" + Guid.NewGuid().ToString("N"));
        public readonly GameCore Game;

        public GameDriver()
        {
            Environment.SetEnvironmentVariable("ROLLING_THUNDER_STORAGE", StorageRoot);
            Game = new GameCore();
            Game.RunOneFrame();
        }

        public SceneManager Manager
        {
            get { return (SceneManager)Game.Services.GetService(typeof(SceneManager)); }
        }

        public T Scene<T>() where T : Scene
        {
            return (T)Manager.Scenes.Find(s => s is T);
        }

        /// <summary>Runs frames with the given keys held.</summary>
        public void Frames(int count, params Keys[] held)
        {
            s_setKeys.Invoke(null, new object[] { new List<Keys>(held) });
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>One frame with the key down, one with it up.</summary>
        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                Frames(1, key);
                Frames(1);
            }
        }

        /// <summary>
        /// Goes to the start menu with the gamer of pad one, as the title does, and lets the start
        /// menu choose the storage device.
        /// </summary>
        public void ToStartMenu()
        {
            Game.m_activeGamer = Gamer.SignedInGamers[0];
            Manager.ChangeScene(SceneManager.GameScenes.Start);
            Frames(2);
            Press(Keys.Up, Keys.Up, Keys.Up, Keys.Up);
        }

        /// <summary>Rolls out from the start menu and starts the level selected, as a player does.</summary>
        public GameScene StartLevel()
        {
            ToStartMenu();
            Frames(2, Keys.Enter);
            Frames(1);
            Frames(2, Keys.Enter);
            Frames(1);
            return Scene<GameScene>();
        }

        /// <summary>Runs frames with the keys held until the condition holds, at most the count.</summary>
        public bool FramesUntil(Func<bool> condition, int count, params Keys[] held)
        {
            for (int i = 0; i < count && !condition(); i++)
                Frames(1, held);
            return condition();
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(StorageRoot))
                Directory.Delete(StorageRoot, true);
        }
    }
}
