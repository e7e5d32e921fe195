using System;
using System.Net.NetworkInformation;
using Quarinix.Ping;

// Pings a host a few times and reports each reply through a PingEventHandler with the running
// counts and times: PingExample.exe [host] [count]
class PingExample
{
    static void Main(string[] args)
    {
        PingEventHandler onPing = delegate(object sender, PingState state, int sent, int lost, int last, int average, int minimum, int maximum)
        {
            Console.WriteLine("{0} ({1}): sent {2}, lost {3}, last {4} ms, average {5} ms, min {6} ms, max {7} ms",
                state, (int)state, sent, lost, last, average, minimum, maximum);
        };
        string host = args.Length > 0 ? args[0] : "localhost";
        int count = args.Length > 1 ? int.Parse(args[1]) : 3;
        int lostCount = 0, total = 0, min = int.MaxValue, max = 0;
        for (int sent = 1; sent <= count; ++sent)
        {
            PingReply reply;
            try
            {
                reply = new Ping().Send(host, 1000);
            }
            catch (Exception ex)
            {
                // An unknown host, for example: no ping is sent.
                Console.WriteLine("{0}: {1}", host, ex.Message);
                return;
            }
            // The codes of PingState are the ICMP status codes that IPStatus gives.
            PingState state = reply.Status == IPStatus.Success ? PingState.Ok : (PingState)(int)reply.Status;
            int time = (int)reply.RoundtripTime;
            if (state != PingState.Ok)
            {
                ++lostCount;
            }
            else
            {
                total += time;
                min = Math.Min(min, time);
                max = Math.Max(max, time);
            }
            int received = sent - lostCount;
            onPing(host, state, sent, lostCount, time, received == 0 ? 0 : total / received, received == 0 ? 0 : min, max);
        }
    }
}
