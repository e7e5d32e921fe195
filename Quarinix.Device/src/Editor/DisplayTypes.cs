namespace Quarinix.Device.Editor
{
    /// <summary>
    /// How values are displayed.
    /// </summary>
    public enum DisplayTypes
    {
    }
}
