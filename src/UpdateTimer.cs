/*
 * Counts update calls in a repeating cycle of 60, and stores an assignment value and a time scale
 * for other code to read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Rolling_Thunder
{
    public class UpdateTimer : GameComponent
    {
        private int m_assignment;
        private int m_updatePhase;
        private float m_timeScale = 1.0f;

        public int Assignment
        {
            get { return m_assignment; }
            set 
            { 
                // A value of 60 or more wraps back by 60. For example, 70 becomes 10.
                if (value < 60)
                {
                    m_assignment = value;
                }
                else
                {
                    // Only one wrap is applied, so 130 is stored as 70, and negative values are
                    // stored unchanged.
                    m_assignment = value - 60;
                }
            }
        }
        public int UpdatePhase
        {
            get { return m_updatePhase; }
            set { m_updatePhase = value; }
        }

        public float TimeScale
        {
            get { return m_timeScale; }
            set { m_timeScale = value; }
        }

        public UpdateTimer(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Starting from zero, the phase steps through 0 to 59, and a value of 60 resets it to
            // 0. A value set above 60 from outside is never reset, because the check is for
            // exactly 60.
            this.UpdatePhase += 1;

            if (this.UpdatePhase == 60)
            {
                this.UpdatePhase = 0;
            }

            base.Update(gameTime);
        }
    }
}
