using Microsoft.Xna.Framework;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// Shows the credits background; B or Escape returns to the start screen, as on the
    /// instructions screen.
    /// </summary>
    public class CreditsScene : InstructionScene
    {
        public CreditsScene(Game game)
            : base(game)
        {
            m_backgroundName = @"backgrounds/credits";
        }
    }
}
