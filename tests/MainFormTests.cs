/*
 * Drives MainForm in-process through its controls and plays the terminal over loopback TCP: Uplink
 * builds terminal frames with length, address and checksum, and ReadFrame reads one whole frame by
 * its length field. The constructor gives each test a fresh database and a shown form, and Dispose
 * closes that form. The tests set values and channels by writing controls and clicking buttons,
 * then check the frames on the wire and the log or status text. The last two tests drive
 * DevTcpServer and DevTcpClient directly, reopening them after a close or a reset.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CommBaseFunc;
using CommDevice;
using CommInfo;
using Xunit;

namespace GWRtuTest.Tests
{
    public class MainFormTests : IDisposable
    {
        readonly MainForm form;

        public MainFormTests()
        {
            TestSupport.FreshDatabase();
            form = new MainForm();
            form.Show();
        }

        public void Dispose()
        {
            form.Close();
        }

        void Choose(string afn, int fn)
        {
            TestSupport.Choose(form, afn, fn);
        }

        // 打开TCP服务器通道，终端连上后用给定地址登录
        TcpClient OpenServerAndLogIn(string loginAddr)
        {
            int port = TestSupport.FreePort();
            // Index 1 is the channel where the form listens, so tbAddr takes only the port; the
            // client channel at index 0 takes host:port instead.
            form.cbKind.SelectedIndex = 1;
            form.tbAddr.Text = port.ToString();
            form.tbTermAddr.Text = "32010001";
            form.btnOpen.PerformClick();
            TcpClient terminal = Connect(port);
            // The login is C 0xC9, AFN 02, SEQ 0x71 and DT F1; loginAddr may differ from
            // tbTermAddr, which is how a terminal with another address is tried.
            byte[] login = Uplink(0xC9, loginAddr, 0x02, 0x71, "00 00 01 00");
            terminal.GetStream().Write(login, 0, login.Length);
            return terminal;
        }

        // 终端一侧：读一帧
        static byte[] ReadFrame(NetworkStream s)
        {
            // The 10-second timeout makes a frame that never comes fail the test with an
            // IOException instead of hanging it.
            s.ReadTimeout = 10000;
            byte[] head = new byte[6];
            // Read may return fewer bytes than asked, so this loops until all six header bytes are
            // in.
            for (int n = 0; n < 6; )
                n += s.Read(head, n, 6 - n);
            // The user length sits above the two low bits of L, and 8 more bytes cover the header,
            // checksum and end: L 0x8A gives 34 + 8 = 42 bytes.
            int len = ((head[1] | head[2] << 8) >> 2) + 8;
            byte[] f = new byte[len];
            head.CopyTo(f, 0);
            for (int n = 6; n < len; )
                n += s.Read(f, n, len - n);
            return f;
        }

        // 终端一侧：组一帧上行帧
        static byte[] Uplink(byte c, string addr, byte afn, byte seq, string body)
        {
            byte[] b = TestSupport.Hex(body);
            byte[] f = new byte[b.Length + 16];
            // The user part is C, five address bytes, AFN and SEQ plus the body; a 4-byte body
            // gives 12 << 2 | 2 = 0x32, as in the frames checked below.
            int L = ((8 + b.Length) << 2) | 2;
            f[0] = f[5] = 0x68;
            f[1] = f[3] = (byte)L;
            f[2] = f[4] = (byte)(L >> 8);
            f[6] = c;
            // A1 takes characters 2-3 and then 0-1, and A2 the last four hex digits low byte
            // first, so "32010001" becomes 01 32 01 00; A3 at f[11] stays 0.
            f[7] = Convert.ToByte(addr.Substring(2, 2), 16);
            f[8] = Convert.ToByte(addr.Substring(0, 2), 16);
            int a2 = Convert.ToInt32(addr.Substring(4), 16);
            f[9] = (byte)a2;
            f[10] = (byte)(a2 >> 8);
            f[12] = afn;
            f[13] = seq;
            b.CopyTo(f, 14);
            // The checksum is the byte sum from C to the end of the body.
            f[f.Length - 2] = BaseFunction.CheckSum(f, 6, 8 + b.Length);
            f[f.Length - 1] = 0x16;
            return f;
        }

        [Fact]
        public void StartShowsTheCatalogueAndOpensTheDataLog()
        {
            Assert.True(form.cbCommand.Items.Count > 100);
            Assert.Contains("AFN0C F2 终端日历时钟", form.cbCommand.Items.Cast<object>().Select(o => o.ToString()));
            Assert.NotNull(GlbData.log);
        }

        [Fact]
        public void EditedValuesAreSavedToTheDefaultsOrThePlan()
        {
            Choose("04", 1);
            DefaultParaData heart = form.paraList.First(d => d.ID == "HeartTime");
            heart.DataValue = "12";
            form.btnSave.PerformClick();
            Assert.Equal("12", GlbDBAccess.m_acs.GetParaSetData("", "", "2", "1", "HeartTime"));

            form.tbPlan.Text = "1";
            // Choosing another command and then F1 again reloads the list for plan 1, which holds
            // 15 in the fresh database, not the 12 just saved to the defaults.
            Choose("04", 2);
            Choose("04", 1);
            heart = form.paraList.First(d => d.ID == "HeartTime");
            Assert.Equal("15", heart.DataValue);
            heart.DataValue = "20";
            form.btnSave.PerformClick();
            Assert.Equal("20", GlbDBAccess.m_acs.GetParaSetData("1", "0", "2", "1", "HeartTime"));
            // Saving under the plan leaves the default value unchanged.
            Assert.Equal("12", GlbDBAccess.m_acs.GetParaSetData("", "", "2", "1", "HeartTime"));
        }

        [Fact]
        public void SetParameterOnTheTcpClientChannelArrivesAndItsConfirmIsExplained()
        {
            TcpListener terminal = new TcpListener(IPAddress.Loopback, 0);
            terminal.Start();
            form.cbKind.SelectedIndex = 0;
            form.tbAddr.Text = "127.0.0.1:" + ((IPEndPoint)terminal.LocalEndpoint).Port;
            form.tbTermAddr.Text = "32010001";
            form.btnOpen.PerformClick();
            using (TcpClient peer = terminal.AcceptTcpClient())
            {
                // The command is sent only once the status shows that the client channel is
                // connected.
                Assert.True(TestSupport.WaitFor(() => form.lblStatus.Text.Contains("OK")));
                Choose("04", 1);
                form.btnSend.PerformClick();
                byte[] got = ReadFrame(peer.GetStream());
                // The data unit is the stored F1 defaults 05 00 1E 30 01 05 followed by 16 zero
                // bytes, and its 34 user bytes give L 0x8A.
                Assert.Equal(TestSupport.Hex("68 8A 00 8A 00 68 4A 01 32 01 00 02 04 70 00 00 01 00 05 00 1E 30 01 05"
                    + " 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 4E 16"), got);

                // AFN 00 F1 from the terminal confirms the whole command, which the log must
                // report as fully confirmed.
                byte[] confirm = Uplink(0x80, "32010001", 0x00, 0x60, "00 00 01 00");
                peer.GetStream().Write(confirm, 0, confirm.Length);
                Assert.True(TestSupport.WaitFor(() => form.tbLog.Text.Contains("全部确认")));
            }
            terminal.Stop();
        }

        [Fact]
        public void TerminalLogsInToTheTcpServerChannelAndItsAnswerIsExplained()
        {
            using (TcpClient terminal = OpenServerAndLogIn("32010001"))
            {
                NetworkStream s = terminal.GetStream();
                // AFN 00 F3 confirming the login's DT
                Assert.Equal(TestSupport.Hex("68 4A 00 4A 00 68 0B 01 32 01 00 00 00 61 00 00 04 00 02 00 00 01 00 00 A7 16"), ReadFrame(s));

                Choose("0A", 1);
                form.btnSend.PerformClick();
                byte[] query = ReadFrame(s);
                // Only the 18 bytes from the header through DT are compared.
                Assert.Equal(TestSupport.Hex("68 32 00 32 00 68 4B 01 32 01 00 02 0A 60 00 00 01 00"), query.Take(18).ToArray());
                // The answer carries F1's data 05 00 1E 30 01 05, whose third byte 0x1E is the
                // 30-second timeout that the log must show.
                byte[] answer = Uplink(0x88, "32010001", 0x0A, 0x60, "00 00 01 00 05 00 1E 30 01 05");
                s.Write(answer, 0, answer.Length);
                Assert.True(TestSupport.WaitFor(() => form.tbLog.Text.Contains("确认超时时间：30 秒")));
            }
        }

        [Fact]
        public void TerminalWithAnotherAddressIsRefused()
        {
            using (TcpClient terminal = OpenServerAndLogIn("32010002"))
            {
                NetworkStream s = terminal.GetStream();
                s.ReadTimeout = 20000;
                byte[] buf = new byte[64];
                int n;
                // Read gives 0 when the form closes the connection and throws IOException when it
                // resets it; both count as 0, while any frame sent back fails the test.
                try { n = s.Read(buf, 0, buf.Length); } catch (IOException) { n = 0; }
                Assert.Equal(0, n);
            }
        }

        [Fact]
        public void FrameCarriesPnFnPwAndChecksumByTheRules()
        {
            form.tbTermAddr.Text = "32010001";
            // The text box and GlbData.TermAddr differ on purpose, and the A2 low byte 0x0A
            // checked below shows that MakeFrame takes the address from GlbData.TermAddr.
            GlbData.TermAddr = "3201000A";
            Choose("04", 25);
            form.tbPn.Text = "9";
            form.tbPlan.Text = "";
            form.cbCommand.SelectedIndex = form.cbCommand.SelectedIndex;
            form.curPara.Pn = 9;
            byte[] f = form.MakeFrame();
            // DA: Pn 9 is group 2 bit 0; DT: F25 is group 3 bit 0; A2 0x000A
            Assert.Equal(TestSupport.Hex("01 02 01 03"), f.Skip(14).Take(4).ToArray());
            Assert.Equal(0x0A, f[9]);
            int userLen = (f[1] | f[2] << 8) >> 2;
            Assert.Equal(f.Length - 8, userLen);
            // 18 bytes up to DT, 11 bytes of F25 data and the 16-byte PW make 45 = 6 + userLen, so
            // userLen is 39.
            Assert.Equal(18 + 11 + 16, 6 + userLen);
            Assert.Equal(BaseFunction.CheckSum(f, 6, userLen), f[f.Length - 2]);

            // a read carries no PW and asks with C 0x4B
            Choose("0A", 25);
            form.curPara.Pn = 9;
            f = form.MakeFrame();
            Assert.Equal(0x4B, f[6]);
            // 20 bytes are the 6-byte header, C, five address bytes, AFN, SEQ, DA, DT, checksum
            // and end, with no data unit and no PW.
            Assert.Equal(20, f.Length);
        }

        [Fact]
        public void TcpServerListensAgainWhenItIsOpenedAfterClosing()
        {
            int port = TestSupport.FreePort();
            InfoDevice info = new InfoDevice();
            info._Com_Net = 1;
            info._DeviceType = 9;
            info._DeviceAddr = port.ToString();
            DevTcpServer server = new DevTcpServer(info);
            // MaintainDevice starts the server listening and a client connecting proves it;
            // CloseDevice stops it, and the second round checks that it listens again.
            server.MaintainDevice();
            Connect(port).Close();
            server.CloseDevice();

            server.MaintainDevice();
            Assert.Equal(DeviceStatus.Writting, server.GetDeviceStatus());
            Connect(port).Close();
            server.CloseDevice();
        }

        [Fact]
        public void TcpClientConnectsAgainAfterTheTerminalResetTheConnection()
        {
            TcpListener terminal = new TcpListener(IPAddress.Loopback, 0);
            terminal.Start();
            DevTcpClient dev = TestSupport.TcpClientTo(terminal);
            Socket peer = terminal.AcceptSocket();
            Assert.True(TestSupport.WaitFor(() => dev.GetDeviceStatus() == DeviceStatus.OK));
            // A linger of zero makes Close reset the connection instead of ending it in order.
            peer.LingerState = new LingerOption(true, 0);
            peer.Close();

            // MaintainDevice runs again on each poll until the listener has a pending connection,
            // which shows that the client dialled back after the reset.
            Assert.True(TestSupport.WaitFor(() =>
            {
                dev.MaintainDevice();
                return terminal.Pending();
            }));
            // The new connection is accepted and closed so that the client and the listener can
            // shut down.
            terminal.AcceptSocket().Close();
            dev.CloseDevice();
            terminal.Stop();
        }

        /// <summary>
        /// Retries until a connection succeeds, because the listener may not be up on the first
        /// try; c is set inside the lambda.
        /// </summary>
        static TcpClient Connect(int port)
        {
            TcpClient c = null;
            Assert.True(TestSupport.WaitFor(() =>
            {
                try { c = new TcpClient("127.0.0.1", port); return true; }
                catch (SocketException) { return false; }
            }));
            return c;
        }
    }
}
