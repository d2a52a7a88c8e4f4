/*
 * Runs the main form's serial and SMS channels against a socat pty pair: the test writes on the B
 * end as the terminal or modem and reads what the form sends there. xUnit builds a new instance
 * for each test, so each test gets a rebuilt database, a shown MainForm and an open peer, and
 * Dispose closes the form and stops socat. Two tests use Dev232 and DevSMS directly, without the
 * form. One checks that the serial buffer keeps the newest bytes after an overrun, and the other
 * that a failed modem connection is tried again.
 */
using System;
using System.Linq;
using CommDevice;
using Xunit;

namespace GWRtuTest.Tests
{
    public class SerialChannelTests : IDisposable
    {
        readonly MainForm form;
        readonly PtyPair pty = new PtyPair();

        public SerialChannelTests()
        {
            TestSupport.FreshDatabase();
            form = new MainForm();
            form.Show();
            pty.OpenPeer();
        }

        public void Dispose()
        {
            form.Close();
            pty.Dispose();
        }

        void Choose(string afn, int fn)
        {
            TestSupport.Choose(form, afn, fn);
        }

        // 在pty的A端打开串口通道
        void OpenSerial(string protocol)
        {
            form.cbKind.SelectedIndex = 2;
            form.tbAddr.Text = pty.A;
            form.cbProtocol.SelectedItem = protocol;
            form.btnOpen.PerformClick();
            // The channel counts as open once the status label shows OK, polled with messages
            // pumped.
            Assert.True(TestSupport.WaitFor(() => form.lblStatus.Text.Contains("OK")));
        }

        [Fact]
        public void FrameOnTheSerialLineIsExplainedAndCommandsGoOut()
        {
            OpenSerial("GW");

            // the terminal's side writes an AFN 0C F2 answer
            pty.Write(TestSupport.Hex("68 4A 00 4A 00 68 88 01 32 01 00 02 0C 60 00 00 02 00 30 25 15 13 F2 26 C1 16"));
            // Waiting on the log proves the answer was parsed, not just received.
            Assert.True(TestSupport.WaitFor(() => form.tbLog.Text.Contains("2026年12月13日15时25分30秒")));

            Choose("0C", 2);
            form.btnSend.PerformClick();
            Assert.True(TestSupport.WaitFor(() => pty.Received.Length >= 20));
            // Only the first 18 bytes are compared, so the last two bytes of the sent frame are
            // not checked here.
            Assert.Equal(TestSupport.Hex("68 32 00 32 00 68 4B 01 32 01 00 02 0C 60 00 00 02 00"), pty.Received.Take(18).ToArray());
        }

        [Fact]
        public void ZjFramesArePickedOutForTheZjProtocol()
        {
            OpenSerial("ZJ");
            // 68 A0..A5 68 C L(2) data CS 16, the checksum over everything before it
            pty.Write(TestSupport.Hex("01 68 32 01 00 01 00 00 68 81 01 00 5A E0 16"));
            // The expected log line starts at 68, so the leading 01 must have been skipped.
            Assert.True(TestSupport.WaitFor(() => form.tbLog.Text.Contains("接收 68 32 01 00 01 00 00 68 81 01 00 5A E0 16")));
        }

        [Fact]
        public void SerialChannelKeepsTheNewestBytesWhenItsBufferOverruns()
        {
            CommInfo.InfoDevice info = new CommInfo.InfoDevice();
            info._DeviceType = 1;
            info._DeviceAddr = pty.A;
            info._BaudRate = 9600;
            info._DataBit = 8;
            Dev232 dev = new Dev232(info);
            // One MaintainDevice call opens the port on the A end, and the status must be OK
            // straight after.
            dev.MaintainDevice();
            Assert.Equal(CommInfo.DeviceStatus.OK, dev.GetDeviceStatus());
            byte[] stream = new byte[20000];
            for (int i = 0; i < stream.Length; i++)
                stream[i] = (byte)(i % 251);
            byte[] buf = new byte[10240];

            pty.Write(TestSupport.Slice(stream, 0, 9000));
            int n = 0;
            // n accumulates across polls, and each ReadDevice asks only for what is still missing,
            // so exactly 8000 of the first 9000 bytes are consumed and 1000 stay unread.
            Assert.True(TestSupport.WaitFor(() => (n += dev.ReadDevice(buf, n, 8000 - n)) == 8000));
            // Each pause lets a batch pass through the pty before the next one is written.
            TestSupport.WaitFor(() => false, 500);
            // the write index wraps behind the read index, then the data overruns what is unread
            pty.Write(TestSupport.Slice(stream, 9000, 3000));
            TestSupport.WaitFor(() => false, 500);
            pty.Write(TestSupport.Slice(stream, 12000, 8000));
            TestSupport.WaitFor(() => false, 500);

            // With the later 11000 bytes there are 12000 unread bytes. The test expects a call
            // with count 0 to return what is buffered: at least 9000 bytes, all equal to the
            // newest n bytes of the stream.
            n = dev.ReadDevice(buf, 0, 0);
            Assert.True(n >= 9000, n.ToString());
            Assert.Equal(TestSupport.Slice(stream, 20000 - n, n), TestSupport.Slice(buf, 0, n));
            dev.CloseDevice();
        }

        [Fact]
        public void SmsModemIsTriedAgainAfterItFailedToOpen()
        {
            // FreePort gives a port with no listener, so the four MaintainDevice calls fail to
            // connect and the status must be DEV_ERROR_STATUS.
            int port = TestSupport.FreePort();
            CommInfo.InfoDevice info = new CommInfo.InfoDevice();
            info._Com_Net = 1;
            info._DeviceType = 8;
            info._DeviceAddr = "127.0.0.1:" + port;
            DevSMS sms = new DevSMS(info);
            for (int i = 0; i < 4; i++)
                sms.MaintainDevice();
            Assert.Equal(CommInfo.DeviceStatus.DEV_ERROR_STATUS, sms.GetDeviceStatus());

            System.Net.Sockets.TcpListener modem = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
            modem.Start();
            // Up to five more MaintainDevice calls, stopping as soon as the listener has a pending
            // connection, show that the device tries again after failing.
            for (int i = 0; i < 5 && !modem.Pending(); i++)
                sms.MaintainDevice();
            Assert.True(modem.Pending());
            sms.CloseDevice();
            modem.Stop();
        }

        [Fact]
        public void SmsChannelSendsTheFrameAsPduAndExplainsAnIncomingOne()
        {
            form.cbKind.SelectedIndex = 3;
            form.tbAddr.Text = pty.A;
            form.tbPhone.Text = "8613900000001";
            form.btnOpen.PerformClick();

            // the modem's side: setup, then the listing of unread messages
            Assert.True(TestSupport.WaitFor(() => pty.Text.Contains("ATE1 +CMGF=0\r")));
            pty.Clear();
            pty.Write("ATE1 +CMGF=0\r\r\nOK\r\n");
            Assert.True(TestSupport.WaitFor(() => pty.Text.Contains("AT+CNMI=2,1,0,0,0\r")));
            pty.Clear();
            pty.Write("AT+CNMI=2,1,0,0,0\r\r\nOK\r\n");
            Assert.True(TestSupport.WaitFor(() => pty.Text.Contains("AT+CMGL=0\r")));
            pty.Clear();
            pty.Write("AT+CMGL=0\r\r\nOK\r\n");

            Choose("0C", 2);
            form.btnSend.PerformClick();
            Assert.True(TestSupport.WaitFor(() => pty.Text.Contains("AT+CMGS=")));
            byte[] frame = TestSupport.Hex("68 32 00 32 00 68 4B 01 32 01 00 02 0C 60 00 00 02 00 EF 16");
            PDU_EnCoding enc = new PDU_EnCoding();
            string pdu = enc.smsEncodedsms("8613900000001", DataFrameParse.ParseFunc.ByteArrayToHexString(frame, 0, frame.Length, false), SMSCode.Bit8);
            // The expected length is the encoder's nLength for the frame's hex text sent as 8-bit
            // data, so the channel must encode the frame the same way.
            Assert.True(TestSupport.WaitFor(() => pty.Text.Contains("AT+CMGS=" + enc.nLength + "\r")));
            // The "> " prompt makes the channel send the PDU, ended by Ctrl-Z (0x1A).
            pty.Write("AT+CMGS=" + enc.nLength + "\r\r\n> ");
            Assert.True(TestSupport.WaitFor(() => pty.Text.Contains("\x1A")));
            Assert.Contains(pdu + "\x1A", pty.Text);
            pty.Clear();
            pty.Write("\r\n+CMGS: 7\r\n\r\nOK\r\n");

            // an incoming message holding the terminal's answer
            string deliver = "0891683108501705F0" + "04" + "0D91683109000000F1" + "0004" + "62211351520023"
                + "1A" + "684A004A00688801320100020C600000020030251513F226C116";
            // +CMTI reports a new message at index 3, which the channel must fetch with AT+CMGR=3.
            pty.Write("\r\n+CMTI: \"SM\",3\r\n");
            Assert.True(TestSupport.WaitFor(() => pty.Text.Contains("AT+CMGR=3\r")));
            // The +CMGR length excludes the 9-octet SMSC: deliver has 110 hex digits, which is 55
            // octets, so the field is 46.
            pty.Write("AT+CMGR=3\r\r\n+CMGR: 0,,"+ (deliver.Length / 2 - 9) + "\r\n" + deliver + "\r\n\r\nOK\r\n");
            Assert.True(TestSupport.WaitFor(() => form.tbLog.Text.Contains("2026年12月13日15时25分30秒")));
            Assert.Contains("8613900000001", form.tbLog.Text);
        }
    }
}
