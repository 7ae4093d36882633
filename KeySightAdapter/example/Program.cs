/*
 * Runs a console example of the Keysight adapter: it lists the instruments FindDevice reports,
 * opens the one named on the command line or else the first listed, and prints the result of each
 * step. It returns exit code 1 when no instrument name is available or opening fails, and 0 after
 * closing.
 */
using System;
using KeySightAdapter;

namespace KeySightAdapter.Example
{
    /// <summary>
    /// Finds the instruments named in VISA_RESOURCES, opens the one given on the command line (or
    /// the first found), asks its identity, sets DC volts and takes two readings.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new KeysightServer();
            server.SetTimeoutTime(2000);

            BaseReturnData found = server.FindDevice();
            Print("FindDevice", found);
            found.StringList.ForEach(o => Console.WriteLine("  " + o));
            // A command-line argument takes precedence even when the discovery list is empty, so
            // name is null only when both are empty.
            string name = args.Length > 0 ? args[0] : (found.StringList.Count > 0 ? found.StringList[0] : null);
            if (name == null)
            {
                Console.WriteLine("No instrument found: set VISA_RESOURCES, e.g. TCPIP0::127.0.0.1::5025::SOCKET");
                return 1;
            }

            BaseReturnData opened = server.OpenDevice(name);
            Print("OpenDevice", opened);
            if (opened.HasError)
            {
                return 1;
            }
            Print("*IDN?", server.SendAndRead("*IDN?"));
            // CONF:VOLT:DC is a command with no reply, so it goes through SendCmd rather than
            // SendAndRead.
            Print("CONF:VOLT:DC", server.SendCmd("CONF:VOLT:DC"));
            Print("READ?", server.SendAndRead("READ?"));
            Print("READ?", server.SendAndRead("READ?"));
            server.Close();
            Console.WriteLine("Closed");
            return 0;
        }

        static void Print(string step, BaseReturnData result)
        {
            // Each step prints on one line as the step name, ok or error, the returned string
            // value and the log.
            Console.WriteLine("{0}: {1} {2} {3}", step, result.HasError ? "error" : "ok", result.StringValue, result.Log);
        }
    }
}
