using Microsoft.Xna.Framework;

namespace Rolling_Thunder
{
    /// <summary>
    /// Registered as a service for the scenes that play sound; it holds no sounds yet.
    /// </summary>
    public class AudioManager : GameComponent
    {
        public AudioManager(Game game)
            : base(game)
        {
        }
    }
}
