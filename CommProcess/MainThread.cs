/*
 * Runs a background worker that moves raw bytes from the current communication device into a ring
 * buffer, cuts out frames in either the GW or the ZJ layout, logs them, and posts each frame to a
 * UI control through BeginInvoke. The parameterless constructor starts the worker. The worker sets
 * up global data and a ParaManage device table, then loops forever: every 30 ms it reads and
 * parses, on every 20th pass it maintains the devices, and on every 50th pass it clears network
 * garbage. Bytes the parsers reject go to AddErrByte, which collects them, forwards certain single
 * characters, and recognises two further layouts ending in 0x16. Other threads share the device
 * table through its SyncRoot lock and the log stream through a lock on the stream itself.
 */
using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using CommInfo;
using CommDevice;
using CommBaseFunc;
using System.Text;
using CommProcess.Properties;

namespace CommProcess
{
    /// <summary>
    /// 主线程类:
    /// 1、初始化参数管理类
    /// </summary>
    public class MainThread:System.IDisposable
    {
        /// <summary>
        /// 环形buffer的长度；
        /// </summary>
        private const int MAX_BUF_NUM_GW = 10240;

        /// <summary>
        /// 接受有效数据后通知界面线程的回调函数委托
        /// </summary>
        public static System.Delegate RecvValidDataEvent;
        /// <summary>
        /// 下载程序过程中通知界面线程的回调函数委托；
        /// </summary>
        public static System.Delegate RecvDownloadDataEvent;
        /// <summary>
        /// 主工作线程
        /// </summary>
        private Thread workThread;

        /// <summary>
        /// 当前设备的信息；
        /// </summary>
        public InfoDevice CurInfoDev;

        /// <summary>
        /// 参数管理类对象；
        /// </summary>
        public ParaManage ParaMana = null;

        /// <summary>
        /// 通知数据的上层窗口；
        /// </summary>
        public static ContainerControl m_sender;
        public static ContainerControl m_senderFileTrans = null;         //通知文件上传数据的上层窗口；

        /// <summary>
        /// 协议解析模块需要引用的临时的环形buffer；
        /// </summary>
        RingBuffer _rb = new RingBuffer();
        /// <summary>
        /// Static ring shared by every instance. ExplainData_GW appends each GW frame whose byte at
        /// offset 12 is 15 and advances this ring's write index modulo MAX_BUF_NUM_GW. Nothing in
        /// this class moves its read index.
        /// </summary>
        public static RingBuffer _rbFileTrans = new RingBuffer();      //保存文件下载使用的环形buffer；
        

       ///<summary>
        ///保存不能有效解析的数据
       ///</summary>
        private byte[] Err_Msg = new byte[10240];
        /// <summary>
        /// Number of bytes held in Err_Msg. AddErrByte writes at this index and resets it when it
        /// reaches 200, the size the constructors give Err_Msg, so writes stay within the array.
        /// </summary>
        private int ErrMsgCount = 0;
        /// <summary>
        /// 构造函数:
        /// 初始化参数列表;
        /// 启动工作线程；
        /// </summary>
        public MainThread()
        {
            m_senderFileTrans = null;
            // The worker thread started below replaces ParaMana. Callers of this constructor
            // therefore see it as null until InitialServer has created and initialised a
            // ParaManage.
            ParaMana = null;
            CurInfoDev = new InfoDevice();
            // Replaces the 10240-byte field initialiser with the 200-byte size that AddErrByte
            // flushes at.
            Err_Msg = new byte[200];
            ErrMsgCount = 0;
            
            //初始化工作线程。
            workThread = new Thread(InitialServer);
            workThread.Name = "MainThread";
            // Below-normal priority lets the UI thread and other normal-priority threads run ahead
            // of this polling loop.
            workThread.Priority = ThreadPriority.BelowNormal;
            // As a background thread it does not keep the process alive, which matters because
            // MainProcess never returns.
            workThread.IsBackground = true;
            workThread.Start();
        } 
        /// <summary>
        /// 构造函数:
        /// 初始化参数列表;
        /// 根据定义的参数对MianThread类中的各变量进行初始化
        /// </summary>
        /// <param name="pParaManage"></param>
        public MainThread(ParaManage pParaManage)
        {
            // This constructor starts no worker thread, so InitialServer and MainProcess only run
            // if the caller invokes them. The given ParaManage is used as is.
            ParaMana = null;
            CurInfoDev = new InfoDevice();
            Err_Msg = new byte[200];
            ErrMsgCount = 0;
            ParaMana = pParaManage;
        }
        /// <summary>
        /// 初始化工作引擎的本体；
        /// </summary>
        public void InitialServer()
        {
            // Runs on the worker thread. Global data and the device table are both set up before
            // the loop, which reads ParaMana.DeviceList on its first pass.
            GlbData.Init();
            ParaMana = new ParaManage();
            ParaMana.InitPara();
            
            // MainProcess loops forever, so this call never returns; the thread ends only when
            // aborted or when the process exits.
            MainProcess();
        }
        /// <summary>
        /// 服务线程的主循环过程；
        /// </summary>
        public void MainProcess()
        {
            // Pass counter; at 64 bits it cannot wrap at one pass per 30 ms in any realistic run
            // time.
            UInt64 lLoopCount = 0;
            while (true)
            {
                // Each pass sleeps 30 ms. The modulo tests below therefore run device maintenance
                // about every 600 ms and garbage clearing about every 1.5 s, plus processing time.
                // Both also run on the first pass, when the count is 0.
                Thread.Sleep(30);  
                if (lLoopCount % 20 == 0)          //每过一个循环节处理一次设备管理；
                {
                    DeviceManage();
                }

                if (lLoopCount % 50 == 0)//定时清理内存中的数据；
                {
                    ClearGprsGarbage();
                }



                // This lock is held through the read and the parse. DeviceManage and
                // ClearGprsGarbage take the same lock, so code that locks SyncRoot cannot swap the
                // device fetched below while it is in use.
                lock (ParaMana.DeviceList.SyncRoot)
                if (ParaMana.DeviceList != null && ParaMana.DeviceList.Count > 0)
                {
                    // Only the entry with key 1 is served; LoadDevice always gives its single
                    // device ID 1.
                    IDevice dev = (IDevice)ParaMana.DeviceList[1];
                    // Serial ports are read only while their status is OK. Device types other than
                    // serial and TCP server are not read here but still reach ExplainData.
                    if (dev.DevType == DeviceType.SerialPort)       //串口
                    {
                        if (dev.GetDeviceStatus() == DeviceStatus.OK)       //如果通讯是正常的话，就进行数据处理；                        
                        {
                            FillRingBufferFromRevBuf(dev);         //从底层buf中搬移数据
                        }
                    }
                    else if (dev.DevType == DeviceType.TCPServer)  //TCP服务器
                    {
                        ArrayList clientList = ((DevTcpServer)dev).ClientConnection;
                        // A TCP server may hold several clients. Only the one whose terminal
                        // address matches GlbData.TermAddr is read, and if none matches nothing is
                        // read on this pass.
                        DevTcpClient c = GetTrueClient(clientList);
                        if (c != null)
                            FillRingBufferFromRevBuf(c);         //从底层buf中搬移数据
                    }
                    // Parsing runs even when nothing new arrived. Each parser takes at most one
                    // frame per call, so a backlog drains at one frame per pass.
                    ExplainData(dev);

                }

                
                lLoopCount++;
            }
        }
        public void ReInitErrMsg()
        {
            // Writes any collected unparsable bytes to the log as ErrRecv and empties the
            // collection. Only the first ErrMsgCount bytes are copied, which keeps stale array
            // content out. The parsers call this before handling each valid frame, so stray bytes
            // appear in the log ahead of that frame.
            lock (Err_Msg)
            {
                if (ErrMsgCount != 0)
                {
                    byte[] tmp = new byte[ErrMsgCount];
                    for (int i = 0; i < ErrMsgCount; i++)
                    {
                        tmp[i] = Err_Msg[i];
                    }
                    SaveDataFrameToLog(tmp, "ErrRecv");
                    ErrMsgCount = 0;
                }
            }
        }
        public void SaveDataFrameToLog(byte[] DataFrame, string Hint)
        {
            // Does nothing when no log stream is open, as is the case after Dispose.
            if (GlbData.log != null)
            {
                string str;

                str = Logger.GetStrFromBytes(DataFrame, 0, DataFrame.Length);
                // Each entry gets a header line "-----<time> <Hint>-----" followed by the byte
                // string. For ErrRecv the time is left out, which gives "----- ErrRecv-----".
                string hint = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                if (Hint == "ErrRecv")
                {
                    hint = "";
                }
                byte[] hintP = Encoding.GetEncoding("gb2312").GetBytes("\r\n-----" + hint
                                                    + " " + Hint + "-----\r\n" + str + "\r\n"
                 );
                // Locking the stream and seeking to its end keeps entries from different threads
                // whole and appended in order. Flush writes each entry out at once.
                lock (GlbData.log)
                {
                    GlbData.log.Seek(0, System.IO.SeekOrigin.End);
                    GlbData.log.Write(hintP, 0, hintP.Length);
                    GlbData.log.Flush();
                }
            }
        }
        /// <summary>
        /// 设备的管理；
        ///    1、设备断开则注销，并且重新连接；
        /// </summary>
        private void DeviceManage()
        {
            // A device disposed during maintenance ends this pass over the list, and the remaining
            // devices wait for the next round.
            // 界面换设备(LoadDevice)时持同一把锁
            lock (ParaMana.DeviceList.SyncRoot)
            foreach (System.Collections.DictionaryEntry var in ParaMana.DeviceList)      //对设备的管理；
            {
                try
                {
                    ((IDevice)var.Value).MaintainDevice();
                }
                catch (ObjectDisposedException) { break; }
            }
        }
        /// <summary>
        /// 把不能有效解析的进行保存
        /// </summary>
        public void AddErrByte(byte ErrByte)
        {
            // Called with each byte a parser rejects. The lock on Err_Msg is shared with
            // ReInitErrMsg, so appending and flushing cannot interleave.
            lock (Err_Msg)
            {
                {
                    Err_Msg[ErrMsgCount] = ErrByte;
                    ErrMsgCount++;
                    // When the new byte is one of these characters, it is also posted to the UI at
                    // once as a one-byte array. It stays in the buffer as well.
                    string[] DirtyChars = { ".", "+", "E", "O", "*", "K", "T" };  //脏字符
                    for (int i = 0; i < 7; i++)
                    {
                        byte[] DirtyChar = { (byte)DirtyChars[i].ToCharArray()[0] };
                        if (Err_Msg[ErrMsgCount - 1] == DirtyChar[0])
                        {
                            m_sender.BeginInvoke(RecvValidDataEvent, DirtyChar);//上抛有效数据；
                            break;
                        }
                    }
                    // At 200 bytes the whole array is logged and the count is reset, so the write
                    // at the top of this method never runs past the end.
                    if (ErrMsgCount >= 200)
                    {
                        SaveDataFrameToLog(Err_Msg, "ErrRecv");
                        ErrMsgCount = 0;
                    }
                    else if(ErrMsgCount >= 7 && Err_Msg[ErrMsgCount - 1] == 0x16)//对其他规约帧，片上分图元文件，操作flash文件处理；
                    {
                        // Once at least 7 bytes are collected and the last is 0x16, this loop
                        // looks for a 0x68 from which a whole frame runs to the end. Two layouts
                        // are accepted. In the first, 0x68 appears again five bytes later. In the
                        // second, 0x68 appears seven bytes later and a little-endian length at
                        // offsets 9 and 10 equals the bytes left minus 13. Neither layout has its
                        // checksum checked.
                        for (int i = 0; i < ErrMsgCount; i++)
                        {
                            if (Err_Msg[i] == 0x68)
                            {
                                if (ErrMsgCount - i < 5)
                                {
                                    continue;
                                }
                                else if (Err_Msg[i] == 0x68 && Err_Msg[i + 5] == 0x68)
                                {
                                    // A match takes every byte from i to the end. Bytes before it
                                    // are first logged as ErrRecv; then the frame is logged,
                                    // posted to the UI, and the buffer is emptied.
                                    byte[] NanWangFrame = new byte[ErrMsgCount - i];
                                    if (i > 0)
                                    {
                                        byte[] Other = new byte[i];
                                        for (int k = 0; k < i; k++)
                                        {
                                            Other[k] = Err_Msg[k];
                                        }
                                        SaveDataFrameToLog(Other, "ErrRecv");
                                    }
                                    for (int j = 0; j < ErrMsgCount - i; j++)
                                    { 
                                        NanWangFrame[j] = Err_Msg[i + j];
                                    }
                                    SaveDataFrameToLog(NanWangFrame, "NanWangRecv");
                                    m_sender.BeginInvoke(RecvValidDataEvent, NanWangFrame);//上抛有效数据；
                                    i = ErrMsgCount;
                                    ErrMsgCount = 0;
                                    break;
                                }
                                else if (ErrMsgCount - i < 10)
                                {
                                    continue;
                                }
                                else
                                {
                                    // Worked example: with 20 bytes collected and 0x68 at index 0,
                                    // the length must read 7 (bytes 9 and 10 equal to 7 and 0),
                                    // since 20 − 13 − 0 = 7. That is 11 header bytes, 7 data bytes
                                    // and two trailing bytes, the last being 0x16.
                                    int DataLength = Err_Msg[i + 9] + Err_Msg[i + 10] * 256;
                                    if (Err_Msg[i] == 0x68 && Err_Msg[i + 7] == 0x68 && DataLength == ErrMsgCount - 13 - i)
                                    {
                                        byte[] OperateFlash = new byte[ErrMsgCount - i];
                                        if (i > 0)
                                        {
                                            byte[] Other = new byte[i];
                                            for (int k = 0; k < i; k++)
                                            {
                                                Other[k] = Err_Msg[k];
                                            }
                                            SaveDataFrameToLog(Other, "ErrRecv");
                                        }
                                        for (int j = 0; j < ErrMsgCount - i; j++)
                                        {
                                            OperateFlash[j] = Err_Msg[i + j];
                                        }
                                        SaveDataFrameToLog(OperateFlash, "OperateFlashRecv");
                                        m_sender.BeginInvoke(RecvValidDataEvent, OperateFlash);//上抛有效数据 
                                        // Setting i to the old count and the count to 0 makes the
                                        // loop condition fail, which ends the scan without a
                                        // break.
                                        i = ErrMsgCount;
                                        ErrMsgCount = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 从接受原始数据中，提取协议帧数据；
        /// </summary>
        public void ExplainData(IDevice IDev)
        {
            // GW is the default. It is kept when the device is of another type or when reading its
            // settings throws.
            ProtocolID protocol = ProtocolID.GW;
            try
            {
                if (IDev.DevType == DeviceType.SerialPort)
                {
                    protocol = ((Dev232)IDev).deviceinfo._ProtocolType;
                }
                else if (IDev.DevType == DeviceType.TCPServer)
                {
                    protocol = ((DevTcpServer)IDev).deviceinfo._ProtocolType;
                }
            }
            catch { protocol = ProtocolID.GW; }
            // Protocols other than GW and ZJ match no case, so nothing is taken out of the ring
            // for them.
            switch (protocol)
            {
                case ProtocolID.GW:
                    {
                        ExplainData_GW();
                    } break;
                case ProtocolID.ZJ:
                    {
                        ExplainData_ZJ();
                    } break;
            }
        }
        /// <summary>
        /// 解析国网协议
        /// </summary>
        public void ExplainData_GW()
        {
            // The unread bytes run from RecvDealIndex up to RecvIndex, and their count is (write +
            // size − read) mod size. For example, write 5 and read 10237 in a 10240-byte ring give
            // 8; equal indexes mean the ring is empty. Each failed check below drops only the head
            // byte into AddErrByte and retries one byte later, so a frame behind garbage is found
            // once the garbage has been skipped.
            while ((_rb.RecvIndex + _rb.RecvData.Length - _rb.RecvDealIndex) % _rb.RecvData.Length > 0)
            {
                if (_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length] != 0x68)//如果不是帧头，则踢出。
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;//加1
                    continue;
                }
                int lFrameLen = (_rb.RecvIndex + _rb.RecvData.Length - _rb.RecvDealIndex) % _rb.RecvData.Length;
                // With fewer than 14 unread bytes, the data is left for a later pass rather than
                // discarded.
                if (lFrameLen < 14)
                {
                    break;
                }
                if (_rb.RecvData[(_rb.RecvDealIndex + 5) % _rb.RecvData.Length] != 0x68)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                int lDataLen0 = 0;
                int lDataLen1 = 0;
                // Offsets 1–2 and 3–4 each hold a 16-bit little-endian value whose top 14 bits are
                // the length. Masking with 0xFC and dividing by 4 drops the low two bits of the
                // first byte, and multiplying the second byte by 64 shifts it into place. For
                // example, bytes 0x32 0x00 give 12. The two copies must agree.
                lDataLen0 = ((_rb.RecvData[(_rb.RecvDealIndex + 1) % _rb.RecvData.Length] & 0xfc) / 4) + _rb.RecvData[(_rb.RecvDealIndex + 2) % _rb.RecvData.Length] * 64;
                lDataLen1 = ((_rb.RecvData[(_rb.RecvDealIndex + 3) % _rb.RecvData.Length] & 0xfc) / 4) + _rb.RecvData[(_rb.RecvDealIndex + 4) % _rb.RecvData.Length] * 64;

                if (lDataLen0 != lDataLen1)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                int lDataLen = lDataLen0;

                if (lDataLen >= 65535)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                // The whole frame is the length plus 8 bytes: 0x68, four length bytes, 0x68, the
                // data, a checksum and 0x16. With length 12 the frame is 20 bytes, with the
                // checksum at offset 18 and 0x16 at 19. If those bytes have not all arrived yet,
                // parsing waits.
                if (lFrameLen < lDataLen + 8)
                {
                    break;
                }
                if (_rb.RecvData[(_rb.RecvDealIndex + 7 + lDataLen) % _rb.RecvData.Length] != 0x16)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                // The checksum covers only the data between the second 0x68 and the checksum byte.
                // The data is copied out first because it may wrap past the end of the ring.
                byte[] checksum = new byte[lDataLen];
                for (int i = 0; i < checksum.Length; i++)
                {
                    checksum[i] = _rb.RecvData[(_rb.RecvDealIndex + 6 + i) % _rb.RecvData.Length];
                }
                if (BaseFunction.CheckSum(checksum, 0, lDataLen) != _rb.RecvData[(_rb.RecvDealIndex + 6 + lDataLen) % _rb.RecvData.Length])
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }

                byte[] lFrame = new byte[lDataLen + 8];
                for (int i = 0; i < lFrame.Length; i++)
                {
                    lFrame[i] = _rb.RecvData[(_rb.RecvDealIndex + i) % _rb.RecvData.Length];
                }

                //收到了完整的数据帧，开始进行帧类型的判断；
                {
                    ReInitErrMsg();
                    // Every frame except those with 0x02 at offset 12 is logged once more as a
                    // whole frame. The raw bytes were already logged when they were read.
                    if (! (_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length] == 0x68 &&
                           _rb.RecvData[(_rb.RecvDealIndex + 5) % _rb.RecvData.Length] == 0x68 &&
                           _rb.RecvData[(_rb.RecvDealIndex + 12) % _rb.RecvData.Length]==0x02))
                    {
                        SaveDataFrameToLog(lFrame, "Recv");
                    }

                    if (m_sender != null)  //通知数据
                    {
                        m_sender.BeginInvoke(RecvValidDataEvent, lFrame);
                        
                    }
                    if (m_senderFileTrans != null)  //通知文件上传数据
                    {
                    }
                        // Frames with 15 at offset 12 are also copied into the shared
                        // file-transfer ring at its write index, wrapping at its end. This happens
                        // whatever m_senderFileTrans holds.
                        if (lFrame.Length > 12 && lFrame[12] == 15)//读文件传数据，
                        {
                            if (_rbFileTrans.RecvIndex > _rbFileTrans.RecvDealIndex)//循环覆盖。
                            {
                                CopyBuf(lFrame, _rbFileTrans.RecvData, _rbFileTrans.RecvIndex, _rbFileTrans.RecvIndex + MAX_BUF_NUM_GW - _rbFileTrans.RecvDealIndex);
                            }
                            else
                            {
                                CopyBuf(lFrame, _rbFileTrans.RecvData, _rbFileTrans.RecvIndex, _rbFileTrans.RecvIndex + MAX_BUF_NUM_GW - _rbFileTrans.RecvDealIndex);
                            }
                            _rbFileTrans.RecvIndex = (_rbFileTrans.RecvIndex + lFrame.Length) % MAX_BUF_NUM_GW;
                            _rbFileTrans.DayRecvByte += lFrame.Length;
                        }

                    // The read index moves past the whole frame only after the frame has been
                    // handed on. The break below ends the call after one frame.
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 8 + lDataLen) % (_rb.RecvData.Length);
                }     
                break;
            }
        }

        /// <summary>
        /// 解析ZJ协议
        /// </summary>
        public void ExplainData_ZJ()
        {
            int lFrameLen = 0;
            // Uses the same head-byte rejection scheme as ExplainData_GW, but for a different
            // layout. The layout is 0x68, six bytes, 0x68 at offset 7, a byte at offset 8, a
            // little-endian length at offsets 9 and 10, the data, a checksum and 0x16, for length
            // plus 13 bytes in all. For example, length 5 gives 18 bytes, with the checksum at 16
            // and 0x16 at 17.
            while ((_rb.RecvIndex + _rb.RecvData.Length - _rb.RecvDealIndex) % _rb.RecvData.Length > 0)
            {
                if (_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length] != 0x68)//如果不是帧头，则踢出。
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;//加1
                    continue;
                }

                lFrameLen = (_rb.RecvIndex + _rb.RecvData.Length - _rb.RecvDealIndex) % _rb.RecvData.Length;
                if (lFrameLen < 13)
                {
                    break;
                }
                if (_rb.RecvData[(_rb.RecvDealIndex + 7) % _rb.RecvData.Length] != 0x68)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                int lDataLen = _rb.RecvData[(_rb.RecvDealIndex + 9) % _rb.RecvData.Length] + 256 * _rb.RecvData[(_rb.RecvDealIndex + 10) % _rb.RecvData.Length];
                // Lengths of 1000 or more are treated as garbage, so a false header can make the
                // parser wait for at most 1012 bytes.
                if (lDataLen >= 1000)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                if (lFrameLen < lDataLen + 13)
                {
                    break;
                }
                if (lDataLen >= 1000)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                if (_rb.RecvData[(_rb.RecvDealIndex + 12 + lDataLen) % _rb.RecvData.Length] != 0x16)
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }

                byte[] lFrame = new byte[lDataLen + 13];
                for (int i = 0; i < lFrame.Length; i++)
                {
                    lFrame[i] = _rb.RecvData[(_rb.RecvDealIndex + i) % _rb.RecvData.Length];
                }
                // Here the checksum runs over everything from the first 0x68 through the data,
                // offsets 0 to 10 + length. It is computed on the copied frame, which has already
                // undone any wrap.
                if (BaseFunction.CheckSum(lFrame, 0, lDataLen + 11) != _rb.RecvData[(_rb.RecvDealIndex + 11 + lDataLen) % _rb.RecvData.Length])
                {
                    AddErrByte(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length]);
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + 1) % _rb.RecvData.Length;
                    continue;
                }
                //收到了完整的数据帧，开始进行帧类型的判断；
                {
                    ReInitErrMsg();
                    // Frames whose byte at offset 8 is 0xA1, 0xA2, 0xA4, 0x21, 0x22 or 0x24 are
                    // not logged again; all other frames are logged whole.
                    if (!(_rb.RecvData[_rb.RecvDealIndex % _rb.RecvData.Length] == 0x68 &&
                        _rb.RecvData[(_rb.RecvDealIndex + 7) % _rb.RecvData.Length] == 0x68 &&
                       (_rb.RecvData[(_rb.RecvDealIndex + 8) % _rb.RecvData.Length] == 0xA1 ||
                        _rb.RecvData[(_rb.RecvDealIndex + 8) % _rb.RecvData.Length] == 0xA2 ||
                        _rb.RecvData[(_rb.RecvDealIndex + 8) % _rb.RecvData.Length] == 0xA4 ||
                        _rb.RecvData[(_rb.RecvDealIndex + 8) % _rb.RecvData.Length] == 0x21 ||
                        _rb.RecvData[(_rb.RecvDealIndex + 8) % _rb.RecvData.Length] == 0x22 ||
                        _rb.RecvData[(_rb.RecvDealIndex + 8) % _rb.RecvData.Length] == 0x24)))
                    {
                        SaveDataFrameToLog(lFrame, "Recv");
                    }
                   
                    m_sender.BeginInvoke(RecvValidDataEvent, lFrame);
                    // Moves past the whole frame; the break below limits each call to one frame.
                    _rb.RecvDealIndex = (_rb.RecvDealIndex + lDataLen + 13) % _rb.RecvData.Length;
                }
                break;
            }
        }


        /// <summary>
        /// 完成对接收buffer的填充；
        /// </summary>
        /// <param name="IDev">设备</param>
        public void FillRingBufferFromRevBuf(IDevice IDev)
        {
            int lLen = 0;

            if (IDev != null)
            {
                // The third argument is the free room, one byte less than the gap so that a full
                // ring never looks empty. With the write index ahead or equal, free space is
                // 10240 − (write − read) − 1: write 300 and read 100 give 10039. Otherwise the gap
                // up to the read index, less one, is free.
                if (_rb.RecvIndex >= _rb.RecvDealIndex)
                {
                    lLen = IDev.ReadDevice(_rb.RecvData, _rb.RecvIndex, MAX_BUF_NUM_GW - _rb.RecvIndex + _rb.RecvDealIndex - 1);
                }
                else
                {
                    lLen = IDev.ReadDevice(_rb.RecvData, _rb.RecvIndex, _rb.RecvDealIndex - _rb.RecvIndex - 1);
                }

                // The bytes just read are copied back out, wrapping past the ring end by
                // subtracting MAX_BUF_NUM_GW, so they can be logged as Recv. DayRecvByte counts
                // every byte read, whether or not it later forms a frame.
                if (lLen > 0)
                {
                    byte[] RealRead = new byte[lLen];
                    for (int i = 0; i < lLen; i++)
                    {
                        if (_rb.RecvIndex + i < MAX_BUF_NUM_GW)
                        {
                            RealRead[i] = _rb.RecvData[_rb.RecvIndex + i];
                        }
                        else
                        {
                            RealRead[i] = _rb.RecvData[_rb.RecvIndex + i - MAX_BUF_NUM_GW];
                        }
                    }
                    _rb.RecvIndex = (_rb.RecvIndex + lLen) % MAX_BUF_NUM_GW;
                    _rb.DayRecvByte += lLen;
                    SaveDataFrameToLog(RealRead, "Recv");
                }
            }
        }


        /// <summary>
        /// 根据终端地址，得到真实的通讯客户端；
        /// </summary>
        /// <param name="ClientList"></param>
        /// <returns></returns>
        private DevTcpClient GetTrueClient(ArrayList ClientList)
        {
            // Returns the first client, in list order, whose remote terminal address equals
            // GlbData.TermAddr. Returns null for a null list or when no client matches.
            if (ClientList != null)
            {
                for (int i = 0; i < ClientList.Count; i++)
                {
                    DevTcpClient Client = (DevTcpClient)ClientList[i];
                    if (Client.m_sRemoteTerminalAddr == GlbData.TermAddr)
                    {
                        return Client;
                    }
                }
            }
            return null;
        }
        public void Dispose()
        {
            // Aborts the worker first, then disposes the device table, then closes the log under
            // its lock. Setting GlbData.log to null makes later SaveDataFrameToLog calls write
            // nothing.
            if (workThread != null)
                workThread.Abort();
            ParaMana.Dispose();
            if (GlbData.log != null)
            {
                lock (GlbData.log)
                {
                    GlbData.log.Close();
                    GlbData.log.Dispose();
                    GlbData.log = null;
                }
            }
        }

        /// <summary>
        /// 定时清理Gprs收到的垃圾数据；
        /// </summary>
        void ClearGprsGarbage()
        {
            // Returns quietly when there is no parameter object or device table.
            if (ParaMana == null || ParaMana.DeviceList == null)
                return;
            lock (ParaMana.DeviceList.SyncRoot)
            foreach (System.Collections.DictionaryEntry var in ParaMana.DeviceList)      //对设备的管理；
            {
                // Devices of these three network server types are all treated as DevTcpServer and
                // asked to drop garbage; serial and other devices are left alone.
                if (((IDevice)var.Value).DevType == DeviceType.ClientServer ||
                        ((IDevice)var.Value).DevType == DeviceType.TCPServer ||
                        ((IDevice)var.Value).DevType == DeviceType.UDPServer)
                {
                    ((DevTcpServer)var.Value).ClearGprsGarbage(1);
                }
            }
        }
        /// <summary>
        /// 拷贝Buffer使用的函数；
        /// </summary>
        /// <param name="RecvBuffer"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int CopyBuf(byte[] RecvBuffer, byte[] buffer, int offset, int count)
        {
            // Copies source bytes into the destination starting at offset, wrapping to index 0 at
            // the destination end; for example, 4 bytes at offset 8 of a 10-byte array land at 8,
            // 9, 0 and 1. A count of 0 means the whole source; otherwise the smaller of count and
            // the source length is copied. Returns the number of bytes copied, or -1 after any
            // exception, whose message goes to the debug output.
            try
            {
                int copylen = RecvBuffer.Length;
                
                if (count == 0)
                    copylen = RecvBuffer.Length;
                else
                    copylen = Math.Min(RecvBuffer.Length, count);

                int localoffset = offset;
                for (int i = 0; i < copylen; i++)
                {

                    buffer[localoffset] = RecvBuffer[i];
                    localoffset = (localoffset + 1) % buffer.Length;
                }
                return copylen;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                return -1;
            }
        }
        
    }
}
