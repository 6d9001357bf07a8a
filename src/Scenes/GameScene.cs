using Microsoft.Xna.Framework;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// Plays a level, or edits it in edit mode.
    /// </summary>
    public class GameScene : Scene
    {
        /// <summary>True when the level is opened in the level editor.</summary>
        public bool editMode;

        public PlayerBall Player1;

        public GameScene(Game game)
            : base(game)
        {
        }
    }
}
