using System;

namespace Quarinix.Device
{
    /// <summary>
    /// Device states. Bits 0x002 (Connected) and 0x100 (Monitoring) mark a device in use.
    /// </summary>
    [Flags]
    public enum States
    {
        None = 0,
        Connecting = 0x1,
        Connected = 0x2,
        Error = 0x4,
        Dirty = 0x8,
        Reading = 0x10,
        Writing = 0x20,
        ReadingReady = 0x40,
        WritingReady = 0x80,
        Monitoring = 0x100,
        MonitorStart = 0x200,
        MonitorEnd = 0x400,
        WriteStart = 0x800,
        HasError = 0x1000,
        Restored = 0x2000,
        Disabled = 0x4000,
        RequireAuthentication = 0x8000,
        Updated = 0x10000,
        Changed = 0x20000,
        ColumnChanged = 0x40000,
        ColumnDelete = 0x80000,
        ColumnInsert = 0x100000,
        ColumnsAdded = ColumnInsert,
        ColumnsRemoved = ColumnDelete,
        DeviceProgressMask = Reading | Writing | ReadingReady | WritingReady
    }

    /// <summary>
    /// What changed in a property. All is every change of the property's content, without the
    /// phases of a transaction (Read, Request, Update, Set, OutOfSync, ReadOnly).
    /// </summary>
    [Flags]
    public enum PropertyStates : int
    {
        None = 0,
        Value = 0x1,
        ValueChanged = 0x2,
        ValueUpdated = 0x4,
        Updated = 0x8,
        Name = 0x10,
        NameChanged = 0x20,
        Error = 0x40,
        ErrorCodeChanged = 0x80,
        StateChanged = 0x100,
        ReadTime = 0x200,
        ReadCount = 0x400,
        ReadFailCount = 0x800,
        WriteCount = 0x1000,
        WriteFailCount = 0x2000,
        ExecutionTime = 0x4000,
        AttributesCount = 0x8000,
        Changed = 0x10000,
        ColumnChanged = 0x20000,
        ColumnDelete = 0x40000,
        ColumnInsert = 0x80000,
        Read = 0x100000,
        Request = 0x200000,
        Update = 0x400000,
        Set = 0x800000,
        OutOfSync = 0x1000000,
        ReadOnly = 0x2000000,
        All = Value | ValueChanged | Updated | Name | Error | ReadTime | ReadCount | ReadFailCount |
            WriteCount | WriteFailCount | ExecutionTime | AttributesCount
    }

    /// <summary>
    /// What changed in a category.
    /// </summary>
    [Flags]
    public enum CategoryStates
    {
        None = 0,
        Changed = 0x1,
        ColumnChanged = 0x2,
        ColumnDelete = 0x4,
        ColumnInsert = 0x8,
        Any = Changed | ColumnChanged | ColumnDelete | ColumnInsert
    }

    /// <summary>
    /// What changed in a table.
    /// </summary>
    [Flags]
    public enum TableStates
    {
        None = 0,
        Changed = 0x1,
        ColumnChanged = 0x2,
        ColumnDelete = 0x4,
        ColumnInsert = 0x8,
        Name = 0x10,
        Any = Changed | ColumnChanged | ColumnDelete | ColumnInsert | Name
    }

    /// <summary>
    /// What Reset clears. Device resets the state and the errors; Properties (LastRead) resets
    /// the read values; Local puts back the last read value of an edited property.
    /// </summary>
    [Flags]
    public enum ResetTypes
    {
        Status = 0x1,
        Errors = 0x2,
        Properties = 0x4,
        LastRead = Properties,
        Local = 0x8,
        Device = Status | Errors
    }

    /// <summary>
    /// Access of a property on the device.
    /// </summary>
    public enum AccessMode
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3
    }

    /// <summary>
    /// Device actions that a device or a device list can disable.
    /// </summary>
    [Flags]
    public enum DisabledActions
    {
        None = 0,
        Connect = 0x1,
        Disconnect = 0x2,
        Read = 0x4,
        Write = 0x8,
        Monitor = 0x10
    }
}
