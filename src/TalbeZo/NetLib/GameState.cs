namespace NetLib
{
    /// <summary>
    /// Where a hosted game is: waiting for its players, in one of the five areas, or over.
    /// </summary>
    public enum GameState
    {
        WaitingForPlayers,
        Area1,
        Area2,
        Area3,
        Area4,
        Area5,
        End
    }
}
