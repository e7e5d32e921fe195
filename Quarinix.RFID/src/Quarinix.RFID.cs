/*
 * Gives names to fixed numeric codes in five enums: commands, control operations, transponder
 * types, ISO errors and statuses. Every member has an explicit value below 256, so a cast to an
 * integer type yields that exact code.
 */
namespace Quarinix.RFID
{
    /// <summary>
    /// Values 35 through 43 form an unbroken run, while ReadConfig (130) sits apart from
    /// ReadConfigBlock (160) and WriteConfigBlock (161).
    /// </summary>
    public enum Command
    {
        WriteConfigBlock = 161,
        ReadConfigBlock = 160,
        GetSystemInformation = 43,
        LockDsfid = 42,
        WriteDsfid = 41,
        LockAfi = 40,
        WriteAfi = 39,
        ResetToReady = 38,
        ReadConfig = 130,
        WriteMultipleBlocks = 36,
        ReadMultipleBlocks = 35,
        Inventory = 1,
        Select = 37,
    }

    public enum Control
    {
        WriteConfiguration = 129,
        ReadConfiguration = 128,
        GetSoftwareVersion = 101,
        BaudRateDetection = 82,
        Iso15693 = 176,
    }

    /// <summary>
    /// None is 0, so it is the default of any unassigned TransponderType.
    /// </summary>
    public enum TransponderType
    {
        Iso = 3,
        Texas = 2,
        PhilipsCode1 = 1,
        None = 0,
    }

    public enum IsoError
    {
        BlockLockFail = 20,
        BlockProgramFail = 19,
        BlockLocked = 18,
        AlreadyLocked = 17,
        UnknownBlock = 16,
        UnknownCommand = 3,
        NotRecognosed = 2,
        NotSupported = 1,
        None = 0,
        /// <summary>
        /// Casting a value with no declared member, such as 4, still compiles and runs but matches
        /// no name.
        /// </summary>
        Unknown = 15,
    }

    public enum Status
    {
        IsoError = 149,
        SynchronizationError = 133,
        RfError = 132,
        RfCommunicationError = 131,
        CommandNotAvailableError = 130,
        WriteProtectError = 22,
        ReadProtectError = 21,
        ParameterRangeError = 17,
        EepromError = 16,
        SelectError = 7,
        ReadError = 6,
        WrongTransponderType = 5,
        AddressError = 4,
        WriteError = 3,
        CrcError = 2,
        NoTransponder = 1,
        /// <summary>
        /// None is 0, which is also the default of an unassigned Status.
        /// </summary>
        None = 0,
    }
}
