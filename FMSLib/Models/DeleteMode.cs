namespace FMSLib.Models
{
    /// <summary>
    /// What the delete dialog asked for: nothing, the local tag only, or the tag on the server too.
    /// </summary>
    public enum DeleteMode
    {
        NONE,
        LOCAL,
        ONLINE
    }
}
