/*
 * Checks game rules on objects built directly, apart from one test that plays level 1: powerup
 * pickup and expiry, ball gravity, jumping and edit mode, the unlock rule, the update timer's
 * cycle and reinitialising a box. Updates are fed a chosen elapsed time, so timed effects can be
 * stepped past their limits without running frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Rolling_Thunder.Scenes;
using Xunit;

namespace Rolling_Thunder.Tests
{
    public class RulesTests : IDisposable
    {
        private readonly GameDriver m_driver = new GameDriver();

        public void Dispose()
        {
            m_driver.Dispose();
        }

        /// <summary>
        /// Builds a ball at the origin at scale 0.0025 and runs both Initialize overloads, the
        /// model one first.
        /// </summary>
        private PlayerBall NewBall()
        {
            Model model = m_driver.Game.Content.Load<Model>("models/ball");
            PlayerBall ball = new PlayerBall(m_driver.Game);
            ball.Initialize(ref model, Vector3.Zero, new Vector3(0.0025f));
            ball.Initialize();
            return ball;
        }

        /// <summary>
        /// Total game time is zero and only the elapsed time is set, so each Update advances by
        /// exactly the given seconds.
        /// </summary>
        private static GameTime Elapsed(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void Pickups_CoinScoresAndSpeedDoublesUntilItExpires()
        {
            PlayerBall ball = NewBall();
            PhysicalPowerup coin = new PhysicalPowerup(m_driver.Game);
            coin.Initialize(Vector3.Zero, Vector3.One, PowerupType.Coin);
            coin.PickUp(ball);
            Assert.Equal(1, ball.Score);
            Assert.Empty(ball.m_powerUps);

            PhysicalPowerup speed = new PhysicalPowerup(m_driver.Game);
            speed.Initialize(Vector3.Zero, Vector3.One, PowerupType.Speed);
            // Speed doubles acceleration from 200 to 400 and the speed limit from 0.04 to 0.08.
            speed.PickUp(ball);
            Assert.Single(ball.m_powerUps);
            Assert.Equal(400f, ball.m_acceleration);
            Assert.Equal(0.08f, ball.m_speedLimit);

            ball.Update(Elapsed(19.5), false);
            Assert.Single(ball.m_powerUps);
            Assert.Equal(400f, ball.m_acceleration);

            AbstractPowerup powerup = ball.m_powerUps[0];
            // The total is now 21.1 seconds, past expiry, so the powerup leaves the list and both
            // values return to their base.
            ball.Update(Elapsed(1.6), false);
            Assert.Empty(ball.m_powerUps);
            Assert.Equal(200f, ball.m_acceleration);
            Assert.Equal(0.04f, ball.m_speedLimit);

            // Updated past its expiry, it reverts nothing more.
            powerup.Update(Elapsed(1));
            // The kept reference lets the test update the dropped powerup, and acceleration
            // staying at 200 rather than 100 shows the revert is not applied twice.
            Assert.Equal(200f, ball.m_acceleration);
        }

        [Fact]
        public void Ball_FallsFasterEachFrameJumpsUpAndStandsStillInEditMode()
        {
            PlayerBall ball = NewBall();
            ball.Update(Elapsed(0), false);
            ball.Update(Elapsed(0), false);
            Assert.Equal(0.002f, ball.Gravity, 5);
            // Two frames give Gravity 0.002 but Y only -0.001, which matches each frame moving by
            // the gravity from before that frame's 0.001 increase.
            Assert.Equal(-0.001f, ball.Position.Y, 5);

            ball.Land();
            ball.Jump();
            Assert.False(ball.Landed);
            for (int i = 0; i < 40; i++)
                ball.Update(Elapsed(0), false);
            Assert.Equal(0f, ball.Gravity, 4);
            // Gravity back at 0 after 40 frames fits a jump that starts at -0.04, and the rise
            // 0.04 + 0.039 + … + 0.001 = 0.82 matches the expected height.
            Assert.Equal(-0.001f + 0.82f, ball.Position.Y, 3);

            ball.SpinX = 0.03f;
            // Passing true for edit mode zeroes both spin and gravity.
            ball.Update(Elapsed(0), true);
            Assert.Equal(0f, ball.SpinX);
            Assert.Equal(0f, ball.Gravity);
        }

        [Fact]
        public void Victory_OnALowerLevelUnlocksNothing()
        {
            m_driver.Game.m_levelsUnlocked = 3;
            GameScene game = m_driver.StartLevel();
            Assert.True(m_driver.FramesUntil(() => game.Player1.Victory, 600, Keys.Up));
            // Winning a level below the highest unlocked leaves the count unchanged.
            Assert.Equal(3, m_driver.Game.m_levelsUnlocked);
        }

        [Fact]
        public void UpdateTimer_CountsZeroToFiftyNineAndWraps()
        {
            UpdateTimer timer = new UpdateTimer(m_driver.Game);
            for (int i = 0; i < 59; i++)
                timer.Update(Elapsed(0));
            Assert.Equal(59, timer.UpdatePhase);
            timer.Update(Elapsed(0));
            // The phase runs from 0 to 59, so the sixtieth update wraps it back to 0.
            Assert.Equal(0, timer.UpdatePhase);

            timer.Assignment = 70;
            // Assignment is stored modulo 60, so 70 reads back as 10.
            Assert.Equal(10, timer.Assignment);
            timer.Assignment = 5;
            Assert.Equal(5, timer.Assignment);
        }

        [Fact]
        public void TelredorBox_ReInitializeTakesTheNewSizeAndKeepsItsEffect()
        {
            Texture2D white = m_driver.Game.Content.Load<Texture2D>("textures/white");
            TelredorBox box = new TelredorBox(m_driver.Game, Vector3.One, Vector3.Zero);
            box.Initialize(Vector3.Zero, Vector3.One, Vector3.Zero, ref white);
            TelredorEffect effect = box.Effect;

            box.ReInitialize(new Vector3(1, 2, 3), new Vector3(3, 1, 2), Vector3.Zero, ref white);
            // The size vector maps X to width, Y to height and Z to length, and the same effect
            // object is kept.
            Assert.Equal(new Vector3(1, 2, 3), box.Position);
            Assert.Equal(3f, box.BoxWidthX);
            Assert.Equal(1f, box.BoxHeightY);
            Assert.Equal(2f, box.BoxLengthZ);
            Assert.Same(effect, box.Effect);
        }
    }
}
