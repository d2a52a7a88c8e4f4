/*
 * Wraps a serial port as an IDevice: the constructor builds a SerialPort from InfoDevice settings,
 * MaintainDevice is polled to open, reopen or close it according to the requested status, and a
 * DataReceived handler copies incoming bytes into a 10240-byte ring buffer. ReadDevice drains that
 * ring from the read index while WriteBuf, on the port's event thread, appends at the write index;
 * both lock on RecvBuffer. WriteDevice sends only after MaintainDevice has moved the device to
 * Idle. Failed opens are counted, and after retryCount attempts the device sits in DeviceErr until
 * further polls return it to Close for another try.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using CommInfo;

namespace CommDevice
{
     /// <summary>
    /// 串口基类
    /// 实现串口的基本功能，这里的串口为单字节串口不能用于短信猫和其他多字节串口
    /// </summary>
    public class Dev232 : IDevice
    {
        //缓冲区的大小
        const int DefaultCapacity = 10240;
        /// <summary>
        /// When a write would overrun unread data, the read index is pushed forward by at least
        /// this many bytes, dropping the oldest received data so the ring keeps working.
        /// </summary>
        const int _MinimumDiscardByte = 1024;
        //串口 
        public SerialPort s_port = null;
        /// <summary>
        /// Supplies the port settings and the values behind DevType, DeviceName and DeviceID.
        /// </summary>
        public InfoDevice deviceinfo;
        /// <summary>
        /// Set to 3 by the constructor; used both as the limit on consecutive failed opens and as
        /// the number of polls spent in DeviceErr.
        /// </summary>
        private int retryCount = 0;

        /// <summary>
        /// A SerialPort is built only when _Com_Net is 0; otherwise s_port stays null and
        /// OpenDevice returns false. The port is not opened here.
        /// </summary>
        public Dev232(InfoDevice devinfo)
        {
            deviceinfo = devinfo;
            if (deviceinfo._Com_Net == 0)
            {
                // 端口类型串口
                StopBits stop = StopBits.None;
                // 0 maps to One, 1 to OnePointFive and 2 to Two; any other value maps to None.
                switch (deviceinfo._StopBit)
                {
                    case 0:
                        stop = StopBits.One;
                        break;
                    case 1:
                        stop = StopBits.OnePointFive;
                        break;
                    case 2:
                        stop = StopBits.Two;
                        break;
                    default:
                        stop = StopBits.None;
                        break;
                }
                Parity ParityModel;
                // 0 is none, 1 is odd and 2 is even; any other value falls back to no parity.
                switch (deviceinfo._ParityMode)
                {
                    case 0:
                        // 无校验
                        ParityModel = Parity.None;
                        break;
                    case 1:
                        // 奇校验
                        ParityModel = Parity.Odd;
                        break;
                    case 2:
                        // 偶校验
                        ParityModel = Parity.Even;
                        break;
                    default:
                        ParityModel = Parity.None;
                        break;
                }
                //初始化串口状态
                try
                {
                    // If construction throws, the catch leaves s_port null, so later OpenDevice
                    // calls return false.
                    s_port = new SerialPort(
                               deviceinfo._DeviceAddr
                               , deviceinfo._BaudRate
                               , ParityModel
                               , deviceinfo._DataBit
                               , stop
                               );
                    // Reads and writes on the port give up after 5000 ms.
                    s_port.ReadTimeout = 5000;
                    s_port.WriteTimeout = 5000;
                    // The handler is created once and kept so ListenPortStart and ListenPortStop
                    // add and remove the same delegate.
                    SerialEvent = new SerialDataReceivedEventHandler(GetDataReceive);

                }
                catch (Exception err)
                {
                    Debug.WriteLine(err.Message);
                    s_port = null;
                }
            }
            // Starting as Close with Open requested makes the first MaintainDevice call try to
            // open the port.
            DevStatus = DeviceStatus.Close;
            RequestStatus = DeviceStatus.Open;
            retryCount = 3;
            count = 0;
            Opened = false;
            IsListen = false;
            // Ring buffer: RecvIndex equal to RecvDealIndex means nothing is unread.
            RecvBuffer = new byte[DefaultCapacity];
            RecvIndex = 0;
            RecvDealIndex = 0;
        }
        /// <summary>
        /// 状态变量
        /// </summary>
        bool Opened;
        /// <summary>
        /// DevStatus is the actual state; RequestStatus is the wanted state set through SetStatus
        /// and acted on by MaintainDevice.
        /// </summary>
        private DeviceStatus DevStatus;
        /// <summary>
        /// Counts failed opens or polls in DeviceErr; reset to 0 at each state change.
        /// </summary>
        private int  count;
        private DeviceStatus RequestStatus;
       
        #region 操作串口

        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns>成功返回true，失败返回false 如果串口打开返回false</returns>
        public bool OpenDevice()
        {
            try
            {
                // Does nothing and returns false when already open or no port was built; RTS is
                // enabled before opening.
                if ((Opened == false )&& (s_port != null))
                {
                    s_port.RtsEnable = true;
                    s_port.Open();
                    Opened = true;
                    DevStatus = DeviceStatus.Open;
                    return true;
                }
                else
                {
                    
                    return false;
                }
            }
            catch (InvalidOperationException err)
            {
                Debug.WriteLine(err.Message);
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public void CloseDevice()
        {
            try 
            {
                // Pending input and output are discarded before closing; nothing happens if the
                // port is not open. Listening is not stopped here, so MaintainDevice calls
                // ListenPortStop first.
                if ((Opened == true) &&(s_port != null))
                {         
                    s_port.DiscardOutBuffer();
                    s_port.DiscardInBuffer();
                    s_port.Close();
                    Opened = false;
                    DevStatus = DeviceStatus.Close;
                   
                }
            }
            catch(Exception err)
            {
                Debug.WriteLine(err.Message);
            }
        }

        /// <summary>
        /// 从串口接受数据
        /// </summary>
        /// <param name="buffer">目标缓冲区</param>
        /// <param name="offset">偏移量</param>
        /// <param name="count">读取读取的字节数</param>
        /// <returns>实际读取到的字节数，如果串口不可用则返回－1</returns>
        public int ReadDevice(byte[] buffer, int offset, int count)
        {
            // 与串口事件线程的WriteBuf持同一把锁
            lock (RecvBuffer)
            try
            {
                // A count of 0 takes every unread byte, otherwise at most count. Example:
                // RecvIndex 5 and RecvDealIndex 10235 give (5 + 10240 - 10235) % 10240 = 10 unread
                // bytes.
                int num = 0;
                if (count == 0)
                    num = (RecvIndex + DefaultCapacity - RecvDealIndex) % DefaultCapacity;   //取全部数据
                else
                    num = Math.Min((RecvIndex - RecvDealIndex + DefaultCapacity) % DefaultCapacity, count); //取count个数据
                int iCurrPos = offset;
                for (int j = 0; j < num; j++)
                {
                    // Bytes are copied one at a time; the read index wraps at 10240 and the
                    // destination index wraps at the length of buffer.
                    buffer[iCurrPos] = RecvBuffer[RecvDealIndex];
                    RecvDealIndex = ++RecvDealIndex % DefaultCapacity;
                    iCurrPos = ++iCurrPos % buffer.Length;
                }
                // Returns 0 at once when nothing is buffered; this method never waits on the port.
                return num;
            }
            catch (Exception err)
            {
                Debug.WriteLine(err.Message);
                return -1;
            }
                 
        }
        
        /// <summary>
        /// 向串口发送数据
        /// </summary>
        /// <param name="buffer">待发送数据 数组头指针</param>
        /// <param name="offset">偏移量</param>
        /// <param name="count">待发数据长度</param>
        /// <returns>成功为实际发送长度，失败为0</returns>

        public int WriteDevice(byte[] buffer, int offset, int count)
        {
            try
            {
                // Idle is set only by MaintainDevice after a successful open and listener start,
                // so writes before that return 0.
                if (DevStatus != DeviceStatus.Idle)
                    return 0;
                    
                // Copies count bytes from offset into a new array, taking source bytes modulo
                // buffer.Length.
                byte[] mybuffer = new byte[count];

                for (int i = 0; i < count;i++)
                    mybuffer[i] = buffer[(offset + i) % buffer.Length];
                // A timeout or port error throws and is reported as 0 sent.
                s_port.Write(mybuffer, 0, count);
                return count;
            }
            catch (Exception err)
            {
                Debug.WriteLine(err.Message);
                return 0;

            }

        }

        /// <summary>
        /// 心跳函数，用来保持通讯口的链接
        /// </summary>
        public void MaintainDevice()
        {
            // In DeviceErr each call only counts; after retryCount calls the device returns to
            // Close with Open requested, so the next call tries to open again.
            if (DevStatus == DeviceStatus.DeviceErr)
            {
                count++;
                if (count >= retryCount)
                {
                    RequestStatus = DeviceStatus.Open;
                    DevStatus = DeviceStatus.Close;
                    count = 0;
                }
                return;
            }
            // An Open or Idle request opens a closed port; any other request stops listening and
            // closes the port.
            switch(RequestStatus)
            {
                case DeviceStatus.Open:
                case DeviceStatus.Idle:
                    {
                        if (DevStatus == DeviceStatus.Close)
                        {
                            OpenDevice();
                            if (Opened == false)
                            {
                                // After retryCount consecutive failed opens the device moves to
                                // DeviceErr.
                                if(++count >= retryCount)
                                {
                                    DevStatus = DeviceStatus.DeviceErr;
                                    count = 0;
                                }
                                return;
                            }
                            count = 0;
                            // Listening starts before Idle is set, so data arriving after writes
                            // are allowed is captured.
                            ListenPortStart();
                            DevStatus = DeviceStatus.Idle;
                        }
                    }
                    break;
                default:
                    {
                        ListenPortStop();
                        CloseDevice();
                    }
                    break;
            }
        }

        /// <summary>
        /// Only records the request; the next MaintainDevice call acts on it.
        /// </summary>
        public void SetStatus(DeviceStatus deviceStatus)
        {
            RequestStatus = deviceStatus;
        }

        public DeviceStatus GetDeviceStatus()
        {
            return DevStatus;
        }
        #endregion

        #region 串口的消息反馈

        private bool IsListen;
        /// <summary>
        /// 启动串口监听
        /// </summary>
        private void ListenPortStart()
        {
            // The flag keeps the handler from being attached twice, and it is only attached to an
            // open port.
            if (IsListen == false)
            {
                if (Opened)
                {
                    IsListen = true;
                    s_port.DataReceived += SerialEvent;
                }
            }
        }

        /// <summary>
        /// 停止串口监听
        /// </summary>
        private void ListenPortStop()
        {
            // Detaches only if attached, keeping IsListen and the subscription in step.
            if (IsListen)
            {
                IsListen = false;
                s_port.DataReceived -= SerialEvent;
            }
        }

        System.IO.Ports.SerialDataReceivedEventHandler SerialEvent = null;
        /// <summary>
        /// Scratch array used on the event thread to pull bytes from the port before they enter the
        /// ring.
        /// </summary>
        private byte[] recvCache = new byte[DefaultCapacity];
        /// <summary>
        /// 串口收到消息后的处理函数
        /// </summary>
        private void GetDataReceive(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Drops events that arrive after listening was stopped.
            if (IsListen == false)
                return ;
            try
            {
                if (s_port.BytesToRead > 0)
                {
                    
                    // Reads what the port reports as waiting; Read returns how many bytes it
                    // actually took.
                    int num = s_port.Read(recvCache, 0, s_port.BytesToRead);//将数据由串口导入缓冲区
                    WriteBuf(ref recvCache, 0, num); 
                }
            }
            catch (Exception)
            {
                // Any read failure closes the port and sets DevStatus to Close, so MaintainDevice
                // reopens it while Open is requested.
                CloseDevice();
            }

        }
        #endregion

        #region IDevice 成员
        /// <summary>
        /// Shared between the event thread and readers; also the lock object for ReadDevice and
        /// WriteBuf.
        /// </summary>
        private byte[] RecvBuffer; //缓冲区用于保存接受到的数据。
        private int RecvIndex ;    //写实际数据的索引
        private int RecvDealIndex ; //读数据的索引
        private ChannelIdentity ChanelInfo = null;
        /// <summary>
        /// Links both ways: the device keeps the channel and the channel's Device points back here.
        /// </summary>
        public void AddChannelInfo(ChannelIdentity channel)
        {
            ChanelInfo = channel;
            channel.Device = this;
        }
       
        /// <summary>
        /// 向缓冲区写入数据
        /// </summary>
        /// <param name="buffer">待写入数据</param>
        /// <param name="offset">偏移量</param>
        /// <param name="count">待写入数据长度</param>
        /// <returns>成功返回实际写入数据长度，失败返回0</returns>
        private int WriteBuf(ref byte[] buffer, int offset, int count)
        {
            // Argument checks throw inside the try, so bad input is logged and returns 0 rather
            // than escaping to the event thread.
            lock (RecvBuffer)
            try
            {
                if (buffer == null)
                {
                    throw new ArgumentNullException("buffer"
                      , "ArgumentNull_Buffer");
                }
                if (offset < 0)
                {
                    throw new ArgumentOutOfRangeException("offset"
                        , "ArgumentOutOfRange_NeedNonNegNumRequired");
                }
                if (count < 0)
                {
                    throw new ArgumentOutOfRangeException("count"
                        , "ArgumentOutOfRange_NeedNonNegNumRequired");
                }
                if (buffer.Length - offset < count)
                {
                    throw new ArgumentException("Argument_InvalidOffLen");
                }

                //顺序写
                int unread = (RecvIndex + DefaultCapacity - RecvDealIndex) % DefaultCapacity;
                // Requiring strictly less than capacity keeps one slot empty, so a full ring never
                // looks the same as an empty one. Example: RecvIndex 10000 and count 500 exceed
                // the end, so 240 bytes go to the tail, 260 to the start, and RecvIndex becomes
                // 260.
                if (unread + count < DefaultCapacity )  //余量足够
                {
                    if(RecvIndex + count < DefaultCapacity)  //不用换头
                        Buffer.BlockCopy(buffer, offset, RecvBuffer, RecvIndex, count);
                    else  //分两次换头
                    {
                        Buffer.BlockCopy(buffer, offset, RecvBuffer, RecvIndex, DefaultCapacity - RecvIndex);   //先拷贝从索引到结尾
                        Buffer.BlockCopy(buffer, offset + (DefaultCapacity - RecvIndex), RecvBuffer, 0, count - (DefaultCapacity - RecvIndex));  //再拷贝缓冲区头到余下长度
                    }
                    RecvIndex = (RecvIndex + count) % DefaultCapacity;
                }
                else //余量不足
                {
                    // The data is written even when it overruns unread bytes. Example: with 10000
                    // unread and 500 new bytes the overrun is 10000 + 500 - 10240 + 1 = 261, below
                    // 1024, so the read index moves 1024 and 9476 bytes stay unread.
                    if( RecvIndex + count < DefaultCapacity)  //不用换头
                        Buffer.BlockCopy(buffer, offset, RecvBuffer, RecvIndex, count);
                    else //分两次换头
                    {  
                        Buffer.BlockCopy(buffer, offset, RecvBuffer, RecvIndex, DefaultCapacity - RecvIndex);   //先拷贝从索引到结尾
                        Buffer.BlockCopy(buffer, offset + (DefaultCapacity - RecvIndex), RecvBuffer, 0, count - (DefaultCapacity - RecvIndex));  //再拷贝缓冲区头到余下长度                       
                    }
                    RecvIndex = (RecvIndex + count) % DefaultCapacity;
                    // _MinimumDiscardByte bytes of unread data are skipped, or every overwritten
                    // byte if the overrun is larger.
                    RecvDealIndex = (RecvDealIndex + Math.Max(unread + count - DefaultCapacity + 1, _MinimumDiscardByte)) % DefaultCapacity;
                }
                // Returns the full count in both branches, because overruns drop old data rather
                // than new data.
                return count;
            }
            catch (Exception err)
            {
                Debug.WriteLine(err.Message);
                return 0;
            }
        }

        /// <summary>
        /// Identity properties read straight from deviceinfo.
        /// </summary>
        public int DevType
        {
            get { return deviceinfo._DeviceType; }
        }
        public string DeviceName
        {
            get { return deviceinfo._DeviceName; }
        }
        public int DeviceID
        {
            get { return deviceinfo._DeviceID; }
        }

        #endregion
    }
}
