using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Rolling_Thunder.Scenes;
using Xunit;

namespace Rolling_Thunder.Tests
{
    public class MenuTests : IDisposable
    {
        private readonly GameDriver m_driver = new GameDriver();

        public void Dispose()
        {
            m_driver.Dispose();
        }

        [Fact]
        public void Title_EnterWorksOnlyAfterTheSplash()
        {
            Assert.IsType<TitleScene>(m_driver.Manager.CurrentScene);
            m_driver.Press(Keys.Enter);
            // An Enter pressed straight away leaves the title scene in place.
            Assert.IsType<TitleScene>(m_driver.Manager.CurrentScene);

            // The sleep lets real time pass without running any frames; one frame then runs before
            // Enter is pressed.
            Thread.Sleep(6200);
            m_driver.Frames(1);
            m_driver.Press(Keys.Enter);
            Assert.IsType<StartScene>(m_driver.Manager.CurrentScene);
            Assert.Equal(Environment.UserName, m_driver.Game.m_activeGamer.Gamertag);
            Assert.Equal(0, m_driver.Game.m_activePlayer.number);
        }

        [Fact]
        public void StartMenu_ChoosesStorageAndOpensInstructions_EscapeReturns()
        {
            m_driver.ToStartMenu();
            Assert.NotNull(m_driver.Game.m_storageDevice);
            Assert.True(Directory.Exists(m_driver.StorageRoot));

            // The first item below the top entry of the start menu opens the instructions; the
            // credits are two below it.
            m_driver.Press(Keys.Down, Keys.Enter);
            Assert.IsType<InstructionScene>(m_driver.Manager.CurrentScene);
            m_driver.Press(Keys.Escape);
            Assert.IsType<StartScene>(m_driver.Manager.CurrentScene);
        }

        [Fact]
        public void Credits_OpenFromTheStartMenu_EscapeReturns()
        {
            m_driver.ToStartMenu();
            m_driver.Press(Keys.Down, Keys.Down, Keys.Enter);
            Assert.IsType<CreditsScene>(m_driver.Manager.CurrentScene);
            m_driver.Press(Keys.Escape);
            Assert.IsType<StartScene>(m_driver.Manager.CurrentScene);
        }

        [Fact]
        public void Quit_ExitsTheGame()
        {
            bool exiting = false;
            // The flag is set if the Exiting event fires while the quit entry is pressed.
            m_driver.Game.Exiting += (sender, args) => exiting = true;
            m_driver.ToStartMenu();
            m_driver.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            Assert.True(exiting);
        }

        [Fact]
        public void BuyFullGame_ShowsTheMessageForAGamerWhoMayNotBuy()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                m_driver.ToStartMenu();
                m_driver.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Exactly one copy of the text means the message box was shown once and not again on
            // the frames that follow.
            Assert.Equal(1, output.ToString().Split("Slow down there, buddy!").Length - 1);
            Assert.IsType<StartScene>(m_driver.Manager.CurrentScene);
        }

        [Fact]
        public void LevelSelect_HeldEnterLoadsThenStartsTheGame_NotTheEnterThatOpenedIt()
        {
            m_driver.ToStartMenu();
            // Three frames of the Enter that opened the level select must not also start a level.
            m_driver.Frames(3, Keys.Enter);
            Assert.IsType<LevelSelectScene>(m_driver.Manager.CurrentScene);
            Assert.Equal(0, m_driver.Game.m_activePlayer.number);

            // A frame with Enter up separates the opening press from the next one; after it, the
            // first Enter frame leaves the level select in place and the second starts the game.
            m_driver.Frames(1);
            m_driver.Frames(1, Keys.Enter);
            Assert.IsType<LevelSelectScene>(m_driver.Manager.CurrentScene);
            m_driver.Frames(1, Keys.Enter);
            Assert.IsType<GameScene>(m_driver.Manager.CurrentScene);
        }

        [Fact]
        public void LevelSelect_TrialModeStartsNoLevelPastTheFourth()
        {
            // Five levels are unlocked so that four Right presses can reach the fifth.
            m_driver.Game.m_levelsUnlocked = 5;
            m_driver.ToStartMenu();
            m_driver.Frames(2, Keys.Enter);
            m_driver.Press(Keys.Right, Keys.Right, Keys.Right, Keys.Right);
            // Guide.IsTrialMode is always true, so holding Enter on the fifth level starts
            // nothing.
            m_driver.Frames(3, Keys.Enter);
            Assert.IsType<LevelSelectScene>(m_driver.Manager.CurrentScene);
            Assert.Equal(0, m_driver.Game.m_activePlayer.number);

            m_driver.Press(Keys.Left);
            m_driver.Frames(2, Keys.Enter);
            Assert.IsType<GameScene>(m_driver.Manager.CurrentScene);
        }
    }
}
