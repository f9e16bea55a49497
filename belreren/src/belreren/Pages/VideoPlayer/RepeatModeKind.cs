namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// What the player does when a file ends; the values are ConfigMng.RepeatMode's 0 to 3.
    /// </summary>
    public enum RepeatModeKind
    {
        None,
        RepeatOne,
        Shuffle,
        Cycle
    }
}
