// A plain stand-in for a DM65-family bench multimeter (a device, not rebuilt). It serves
// newline-terminated SCPI on a TCP port of 127.0.0.1: *IDN?, READ? (the input value plus a small
// ripple, less the null value while null is on), the NULL:STAT/NULL:VAL queries and commands,
// SYST:ERR? (a NULL:VAL that is not a number queues -104) and *RST; any other query answers 0
// and any other command is accepted.
// Start: dotnet run --project stubs/MeterStandIn -- <port> <input value> [identity]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MeterStandIn
{
    public class Meter
    {
        public string Identity = "Stand-in,DM65 bench multimeter,0,1.0";
        public double InputValue;
        public int Port { get; private set; }

        bool nullOn;
        double nullValue;
        long readCount;
        readonly Queue<string> errors = new Queue<string>();
        TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly object stateLock = new object();

        public Meter(double inputValue)
        {
            InputValue = inputValue;
        }

        /// <summary>Starts listening; port 0 takes a free port, reported by Port.</summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start(listener);
        }

        /// <summary>Stops listening and drops every connection.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(o => o.Close());
                clients.Clear();
            }
        }

        void AcceptLoop(object state)
        {
            var server = (TcpListener)state;
            try
            {
                while (true)
                {
                    TcpClient client = server.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (Exception)
            {
            }
        }

        void Serve(object state)
        {
            var client = (TcpClient)state;
            try
            {
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string reply = Handle(line.Trim());
                    if (reply != null)
                        writer.WriteLine(reply);
                }
            }
            catch (Exception)
            {
            }
            client.Close();
        }

        /// <summary>Answers one message; null for a command, which has no answer.</summary>
        public string Handle(string message)
        {
            if (message.Length == 0)
                return null;
            string[] parts = message.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string header = parts[0].ToUpperInvariant();
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            lock (stateLock)
            {
                if (header == "*IDN?")
                    return Identity;
                if (header == "READ?")
                    return Format(Reading() - (nullOn ? nullValue : 0));
                if (header == "SYST:ERR?")
                    return errors.Count > 0 ? errors.Dequeue() : "+0,\"No error\"";
                if (header.EndsWith(":NULL:STAT?") || header.EndsWith(":NULL:STATE?"))
                    return nullOn ? "1" : "0";
                if (header.EndsWith(":NULL:VAL?") || header.EndsWith(":NULL:VALUE?"))
                    return Format(nullValue);
                if (header.EndsWith("?"))
                    return "0";
                if (header == "*RST")
                {
                    nullOn = false;
                    nullValue = 0;
                }
                else if (header.EndsWith(":NULL:STAT") || header.EndsWith(":NULL:STATE"))
                {
                    nullOn = argument == "1" || argument.ToUpperInvariant() == "ON";
                    if (nullOn)
                        nullValue = Reading();
                }
                else if (header.EndsWith(":NULL:VAL") || header.EndsWith(":NULL:VALUE"))
                {
                    double value;
                    if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        nullValue = value;
                    else
                        errors.Enqueue("-104,\"Data type error\"");
                }
                return null;
            }
        }

        /// <summary>The input value with a ripple of a few parts in 100000, so successive readings differ.</summary>
        double Reading()
        {
            readCount++;
            return InputValue + (readCount % 5 - 2) * 1e-5 * Math.Max(Math.Abs(InputValue), 1);
        }

        static string Format(double value)
        {
            return value.ToString("+0.000000000E+00;-0.000000000E+00", CultureInfo.InvariantCulture);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5025;
            var meter = new Meter(args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 1.0);
            if (args.Length > 2)
                meter.Identity = args[2];
            meter.Start(port);
            Console.WriteLine("Meter stand-in listening on 127.0.0.1:{0} ({1})", meter.Port, meter.Identity);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
