namespace Bloody_Mary
{
    public enum state
    {
        Load,
        Splash,
        Title,
        MIROVIA,
        Play,
        Bloody_Mary,
        Highscores,
        /// <summary>
        /// Update and Draw have no branch for these values, so they would run the Play screen.
        /// </summary>
        Asylum, Error,
    }
}
