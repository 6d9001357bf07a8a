/*
 * Defines one enum, PowerupType, with the values Speed and Coin in the Rolling_Thunder namespace.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Rolling_Thunder
{
    /// <summary>
    /// No values are given, so Speed is 0 and Coin is 1, and a default-initialized PowerupType
    /// holds Speed.
    /// </summary>
    public enum PowerupType { Speed, Coin }        
}
