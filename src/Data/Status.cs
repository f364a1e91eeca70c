namespace WOK.Data
{
    /// <summary>
    /// Which list a ping belongs to for the user.
    /// </summary>
    public enum Status
    {
        OWNED,
        GIFTED,
        RECEIVED
    }
}
