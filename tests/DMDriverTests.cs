using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DM65DeskTop.Tests
{
    [Collection("VISA")]
    public class DMDriverTests
    {
        [Fact]
        public async Task ConnectDevice_PicksTheDM65FamilyMeter_AndRefusesAnyOther()
        {
            // A meter of another maker that answers *IDN? is let go: its connection is closed.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("VISA_RESOURCES", Bench.Name(((IPEndPoint)listener.LocalEndpoint).Port));
            Task<TcpClient> accepting = listener.AcceptTcpClientAsync();
            Task<bool> scan = DMDriver.ConnectDevice();
            // The scan runs as a Task, so the test waits up to five seconds for the driver to
            // connect before it plays the meter's side by hand.
            Assert.True(accepting.Wait(5000));
            using (TcpClient probed = accepting.Result)
            {
                var reader = new StreamReader(probed.GetStream());
                Assert.Equal("*IDN?", reader.ReadLine());
                byte[] identity = Encoding.UTF8.GetBytes("Other maker,Model 100,0,1.0\n");
                probed.GetStream().Write(identity, 0, identity.Length);
                // The scan is awaited only after the identity reply is written, because its false
                // result must follow from that foreign identity.
                Assert.False(await scan);
                probed.ReceiveTimeout = 2000;
                // Read gives -1 only at end of stream, so this proves the probed connection was
                // closed. The two-second ReceiveTimeout turns a connection left open into an
                // IOException and a failed test, not a hang.
                Assert.Equal(-1, reader.Read());
            }
            listener.Stop();

            var other = Bench.StartMeter(7, "Other maker,Model 100,0,1.0");
            var dm65 = Bench.StartMeter(3.25, "stand-in,dm65 bench multimeter,0,1.0");
            try
            {
                Environment.SetEnvironmentVariable("VISA_RESOURCES", Bench.Name(other.Port));

                Assert.False(await DMDriver.ConnectDevice());
                // With no device held after the refused scan, a command is expected to return
                // false and a read to report an error whose log says the device is disconnected.
                Assert.False(DMDriver.ControlDevice("*RST"));
                var disconnected = DMDriver.ReadDevice("READ?");
                Assert.True(disconnected.HasError);
                Assert.Equal("设备已断开", disconnected.Log);

                Environment.SetEnvironmentVariable("VISA_RESOURCES", Bench.Name(other.Port) + ";" + Bench.Name(dm65.Port));

                Assert.True(await DMDriver.ConnectDevice());
                Assert.Equal(Bench.Name(dm65.Port), DMDriver.adapter.DeviceID);
                Assert.Equal(3.25f, DMDriver.Read().StringValue.ToFloat(), 3);
                Assert.True(DMDriver.ControlDevice("CONF:VOLT:DC"));
                // An empty command is expected to give false even while a meter is connected.
                Assert.False(DMDriver.ControlDevice(""));
            }
            finally
            {
                other.Stop();
                dm65.Stop();
            }
        }
    }
}
