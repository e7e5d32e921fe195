using System;
using Quarinix.Common;
using Quarinix.SMS;

// Creates an SMS message wrapper, reads the control it hosts and disposes it.
class SMSExample
{
    static void Main()
    {
        GXSMSMessage message = new GXSMSMessage();
        object ocx = ((IGXComponentHost)message).GetOcx();
        Console.WriteLine("Hosted control: " + ocx.GetType().FullName);
        message.Dispose();
        try
        {
            ((IGXComponentHost)message).GetOcx();
        }
        catch (ObjectDisposedException)
        {
            Console.WriteLine("Disposed: the control is released.");
        }
    }
}
