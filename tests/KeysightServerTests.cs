using System;
using System.Text;
using KeySightAdapter;
using Xunit;

namespace DM65DeskTop.Tests
{
    [Collection("VISA")]
    public class KeysightServerTests
    {
        [Fact]
        public void FindDevice_ListsEachConfiguredInstrumentOnce()
        {
            Environment.SetEnvironmentVariable("VISA_RESOURCES",
                "TCPIP0::127.0.0.1::5025::SOCKET;GPIB0::22::INSTR;GPIB0::22::INSTR;ASRL1::BACKPLANE;TCPIP0::127.0.0.1::5026::SOCKET;" + LongName);
            var server = new KeysightServer();

            BaseReturnData found = server.FindDevice();

            Assert.False(found.HasError);
            // The expected list shows three things: the duplicate GPIB entry reported once, the
            // ASRL entry left out, and the names in sorted order rather than setting order. The
            // long name comes back whole.
            Assert.Equal(new[] { "GPIB0::22::INSTR", "TCPIP0::127.0.0.1::5025::SOCKET", "TCPIP0::127.0.0.1::5026::SOCKET", LongName }, found.StringList);
        }

        const string LongName = "TCPIP0::bench-meter-with-a-rather-long-host-name.lab.local::5025::SOCKET";

        [Fact]
        public void OpenDevice_ConnectsAndQueriesTheIdentity()
        {
            var meter = Bench.StartMeter(1.5);
            try
            {
                KeysightServer server = Bench.Open(meter.Port);

                Assert.True(server.DeviceConnectState);
                Assert.Equal(Bench.Name(meter.Port), server.DeviceID);
                Assert.Equal(meter.Identity, server.SendAndRead("*IDN?").StringValue);
                server.Close();
            }
            finally
            {
                meter.Stop();
            }
        }

        [Fact]
        public void OpenDevice_FailsOnAClosedPort_AndReConnectNeedsAnEarlierOpen()
        {
            // Starting and stopping at once yields a port that has no listener, so the open below
            // is expected to be refused.
            var meter = Bench.StartMeter(1);
            meter.Stop();
            var server = new KeysightServer();

            // ReConnect runs before any OpenDevice, so no device ID is stored yet and the log is
            // expected to say that it cannot connect without one.
            BaseReturnData reconnect = server.ReConnect();
            BaseReturnData opened = server.OpenDevice(Bench.Name(meter.Port));

            Assert.True(reconnect.HasError);
            Assert.Equal("没有设备ID，无法连接", reconnect.Log);
            Assert.True(opened.HasError);
            Assert.False(server.DeviceConnectState);
        }

        [Fact]
        public void SendAndRead_JoinsAReplyLongerThanOneReadBuffer()
        {
            // A 2500-character identity makes the reply long, and SendAndRead is expected to join
            // several reads into the one full line.
            var meter = Bench.StartMeter(1, new string('x', 2500));
            try
            {
                KeysightServer server = Bench.Open(meter.Port);

                Assert.Equal(meter.Identity, server.SendAndRead("*IDN?").StringValue);
            }
            finally
            {
                meter.Stop();
            }
        }

        [Fact]
        public void SendCmd_DropsStrayNewlinesAndSendsTheCommandOnce()
        {
            var meter = Bench.StartMeter(2);
            try
            {
                KeysightServer server = Bench.Open(meter.Port);

                Assert.False(server.SendCmd("VOLT:DC:NULL\n:STAT 1\n").HasError);

                Assert.Equal("1", server.SendAndRead("VOLT:DC:NULL:STAT?").StringValue);
            }
            finally
            {
                meter.Stop();
            }
        }

        [Fact]
        public void SendByteArray_AndReadByteArray_PassBytesUnchanged()
        {
            var meter = Bench.StartMeter(2);
            try
            {
                KeysightServer server = Bench.Open(meter.Port);

                Assert.False(server.SendByteArray(Encoding.UTF8.GetBytes("VOLT:DC:NULL:STAT 1\n")).HasError);
                BaseReturnData read = server.ReadByteArray("VOLT:DC:NULL:STAT?\n");

                // The raw reply keeps the meter's newline terminator, and ReadByteArray is
                // expected to hand it back untouched.
                Assert.Equal("1\n", Encoding.UTF8.GetString(read.ByteArray));
            }
            finally
            {
                meter.Stop();
            }
        }

        [Fact]
        public void ReadString_TimesOutWithoutAReply_AndClearsTheConnectState()
        {
            var meter = Bench.StartMeter(2);
            try
            {
                KeysightServer server = Bench.Open(meter.Port);

                BaseReturnData read = server.ReadString();

                Assert.True(read.HasError);
                Assert.False(server.DeviceConnectState);
            }
            finally
            {
                meter.Stop();
            }
        }

        [Fact]
        public void SendAndRead_ReconnectsWhenTheMeterIsRestarted()
        {
            var meter = Bench.StartMeter(2);
            KeysightServer server = Bench.Open(meter.Port);
            // Stopping closes the old connection, and the new meter listens on the same port under
            // another identity. A reply with that identity therefore proves the query went over a
            // fresh connection.
            meter.Stop();
            var restarted = Bench.StartMeter(2, "Stand-in,DM65 restarted,0,1.0", meter.Port);
            try
            {
                BaseReturnData read = server.SendAndRead("*IDN?");

                Assert.False(read.HasError);
                Assert.Equal(restarted.Identity, read.StringValue);
                Assert.True(server.DeviceConnectState);
            }
            finally
            {
                restarted.Stop();
            }
        }

        [Fact]
        public void CheckConnectState_AndSystemError_FollowTheMeter()
        {
            var meter = Bench.StartMeter(2);
            KeysightServer server = Bench.Open(meter.Port);

            Assert.True(server.CheckConnectState);
            Assert.False(server.ReadSystemError_HasError());
            Assert.False(server.SendCmd("VOLT:DC:NULL:VAL abc").HasError);
            Assert.True(server.ReadSystemError_HasError());
            Assert.False(server.ReadSystemError_HasError());

            meter.Stop();

            // Once the meter has stopped and closed its connections, the state check is expected
            // to report the connection lost.
            Assert.False(server.CheckConnectState);
        }
    }
}
