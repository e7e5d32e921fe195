namespace GXDeviceEditor
{
    /// <summary>
    /// Takes the place of System.Messaging.ActiveXMessageFormatter for the import wizard:
    /// InitStreamedObject is not implemented on this platform, and the media here are managed
    /// objects that need no COM stream initialization.
    /// </summary>
    internal static class ActiveXMessageFormatter
    {
        public static void InitStreamedObject(object streamedObject)
        {
        }
    }
}
