namespace PininRodizo
{
    /// <summary>
    /// What the active player's input is doing.
    /// </summary>
    enum PlayerState
    {
        BROWSING_MAP,
        MOVEMENT,
        ATTACKING,
        SUBMENU,
    }
}
