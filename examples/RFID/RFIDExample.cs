using System;
using Quarinix.RFID;

// Builds the request of an ISO 15693 command for the reader and explains a reply:
// RFIDExample.exe [command] [reply bytes in hex, e.g. "95 10"]
class RFIDExample
{
    static void Main(string[] args)
    {
        Command command = args.Length > 0 ? (Command)Enum.Parse(typeof(Command), args[0]) : Command.ReadMultipleBlocks;
        byte[] request = new byte[] { (byte)Control.Iso15693, (byte)command };
        Console.WriteLine("{0}: request {1}", command, BitConverter.ToString(request));
        string text = args.Length > 1 ? args[1] : "95 10";
        byte[] reply;
        try
        {
            reply = Array.ConvertAll(text.Split(' '), it => Convert.ToByte(it, 16));
        }
        catch (Exception ex)
        {
            Console.WriteLine("Reply \"{0}\": {1}", text, ex.Message);
            return;
        }
        Status status = (Status)reply[0];
        Console.Write("Reply: status {0} ({1})", status, (int)status);
        // An ISO error status is followed by the ISO 15693 error code of the transponder.
        if (status == Status.IsoError && reply.Length > 1)
        {
            Console.Write(", ISO error {0}", (IsoError)reply[1]);
        }
        Console.WriteLine();
    }
}
