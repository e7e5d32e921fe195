namespace Quarinix.Common
{
    /// <summary>
    /// State of a communication media, as its state change notifications report it.
    /// </summary>
    public enum MediaState
    {
        Closed = 0,
        Open = 1,
        Opening = 2,
        Closing = 3
    }
}
