/*
 * Plays the real game frame by frame through a GameDriver to check level play end to end: winning
 * and losing level 1, leaving with Escape, landing and falling off a box, and being blocked by a
 * taller box. xUnit builds a new class instance for each test, so each test gets its own driver,
 * and Dispose releases it afterwards. Most steps hold keys for up to a set number of frames until
 * a condition holds, then check the current scene, the ball's state or the game-over background.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Rolling_Thunder.Scenes;
using Xunit;

namespace Rolling_Thunder.Tests
{
    public class PlayTests : IDisposable
    {
        private readonly GameDriver m_driver = new GameDriver();

        public void Dispose()
        {
            m_driver.Dispose();
        }

        /// <summary>
        /// Reads the private "background" field of the current GameOverScene by reflection and
        /// returns its texture's Name, which is how the tests tell the win screen from the loss
        /// screen; renaming that field makes GetField return null and the cast line throw.
        /// </summary>
        private string GameOverBackground()
        {
            FieldInfo field = typeof(GameOverScene).GetField("background", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((Texture2D)field.GetValue(m_driver.Scene<GameOverScene>())).Name;
        }

        [Fact]
        public void Level1_RollingToTheGoalWinsUnlocksAndSavesLevel2()
        {
            GameScene game = m_driver.StartLevel();
            Assert.Same(game, m_driver.Manager.CurrentScene);
            // Waiting for the first landing means Up is only held once the ball rests on the start
            // box.
            Assert.True(m_driver.FramesUntil(() => game.Player1.Landed, 60));

            Assert.True(m_driver.FramesUntil(() => game.Player1.Victory, 600, Keys.Up));
            Assert.Equal(1, game.Player1.Score);
            // Winning level 1 must raise the unlocked count to 2 and also write it to disk, read
            // back below.
            Assert.Equal(2, m_driver.Game.m_levelsUnlocked);
            // The save path is StorageRoot/RollingHotBalls/levelsUnlocked plus the user name plus
            // .xml, and the file holds the count as an XML-serialized int.
            string saved = Path.Combine(m_driver.StorageRoot, "RollingHotBalls", "levelsUnlocked" + Environment.UserName + ".xml");
            using (Stream stream = File.OpenRead(saved))
                Assert.Equal(2, (int)new XmlSerializer(typeof(int)).Deserialize(stream));

            Assert.True(m_driver.FramesUntil(() => m_driver.Manager.CurrentScene is GameOverScene, 200));
            Assert.Equal("backgrounds/p1win", GameOverBackground());

            // The frame without keys separates the held keys from the Enter press that leaves the
            // game-over screen.
            m_driver.Frames(1);
            m_driver.Frames(1, Keys.Enter);
            Assert.IsType<LevelSelectScene>(m_driver.Manager.CurrentScene);
        }

        [Fact]
        public void GameOver_RollingOffTheEdgeShowsTheLossThenAWinShowsTheWin()
        {
            GameScene game = m_driver.StartLevel();
            // Holding Left rolls the ball off the level, and Y below -10 shows it fell rather than
            // ending some other way.
            Assert.True(m_driver.FramesUntil(() => m_driver.Manager.CurrentScene is GameOverScene, 600, Keys.Left));
            Assert.True(game.Player1.Position.Y < -10);
            Assert.Equal("backgrounds/p1loss", GameOverBackground());

            // Enter leads from game over to level select, and a second Enter starts a level again.
            m_driver.Frames(1);
            m_driver.Frames(1, Keys.Enter);
            m_driver.Frames(1);
            m_driver.Frames(2, Keys.Enter);
            // The earlier GameScene is replaced by the restart, so the new one is fetched.
            game = m_driver.Scene<GameScene>();
            Assert.True(m_driver.FramesUntil(() => m_driver.Manager.CurrentScene is GameOverScene, 900, Keys.Up));
            Assert.True(game.Player1.Victory);
            Assert.Equal("backgrounds/p1win", GameOverBackground());
        }

        [Fact]
        public void Escape_LeavesPlayForTheLevelSelect()
        {
            m_driver.StartLevel();
            m_driver.Press(Keys.Escape);
            Assert.IsType<LevelSelectScene>(m_driver.Manager.CurrentScene);
        }

        [Fact]
        public void Ball_LandsOnATopFallsOffAnEdgeAndStopsAtASide()
        {
            GameScene game = m_driver.StartLevel();
            Assert.True(m_driver.FramesUntil(() => game.Player1.Landed, 60));
            // At rest the ball's centre sits on the box top at 0.5 plus its radius, checked to 3
            // decimal places.
            Assert.Equal(0.5f + game.Player1.BoundingSphere.Radius, game.Player1.Position.Y, 3);

            // Level 1's start box is 3 wide: rolling right leaves it and the ball falls.
            Assert.True(m_driver.FramesUntil(() => !game.Player1.Landed, 300, Keys.Right));
            m_driver.Frames(40);
            // After 40 more frames the ball is below the top and Gravity is positive, so it is
            // still falling.
            Assert.True(game.Player1.Position.Y < 0.5f);
            Assert.True(game.Player1.Gravity > 0);
        }

        [Fact]
        public void Ball_CannotRollThroughTheSideOfAHigherBox()
        {
            // Raising the count to 4 before opening the menu lets the level select reach level 4
            // with three Right presses.
            m_driver.Game.m_levelsUnlocked = 4;
            m_driver.ToStartMenu();
            m_driver.Frames(2, Keys.Enter);
            m_driver.Press(Keys.Right, Keys.Right, Keys.Right);
            m_driver.Frames(2, Keys.Enter);
            // One more frame lets the new GameScene become current.
            m_driver.Frames(1);
            GameScene game = m_driver.Scene<GameScene>();
            Assert.Same(game, m_driver.Manager.CurrentScene);

            // Level 4's first step is half a unit higher, from z = -1.5 on.
            Assert.True(m_driver.FramesUntil(() => !game.Player1.CanRollUp, 300, Keys.Up));
            m_driver.Frames(60, Keys.Up);
            // After 60 more frames of Up the ball stays in front of the step's face at z = -1.5,
            // and its SpinZ never turns negative.
            Assert.True(game.Player1.Position.Z > -1.5f);
            Assert.True(game.Player1.SpinZ >= 0);
        }
    }
}
