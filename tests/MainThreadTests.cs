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
            using (Form form = new Form())
            {
                IntPtr handle = form.Handle;
                MainThread.m_sender = form;
                MainThread.RecvValidDataEvent = new Action<byte[]>(f => got.Add(f));
                MainThread mt = new MainThread();
                Assert.True(TestSupport.WaitFor(() => mt.ParaMana != null && mt.ParaMana.DeviceList != null));
                long logStart = new FileInfo("DataLog.txt").Length;

                InfoDevice info = new InfoDevice();
                info._Com_Net = 1;
                info._DeviceType = 1;
                info._DeviceAddr = "127.0.0.1:" + ((IPEndPoint)terminal.LocalEndpoint).Port;
                mt.ParaMana.LoadDevice(info);
                IDevice dev = (IDevice)mt.ParaMana.DeviceList[1];
                using (TcpClient peer = terminal.AcceptTcpClient())
                {
                    Assert.True(TestSupport.WaitFor(() => dev.GetDeviceStatus() == DeviceStatus.OK));
                    byte[] stream = new byte[junk.Length + good.Length];
                    junk.CopyTo(stream, 0);
                    good.CopyTo(stream, junk.Length);
                    peer.GetStream().Write(stream, 0, stream.Length);

                    Assert.True(TestSupport.WaitFor(() => got.Exists(f => f.Length >= 20)));
                    TestSupport.WaitFor(() => false, 300);
                    Assert.Single(got.FindAll(f => f.Length >= 20));
                    Assert.Equal(good, got.Find(f => f.Length >= 20));
                }
                dev.CloseDevice();
                mt.Dispose();
                string log;
                using (FileStream fs = new FileStream("DataLog.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(logStart, SeekOrigin.Begin);
                    log = new StreamReader(fs).ReadToEnd();
                }
                Assert.Contains("ErrRecv-----\r\n00: 01 02 03 ", log);
            }
            terminal.Stop();
        }
    }
}
