/*
 * Drives the real game through GameDriver to check the level editor. The first test opens a user
 * level from the level select with edit mode set, places blocks, a goal and power-ups by key,
 * saves on Escape, then reopens the level and checks that the saved files come back unchanged. The
 * second test checks that the editor's level list writes nine empty user levels into the storage
 * container folder and leaves existing files alone on later visits. Each test has its own driver,
 * and the driver's Dispose deletes its temporary storage root.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Rolling_Thunder.Scenes;
using Xunit;

namespace Rolling_Thunder.Tests
{
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own game
        /// and storage folder.
        /// </summary>
        private readonly GameDriver m_driver = new GameDriver();

        public void Dispose()
        {
            m_driver.Dispose();
        }

        /// <summary>
        /// The "RollingHotBalls" container is a real folder under the driver's storage root, so
        /// saved files can be read straight from disk.
        /// </summary>
        private string Saved(string file)
        {
            return File.ReadAllText(Path.Combine(m_driver.StorageRoot, "RollingHotBalls", file));
        }

        [Fact]
        public void Editor_PlacesSavesAndReopensAUserLevel()
        {
            // The hidden fourth title entry.
            m_driver.Scene<GameScene>().editMode = true;
            m_driver.Manager.ChangeScene(SceneManager.GameScenes.LevelSelect);
            m_driver.Frames(1);
            m_driver.Frames(2, Keys.Enter);
            m_driver.Frames(1);
            GameScene game = m_driver.Scene<GameScene>();
            Assert.Same(game, m_driver.Manager.CurrentScene);
            Vector3 start = game.Player1.Position;
            m_driver.Frames(30);
            // With no keys held for 30 frames, the player in edit mode must stay exactly where the
            // level put it.
            Assert.Equal(start, game.Player1.Position);

            m_driver.Press(Keys.Escape);
            Assert.IsType<LevelEditorSelectScene>(m_driver.Manager.CurrentScene);
            m_driver.Frames(1, Keys.Enter);
            m_driver.Frames(1);
            // The same GameScene object is reused, and reopening the level puts its player back at
            // the origin.
            Assert.Equal(Vector3.Zero, game.Player1.Position);

            // Press holds each key for one frame and releases it for one, so every key is a
            // separate press; the final Escape saves and leaves.
            m_driver.Press(Keys.D1, Keys.Right, Keys.D1, Keys.G, Keys.Up, Keys.D2, Keys.PageUp, Keys.D3, Keys.Escape);
            Assert.IsType<LevelEditorSelectScene>(m_driver.Manager.CurrentScene);
            string level = Saved("userLevel1.xml");
            string powerUps = Saved("userPowerUps1.xml");
            Assert.Equal(2, level.Split("<BlockPosition>").Length - 1);
            // Split returns one more part than there are matches, so two blocks at (1, 1, 1) give
            // three parts. The match includes the newline and six-space indent, so it depends on
            // how the file is formatted.
            Assert.Equal(2, level.Split("<X>1</X>\n      <Y>1</Y>\n      <Z>1</Z>").Length - 1);
            Assert.Contains("<Goal>true</Goal>", level);
            Assert.Contains("<type>1</type>", powerUps);
            Assert.Contains("<type>0</type>", powerUps);

            m_driver.Frames(1, Keys.Enter);
            m_driver.Frames(1);
            m_driver.Press(Keys.Escape);
            // Leaving again with no edits must write the same text as before.
            Assert.Equal(level, Saved("userLevel1.xml"));
            Assert.Equal(powerUps, Saved("userPowerUps1.xml"));
        }

        [Fact]
        public void LevelEditorSelect_WritesNineEmptyLevelsOnlyOnFirstUse()
        {
            m_driver.ToStartMenu();
            m_driver.Manager.ChangeScene(SceneManager.GameScenes.LevelEditorSelect);
            // The count is a private field, so it is read by reflection.
            FieldInfo count = typeof(LevelEditorSelectScene).GetField("m_numberOfLevels", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(9, count.GetValue(m_driver.Scene<LevelEditorSelectScene>()));
            Assert.DoesNotContain("<BlockPosition>", Saved("userLevel9.xml"));
            Assert.False(File.Exists(Path.Combine(m_driver.StorageRoot, "RollingHotBalls", "userLevel10.xml")));

            // The file is overwritten by hand. Leaving and re-entering the scene must not replace
            // it with an empty level.
            string kept = Path.Combine(m_driver.StorageRoot, "RollingHotBalls", "userLevel2.xml");
            File.WriteAllText(kept, "kept");
            m_driver.Manager.ChangeScene(SceneManager.GameScenes.Start);
            m_driver.Manager.ChangeScene(SceneManager.GameScenes.LevelEditorSelect);
            Assert.Equal("kept", File.ReadAllText(kept));
        }
    }
}
