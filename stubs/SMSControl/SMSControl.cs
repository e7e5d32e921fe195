// Stand-in for the SMS ActiveX control that Quarinix.SMS.GXSMSMessage hosts (outside code that
// can't be had). The wrapper only creates it and hands it out through its IUnknown, so the
// stand-in is a plain COM-visible class.
using System.Runtime.InteropServices;

namespace Quarinix.Stubs
{
    [ComVisible(true)]
    public class SMSControl
    {
    }
}
