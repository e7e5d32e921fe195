/*
 * Declares the callback signatures for error, media-state and ping events, plus the states a ping
 * result can report.
 */
namespace Quarinix.Ping {
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.CodeDom.Compiler;
    using System.Runtime.Remoting;
    using System.Xml.Serialization;
    using System.Runtime.CompilerServices;
    using Quarinix.Common;

    public delegate void ErrorEventHandler(object sender, string errorInfo);

    public delegate void MediaStateChangeEventHandler(object sender, MediaState state);

    /// <summary>
    /// Each call passes the state with counts of sent and lost probes and the last, average,
    /// minimum and maximum times, all as ints.
    /// </summary>
    public delegate void PingEventHandler(object sender, PingState state, int sentCount, int lostCount, int lastTime, int averageTime, int minimumTime, int maximumTime);

    /// <summary>
    /// Ok is the only zero value and Unknown the only negative one; every other state has a
    /// distinct positive code.
    /// </summary>
    public enum PingState : int {
        OptionTooBig = 0x2B09,
        SourceQuench = 0x2B08,
        ParameterProblem = 0x2B07,
        ReassemblyExpired = 0x2B06,
        TransitExpired = 0x2B05,
        BadRoute = 0x2B04,
        TooBig = 0x2B01,
        HardwareError = 0x2B00,
        BadOption = 0x2AFF,
        NoResources = 0x2AFE,
        PortUnreachable = 0x2AFD,
        ProtocolUnreachable = 0x2AFC,
        HostUnreachable = 0x2AFB,
        NetUnreachable = 0x2AFA,
        Ok = 0,
        Timeout = 0x2B02,
        Unknown = -1,
    }
}
