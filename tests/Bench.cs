using KeySightAdapter;
using MeterStandIn;
using Xunit;

namespace DM65DeskTop.Tests
{
    /// <summary>
    /// DMDriver and the VISA_RESOURCES setting are static, so the tests that use them run one at a
    /// time.
    /// </summary>
    [CollectionDefinition("VISA", DisableParallelization = true)]
    public class VisaCollection
    {
    }

    static class Bench
    {
        public static Meter StartMeter(double inputValue, string identity = null, int port = 0)
        {
            var meter = new Meter(inputValue);
            if (identity != null)
                meter.Identity = identity;
            meter.Start(port);
            return meter;
        }

        public static string Name(int port)
        {
            return string.Format("TCPIP0::127.0.0.1::{0}::SOCKET", port);
        }

        public static KeysightServer Open(int port)
        {
            var server = new KeysightServer();
            server.SetTimeoutTime(300);
            server.OpenDevice(Name(port));
            return server;
        }
    }
}
