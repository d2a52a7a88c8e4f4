/*
 * Writes timestamped text lines and hex dumps to a log file that is opened lazily and kept open,
 * and passes front-end alarm events to the storage object in GlbData.Datasave. WriteLine is the
 * only path to the file: under a lock on the Logger type it calls Init when no stream is open,
 * appends the line and flushes. WriteHexData formats bytes and hands them to WriteLine, and Clear
 * closes the stream so the next WriteLine starts a new file. The rest declares device settings,
 * event records, status and protocol code enums, and the storage and SMS interfaces.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace CommInfo
{
    /// <summary>
    /// 日志类
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Null until the first WriteLine succeeds in opening a file, and again after Clear.
        /// </summary>
        private static Stream log;

        public static void Clear()
        {
            // Requires an open stream; with log still null this line throws
            // NullReferenceException.
            log.Close();
            log.Dispose();
            log = null;
        }
        /// <summary>
        /// 从字节数组中获得16进制字符串
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="start">起始位置</param>
        /// <param name="len">长度</param>
        public static string GetStrFromBytes(byte[] data, int start, int len)
        {
            if (data == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder(512);


            int lineNumber = 0;
            sb.AppendFormat("{0:X02}: ", lineNumber);
            for (int i = 0; i < len; i++)
            {
                // Stops early when start+len runs past the array, so the dump is silently shorter
                // than len.
                if (start + i >= data.Length)
                    break;
                sb.AppendFormat("{0:X02} ", data[start + i]);
                // True after the 16th byte of each row (i = 15, 31, …), which closes the row and
                // opens the next label.
                if (i % 16 == 15)
                {
                    lineNumber += 1;
                    sb.Append("\r\n");
                    sb.AppendFormat("{0:X02}: ", lineNumber);
                }
            }
            sb.Append("\r\n");


            return sb.ToString();
        }

        /// <summary>
        /// The name carries the current time to the second, e.g. Commsvr20240101093000.log.
        /// FileMode.Create truncates an existing file, so a Clear followed by a WriteLine within
        /// the same second empties the file just written. On failure log stays null, and WriteLine
        /// retries on each call.
        /// </summary>
        private static void Init()
        {
            string _filenamePrefix = "Commsvr";

            try
            {
                log = new FileStream(
                    _filenamePrefix + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".log",
                    FileMode.Create, FileAccess.ReadWrite);
            }
            catch (Exception oEx)
            {
                Trace.WriteLine(oEx.Message);
            }
        }
        /// <summary>
        /// 记录前置机告警事件
        /// </summary>
        /// <param name="msg">告警信息</param>
        /// <param name="time">告警时间</param>
        public static void SendCommSvrAlarm(string msg, DateTime time)//告警信息,告警时间
        {
            EventToReport rep_event = new EventToReport();
            rep_event.ObjDescribe = "前置机";
            rep_event.EventSource = 1;
            rep_event.OccurTime = time;
            rep_event.EventContent = "";
            rep_event.EventDescribe = msg;
           GlbData.Datasave.RecordEvent(rep_event);
        }

        /// <summary>
        /// Uses the same row layout as GetStrFromBytes, always starting at index 0, but without its
        /// null or length checks. A len larger than data.Length throws IndexOutOfRangeException.
        /// The whole dump goes through one WriteLine, so only the first row gets a timestamp.
        /// </summary>
        public static void WriteHexData(ref byte[] data, int len)
        {
            StringBuilder sb = new StringBuilder(512);
            int lineNumber = 0;
            sb.AppendFormat("{0:X02}: ", lineNumber);
            for (int i = 0; i < len; i++)
            {
                sb.AppendFormat("{0:X02} ", data[i]);
                if (i % 16 == 15)
                {
                    lineNumber += 1;
                    sb.Append("\r\n");
                    sb.AppendFormat("{0:X02}: ", lineNumber);
                }
            }
            sb.Append("\r\n");
            WriteLine(sb.ToString());
        }

        public static void WriteLine(string message)
        {
            // Serialises all writers. Because Init runs inside the lock, racing threads cannot
            // open two files.
            lock (typeof(Logger))
            {
                if (log == null)
                    Init();
                if (log == null)
                    return;
                // Encoding.Default depends on the runtime and system settings, so the bytes
                // written for the Chinese text follow that encoding.
                byte[] line = Encoding.Default.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + "\r\n");
                log.Write(line, 0, line.Length);
                // Flushing after every line keeps the file current even if the process ends
                // without Clear.
                log.Flush();
            }
        }
    }
    /// <summary>
    /// 设备信息
    /// </summary>
    public class InfoDevice
    {
        public int _DeviceID;
        public string _DeviceName;
        //设备类型
        public int _DeviceType;
        //使用标志
        public int _UseFlag;
        //本机地址
        public string _DeviceAddr;
        //串口属性
        public int _ParityMode;
        //波特率
        public int _BaudRate;
        //数据位
        public int _DataBit;
        //停止位
        public int _StopBit;

        //通道1表示串口,2表示网络,3表示电话,5表示SMS
        public int _Com_Net;

        public string _TelNo;
        //对象地址基数(<0 表用终端通讯地址)
        public int _AddrBase;
        public string _CommServerName;
        //数据结构计算密码方式 0表示DLT645-07;1表示DS2503;2表示DLT645-97
        public int _CalcPWDType;
        //规约是否有规约头
        public int _HaveTp;
        //监测通道是否活动的时间（单位：秒）
        public int _HeartBeatTimeOut;
        //抄收数据保存文件(qrt.txt)
        public bool _IsRecvDataSaveToFile;
        //规约包密钥
        public string _Key;
        //规约类型
        public ProtocolID _ProtocolType;
        //发送帧之间延迟时间（单位：ms）
        public int _SendDelayTime;
        public int keyPort;
        public string keyID;
        public int AddressType;
        
    }

    /// <summary>
    /// 上报事件
    /// </summary>
    [Serializable]
    public class EventToReport
    {
        public int EventIndex;
        public string ObjDescribe;
        public int EventObjId;
        public int EventSource;
        public DateTime OccurTime;
        public int EventType;
        public int EventProperty;
        public string EventContent;
        public string EventDescribe;
    }
    /// <summary>
    /// 通讯类型
    /// </summary>
    public enum CommType
    {
        Rs232,
        Net,
    }
    /// <summary>
    /// 设备类型
    /// </summary>
    public static class DeviceType
    {
        /// <summary>
        /// The values are not contiguous (0, 1, 2, 7–11, 14, 16–18), so they cannot be used as
        /// array indexes.
        /// </summary>
        public const int NoChannel = 0;
        public const int SerialPort = 1;   // 系统通讯串口
        public const int PSTNModem = 2; 	// 公共电话Modem
        public const int CSDModem = 7;    // gsm-modem的c\s数据拨号（modem modem）
        public const int SMS = 8; 	        // SMS通道
        public const int TCPServer = 9;   // TCP server
        public const int UDPServer = 10;  // UDP server
        public const int TcpClient = 11;  // TCP Client
        public const int ClientServer = 14;  // 终端外挂modem的CSD///数据拨号或点对点无线

        public const int CMPP30 = 16;

        public const int HUAWEISMSMA = 17;
        public const int HUAWEISMSMAAPI = 18;

        
    };
    /// <summary>
    /// 通道工作状态
    /// </summary>
    public enum ChannelStatus
    {
        /// <summary>
        /// Numbering starts at 1, so an unset ChannelStatus field (value 0) matches none of these
        /// names.
        /// </summary>
        Malfunction = 1, // channel malfunction      
        Unready = 2,	     // exception - unready channel
        Ready = 3,	     // normal - channel be ready
        Busy = 4,	     // normal - channel be busy
        Unavailable = 5, //unused
    };
    /// <summary>
    /// 接收结果
    /// </summary>
    public enum DataRecvResult
    {
        NoHead,
        FrameFaulty,
        CheckError,
        CheckOK,
        FrameLengthError
    };
    /// <summary>
    /// 规约类型
    /// </summary>
    public enum ProtocolID
    {
        _BaseProtocol = 0,
        _rule_hl3203 = 13,
        _rule_hl3203B = 15,
        _rulezjlu = 18,
        _ruleGprsMeter = 21,
        _ruleHL3104     =26,
        _ruleGS102      =27,
        _ruleHL3440     =29,
		//福建3003b
		_rule_HL3003b   =31,
		_rule_GW = 32,
		/// <summary>
		/// GW is an alias of _rule_GW (32), so both names compare equal.
		/// </summary>
		GW = _rule_GW,
		_rule_GD = 33,
        //ZigBee集中器
        _rule_ZigBee = 34,
		//消防2010版
		_rule_BJXC = 35,
		_rule_BJXCDAN = 36,
		_rule_Station = 37,
		//IEC104通讯规约
		_rule_IEC104 = 38,
		//路灯规约
		_ruleHL3440add33   =39,
        _ruleHL3302CZ   =40,
        _ruleGDBDZ  = 41,
        //低功耗无线集中器通信规约
        _rule_GwMeter = 42,
        //ZigBee路由模块
        _rule_ZbDR = 43,
        //ZigBee协调器模块(这个规约点抄中断报文处理方式与抄表时一样,区别点仅仅是程序调用不同)
        _rule_ZbXC = 44,
        /// <summary>
        /// These continue from _rule_ZbXC = 44, so ZJ is 45 and so on up to Managent at 51.
        /// </summary>
        ZJ,
        HM,
        XLT,
        WL,
        NW,
        XJ,
        Managent,


    };
    /// <summary>
    /// 发送结果
    /// </summary>
    public enum DataSendResult
    {
        ChannelError = 0, // channel malfunction      
        AssembleFrameError,	    // 组帧错误
        SendOK,	   // 正常发送
        SendIdle, // 发送空
    };
    /// <summary>
    /// 规约任务执行结果
    /// </summary>
    public enum TaskExplainResult
    {
        _TreatyTask_ExeOK,		    // 成功，显示
        _TreatyTask_Err,		    // 失败，显示
        _DATA_CONTINUE,		        // 继续，不显示
        _OtherAnswer,			// 其它收到的数据-返回原始数据（如主站询问规约收到客户机回答消息）
        _KeepWaitRec,			// 不解释报文，需要继续等待接收。
    };
    /// <summary>
    /// 端口工作状态
    /// </summary>
    public enum DeviceStatus
    {
        Close,
        Opened,
        Ready,
        Busy,
        Malfunction,
        //串口
        Open,
        DeviceErr,
        //通讯正常：串口空闲、TCP客户端运行即为正常
        OK,
        /// <summary>
        /// Idle and Running share OK's value 7, and Query continues from there at 8.
        /// </summary>
        Idle = OK,
        Running = OK,
        //TCP客户端
        Query,
        Startup,
        Failed,
        //TCP服务器
        Connecting,
        Reading,
        Writting,
        Shutdown,
        //短信猫
        DEV_STOP_STATUS,
        DEV_WORKING_STATUS,
        DEV_IDLE_STATUS,
        DEV_BUSY_STATUS,
        DEV_ERROR_STATUS
    };
    /// <summary>
    /// 时间单位
    /// </summary>
    public enum TimeUnit
    {
        /// <summary>
        /// Starts at 2, so a default TimeUnit (0) is none of these.
        /// </summary>
        Minute = 2,
        Hour = 3,
        Day = 4,
        Month = 5
    };
    /// <summary>
    /// 事件对象类型
    /// </summary>
    public enum EventObjType
    {
        CommSvr,
        RtuEvent,
        MeterEvent
    };
    public enum HeartBeatType
    {
        HLGPRS,
        ZJLC,
        SHLU,
        GW_HEAT,
        GD_HEAT,
        /// <summary>
        /// ITEMNUM equals 5, the number of members before it.
        /// </summary>
        ITEMNUM,
    }

    /// <summary>
    /// 信息体类型
    /// </summary>
    public class InfoBody
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public UInt32 _DataType;
        /// <summary>
        /// 数据源位置
        /// </summary>
        public int _DeviceNo;
        /// <summary>
        /// 信息地址
        /// </summary>
        public UInt32 _InfoAddr;
    }

    public interface ISaveData
    {
        void UniteSave(Object obj);
        void UniteSave(Object obj, EventToReport report);
        bool DBStatus();
        bool IFHaveDataFile();
        void GetEventReport(int index, out EventToReport[] valueArray);
        void RecordEvent(EventToReport report);
    }
    public interface ISMSCenter
    {
        UInt32 AddSms(string msg, string destNo);
        void OnTimerFun();
    }
}
