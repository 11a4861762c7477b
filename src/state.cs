/*
 * Screens and phases that Game1's Update and Draw branch on.
 */
namespace Bloody_Mary
{
    public enum state
    {
        Load,
        Splash,
        Title,
        MIROVIA,
        Play,
        SDG,
        Bloody_Mary,
        Highscores,
        Asylum, Error,
    }
}
