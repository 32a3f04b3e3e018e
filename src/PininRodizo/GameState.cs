namespace PininRodizo
{
    /// <summary>
    /// The game's top-level states; the game starts on the main menu.
    /// </summary>
    enum GameState
    {
        MAIN_MENU,
        PLAYING,
        PAUSED,
        SUMMARY,
    }
}
