/*
 * A Windows Forms test master station for 376.1 frames. The user opens one channel (TCP client or
 * server, serial port or SMS modem), picks a command from the GWCmd table, edits its parameter
 * rows and sends the built frame. Load initializes the database and starts MainThread, then waits
 * until its device list exists. btnOpen replaces the device in that list, which CurDevice, the
 * timer and btnSend all read. A change of command, Pn or plan reloads rows into paraList, which is
 * bound to the grid and saved back by btnSave. Received data comes through MainThread's callback
 * or, for SMS, from the timer polling the modem, and is logged with a per-unit explanation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommBaseFunc;
using CommDevice;
using CommInfo;
using CommProcess;
using DataFrameParse;

namespace GWRtuTest
{
    /// <summary>
    /// 主站测试主窗口：通道、命令、收发报文
    /// </summary>
    public partial class MainForm : Form
    {
        #region 控件
        internal ComboBox cbKind = new ComboBox();
        internal TextBox tbAddr = new TextBox();
        internal ComboBox cbProtocol = new ComboBox();
        internal TextBox tbBaud = new TextBox();
        internal TextBox tbDataBit = new TextBox();
        internal ComboBox cbParity = new ComboBox();
        internal ComboBox cbStopBit = new ComboBox();
        internal TextBox tbTermAddr = new TextBox();
        internal TextBox tbPhone = new TextBox();
        internal Button btnOpen = new Button();
        internal ComboBox cbCommand = new ComboBox();
        internal TextBox tbPn = new TextBox();
        internal TextBox tbPlan = new TextBox();
        internal DataGridView dgvPara = new DataGridView();
        internal Button btnSave = new Button();
        internal Button btnSend = new Button();
        internal TextBox tbLog = new TextBox();
        internal Label lblStatus = new Label();
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        #endregion

        /// <summary>
        /// 通讯主线程
        /// </summary>
        internal MainThread mt;
        /// <summary>
        /// 命令目录(GWCmd)
        /// </summary>
        private DataTable dtCmd;
        /// <summary>
        /// 当前选择的命令
        /// </summary>
        internal SetParaData curPara;
        /// <summary>
        /// This list is the grid's data source. It holds ID, DataValue and Addr rows, taken either
        /// from the command's default make-up or from a saved plan.
        /// </summary>
        internal BindingList<DefaultParaData> paraList = new BindingList<DefaultParaData>();
        /// <summary>
        /// Only the low four bits are used as the frame sequence number, so frames count 0 through
        /// 15 and then repeat.
        /// </summary>
        private byte pseq = 0;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each row of controls is laid out left to right by Place. ReloadPara is wired both to a
        /// command change and to leaving the Pn and plan boxes, so curPara and the grid follow the
        /// controls. The 500 ms timer drives the status label and SMS polling.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "GWRtuTest 376.1主站测试";
            ClientSize = new System.Drawing.Size(900, 640);
            string[] kinds = { "TCP客户端", "TCP服务器", "串口", "短信猫" };
            cbKind.Items.AddRange(kinds);
            cbKind.DropDownStyle = ComboBoxStyle.DropDownList;
            cbKind.SelectedIndex = 0;
            tbAddr.Text = "127.0.0.1:9001";
            foreach (string name in new string[] { "GW", "ZJ", "HM", "XLT", "WL", "NW", "XJ", "Managent" })
                cbProtocol.Items.Add(name);
            cbProtocol.DropDownStyle = ComboBoxStyle.DropDownList;
            cbProtocol.SelectedIndex = 0;
            tbBaud.Text = "9600";
            tbDataBit.Text = "8";
            cbParity.Items.AddRange(new string[] { "无校验", "奇校验", "偶校验" });
            cbParity.DropDownStyle = ComboBoxStyle.DropDownList;
            cbParity.SelectedIndex = 0;
            cbStopBit.Items.AddRange(new string[] { "1", "1.5", "2" });
            cbStopBit.DropDownStyle = ComboBoxStyle.DropDownList;
            cbStopBit.SelectedIndex = 0;
            tbTermAddr.Text = "32010001";
            btnOpen.Text = "打开";
            cbCommand.DropDownStyle = ComboBoxStyle.DropDownList;
            tbPn.Text = "0";
            btnSave.Text = "保存";
            btnSend.Text = "发送";
            tbLog.Multiline = true;
            tbLog.ScrollBars = ScrollBars.Both;
            tbLog.ReadOnly = true;
            tbLog.WordWrap = false;
            dgvPara.AllowUserToAddRows = false;
            dgvPara.DataSource = paraList;

            int x = 8, y = 8;
            Place("通道", cbKind, ref x, y, 100); Place("地址", tbAddr, ref x, y, 130); Place("规约", cbProtocol, ref x, y, 80);
            Place("终端地址", tbTermAddr, ref x, y, 80); Place("电话", tbPhone, ref x, y, 110);
            btnOpen.SetBounds(810, y, 80, 23); Controls.Add(btnOpen);
            x = 8; y += 30;
            Place("波特率", tbBaud, ref x, y, 60); Place("数据位", tbDataBit, ref x, y, 30); Place("校验", cbParity, ref x, y, 80);
            Place("停止位", cbStopBit, ref x, y, 50);
            lblStatus.SetBounds(x, y + 4, 880 - x, 23); Controls.Add(lblStatus);
            x = 8; y += 30;
            Place("命令", cbCommand, ref x, y, 400); Place("Pn", tbPn, ref x, y, 40); Place("方案", tbPlan, ref x, y, 40);
            btnSave.SetBounds(x, y, 80, 23); Controls.Add(btnSave);
            btnSend.SetBounds(810, y, 80, 23); Controls.Add(btnSend);
            y += 30;
            dgvPara.SetBounds(8, y, 884, 180); Controls.Add(dgvPara);
            y += 190;
            tbLog.SetBounds(8, y, 884, 640 - y - 8); Controls.Add(tbLog);

            Load += new EventHandler(MainForm_Load);
            btnOpen.Click += new EventHandler(btnOpen_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnSend.Click += new EventHandler(btnSend_Click);
            cbCommand.SelectedIndexChanged += new EventHandler(ReloadPara);
            tbPn.Leave += new EventHandler(ReloadPara);
            tbPlan.Leave += new EventHandler(ReloadPara);
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
        }

        // 标签加控件，从左向右排
        private void Place(string caption, Control ctrl, ref int x, int y, int width)
        {
            Label lbl = new Label();
            lbl.Text = caption;
            lbl.AutoSize = true;
            lbl.Location = new System.Drawing.Point(x, y + 4);
            Controls.Add(lbl);
            // x moves past the label and then past the control plus a 12-pixel gap; because x is
            // passed by ref, the next call on the same row continues from there.
            x += lbl.PreferredWidth + 2;
            ctrl.SetBounds(x, y, width, 23);
            Controls.Add(ctrl);
            x += width + 12;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            GlbDBAccess.Init();
            // 先挂好通知窗口和回调，再启动通讯线程
            MainThread.m_sender = this;
            MainThread.RecvValidDataEvent = new Action<byte[]>(OnRecvData);
            mt = new MainThread();
            // Polls every 10 ms, with no time limit, until MainThread has set ParaMana and its
            // device list; CurDevice and btnOpen rely on both being non-null.
            while (mt.ParaMana == null || mt.ParaMana.DeviceList == null)
                Thread.Sleep(10);

            // UpdateCurPara and MakeFrame index dtCmd.Rows by cbCommand.SelectedIndex, so the rows
            // must stay in the same order as the combo items added from them below.
            dtCmd = GlbDBAccess.m_acs.getTable(
                "select CMDType, CMDInfoClass, CMDAFN, CMDName, CMDPointType from GWCmd order by CMDAFN, CMDInfoClass, ID");
            if (dtCmd == null)
            {
                AppendLog("数据库GWManage.mdb打不开！");
                return;
            }
            foreach (DataRow row in dtCmd.Rows)
                cbCommand.Items.Add(string.Format("AFN{0} F{1} {2}", row["CMDAFN"], row["CMDInfoClass"], row["CMDName"]));
            // Setting SelectedIndex raises SelectedIndexChanged, so ReloadPara fills the grid for
            // the first command.
            if (cbCommand.Items.Count > 0)
                cbCommand.SelectedIndex = 0;
            // The timer starts only when the command table loaded; after the early return there is
            // no status or SMS polling.
            timer.Start();
        }

        #region 通道
        /// <summary>
        /// The channel opened by this form is read from index 1 of the device list. It is null
        /// before MainThread exists or while the list is empty.
        /// </summary>
        private IDevice CurDevice
        {
            get
            {
                if (mt == null || mt.ParaMana.DeviceList.Count == 0)
                    return null;
                return (IDevice)mt.ParaMana.DeviceList[1];
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            InfoDevice info = new InfoDevice();
            // 与ParaManage.LoadDevice一致：串口、短信猫_Com_Net为0，网络为1
            int[] comNet = { 1, 1, 0, 0 };
            // Both arrays are indexed by cbKind.SelectedIndex, so their order must match the kinds
            // list. For example, the SMS modem (index 3) gives _Com_Net 0 and _DeviceType 8.
            int[] devType = { 1, 9, 1, 8 };
            info._Com_Net = comNet[cbKind.SelectedIndex];
            info._DeviceType = devType[cbKind.SelectedIndex];
            info._DeviceAddr = tbAddr.Text.Trim();
            info._BaudRate = int.Parse(tbBaud.Text);
            info._DataBit = int.Parse(tbDataBit.Text);
            info._ParityMode = cbParity.SelectedIndex;
            // The stop-bit index is passed as is: 0, 1 or 2 for "1", "1.5" and "2".
            info._StopBit = cbStopBit.SelectedIndex;
            info._TelNo = tbPhone.Text.Trim();
            // Enum.Parse turns the combo text into the value, so every protocol name in the list
            // must be a ProtocolID member name.
            info._ProtocolType = (ProtocolID)Enum.Parse(typeof(ProtocolID), cbProtocol.Text);
            info._HeartBeatTimeOut = 600;
            // MakeFrame and the TCP server filter in btnSend read this address. btnSend sets it
            // again from the text box before each send.
            GlbData.TermAddr = tbTermAddr.Text.Trim().ToUpper();

            try
            {
                // Closing the old device and loading the new one happen under the list's SyncRoot,
                // so code locking the same object never sees the swap half done.
                lock (mt.ParaMana.DeviceList.SyncRoot)
                {
                    IDevice old = CurDevice;
                    if (old != null)
                        old.CloseDevice();
                    mt.ParaMana.LoadDevice(info);
                }
            }
            catch (Exception ex)
            {
                AppendLog("打开通道失败：" + ex.Message);
                return;
            }
            // The receive handler is attached to the newly loaded DevSMS after every successful
            // open.
            DevSMS sms = CurDevice as DevSMS;
            if (sms != null)
                sms.ReceiveMessageEvent += new DevSMS.ReceiveMessageHandle(OnReceiveMessage);
            AppendLog(string.Format("打开通道 {0} {1}", cbKind.Text, info._DeviceAddr));
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            IDevice dev = CurDevice;
            // Every 500 ms the status is refreshed. For a modem, SmThreadProc runs here on the UI
            // thread, so modem work and OnReceiveMessage run there too, and their exceptions are
            // logged instead of escaping.
            lblStatus.Text = dev == null ? "未打开" : "状态：" + dev.GetDeviceStatus().ToString();
            DevSMS sms = dev as DevSMS;
            if (sms != null)
            {
                try
                {
                    sms.SmThreadProc();
                }
                catch (Exception ex)
                {
                    AppendLog("短信：" + ex.Message);
                }
            }
        }
        #endregion

        #region 命令和参数
        /// <summary>
        /// 按所选命令和Pn、方案更新curPara
        /// </summary>
        private bool UpdateCurPara()
        {
            // Returns false when there is no command table or selection. Otherwise curPara is
            // rebuilt from the current controls, and a Pn that is not a number becomes 0 (no
            // measured point in MakeFrame).
            if (dtCmd == null || cbCommand.SelectedIndex < 0)
                return false;
            DataRow row = dtCmd.Rows[cbCommand.SelectedIndex];
            curPara = new SetParaData();
            curPara.CmdType = row["CMDType"].ToString();
            curPara.Fn = Convert.ToInt32(row["CMDInfoClass"]);
            curPara.FnName = row["CMDName"].ToString();
            int pn;
            curPara.Pn = int.TryParse(tbPn.Text, out pn) ? pn : 0;
            curPara.PlanID = tbPlan.Text.Trim();
            return true;
        }

        private void ReloadPara(object sender, EventArgs e)
        {
            if (!UpdateCurPara())
                return;
            DataTable dt;
            // An empty plan loads the command's default rows. Otherwise it loads the saved rows
            // for that plan, with Pn as InfoID, and that command.
            if (curPara.PlanID == "")
                dt = GlbDBAccess.m_acs.getTableWithParams(
                    "select ShortName, DataValue from GWCmdMakeUp where CMDType = ? and CmdInfoClass = ? order by ID",
                    curPara.CmdType, curPara.Fn.ToString());
            else
                dt = GlbDBAccess.m_acs.getTableWithParams(
                    "select ShortName, DataValue from GWParaSetPlan where PlanID = ? and InfoID = ? and CMDType = ? and CmdInfoClass = ?",
                    curPara.PlanID, curPara.Pn.ToString(), curPara.CmdType, curPara.Fn.ToString());
            // The grid is cleared before the null check, so a failed query leaves it empty.
            paraList.Clear();
            if (dt == null)
                return;
            foreach (DataRow r in dt.Rows)
            {
                DefaultParaData d = new DefaultParaData();
                d.ID = r["ShortName"].ToString();
                d.DataValue = r["DataValue"].ToString();
                // Addr carries Pn only for plan rows, and btnSave passes it back as the row's
                // address.
                d.Addr = curPara.PlanID == "" ? "" : curPara.Pn.ToString();
                paraList.Add(d);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (curPara == null)
                return;
            // EndEdit commits the cell being edited into paraList before the loop reads the
            // values.
            dgvPara.EndEdit();
            foreach (DefaultParaData d in paraList)
                GlbDBAccess.m_acs.UpdateParaSetData(curPara.PlanID, d.Addr, curPara.CmdType, curPara.Fn.ToString(), d.ID, d.DataValue);
            AppendLog("参数已保存");
        }
        #endregion

        #region 发送
        /// <summary>
        /// 组376.1帧：68 L L 68 C A1 A2 A3 AFN SEQ DA DT 数据单元 [PW] CS 16
        /// </summary>
        internal byte[] MakeFrame()
        {
            // This needs a loaded dtCmd, a selected command and a current curPara; btnSend calls
            // UpdateCurPara first.
            DataRow row = dtCmd.Rows[cbCommand.SelectedIndex];
            byte afn = Convert.ToByte(row["CMDAFN"].ToString(), 16);
            int pn = curPara.Pn;
            int fn = curPara.Fn;
            // A scratch buffer: the header takes offsets 0 to 13, DA 14 and 15, DT 16 and 17, and
            // the data unit starts at 18.
            byte[] buf = new byte[8192];
            if (pn > 0)
            {
                // Pn 0 leaves DA as 00 00. Otherwise DA1 holds bit (pn-1)%8 and DA2 the group
                // (pn-1)/8+1, so pn 10 gives DA1 0x02, DA2 2.
                buf[14] = (byte)(1 << ((pn - 1) % 8));
                buf[15] = (byte)((pn - 1) / 8 + 1);
            }
            // For example, fn 25 gives DT1 = 1 << (24 % 8) = 0x01 and DT2 = 24 / 8 = 3.
            buf[16] = (byte)(1 << ((fn - 1) % 8));
            buf[17] = (byte)((fn - 1) / 8);
            // The data unit is written at offset 18, and the returned count is added as its
            // length.
            int len = 18 + MakeFrameFunc.MakeFrame_SetPara(curPara.PlanID, curPara.PlanID == "" ? "" : pn.ToString(),
                curPara.CmdType, ref buf, 18, fn, curPara.FnName);
            // 设置、控制、密钥类命令带16字节消息认证码PW
            bool bPW = afn == 0x04 || afn == 0x05 || afn == 0x06;
            if (bPW)
            {
                // The PW field is sent as 16 zero bytes.
                Array.Clear(buf, len, 16);
                len += 16;
            }
            // User data runs from the control byte at offset 6 to the end of the data and PW. L
            // holds its length shifted left by two with 0x02 in the low bits, written twice low
            // byte first. With no data, 12 bytes give L = 0x32, so 32 00 32 00.
            int userLen = len - 6;
            int L = (userLen << 2) | 0x02;
            buf[0] = 0x68;
            buf[1] = buf[3] = (byte)(L & 0xFF);
            buf[2] = buf[4] = (byte)(L >> 8);
            buf[5] = 0x68;
            buf[6] = (byte)(bPW ? 0x4A : 0x4B);
            string addr = GlbData.TermAddr;
            // The first four hex digits form A1 low byte first: "32010001" gives 01 32. A2 comes
            // from the rest, read as hex or as decimal depending on AddrBase: "0001" gives 01 00.
            buf[7] = Convert.ToByte(addr.Substring(2, 2), 16);
            buf[8] = Convert.ToByte(addr.Substring(0, 2), 16);
            int a2 = GlbData.AddrBase == 1 ? Convert.ToInt32(addr.Substring(4), 16) : int.Parse(addr.Substring(4));
            buf[9] = (byte)(a2 & 0xFF);
            buf[10] = (byte)(a2 >> 8);
            buf[11] = 0x02;
            buf[12] = afn;
            // The sequence number goes in the low four bits; the high nibble is picked by bPW, as
            // the control byte is.
            buf[13] = (byte)((bPW ? 0x70 : 0x60) | (pseq++ & 0x0F));
            // The checksum covers userLen bytes from offset 6, then 0x16 closes the frame. The
            // frame is copied out of the scratch buffer at its exact length, len + 2.
            buf[len] = BaseFunction.CheckSum(buf, 6, userLen);
            buf[len + 1] = 0x16;
            byte[] frame = new byte[len + 2];
            Array.Copy(buf, frame, frame.Length);
            return frame;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            IDevice dev = CurDevice;
            if (dev == null || curPara == null)
            {
                AppendLog("请先打开通道并选择命令");
                return;
            }
            GlbData.TermAddr = tbTermAddr.Text.Trim().ToUpper();
            byte[] frame;
            try
            {
                UpdateCurPara();
                frame = MakeFrame();
            }
            catch (Exception ex)
            {
                AppendLog("组帧失败：" + ex.Message);
                return;
            }

            // Over SMS the frame goes as hex text with SMSCode.Bit8, the form whose 8-bit encoding
            // turns hex pairs into bytes.
            if (dev is DevSMS)
            {
                ((DevSMS)dev).PutSendMessage(tbPhone.Text.Trim(), ParseFunc.ByteArrayToHexString(frame, 0, frame.Length, false), SMSCode.Bit8);
            }
            else if (dev is DevTcpServer)
            {
                DevTcpServer server = (DevTcpServer)dev;
                // Under SockLock, the frame goes to every client whose reported terminal address
                // matches and that is not marked for deletion. With no match nothing is written,
                // but the frame is still logged below.
                lock (server.SockLock)
                {
                    if (server.ClientConnection != null)
                        foreach (DevTcpClient c in server.ClientConnection)
                            if (c.m_sRemoteTerminalAddr == GlbData.TermAddr && !c.m_bNeedDelete)
                                c.WriteDevice(frame, 0, frame.Length);
                }
            }
            else
            {
                dev.WriteDevice(frame, 0, frame.Length);
            }
            mt.SaveDataFrameToLog(frame, "Send");
            AppendLog("发送 " + ParseFunc.ByteArrayToHexStringX(frame, 0, frame.Length));
        }
        #endregion

        #region 接收
        /// <summary>
        /// MainThread收到的数据(在界面线程)
        /// </summary>
        internal void OnRecvData(byte[] data)
        {
            // Only data of at least 20 bytes with 0x68 at offsets 0 and 5 is explained as a frame.
            // A single byte is shown as ASCII text.
            if (data.Length >= 20 && data[0] == 0x68 && data[5] == 0x68)
                AppendLog("接收 " + ParseFunc.ByteArrayToHexStringX(data, 0, data.Length) + "\r\n" + ExplainFrame(data));
            else if (data.Length == 1)
                AppendLog(Encoding.ASCII.GetString(data));
            else
                AppendLog("接收 " + ParseFunc.ByteArrayToHexStringX(data, 0, data.Length));
        }

        /// <summary>
        /// 逐个数据单元标识解释一帧
        /// </summary>
        internal static string ExplainFrame(byte[] f)
        {
            // L shifted right by two gives the user data length, and adding 6 gives the offset
            // just past it: L 0x32 gives end 18. The 6-byte Tp and the 2-byte EC are taken off the
            // end when their flag bits are set.
            int end = 6 + ((f[1] | f[2] << 8) >> 2);
            if ((f[13] & 0x80) != 0) end -= 6;                      // Tp
            if ((f[6] & 0x80) != 0 && (f[6] & 0x20) != 0) end -= 2; // EC
            // 解析函数以数据结束后两字节为界，故复制到数据末尾再留两字节
            byte[] p = new byte[end + 2];
            // Only the bytes up to end are copied, so the two extra bytes stay zero.
            Array.Copy(f, p, end);
            string afn = ParseFunc.GetStringFromByte(f[12]);
            StringBuilder sb = new StringBuilder();
            int idx = 14;
            // Each pass reads a 4-byte DA/DT identifier, then explains every Pn/Fn pair it names
            // in order. ExplainOneFn moves idx past that Fn's data, and an error sets idx to -1,
            // which ends both loops.
            while (idx >= 0 && idx + 4 <= end)
            {
                int[] pns = ParseFunc.GetPnFromPnByte(p[idx], p[idx + 1]);
                int[] fns = ParseFunc.GetFnFromFnByte(p[idx + 2], p[idx + 3]);
                idx += 4;
                int start = idx;
                foreach (int pn in pns)
                    foreach (int fn in fns)
                    {
                        if (idx < 0)
                            break;
                        if (pn > 0)
                            sb.Append("P" + pn + " ");
                        try
                        {
                            sb.Append(ParseFunc.ExplainOneFn(p, afn, fn, ref idx)).Append("\r\n");
                        }
                        catch (Exception ex)
                        {
                            sb.Append("F" + fn + " 解析出错：" + ex.Message + "\r\n");
                            idx = -1;
                        }
                    }
                // 没有数据的数据单元(如00类确认、02类登录)到此为止
                if (idx == start)
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// 收到短信(SmThreadProc在界面定时器里调用，故已在界面线程)；内容是十六进制的帧就当收到的帧解释
        /// </summary>
        private void OnReceiveMessage(string phone, string time, string content)
        {
            AppendLog(string.Format("短信 {0} {1}：{2}", phone, time, content));
            // Content that is not valid hex is only logged. Hex that passes the same frame test as
            // OnRecvData is explained as a received frame.
            byte[] frame = new byte[content.Length / 2];
            try
            {
                ParseFunc.HexStringToByteArray(content, frame, 0, frame.Length, false);
            }
            catch (Exception)
            {
                return;
            }
            if (frame.Length >= 20 && frame[0] == 0x68 && frame[5] == 0x68)
                OnRecvData(frame);
        }
        #endregion

        internal void AppendLog(string text)
        {
            // Each log line is prefixed with the local time as HH:mm:ss.
            tbLog.AppendText(DateTime.Now.ToString("HH:mm:ss ") + text + "\r\n");
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer stops first so no tick polls the device while it closes; the device is
            // closed before MainThread is disposed.
            timer.Stop();
            IDevice dev = CurDevice;
            if (dev != null)
                dev.CloseDevice();
            if (mt != null)
                mt.Dispose();
            base.OnFormClosed(e);
        }
    }
}
