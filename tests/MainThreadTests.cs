/*
 * Drives MainThread and RingBuffer with a loopback TCP listener standing in for the terminal, and
 * checks that a 20-byte frame reaches the receiving delegate whole and exactly once when junk
 * comes before or after it. Received frames land in a list through the static hooks set by
 * TestSupport.ReceiveInto, and the tests keep pumping window messages while polling for them. The
 * first test also reads DataLog.txt from the length it had before the run, so only entries written
 * by this run are searched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using CommDevice;
using CommInfo;
using CommProcess;
using Xunit;

namespace GWRtuTest.Tests
{
    public class MainThreadTests
    {
        [Fact]
        public void FrameFromTheTcpClientChannelComesOutWholeOnceAndJunkIsLogged()
        {
            byte[] good = TestSupport.Hex("68 32 00 32 00 68 4B 01 32 01 00 02 0A 61 00 00 01 00 ED 16");
            byte[] junk = { 0x01, 0x02, 0x03 };
            List<byte[]> got = new List<byte[]>();
            TcpListener terminal = new TcpListener(IPAddress.Loopback, 0);
            terminal.Start();
            using (Form form = TestSupport.ReceiveInto(got))
            {
                MainThread mt = new MainThread();
                // MainThread's parameters are polled until both ParaMana and DeviceList are set,
                // rather than assumed ready when the constructor returns.
                Assert.True(TestSupport.WaitFor(() => mt.ParaMana != null && mt.ParaMana.DeviceList != null));
                // Taking the log's length now lets the later read start at this offset, so ErrRecv
                // lines from earlier runs cannot satisfy the final assertion.
                long logStart = new FileInfo("DataLog.txt").Length;

                InfoDevice info = new InfoDevice();
                info._Com_Net = 1;
                info._DeviceType = 1;
                info._DeviceAddr = "127.0.0.1:" + ((IPEndPoint)terminal.LocalEndpoint).Port;
                mt.ParaMana.LoadDevice(info);
                IDevice dev = (IDevice)mt.ParaMana.DeviceList[1];
                // Blocks until the loaded device's client connects to the listener.
                using (TcpClient peer = terminal.AcceptTcpClient())
                {
                    Assert.True(TestSupport.WaitFor(() => dev.GetDeviceStatus() == DeviceStatus.OK));
                    // The 3 junk bytes go first, so the frame starts at offset 3 of the 23 bytes
                    // written.
                    byte[] stream = new byte[junk.Length + good.Length];
                    junk.CopyTo(stream, 0);
                    good.CopyTo(stream, junk.Length);
                    peer.GetStream().Write(stream, 0, stream.Length);

                    // Frames shorter than 20 bytes are ignored here; only a frame of the good
                    // frame's length counts.
                    Assert.True(TestSupport.WaitFor(() => got.Exists(f => f.Length >= 20)));
                    // A 300 ms pause, with messages still pumped, gives a duplicate delivery time
                    // to arrive before Assert.Single counts.
                    TestSupport.WaitFor(() => false, 300);
                    Assert.Single(got.FindAll(f => f.Length >= 20));
                    Assert.Equal(good, got.Find(f => f.Length >= 20));
                }
                dev.CloseDevice();
                mt.Dispose();
                string log;
                // FileShare.ReadWrite lets the log be opened even if another handle still has it
                // open for writing.
                using (FileStream fs = new FileStream("DataLog.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(logStart, SeekOrigin.Begin);
                    log = new StreamReader(fs).ReadToEnd();
                }
                Assert.Contains("ErrRecv-----\r\n00: 01 02 03 ", log);
            }
            terminal.Stop();
        }

        [Fact]
        public void AFullReadOfTheChannelKeepsTheFrameWaitingInTheRing()
        {
            byte[] good = TestSupport.Hex("68 32 00 32 00 68 4B 01 32 01 00 02 0A 61 00 00 01 00 ED 16");
            List<byte[]> got = new List<byte[]>();
            TcpListener terminal = new TcpListener(IPAddress.Loopback, 0);
            terminal.Start();
            using (Form form = TestSupport.ReceiveInto(got))
            {
                // ParaManage is initialised up front and handed to MainThread, and the device is
                // built directly, so the test drives ring filling and parsing step by step.
                ParaManage pm = new ParaManage();
                pm.InitPara();
                MainThread mt = new MainThread(pm);
                DevTcpClient dev = TestSupport.TcpClientTo(terminal);
                using (TcpClient peer = terminal.AcceptTcpClient())
                {
                    Assert.True(TestSupport.WaitFor(() => dev.GetDeviceStatus() == DeviceStatus.OK));
                    // the first half of the frame waits in the ring for the rest
                    peer.GetStream().Write(good, 0, 10);
                    // The pause lets the 10 bytes reach the channel before the ring is filled from
                    // it.
                    TestSupport.WaitFor(() => false, 300);
                    mt.FillRingBufferFromRevBuf(dev);
                    mt.ExplainData_GW();
                    // the rest and as much junk as fills the ring to its last byte
                    byte[] rest = new byte[10240 - 10];
                    // rest holds the frame's last 10 bytes followed by 10220 zero bytes, so 10 +
                    // 10230 = 10240 bytes cross the channel in all.
                    Array.Copy(good, 10, rest, 0, 10);
                    peer.GetStream().Write(rest, 0, rest.Length);
                    TestSupport.WaitFor(() => false, 500);
                    mt.FillRingBufferFromRevBuf(dev);
                    mt.ExplainData_GW();
                    // The frame must come out whole after the second fill, its first half having
                    // waited in the ring through the first parse.
                    Assert.True(TestSupport.WaitFor(() => got.Count > 0));
                    Assert.Equal(good, got[0]);
                }
                dev.CloseDevice();
                mt.Dispose();
            }
            terminal.Stop();
        }

        [Fact]
        public void RingBufferKeepsTheNewestBytesWhenAWriteOverrunsUnreadData()
        {
            // Values cycle through 0..250, so a slice taken from a wrong offset is unlikely to
            // match the expected bytes.
            byte[] stream = new byte[20000];
            for (int i = 0; i < stream.Length; i++)
                stream[i] = (byte)(i % 251);
            RingBuffer rb = new RingBuffer();
            rb.Write(ref stream, 0, 9000);
            // Setting RecvDealIndex directly marks the first 8000 bytes as consumed, leaving
            // exactly 1000 unread.
            rb.RecvDealIndex = 8000;
            Assert.Equal(TestSupport.Slice(stream, 8000, 1000), rb.ReadRecvData(1000));
            // Asking for one byte more than is unread must throw rather than return partial or
            // stale data.
            Assert.Throws<ArgumentException>(() => rb.ReadRecvData(1001));

            // the write index wraps behind the read index, then a write overruns 1761 unread bytes
            rb.Write(ref stream, 9000, 3000);
            rb.Write(ref stream, 12000, 8000);
            // The unread count is taken modulo RecvSize so it stays correct once RecvIndex has
            // wrapped below RecvDealIndex; 20000 bytes were written in all, yet only the newest
            // 10239 are expected.
            Assert.Equal(10239, (rb.RecvIndex + RingBuffer.RecvSize - rb.RecvDealIndex) % RingBuffer.RecvSize);
            Assert.Equal(TestSupport.Slice(stream, 20000 - 10239, 10239), rb.ReadRecvData(10239));
        }
    }
}
