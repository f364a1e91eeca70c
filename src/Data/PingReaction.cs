namespace WOK.Data
{
    /// <summary>
    /// Reaction codes sent to the server.
    /// </summary>
    public enum PingReaction
    {
        LIKE = 1,
        HEART = 2,
        CHEER = 3
    }
}
