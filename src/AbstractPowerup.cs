/*
 * Changes a player's movement values while a power-up is active and restores them when it runs
 * out. Initialize stores the player and type, then OnPickUp applies the change and starts the
 * countdown. Each Update subtracts elapsed game time, and OnExpiration undoes the change on the
 * single frame the countdown drops below zero.
 */
namespace Rolling_Thunder
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    
    public class AbstractPowerup : GameComponent
    {
        /// <summary>
        /// Remaining active time, set by OnPickUp; a type with no case there leaves it at zero, so
        /// the first Update expires it.
        /// </summary>
        public TimeSpan m_duration;
        public PowerupType m_type;
        public PlayerBall m_player;
        
        ///<summary>
        ///Public constructor.
        ///</summary>
        public AbstractPowerup(Game game)
             : base(game)
        {
            
        }
        
        ///<summary>
        ///Initializes the instance.
        ///</summary>
        public virtual void Initialize(PlayerBall player, PowerupType type)
        {
            // Player and type must be set before OnPickUp, which reads both.
            m_player = player;
            m_type = type;
            this.OnPickUp();
            base.Initialize();
        }
        
        ///<summary>
        ///Allows the instance to update.
        ///</summary>
        public override void Update(GameTime gameTime)
        {
            // Expires on the update that takes the remaining time below zero, and only on that
            // one, so later updates do not revert the change again.
            m_duration -= gameTime.ElapsedGameTime;
            // Example: with 10 ms left and 16 ms elapsed, the duration becomes -6 ms, and -6 + 16
            // = 10 ms is not below zero, so it fires; the next update gives -22 + 16 = -6 ms, so
            // it does not.
            if (m_duration < TimeSpan.Zero && m_duration + gameTime.ElapsedGameTime >= TimeSpan.Zero)
            {
                this.OnExpiration();
            }
            base.Update(gameTime);
        }
        
        public void OnPickUp()
        {
            switch (m_type)
            {
                case PowerupType.Speed:
                    m_player.m_acceleration *= 2f;
                    m_player.m_speedLimit *= 2f;
                    m_duration = new TimeSpan(0, 0, 20);
                    break;
                default:

                    break;

            }

        }
        public void OnExpiration()
        {
            switch (m_type)
            {
                case PowerupType.Speed:
                    // Multiplying a float by 2 and then by 0.5 gives back the same value for
                    // ordinary magnitudes, so this restores the values OnPickUp doubled.
                    m_player.m_acceleration *= 0.5f;
                    m_player.m_speedLimit *= 0.5f;
                    break;
                default:

                    break;

            }

        }
    }
    
}
