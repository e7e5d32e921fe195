using System;
using Quarinix.Communication.Internal;
using Quarinix.Stubs;

// Opens the TCP media to the meter stand-in and reads a register: MediaExample.exe [register]
class MediaExample
{
    static void Main(string[] args)
    {
        Meter meter = new Meter(null);
        meter.Start(0);
        IGXMedia2 media = new TcpMedia();
        media.SetSettings("<Host>localhost</Host><Port>" + meter.Port + "</Port>");
        media.OpenMedia();
        // With no argument the request is "READ General.Voltage" followed by CR LF.
        string request = "READ " + (args.Length == 0 ? "General.Voltage" : args[0]) + "\r\n";
        object reply;
        media.SendSync(request, VariantType.String, null, "\r\n", 0, 1000, false, VariantType.String, out reply);
        Console.WriteLine(media.MediaTypeAsString + " " + media.GetSettings() + ": " + request.Trim() + " -> " + ((string)reply).Trim());
        media.Close();
        meter.Stop();
    }
}
