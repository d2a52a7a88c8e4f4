/*
 * Drives a GSM modem over a serial port or TCP with AT commands, sending queued messages and
 * decoding received PDU-mode ones. MaintainDevice brings the link up one call at a time: it opens
 * the link, sets echo and PDU mode, then asks for new-message notices, and then starts listening,
 * after which receive callbacks fill a byte ring. SmThreadProc then runs the message state
 * machine, and ExpRcvData parses the ring for echoes, prompts, OK, ERROR and +CMTI notices.
 * Outgoing messages enter a 128-slot ring through PutSendMessage; decoded ones raise
 * ReceiveMessageEvent and enter a 128-slot ring read by GetRecvMessage. Both step methods must
 * keep being called.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Net.Sockets;
using System.Net;
using CommInfo;
using CommBaseFunc;

namespace CommDevice
{
    public class DevSMS : IDevice
    {
        /// <summary>
        /// A _Com_Net of 0 selects a serial port built from the stored settings; any other value
        /// selects TCP, and only the endpoint is resolved here because the socket is created in
        /// OpenDevice. Nothing is opened yet: RequestStatus Opened with DevStatus Close makes the
        /// first MaintainDevice call open the device.
        /// </summary>
        public DevSMS(InfoDevice devinfo)
        {
            deviceinfo = devinfo;

            if (deviceinfo._Com_Net == 0)
            {
                StopBits stbits;
                // Codes 0, 1 and 2 map to one, one and a half and two stop bits; any other code
                // maps to StopBits.None.
                switch (deviceinfo._StopBit)
                {
                    case 0:
                        stbits = StopBits.One;
                        break;
                    case 1:
                        stbits = StopBits.OnePointFive;
                        break;
                    case 2:
                        stbits = StopBits.Two;
                        break;
                    default:
                        stbits = StopBits.None;
                        break;
                }

                Parity pmode;
                // Codes 0, 1 and 2 map to none, odd and even; any other code falls back to no
                // parity.
                switch (deviceinfo._ParityMode)
                {
                    case 0:
                        pmode = Parity.None;
                        break;
                    case 1:
                        pmode = Parity.Odd;
                        break;
                    case 2:
                        pmode = Parity.Even;
                        break;
                    default:
                        pmode = Parity.None;
                        break;
                }

                s_port = new SerialPort(deviceinfo._DeviceAddr,
                                          deviceinfo._BaudRate,
                                          pmode,
                                          deviceinfo._DataBit,
                                          stbits);
                s_port.ReadTimeout = 500;
                // Kept in a field so ListenPortStart and ListenPortStop attach and detach this one
                // handler.
                SerialEvent = new SerialDataReceivedEventHandler(this.GetDataReceive);
            }
            else
            {
                int port;
                // _DeviceAddr is either "ip:port" or a bare port number. A bare port connects to
                // the first IPv4 address of the local host.
                int nPos = deviceinfo._DeviceAddr.IndexOf(":");
                IPAddress ip;
                if (nPos != -1)
                {
                    string strIpAddr = deviceinfo._DeviceAddr.Substring(0, nPos);
                    ip = IPAddress.Parse(strIpAddr);
                    port = Convert.ToInt32(deviceinfo._DeviceAddr.Substring(nPos + 1));
                }
                else
                {
                    port = Convert.ToInt32(deviceinfo._DeviceAddr);
                    // The first IPv4 address, since OpenDevice always creates an InterNetwork
                    // socket.
                    ip = Array.Find(Dns.GetHostEntry(Dns.GetHostName()).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
                }
                // If the host has no IPv4 address, Array.Find yields null and the IPEndPoint
                // constructor throws, failing construction; a malformed address or port throws the
                // same way from the parse calls above.
                iep = new IPEndPoint(ip, port);
            }

            RequestStatus = SMSDevStatus.Opened;
            DevStatus = SMSDevStatus.Close;
            // retryCount is the shared limit for open attempts, ERROR replies and Malfunction
            // calls, and count is the single running counter that MaintainDevice, SmThreadProc and
            // ExpRcvData all advance or reset.
            retryCount = 3;
            count = 0;


            // The message state machine starts at the idle point, but SmThreadProc does nothing
            // until setup in MaintainDevice starts listening and moves it to stFirst.
            state = nState.stBeginRest;

        }

        /// <summary>
        /// Starts routing received data into RcvBuf, once, and only on an open device. Serial data
        /// arrives through the DataReceived handler; TCP needs its first asynchronous receive
        /// issued here, after which ReceiveData re-arms itself. MaintainDevice calls this only
        /// after CNMI succeeds and AtCommand has been set to empty, which SmThreadProc and
        /// ExpRcvData depend on because they read AtCommand.Length once listening.
        /// </summary>
        private void ListenPortStart()
        {
            if (!IsListen)
            {
                //允许监听
                if (Opened)
                {
                    IsListen = true;
                    if (deviceinfo._Com_Net == 0)
                        s_port.DataReceived += SerialEvent;
                    else
                        client.BeginReceive(RecvDataBuffer, 0, 1024, SocketFlags.None, new AsyncCallback(this.ReceiveData), client);

                }
            }
        }
        /// <summary>
        /// Clears IsListen and detaches the serial handler. For TCP the receive loop keeps running;
        /// ReceiveData still re-arms but discards the bytes while IsListen is false, and the loop
        /// ends when the socket is closed.
        /// </summary>
        private void ListenPortStop()
        {
            if (IsListen)
            {
                //禁止监听
                IsListen = false;
                if (deviceinfo._Com_Net == 0)
                    s_port.DataReceived -= SerialEvent;
            }
        }

        /// <summary>
        /// Raised on a thread owned by SerialPort. ReadExisting yields text decoded by the port's
        /// encoding, and each char is cast back to a byte into the ring, advancing the write index
        /// modulo 10240. LastReadTime feeds the silence checks in ExpRcvData and SmThreadProc. Any
        /// read failure closes the device.
        /// </summary>
        private void GetDataReceive(object sender, SerialDataReceivedEventArgs e)
        {
            if (IsListen)
            {
                try
                {
                    string receiveData = s_port.ReadExisting();
                    LastReadTime = DateTime.Now;
                    int i = 0;
                    for (i = 0; i < receiveData.Length; i++)
                    {
                        RcvBuf[m_RcvIndex] = (byte)receiveData[i];
                        m_RcvIndex++;
                        m_RcvIndex %= DefaultCapacity;
                    }

                }
                catch (Exception)
                {
                    CloseDevice();
                }

            }
        }

        /// <summary>
        /// Completion callback of the TCP receive loop. Zero bytes means the peer closed the
        /// connection, so the device is closed and the loop ends. Otherwise the bytes are copied
        /// into the ring when listening, and the next receive goes into the same 1024-byte staging
        /// buffer, which can be reused because only one receive is outstanding at a time.
        /// </summary>
        protected virtual void ReceiveData(IAsyncResult iar)
        {
            Socket remote = (Socket)iar.AsyncState;
            try
            {
                int recv = remote.EndReceive(iar);
                if (recv == 0)
                {
                    CloseDevice();
                    DevStatus = SMSDevStatus.Close;
                    return;
                }
                if (IsListen)
                {
                    LastReadTime = DateTime.Now;
                    for (int i = 0; i < recv; i++)
                    {
                        RcvBuf[m_RcvIndex] = RecvDataBuffer[i];
                        m_RcvIndex = (m_RcvIndex + 1) % DefaultCapacity;
                    }
                }
                client.BeginReceive(RecvDataBuffer, 0, 1024, SocketFlags.None, new AsyncCallback(this.ReceiveData), client);
            }
            catch (SocketException e)
            {
                // Only this one error code closes the device; any other socket error ends the
                // receive loop with the device still marked open. After CloseDevice disposes the
                // socket, a pending EndReceive throws ObjectDisposedException, which ends the loop
                // quietly.
                if (10054 == e.ErrorCode)
                {
                    CloseDevice();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }
        /// <summary>
        /// Opens the port or connects the socket, does nothing when already open, and returns
        /// whether the device is open. Exceptions are caught, so a failed attempt returns false and
        /// MaintainDevice counts it toward its retries.
        /// </summary>
        public bool OpenDevice()
        {
            try
            {
                if (!Opened)
                {
                    if (deviceinfo._Com_Net == 0)
                    {
                        s_port.RtsEnable = true;
                        s_port.Open();
                    }
                    else
                    {
                        client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // The 500 ms receive timeout bounds the synchronous Receive in
                        // ReadResponse during setup; a timeout there throws and is read as an
                        // empty reply.
                        client.ReceiveTimeout = 500;
                        client.Connect(iep);
                    }
                    Opened = true;
                }
                return Opened;
            }
            catch (Exception)
            {
                // A socket whose connect failed is released; the next attempt makes a new one.
                if (client != null)
                    client.Close();
                return Opened;
            }

        }

        /// <summary>
        /// Sends the first setup command: echo on and message format 0, which is PDU mode. Echo
        /// matters downstream, because ExpRcvData finds each reply by its echoed AT line and
        /// MaintainDevice must skip a reply that is only the echo. Setting DevStatus to SetPDU
        /// makes the next MaintainDevice call read the answer.
        /// </summary>
        private void InitialPDU()
        {
            if (Opened)
            {
                DevStatus = SMSDevStatus.SetPDU;
                AtCommand = "ATE1 +CMGF=0\r";
                LastSendTime = DateTime.Now;
                if (deviceinfo._Com_Net == 0)
                    s_port.Write(AtCommand);
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(AtCommand);
                    client.Send(buffData);
                }
            }
        }

        /// <summary>
        /// Second setup command; it asks the modem to report each newly stored message with a +CMTI
        /// line carrying its storage index, which ExpRcvData queues for reading.
        /// </summary>
        private void InitialCNMI()
        {
            if (Opened)
            {
                DevStatus = SMSDevStatus.SetCNMI;
                AtCommand = "AT+CNMI=2,1,0,0,0\r";
                LastSendTime = DateTime.Now;
                if (deviceinfo._Com_Net == 0)
                    s_port.Write(AtCommand);
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(AtCommand);
                    client.Send(buffData);
                }
            }
        }


        public bool IsOpen()
        {
            return Opened;
        }

        /// <summary>
        /// Closes the port or socket when open and marks the device Close, which MaintainDevice
        /// treats as a cue to reopen while RequestStatus is Opened. Listening is stopped first so
        /// serial data stops reaching the ring. The ring indexes, queues and message state are
        /// kept, so unparsed bytes survive a reopen. Any other failure is swallowed, leaving Opened
        /// as it was.
        /// </summary>
        public void CloseDevice()
        {
            try
            {
                if (Opened)
                {
                    ListenPortStop();
                    // A lost port or a reset connection makes discarding or shutdown throw; the port
                    // or socket is closed all the same.
                    if (deviceinfo._Com_Net == 0)
                    {
                        try
                        {
                            s_port.DiscardOutBuffer();
                            s_port.DiscardInBuffer();
                        }
                        catch (Exception)
                        {
                        }
                        s_port.Close();
                    }
                    else
                    {
                        try
                        {
                            client.Shutdown(SocketShutdown.Both);
                        }
                        catch (SocketException)
                        {
                        }
                        client.Close();
                    }

                    DevStatus = SMSDevStatus.Close;
                    Opened = false;
                }
            }
            catch (Exception)
            {
            }
        }

        #region SM的内容
        /// <summary>
        /// One message in either queue. In the send queue szSender holds the destination number and
        /// TP_DCS the coding handed to the encoder; in the receive queue it holds the sender, time
        /// and storage index, and TP_DCS is not set.
        /// </summary>
        public struct _SMS_PARAM
        {
            public string szSender;
            public string szTime;
            public string szMsg;
            public short index;
            public SMSCode TP_DCS;
        }
        /// <summary>
        /// The message being sent; SendMessageLength re-encodes it on each retry, so it stays
        /// unchanged until the send ends.
        /// </summary>
        _SMS_PARAM para = new _SMS_PARAM();
        /// <summary>
        /// Message state of SmThreadProc. ExpRcvData also sets it back to stBeginRest after OK,
        /// after the last failed retry, or after a +CMTI notice.
        /// </summary>
        private nState state;

        //收到Index列表队列（最多50条）
        private short[] IndexBuf = new short[50];
        /// <summary>
        /// IndexBuf is a 50-slot ring of storage indexes from +CMTI notices: ExpRcvData writes at
        /// m_Index, GetIndex reads at m_DealIndex, and equal indexes mean empty.
        /// </summary>
        private int m_Index = 0;
        private int m_DealIndex = 0;
        /// <summary>
        /// Storage index of the message being read; GetSMSByIndex puts it into AT+CMGR, and
        /// ExplainCMGLR tags the read message with it because a +CMGR header carries none.
        /// </summary>
        private short index = 0;

        /// <summary>
        /// Decoder for received PDUs and encoder for outgoing ones; after encoding, the encoder's
        /// nLength gives the length for AT+CMGS.
        /// </summary>
        PDU_DeCoding sms = new PDU_DeCoding();
        PDU_EnCoding smsSend = new PDU_EnCoding();
        /// <summary>
        /// stFirst lists unread messages, and stBeginRest is the idle point that picks the next
        /// job. The other states wait for the reply to the command just sent.
        /// </summary>
        private enum nState
        {
            stFirst = 0,
            stBeginRest = 1,
            stSendMessageLength = 2,
            stSendMessage = 3,
            stReadMessage = 4,
            stProcMessage = 5,
            stDeleteMessage=6,
            stListMessage=7
        };
        #region SM相关
        /*发送消息队列的相关变量*/
        private const int MAX_SM_SEND = 128;
        /// <summary>
        /// Send ring: PutSendMessage writes at sms_SendIndex and GetSendMessage reads at
        /// sms_SendDealIndex, both under lock (this); equal indexes mean empty.
        /// </summary>
        _SMS_PARAM[] sms_SendBuf = new _SMS_PARAM[MAX_SM_SEND];
        int sms_SendIndex = 0;
        int sms_SendDealIndex = 0;

        /*接收消息队列的相关变量*/
        private const int MAX_SM_RECV = 128;
        /// <summary>
        /// Receive ring of decoded messages, with the same layout and lock: PutRecvMessage writes
        /// and GetRecvMessage reads.
        /// </summary>
        private _SMS_PARAM[] sms_RcvBuf = new _SMS_PARAM[MAX_SM_RECV];
        int sms_RcvIndex = 0;
        int sms_RcvDealIndex = 0;


        /*从接收缓冲区接收*/
        private const int DefaultCapacity = 10240;
        /// <summary>
        /// Raw byte ring holding everything read from the modem once listening. The receive
        /// callbacks write at m_RcvIndex, and ExpRcvData parses from m_RcvDealIndex; equal indexes
        /// mean nothing new, and both wrap at 10240 by modulo.
        /// </summary>
        private byte[] RcvBuf = new byte[DefaultCapacity];
        private int m_RcvIndex = 0;
        private int m_RcvDealIndex = 0;
        #endregion
        /// <summary>
        /// Copies the oldest decoded message into pSmParam and returns true, or returns false and
        /// leaves pSmParam untouched when the ring is empty. Example: read index 127 and write
        /// index 2 yield slot 127, and the read index wraps to 0.
        /// </summary>
        public bool GetRecvMessage(ref _SMS_PARAM pSmParam)
        {
            bool bResult = false;
            lock (this)                             //SM
            {
                if (sms_RcvDealIndex != sms_RcvIndex)
                {
                    pSmParam = sms_RcvBuf[sms_RcvDealIndex];
                    ++sms_RcvDealIndex;
                    sms_RcvDealIndex %= MAX_SM_RECV;
                    bResult = true;
                }
            }
            return bResult;
        }
        //短信事件
        public delegate void ReceiveMessageHandle(string SendPhoneNumber, string SendTime, string SendContent);
        /// <summary>
        /// Raised from ExplainCMGLR on the thread running SmThreadProc, before the message is
        /// queued, with sender, time and content trimmed.
        /// </summary>
        public event ReceiveMessageHandle ReceiveMessageEvent;

        /// <summary>
        /// Stores the message at the write slot and advances the write index modulo 128; the slot's
        /// TP_DCS keeps whatever it held before.
        /// </summary>
        private void PutRecvMessage(string PhoneNumber, string Content, string datetime,short index)
        {
            lock (this)                             //SM
            {
                sms_RcvBuf[sms_RcvIndex].szSender = PhoneNumber;
                sms_RcvBuf[sms_RcvIndex].szMsg = Content;
                sms_RcvBuf[sms_RcvIndex].szTime = datetime;
                sms_RcvBuf[sms_RcvIndex].index = index;
                ++sms_RcvIndex;
                sms_RcvIndex %= MAX_SM_RECV;
            }
        }
        
        //将发送短信写入队列
        public void PutSendMessage(string PhoneNumber, string Content, SMSCode code)
        {
            // Public entry for outgoing messages; the lock keeps the slot write and the index step
            // together against GetSendMessage. Sending begins the next time SmThreadProc runs at
            // stBeginRest.
            lock (this)                             //SM
            {
                sms_SendBuf[sms_SendIndex].szSender = PhoneNumber;
                sms_SendBuf[sms_SendIndex].szMsg = Content;
                sms_SendBuf[sms_SendIndex].TP_DCS = code;
                ++sms_SendIndex;
                sms_SendIndex %= MAX_SM_SEND;
            }
        }

        /// <summary>
        /// Same pattern as GetRecvMessage; when it returns true, para holds the message
        /// SmThreadProc is about to send.
        /// </summary>
        private bool GetSendMessage(ref _SMS_PARAM pSmParam)
        {
            bool bResult = false;
            lock (this)                             //SM
            {
                if (sms_SendDealIndex != sms_SendIndex)
                {
                    pSmParam = sms_SendBuf[sms_SendDealIndex];
                    ++sms_SendDealIndex;
                    sms_SendDealIndex %= MAX_SM_SEND;
                    bResult = true;
                }
            }
            return bResult;

        }

        /// <summary>
        /// Pops the oldest +CMTI index into p_index, the index field when called from SmThreadProc,
        /// wrapping at 50; returns false when none is waiting.
        /// </summary>
        private bool GetIndex(ref short p_index)
        {
            bool bResult = false;
            lock (this)
            {
                if (m_DealIndex != m_Index)
                {
                    p_index = IndexBuf[m_DealIndex];
                    ++m_DealIndex;
                    m_DealIndex %= 50;
                    bResult = true;
                }
            }
            return bResult;
        }

        /*维护设备*/
        public void MaintainDevice()
        {
            // Link setup and recovery, one step per call. Malfunction is handled first: each call
            // counts, and once count reaches retryCount the device is closed so the following call
            // reopens it. Otherwise, with RequestStatus Opened, Close opens and sends the PDU
            // setup, SetPDU waits for its OK and sends CNMI, and SetCNMI waits for that OK and
            // starts listening. Any other requested status closes the device.
            string strResponse=string.Empty;

            if (DevStatus == SMSDevStatus.Malfunction)
            {
                count++;
                if (count >= retryCount)
                {
                    RequestStatus = SMSDevStatus.Opened;
                    CloseDevice();
                    DevStatus = SMSDevStatus.Close;
                    count = 0;
                }
                return;
            }

            switch (RequestStatus)
            {
                case SMSDevStatus.Opened:

                    switch (DevStatus)
                    {
                        case SMSDevStatus.Close:
                            {
                                OpenDevice();
                                if (Opened)
                                    count = 0;
                                else
                                {
                                    // The first three failed opens raise count to 3, and the
                                    // fourth marks Malfunction and resets count.
                                    if (count >= retryCount)
                                    {
                                        DevStatus = SMSDevStatus.Malfunction;
                                        count = 0;
                                    }
                                    else
                                        count++;
                                    return;
                                }
                                InitialPDU();
                                // BeginTime starts the 120-second wait for the setup reply.
                                BeginTime = DateTime.Now;
                                break;
                            }
                        case SMSDevStatus.SetPDU:
                            {
                                // Setup replies are read straight from the port or socket, because
                                // listening hasn't started and RcvBuf is not yet being filled; an
                                // empty string means nothing arrived or the read timed out.
                                strResponse = ReadResponse();

                                int nLen = strResponse.Length;
                                if (nLen != 0)
                                {
                                    // With echo on, a reply that contains the command and is
                                    // exactly its length is only the echo. Keep waiting, but mark
                                    // Malfunction once 120 seconds have passed since the command
                                    // was sent.
                                    if (strResponse.IndexOf(AtCommand) != -1 && strResponse.Length == AtCommand.Length)
                                    {
                                        if (DateTime.Now - BeginTime >= TimeSpan.FromSeconds(120))
                                        {
                                            DevStatus = SMSDevStatus.Malfunction;
                                            count = 0;
                                        }
                                        break;
                                    }

                                    // OK moves on to the CNMI command; InitialCNMI sets DevStatus
                                    // to SetCNMI.
                                    if (strResponse.IndexOf("OK") != -1)
                                    {
                                        count = 0;
                                        InitialCNMI();
                                        BeginTime = DateTime.Now;
                                    }
                                    // ERROR resends the PDU command and counts the attempt.
                                    if (strResponse.IndexOf("ERROR") != -1)
                                    {
                                        if (count >= retryCount)
                                        {
                                            DevStatus = SMSDevStatus.Malfunction;
                                            count = 0;
                                        }
                                        InitialPDU();
                                        BeginTime = DateTime.Now;
                                        count++;
                                    }
                                }
                                else
                                {
                                    // With no reply, Malfunction is marked only after 120 seconds.
                                    if (DateTime.Now - BeginTime >= TimeSpan.FromSeconds(120))
                                    {
                                        DevStatus = SMSDevStatus.Malfunction;
                                        count = 0;
                                    }
                                }
                            }
                            break;

                        case SMSDevStatus.SetCNMI:
                            {
                                strResponse = ReadResponse();
                                int nLen = strResponse.Length;
                                if (nLen != 0)
                                {
                                    // Same echo-only rule as for the PDU setup.
                                    if (strResponse.IndexOf(AtCommand) != -1 && strResponse.Length == AtCommand.Length)
                                    {
                                        if (DateTime.Now - BeginTime >= TimeSpan.FromSeconds(120))
                                        {
                                            DevStatus = SMSDevStatus.Malfunction;
                                            count = 0;
                                        }
                                        break;
                                    }

                                    // OK completes setup. The device becomes Opened, the message
                                    // machine is set to list unread messages first, listening
                                    // starts, and AtCommand is cleared so no command counts as
                                    // pending.
                                    if (strResponse.IndexOf("OK") != -1)
                                    {
                                        count = 0;
                                        DevStatus = SMSDevStatus.Opened;
                                        state = nState.stFirst;
                                        ListenPortStart();//开启监听
                                        
                                        AtCommand = string.Empty;
                                    }
                                    else
                                    {
                                        // Any reply without OK, not only ERROR, resends the CNMI
                                        // command and counts the attempt.
                                        if (count >= retryCount)
                                        {
                                            DevStatus = SMSDevStatus.Malfunction;
                                            count = 0;
                                        }
                                        InitialCNMI();
                                        BeginTime = DateTime.Now;
                                        count++;
                                    }
                                }
                                else
                                {
                                    if (DateTime.Now - BeginTime >= TimeSpan.FromSeconds(120))
                                    {
                                        DevStatus = SMSDevStatus.Malfunction;
                                        count = 0;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    break;
                default:
                    // A requested status other than Opened, which SetStatus sets for a stop,
                    // closes the device on every call.
                    CloseDevice();
                    break;
            }


        }

        /// <summary>
        /// Command to resend when ExpRcvData sees ERROR and retries remain.
        /// </summary>
        private delegate void RepeatAT();

        /*短信线程*/
        public void SmThreadProc()
        {
            // Message state machine, one step per call. It does nothing until setup has started
            // listening and pauses while the device is in Malfunction.
            if (IsListen == false) return;
            if (DevStatus == SMSDevStatus.Malfunction) return;

            switch (state)
            {
                case nState.stFirst:
                    {
                        // After setup and after each delete, the unread list is fetched first;
                        // stListMessage then waits for its OK, which ExpRcvData parses.
                        ListSMS();
                        state = nState.stListMessage;
                        count = 0;
                    }
                    break;
                case nState.stBeginRest:
                    {
                        // Idle point. Parsing here with no retry command picks up +CMTI notices
                        // into IndexBuf. Queued sends go before queued reads. Stored messages are
                        // deleted only when both queues are empty, no command is pending, and the
                        // last read and last send are both 30 minutes old.
                        ExpRcvData(null);

                        if (GetSendMessage(ref para))
                        {
                            state = nState.stSendMessageLength;
                            SendMessageLength();
                            count = 0;

                        }
                        else
                        {

                            if (GetIndex(ref index))
                            {
                                state = nState.stReadMessage;
                                GetSMSByIndex();
                                count = 0;
                            }
                            else
                            {
                                if (AtCommand.Length == 0 && DateTime.Now >= LastReadTime.AddMinutes(30) && DateTime.Now >= LastSendTime.AddMinutes(30))
                                {
                                    state = nState.stDeleteMessage;
                                    DeleteAllSMS();
                                    count = 0;
                                }


                            }
                        }
                    }
                    break;
                case nState.stSendMessageLength:
                    {
                        // Result 1 means the '>' prompt followed the AT+CMGS echo, so the PDU can
                        // be written. The echo stays unconsumed in the ring, so the next parse
                        // sees the same echo with the PDU and OK after it.
                        if (ExpRcvData( new RepeatAT(this.SendMessageLength)) == 1)
                        {
                            state = nState.stSendMessage;
                            SendMessage();
                        }

                    }
                    break;
                case nState.stSendMessage:
                    {
                        // Result 3 means ERROR was answered by resending AT+CMGS, so the machine
                        // waits for the prompt again. On OK, ExpRcvData has already set the state
                        // back to stBeginRest, and after the last failed retry it does the same,
                        // dropping the message.
                        if (ExpRcvData(new RepeatAT(this.SendMessageLength)) == 3)
                        {
                            state = nState.stSendMessageLength;
                        }
                    }
                    break;

                case nState.stReadMessage:
                    {
                        // Stays here until ExpRcvData sees OK or runs out of retries and moves the
                        // state to stBeginRest; each ERROR resends AT+CMGR for the same index.
                        ExpRcvData(new RepeatAT(this.GetSMSByIndex));
                    }
                    break;
                case nState.stListMessage:
                    {
                        ExpRcvData(new RepeatAT(this.ListSMS));
                    }
                    break;
                case nState.stDeleteMessage:
                    {
                        // Result 2 is the OK for the delete. The state goes to stFirst so the list
                        // is fetched again, overriding the stBeginRest set by ExpRcvData.
                        if (ExpRcvData(new RepeatAT(this.DeleteAllSMS)) == 2)
                            state = nState.stFirst;
                    }
                    break;
                default:
                    break;
            }
        }


        //查询发送短信的长度
        private void SendMessageLength()
        {
            // First half of a send. It encodes para into a PDU kept in EncodedSMS, sends AT+CMGS
            // with the encoder's length, and then waits for the '>' prompt.
            DevStatus = SMSDevStatus.Sending;
            if (Opened)
            {
                EncodedSMS = smsSend.smsEncodedsms(para.szSender, para.szMsg, para.TP_DCS);
                AtCommand = string.Format("AT+CMGS={0}\r", smsSend.nLength);
                LastSendTime = DateTime.Now;
                if (deviceinfo._Com_Net == 0)
                    s_port.Write(AtCommand);
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(AtCommand);
                    client.Send(buffData);
                }
            }
        }

        private void SendMessage()
        {
            // Second half of a send: writes the stored PDU followed by Ctrl-Z (0x1A), which ends
            // PDU entry. AtCommand is left unchanged, so the final OK is matched against the
            // AT+CMGS echo still at the parse position.
            DevStatus = SMSDevStatus.Sending;
            if (Opened)
            {
                LastSendTime = DateTime.Now;
                if (deviceinfo._Com_Net == 0)
                    s_port.Write(string.Format("{0}\x1A", EncodedSMS));
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(string.Format("{0}\x1A", EncodedSMS));
                    client.Send(buffData);
                }
            }
        }

        //通过下标查询短信
        private void GetSMSByIndex()
        {
            // Reads the message at the storage index held in the index field; the reply is matched
            // as AT+CMGR, and ExplainCMGLR decodes its +CMGR block.
            DevStatus = SMSDevStatus.Receiving;
            if (Opened)
            {
                AtCommand = string.Format("AT+CMGR={0}\r", index);
                LastSendTime = DateTime.Now;
                if (deviceinfo._Com_Net == 0)
                    s_port.Write(AtCommand);
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(AtCommand);
                    client.Send(buffData);
                }
            }
        }

        //列表查询短信
        private void ListSMS()
        {
            // Lists messages with status 0, which in PDU mode means received unread; each +CMGL
            // entry in the reply carries its own index.
            DevStatus = SMSDevStatus.Receiving;
            if (Opened)
            {
                AtCommand = string.Format("AT+CMGL=0\r");
                LastSendTime = DateTime.Now;
                if (deviceinfo._Com_Net == 0)
                    s_port.Write(AtCommand);
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(AtCommand);
                    client.Send(buffData);
                }
            }
        }

        //删除短信
        private void DeleteSMS(int index)
        {
            // Deletes one stored message by index, through the same send and pending-command path
            // as the other commands.
            DevStatus = SMSDevStatus.Receiving;
            if (Opened)
            {
                AtCommand = string.Format("AT+CMGD={0}\r", index);
                LastSendTime = DateTime.Now;
                if (deviceinfo._Com_Net == 0)
                    s_port.Write(AtCommand);
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(AtCommand);
                    client.Send(buffData);
                }
            }
        }

        //删除所有短信
        private void DeleteAllSMS()
        {
            // The second parameter is a delete flag; with flag 1 the modem removes the read
            // messages in storage rather than only slot 1.
            DevStatus = SMSDevStatus.Receiving;
            if (Opened)
            {
                AtCommand = string.Format("AT+CMGD=1,1\r");
                LastSendTime = DateTime.Now;
                 if (deviceinfo._Com_Net == 0)
                    s_port.Write(AtCommand);
                else
                {
                    byte[] buffData = Encoding.Default.GetBytes(AtCommand);

                    client.Send(buffData);
                }
            }
        }

        //从接收缓冲区中分析出返回结果
        private int ExpRcvData(RepeatAT repeatproc)
        {
            // Parses RcvBuf from the read position and returns a code: 0 nothing decided, 1 the
            // AT+CMGS prompt, 2 OK, 3 ERROR with the command resent, 4 ERROR with retries used up,
            // 5 OK for a read or list, 6 a read or list block that failed to parse, 7 a timeout
            // that marks Malfunction. Only the four echoes listed here are recognised, and +CMTI
            // lines are taken as new-message notices.
            string[] CheckExp = new string[]{
                                       "AT+CMGS=",
                                       "AT+CMGD=",                     
                                       "AT+CMGR=",
                                       "AT+CMGL="
                                  };
            string strResponse = string.Empty, TargetCmd;
            int nResult = 0, point = 0;
            // Nothing new has arrived while a command is pending: after a full minute with no read
            // and no send, report 7 and mark Malfunction. The loop below then does not run.
            if (m_RcvDealIndex == m_RcvIndex && AtCommand.Length!=0)
            {
                if ( DateTime.Now >= LastReadTime.AddMinutes(1) && DateTime.Now >= LastSendTime.AddMinutes(1))
                {
                    nResult = 7;
                    DevStatus = SMSDevStatus.Malfunction;
                }
            }
            while (m_RcvDealIndex != m_RcvIndex)
            {
                point = 0;
                // An echo starts with AT in either case; the next byte is read modulo the
                // capacity, so an echo that crosses the wrap point is still found.
                if (RcvBuf[m_RcvDealIndex] == 'A' && RcvBuf[(m_RcvDealIndex + 1) % DefaultCapacity] == 'T' ||
                    RcvBuf[m_RcvDealIndex] == 'a' && RcvBuf[(m_RcvDealIndex + 1) % DefaultCapacity] == 't')
                {

                    // Copies everything from the parse position up to the write position (see
                    // GetSubBytes).
                    strResponse = GetSubBytes(RcvBuf, m_RcvDealIndex, m_RcvIndex, DefaultCapacity);
                    string upstrResponse = strResponse.ToUpper();
                    // The echo is looked for in the first 20 characters. AtCommand includes its
                    // trailing \r, so only the exact pending command matches; when no command is
                    // pending, IndexOf of an empty string returns 0 and any of the four echoes
                    // matches.
                    string upperCmd = upstrResponse.Substring(0, Math.Min(upstrResponse.Length, 20));
                    for (int i = 0; i < CheckExp.Length; i++)
                    {
                        if (upperCmd.IndexOf(CheckExp[i]) != -1 && upperCmd.IndexOf(AtCommand) != -1)
                        {
                            // The prompt counts only for AT+CMGS; if OK is also present, the
                            // result is replaced by 2.
                            if (i == 0 && upstrResponse.IndexOf(">") >= 0)
                            {//AT+CMGS=
                                nResult = 1;

                            }

                            // OK ends the command: point moves past it, the retry count resets,
                            // the state returns to stBeginRest, and nothing is left pending.
                            // Example: in AT+CMGD=1,1\r\r\nOK\r\n, OK sits at 14, so point is 16
                            // and the parse position skips the echo and OK, leaving the final line
                            // break.
                            if (upstrResponse.IndexOf("OK") >= 0)
                            {
                                nResult = 2;
                                point = upstrResponse.IndexOf("OK") + 2;
                                count = 0;
                                state = nState.stBeginRest;
                                AtCommand = string.Empty;
                                string strMatch = string.Empty;
                                // For AT+CMGR, the text from the +CMGR: header to just past OK is
                                // cut from the original-case text and decoded; a parse failure
                                // gives 6, otherwise 5.
                                if (i == 2)
                                {
                                    nResult = 5;
                                    int headPos = upstrResponse.IndexOf("+CMGR:");
                                    if (headPos != -1 && headPos < point)
                                    {
                                        strMatch = strResponse.Substring(headPos, point - headPos);
                                        if (!ExplainCMGLR(strMatch))
                                            nResult = 6;
                                    }
                                }
                                // Same for AT+CMGL, whose block can hold several +CMGL: entries.
                                if (i == 3)
                                {
                                    nResult = 5;
                                    int headPos = upstrResponse.IndexOf("+CMGL:");
                                    if (headPos != -1 && headPos < point)
                                    {
                                        strMatch = strResponse.Substring(headPos, point - headPos);
                                        if (!ExplainCMGLR(strMatch))
                                            nResult = 6;
                                    }
                                }
                            }
                            // ERROR moves point past it and counts a failure. While count stays
                            // below retryCount, the command is resent through repeatproc and 3 is
                            // returned; nothing is resent when repeatproc is null, as at
                            // stBeginRest. Otherwise 4 is returned and the pending command is
                            // dropped. With retryCount 3 and count reset on entry, the third ERROR
                            // in a row gives 4.
                            if (upstrResponse.IndexOf("ERROR") >= 0)
                            {
                                point = upstrResponse.IndexOf("ERROR") + 5;
                                count++;
                                if (count < retryCount)
                                {
                                    if (repeatproc != null)
                                    {
                                        repeatproc();
                                        BeginTime = DateTime.Now;
                                        nResult = 3;
                                    }
                                }
                                else
                                {
                                    nResult = 4;
                                    state = nState.stBeginRest;
                                    AtCommand = string.Empty;
                                }
                            }
                            else if (AtCommand.Length!=0 && DateTime.Now >= LastReadTime.AddMinutes(5) && DateTime.Now >= LastSendTime.AddMinutes(5))
                            {
                                // With no ERROR in the reply, a pending command, and no read or
                                // send for five minutes, report 7 and mark Malfunction.
                                nResult = 7;
                                DevStatus = SMSDevStatus.Malfunction;
                            }

                            // When neither OK nor ERROR has arrived yet, point is 0 and the parse
                            // position stays on the echo, so a later call re-reads it once the
                            // rest of the reply is in. The method returns after the first matching
                            // echo.
                            m_RcvDealIndex = (m_RcvDealIndex + point) % DefaultCapacity;
                            return nResult;

                        }

                    }
                }
                // A +CMTI notice, all upper or all lower case, reports a newly stored message. A
                // byte that starts neither a matched echo nor a notice is skipped one at a time.
                if (RcvBuf[m_RcvDealIndex] == '+' && RcvBuf[(m_RcvDealIndex + 1) % DefaultCapacity] == 'C' && RcvBuf[(m_RcvDealIndex + 2) % DefaultCapacity] == 'M' && RcvBuf[(m_RcvDealIndex + 3) % DefaultCapacity] == 'T' && RcvBuf[(m_RcvDealIndex + 4) % DefaultCapacity] == 'I' ||
                    RcvBuf[m_RcvDealIndex] == '+' && RcvBuf[(m_RcvDealIndex + 1) % DefaultCapacity] == 'c' && RcvBuf[(m_RcvDealIndex + 2) % DefaultCapacity] == 'm' && RcvBuf[(m_RcvDealIndex + 3) % DefaultCapacity] == 't' && RcvBuf[(m_RcvDealIndex + 4) % DefaultCapacity] == 'i')
                {

                    if (state != nState.stFirst)
                    {
                        strResponse = GetSubBytes(RcvBuf, m_RcvDealIndex, m_RcvIndex, DefaultCapacity);
                        strResponse = strResponse.ToUpper(); 
                        // Fewer than 15 characters means the notice may be incomplete, so parsing
                        // stops and resumes on a later call. The digits after the first comma, up
                        // to \r, form the index. Example: "+CMTI: "SM",3\r\n" is 15 characters;
                        // the comma is at 11, so num is 12, the digit gives index 3, and the \r at
                        // 13 sets point to 13.
                        if (strResponse.Length < 15) return nResult;
                        short index = 0;
                        int num, i;
                        num = strResponse.IndexOf(',') + 1;

                        for (i = 0; i < strResponse.Length - num; i++)
                        {
                            if (strResponse[num + i] >= '0' && strResponse[num + i] <= '9')
                                index = (short)(index * 10 + (strResponse[num + i] - '0'));
                            if (strResponse[num + i] == '\r')
                            {

                                // The index is queued in the 50-slot ring for GetSMSByIndex.
                                IndexBuf[m_Index] = index;
                                m_Index++;
                                m_Index %= 50;

                                point = num + i;

                                break;
                            }
                        }
                        // No \r yet means the line is incomplete, so it is left for a later call.
                        if (point == 0) return nResult;
                        state = nState.stBeginRest;

                        m_RcvDealIndex = (m_RcvDealIndex + point) % DefaultCapacity;
                    }



                }
                else
                    m_RcvDealIndex = (m_RcvDealIndex + 1) % DefaultCapacity;
            }
            // Reached once the buffer is used up without a matching echo.
            return nResult;
        }


        //分析获得的短信
        private bool ExplainCMGLR(string responsestr)
        {
            // Decodes each +CMGL: or +CMGR: entry in a reply block, raising ReceiveMessageEvent
            // and queuing each message the PDU decoder accepts. Returns false when a header can't
            // be parsed or an entry is too short; a short body stops the whole block at once,
            // while a bad header only skips its entry. A PDU the decoder rejects is skipped
            // without changing the result.
            String add = "";
            String Content = "";
            DateTime time = new DateTime();
            SMSCode cmcd = SMSCode.Bit7;
            String MessageID = "";
            bool isList;
            bool result = true;
            if (responsestr.Contains("+CMGL:") == true)
                isList = true;
            else if (responsestr.Contains("+CMGR:") == true)
                isList = false;
            else
                return true;
            // Splitting on '+' gives one piece per entry with its tag at the start; the piece
            // before the first '+' is empty because the block begins at the header.
            String[] Str = responsestr.Split('+');
            for (int i = 0; i < Str.Length; i++)
            {
                if (Str[i].Length != 0)
                {
                    int indexs;
                    if (isList)
                        indexs = Str[i].IndexOf("CMGL:");
                    else
                        indexs = Str[i].IndexOf("CMGR:");
                    // A piece without the tag gives -1 here. A piece shorter than the tag's
                    // position plus ten characters is counted as a failure and skipped.
                    if (indexs + 10 > Str[i].Length)
                    {
                        result = false;
                        continue;
                    }
                    Str[i] = Str[i].Substring(indexs + 5);
                    String sub = Str[i].Substring(0, Math.Min(20, Str[i].Length));                    
                    short length = 0;
                    short index = 0;
                    int imult = 0;
                    // The header line is taken from the first 20 characters after the tag. A list
                    // header has the index in field 0 and the PDU length in field 3, so " 1,0,,23"
                    // gives index 1 and length 23. A read header has the length in field 2 and
                    // takes the index from the field set before AT+CMGR. A header with too few
                    // fields leaves both at 0.
                    String[] checklength = sub.Split('\r', '\n');
                    if (checklength.Length >= 2)
                    {
                        String[] len = checklength[0].Split(',');
                        if (isList)
                        {
                            if (len.Length >= 4)
                            {
                                int nLength, nIndex;
                                if (!int.TryParse(len[3].Trim('\0'), out nLength) || !int.TryParse(len[0].Trim('\0'), out nIndex))
                                {
                                    result = false;
                                    continue;
                                }
                                length = (short)nLength;
                                index = (short)nIndex;
                            }
                        }
                        else
                        {
                            if (len.Length >= 3)
                            {
                                int nLength;
                                if (!int.TryParse(len[2].Trim('\0'), out nLength))
                                {
                                    result = false;
                                    continue;
                                }
                                length = (short)nLength;                                
                                index = this.index;
                            }
                        }
                    }

                    imult = Str[i].IndexOf("\r\n");
                    // The PDU is cut starting at the line break after the header and runs 18 + 2 ×
                    // length + 4 characters, all of which must be present. Example: length 23
                    // needs 68 characters; the trim then drops the line breaks at both ends.
                    if (imult < 0 || length < 0 || Str[i].Length - imult < 18 + length * 2 + 4)
                        return false;


                    String osms = Str[i].Substring(imult, 18 + length * 2 + 4);
                    String smsString = osms.Trim('\r', '\n');
                    // DecodingMsg fills sender, content, time, coding and an ID through its ref
                    // parameters; only the first three are used, and the storage index comes from
                    // the header.
                    if (sms.DecodingMsg(smsString, ref add, ref Content, ref time, ref cmcd, ref MessageID))
                    {
                        //触发事件
                        if (ReceiveMessageEvent != null)
                        {
                            ReceiveMessageEvent(add.Trim(), time.ToString().Trim(), Content.Trim());
                        }
                        PutRecvMessage(add, Content, time.ToString(),index);
                    }
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Only a stop request asks for the device to be closed; every other status asks for it
        /// open. MaintainDevice acts on the request at its next call.
        /// </summary>
        public void SetStatus(DeviceStatus deviceStatus)
        {
            switch (deviceStatus)
            {
                case DeviceStatus.DEV_STOP_STATUS:
                    RequestStatus = SMSDevStatus.Close;
                    break;
                default:
                    RequestStatus = SMSDevStatus.Opened;
                    break;
            }
        }

        /// <summary>
        /// Synchronous read used only during setup. Serial returns whatever is buffered; TCP takes
        /// up to 50 bytes and waits up to the 500 ms receive timeout. A timeout or any other
        /// failure returns an empty string.
        /// </summary>
        private string ReadResponse()
        {
            try
            {
                if (deviceinfo._Com_Net == 0)
                    return s_port.ReadExisting();
                else
                {
                    byte[] bytes = new byte[50];
                    int recv = client.Receive(bytes);

                    return Encoding.ASCII.GetString(bytes, 0, recv);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }



        }


        /// <summary>
        /// Maps the internal state to the shared status: Opened is working, Idle is idle, the setup
        /// and transfer states are busy, Malfunction is error, and anything else, including Close,
        /// is stop.
        /// </summary>
        public DeviceStatus GetDeviceStatus()
        {
            DeviceStatus status;


            switch (DevStatus)
            {
                case SMSDevStatus.Opened:
                    status = DeviceStatus.DEV_WORKING_STATUS;
                    break;
                case SMSDevStatus.Idle:
                    status = DeviceStatus.DEV_IDLE_STATUS;
                    break;
                case SMSDevStatus.Sending:
                case SMSDevStatus.Receiving:
                case SMSDevStatus.Deleting:
                case SMSDevStatus.SetPDU:
                case SMSDevStatus.SetCNMI:
                    status = DeviceStatus.DEV_BUSY_STATUS;
                    break;
                case SMSDevStatus.Malfunction:
                    status = DeviceStatus.DEV_ERROR_STATUS;
                    break;
                default:
                    status = DeviceStatus.DEV_STOP_STATUS;
                    break;

            }
            return status;

        }

        /// <summary>
        /// Byte-level reads and writes touch no buffer and return 0; messages go through
        /// PutSendMessage and GetRecvMessage.
        /// </summary>
        public int ReadDevice(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public int WriteDevice(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public int DeviceID
        {
            get { return deviceinfo._DeviceID; }
        }
        public int DevType
        {
            get { return deviceinfo._DeviceType; }
        }

        public int WaitSendNum
        {
            // Number of entries waiting in the send ring; adding 128 keeps the difference
            // non-negative after the write index wraps. Example: write 3 and read 126 give (3 −
            // 126 + 128) % 128 = 5.
            get { return (sms_SendIndex - sms_SendDealIndex + MAX_SM_SEND) % MAX_SM_SEND; }
        }

        public float WaitSendPercent
        {
            // The same count as a fraction of 128; 5 waiting gives about 0.039.
            get { return (float)((sms_SendIndex - sms_SendDealIndex + MAX_SM_SEND) % MAX_SM_SEND) / MAX_SM_SEND; }
        }

        public string DeviceName
        { 
            get { return deviceinfo._DeviceName; }        
        }

        /*增加通道信息到设备中*/
        public void AddChannelInfo(ChannelIdentity channel)
        {
            // Keeps one channel; a later call replaces it.
            ChanelInfo = channel;
        }


        /// <summary>
        /// Builds a string from ring slots Begin up to End, the write position, so the char at End
        /// is not included. When Begin == End the result is empty.
        /// </summary>
        private string GetSubBytes(byte[] array, int Begin, int End, int length)
        {
            StringBuilder sb = new StringBuilder();
            // The modulo distance handles the wrap. Example: Begin 10238, End 3 and length 10240
            // give len 5, reading slots 10238, 10239, 0, 1 and 2. Each byte becomes one char, so
            // string positions match ring offsets from Begin, which ExpRcvData relies on when it
            // adds point.
            int len = (End - Begin + length) % length;
            for (int i = 0; i < len; i++)
                sb.Append((Char)array[(Begin + i) % length]);
            return sb.ToString();

        }

        /// <summary>
        /// Staging buffer for one asynchronous TCP receive; ReceiveData copies from it into RcvBuf.
        /// </summary>
        byte[] RecvDataBuffer = new byte[1024];

        string readBuffer = string.Empty;


        private int retryCount;
        private int count;

        /// <summary>
        /// Opened tracks whether the port or socket is open; IsListen tracks whether received data
        /// goes into RcvBuf.
        /// </summary>
        private bool Opened = false;

        private bool IsListen = false;

        private ChannelIdentity ChanelInfo = null;
        #region SM私有域

        /// <summary>
        /// AtCommand is the command awaiting its reply, and it is empty when none is pending.
        /// ExpRcvData matches echoes against it, and the silence checks apply only while it is
        /// non-empty. It stays null until setup first sends a command.
        /// </summary>
        string AtCommand;
        string EncodedSMS;

        /// <summary>
        /// DevStatus is where setup or traffic stands, and RequestStatus is what SetStatus asked
        /// for; MaintainDevice moves DevStatus toward RequestStatus.
        /// </summary>
        SMSDevStatus DevStatus = SMSDevStatus.Close;
        SMSDevStatus RequestStatus = SMSDevStatus.Close;

        /// <summary>
        /// BeginTime times the 120-second setup waits and is reset on resends; LastReadTime and
        /// LastSendTime feed the one-, five- and thirty-minute silence checks.
        /// </summary>
        DateTime BeginTime;
        DateTime LastReadTime;
        DateTime LastSendTime;
        #endregion

        /// <summary>
        /// Only one of s_port and client is used, as chosen by _Com_Net; iep is the TCP endpoint
        /// resolved in the constructor.
        /// </summary>
        SerialPort s_port = null;
        Socket client = null;
        IPEndPoint iep = null;

        SerialDataReceivedEventHandler SerialEvent;

        InfoDevice deviceinfo = null;
    }
}
