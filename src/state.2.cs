using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Bloody_Mary
{
    /// <summary>
    /// Load is listed first, so an unset state value means Load.
    /// </summary>
    enum state { Load, Title, Play, SDG, Splash, Highscores, Bloody_Mary}
}
