/*
 * Holds two small data types: a power-up's 3D position with an integer type, and a game component
 * holding the active player number, which scenes fetch as a service.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Rolling_Thunder.Sprites;

namespace Rolling_Thunder
{
    public class PowerUpData
    {
        public Vector3 position;
        public int type;

    }
    public class ActivePlayer : GameComponent
    {
        public int number;
        public ActivePlayer(Game game)
            : base(game)
        {
        }
    }
}
