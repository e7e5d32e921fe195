// Stand-in for a meter (the device that the programs read): a small TCP server on this
// machine that keeps the values of its registers and answers the requests of the TCP media
// stand-in. One request a line:
//   LIST                 -> every register, "kind;group;name;type;unit;access" joined with '|'
//   READ <register>      -> the value
//   WRITE <register> <v> -> OK, the value is kept
// A register is "group.name". Errors are answered "ERR <text>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Quarinix.Stubs
{
    public class Meter
    {
        // The registers of the meter and their first values.
        static readonly string[] DefaultRegisters = new string[]
        {
            "C;General;Serial;System.String;;R;M-0001",
            "C;General;Voltage;System.Double;V;R;230.0",
            "C;General;Current;System.Double;A;R;1.5",
            "C;Settings;Interval;System.Int32;s;RW;60",
            "C;Settings;Relay;System.Boolean;;RW;False",
            "T;Log;Time;System.DateTime;;R;2026-01-01T00:00:00",
            "T;Log;Energy;System.Double;kWh;R;12.5"
        };
        List<string> m_Items = new List<string>();
        Dictionary<string, string> m_Values = new Dictionary<string, string>();
        TcpListener m_Listener;

        /// <summary>
        /// A meter with the registers of the file ("kind;group;name;type;unit;access;value" a
        /// line), or the default registers.
        /// </summary>
        public Meter(string registersFile)
        {
            foreach (string line in registersFile == null ? DefaultRegisters : File.ReadAllLines(registersFile))
            {
                string[] parts = line.Split(';');
                if (parts.Length == 7)
                {
                    m_Items.Add(string.Join(";", parts, 0, 6));
                    m_Values[parts[1] + "." + parts[2]] = parts[6];
                }
            }
        }

        /// <summary>
        /// Port that the meter listens to.
        /// </summary>
        public int Port
        {
            get
            {
                return ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            }
        }

        /// <summary>
        /// Starts to answer on the port of this machine; port 0 takes a free one.
        /// </summary>
        public void Start(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Thread thread = new Thread(Accept);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    Thread thread = new Thread(Serve);
                    thread.IsBackground = true;
                    thread.Start(client);
                }
            }
            catch (SocketException)
            {
                //Stopped.
            }
        }

        void Serve(object state)
        {
            using (TcpClient client = (TcpClient)state)
            {
                try
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream());
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        writer.Write(Answer(line) + "\r\n");
                        writer.Flush();
                    }
                }
                catch (IOException)
                {
                    //The media closed the connection.
                }
            }
        }

        /// <summary>
        /// The answer to one request.
        /// </summary>
        public string Answer(string request)
        {
            string[] parts = request.Split(new char[] { ' ' }, 3);
            lock (m_Values)
            {
                if (parts[0] == "LIST")
                {
                    return string.Join("|", m_Items.ToArray());
                }
                if (parts.Length < 2 || !m_Values.ContainsKey(parts[1]))
                {
                    return "ERR Unknown register.";
                }
                if (parts[0] == "READ")
                {
                    return m_Values[parts[1]];
                }
                if (parts[0] == "WRITE" && parts.Length == 3)
                {
                    m_Values[parts[1]] = parts[2];
                    return "OK";
                }
            }
            return "ERR Unknown request.";
        }

        /// <summary>
        /// Meter.exe [port] [registers file]: answers until Enter is pressed; run without an input,
        /// until it is killed.
        /// </summary>
        static void Main(string[] args)
        {
            Meter meter = new Meter(args.Length > 1 ? args[1] : null);
            meter.Start(args.Length > 0 ? int.Parse(args[0]) : 4061);
            Console.WriteLine("Meter answers on port " + meter.Port);
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
