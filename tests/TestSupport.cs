/*
 * Shared helpers for the tests: a polling wait that keeps pumping window messages, hex and slice
 * helpers, command selection on MainForm and a database reset. There are also hooks that capture
 * frames from MainThread, and a socat-made pty pair whose B end a background thread reads. Test
 * parallelization is switched off because the tests share the static MainThread hooks, the
 * database file and DataLog.txt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GWRtuTest.Tests
{
    static class TestSupport
    {
        // 处理窗口消息直到条件成立或超时
        public static bool WaitFor(Func<bool> done, int milliseconds = 10000)
        {
            // Each pass checks done first, so a condition that is already true returns at once;
            // otherwise DoEvents runs queued messages and the thread sleeps 10 ms. When done is
            // always false, as some tests pass it, the call is a fixed pause that still pumps
            // messages and returns false.
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        // 在窗口的命令目录里选AFN和Fn
        public static void Choose(MainForm form, string afn, int fn)
        {
            // The trailing space in the prefix keeps F2 from also matching F20 and the like; First
            // throws InvalidOperationException when nothing matches.
            form.cbCommand.SelectedIndex = form.cbCommand.Items.IndexOf(
                System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<object>(form.cbCommand.Items),
                    o => o.ToString().StartsWith("AFN" + afn + " F" + fn + " ")));
        }

        // 由GWManage.sql重建数据库
        public static void FreshDatabase()
        {
            System.IO.File.Delete("GWManage.mdb");
            CommBaseFunc.GlbDBAccess.Init();
        }

        // MainThread把收到的帧交给这个窗口，放进got
        public static Form ReceiveInto(List<byte[]> got)
        {
            Form form = new Form();
            // Reading Handle forces the window handle to be created so the form can take messages
            // sent to it; the caller owns and disposes the form.
            IntPtr handle = form.Handle;
            CommProcess.MainThread.m_sender = form;
            // Both hooks are static, so each call replaces the previous test's form and list.
            CommProcess.MainThread.RecvValidDataEvent = new Action<byte[]>(f => got.Add(f));
            return form;
        }

        // 连向terminal的TCP客户端通道
        public static CommDevice.DevTcpClient TcpClientTo(System.Net.Sockets.TcpListener terminal)
        {
            CommInfo.InfoDevice info = new CommInfo.InfoDevice();
            info._Com_Net = 1;
            info._DeviceType = 1;
            info._DeviceAddr = "127.0.0.1:" + ((System.Net.IPEndPoint)terminal.LocalEndpoint).Port;
            CommDevice.DevTcpClient dev = new CommDevice.DevTcpClient(info);
            // One MaintainDevice call starts the connection; the caller must still accept it on
            // terminal.
            dev.MaintainDevice();
            return dev;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which Stop releases again before it is
            // returned.
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static byte[] Slice(byte[] b, int start, int len)
        {
            byte[] r = new byte[len];
            Array.Copy(b, start, r, 0, len);
            return r;
        }

        public static byte[] Hex(string hex)
        {
            // Spaces are removed and each pair of digits becomes one byte, so "68 32" gives {
            // 0x68, 0x32 }.
            hex = hex.Replace(" ", "");
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return b;
        }
    }
}

namespace GWRtuTest.Tests
{
    /// <summary>
    /// socat造的一对pty：A给被测设备，B由测试当对端
    /// </summary>
    sealed class PtyPair : IDisposable
    {
        public readonly string A, B;
        readonly Process socat;
        System.IO.FileStream peer, peerOut;
        readonly List<byte> received = new List<byte>();

        public PtyPair()
        {
            // A random eight-character suffix keeps the link paths of separate pairs apart; A and
            // B are the two socat links.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gwpty" + Guid.NewGuid().ToString("N").Substring(0, 8));
            A = dir + "A";
            B = dir + "B";
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + A + " pty,raw,echo=0,link=" + B) { UseShellExecute = false });
            // The constructor waits for both links to exist, since socat creates them after it
            // starts.
            Assert.True(TestSupport.WaitFor(() => System.IO.File.Exists(A) && System.IO.File.Exists(B)));
        }

        // 打开B端并在后台收数
        public void OpenPeer()
        {
            // Separate read and write streams on B let the background reader block in Read while
            // tests write; a buffer size of 1 keeps data from lingering in FileStream buffers.
            peer = new System.IO.FileStream(B, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite, 1);
            peerOut = new System.IO.FileStream(B, System.IO.FileMode.Open, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite, 1);
            System.IO.FileStream s = peer;
            new Thread(() =>
            {
                byte[] chunk = new byte[1024];
                int n;
                try
                {
                    // The reader stops when Read returns 0 or throws, and any exception is
                    // swallowed so the thread ends quietly.
                    while ((n = s.Read(chunk, 0, chunk.Length)) > 0)
                        lock (received)
                            for (int i = 0; i < n; i++) received.Add(chunk[i]);
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Write(byte[] b)
        {
            peerOut.Write(b, 0, b.Length);
            peerOut.Flush();
        }

        public void Write(string text)
        {
            Write(System.Text.Encoding.ASCII.GetBytes(text));
        }

        public byte[] Received
        {
            // Returns a copy taken under the lock, so callers never touch the list while the
            // reader appends to it.
            get { lock (received) return received.ToArray(); }
        }

        public string Text
        {
            get { return System.Text.Encoding.ASCII.GetString(Received); }
        }

        public void Clear()
        {
            lock (received) received.Clear();
        }

        public void Dispose()
        {
            // socat is killed only if it is still running, then the call waits for it to exit.
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit();
        }
    }
}
