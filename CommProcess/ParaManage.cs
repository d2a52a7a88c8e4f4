/*
 * Keeps the table of communication devices, keyed by device ID, that MainThread polls. InitPara
 * creates the empty table, and it must run before LoadDevice or Dispose. LoadDevice empties the
 * table and adds at most one device, built from a copy of the given settings. The device's class
 * depends on the link kind and the device type, and a TCP server also gets one heartbeat flag
 * chosen by protocol.
 */
using System;
using System.Collections;

namespace CommProcess
{
    /// <summary>
    /// 参数管理类：
    /// 初始化参数表
    /// （1）设备管理链表
    /// </summary>
    public class ParaManage : System.IDisposable 
    {
        /// <summary>
        /// Dispose sets this to null; nothing else in this class assigns it.
        /// </summary>
        public CommDevice.DevTcpServer ClientServer;
        /// <summary>
        /// MainThread locks this table's SyncRoot while reading or maintaining devices. The table
        /// is null until InitPara runs.
        /// </summary>
        public Hashtable DeviceList;                              //设备通讯管理表

        /// <summary>
        /// 初始化所有的参数；
        /// </summary>
        public void InitPara()
        {
            DeviceList = new Hashtable();      //设备管理链表        
        }
        
        /// <summary>
        /// 载入设备通讯参数；
        /// </summary>
        public void LoadDevice(CommInfo.InfoDevice infoDevPara)
        {
            // Clearing first lets the fixed ID 1 be added again, because Hashtable.Add throws on a
            // key that is already present.
            DeviceList.Clear();
            // Only the fields below are copied into a new InfoDevice, so the created device does
            // not hold the caller's settings object.
            CommInfo.InfoDevice pDev = new CommInfo.InfoDevice();
            // Every device gets ID 1, the key that MainThread.MainProcess looks up.
            pDev._DeviceID = 1;
            pDev._DeviceName = "";
            pDev._DeviceType = infoDevPara._DeviceType;
            pDev._UseFlag = 1;
            pDev._DeviceAddr = infoDevPara._DeviceAddr;
            pDev._ParityMode = infoDevPara._ParityMode;
            pDev._BaudRate = infoDevPara._BaudRate;
            pDev._DataBit = infoDevPara._DataBit;
            pDev._StopBit = infoDevPara._StopBit;
            pDev._TelNo = infoDevPara._TelNo;
            pDev._AddrBase = infoDevPara._AddrBase;
            pDev._Com_Net = infoDevPara._Com_Net;
            pDev._ProtocolType = infoDevPara._ProtocolType;
            pDev._HeartBeatTimeOut = infoDevPara._HeartBeatTimeOut;

            // A _Com_Net of 0 selects serial-style devices and 1 selects network ones. Any other
            // value, or a device type with no case, leaves the table empty.
            if (pDev._Com_Net == 0)//232
            {
                switch (pDev._DeviceType)
                {
                    case CommInfo.DeviceType.SerialPort: //连接方式为232
                        {
                            CommDevice.Dev232 dev232 = new CommDevice.Dev232(pDev);
                            DeviceList.Add(pDev._DeviceID, dev232);//设备连接列表；
                        }
                        break;
                    case CommInfo.DeviceType.SMS://短信猫
                        {
                            CommDevice.DevSMS devSMS = new CommDevice.DevSMS(pDev);
                            DeviceList.Add(pDev._DeviceID, devSMS);//设备连接列表；
                        };
                        break;
                }
            }
            else if (pDev._Com_Net == 1)//Gprs或以太网
            {
                switch (pDev._DeviceType)
                {
                    case CommInfo.DeviceType.TCPServer://连接方式为服务器
                        {
                            CommDevice.DevTcpServer devTcpServer = new CommDevice.DevTcpServer(pDev);
                            // The protocol picks which single heartbeat flag the server gets;
                            // protocols not listed here set none.
                            switch (pDev._ProtocolType)
                            {
                                case CommInfo.ProtocolID.HM:
                                case CommInfo.ProtocolID.XLT:
                                case CommInfo.ProtocolID.WL:
                                    {
                                        devTcpServer.HeartType[(int)CommInfo.HeartBeatType.HLGPRS] = true;//招呼终端上送设备标识号
                                    } break;
                                case CommInfo.ProtocolID.NW:
                                case CommInfo.ProtocolID.XJ:
                                case CommInfo.ProtocolID.ZJ:
                                    {
                                        devTcpServer.HeartType[(int)CommInfo.HeartBeatType.ZJLC] = true;//招呼终端上送设备标识号
                                    } break;
                                case CommInfo.ProtocolID.GW:
                                case CommInfo.ProtocolID.Managent:
                                    {
                                        devTcpServer.HeartType[(int)CommInfo.HeartBeatType.GW_HEAT] = true;//招呼终端上送设备标识号
                                    } break;
                            }
                            DeviceList.Add(pDev._DeviceID, devTcpServer);//设备连接列表；
                        } break;
                    // This numeric label is matched against the device type like the named cases,
                    // and it builds a TCP client the same way as TcpClient does.
                    case 1://连接方式为客户端
                        {
                            CommDevice.DevTcpClient devTcpClient = new CommDevice.DevTcpClient(pDev);
                            DeviceList.Add(pDev._DeviceID, devTcpClient);//设备连接列表；
                        } break;
                    case CommInfo.DeviceType.TcpClient://连接方式为模拟3761客户端
                        {
                            CommDevice.DevTcpClient devTcpClient = new CommDevice.DevTcpClient(pDev);
                            DeviceList.Add(pDev._DeviceID, devTcpClient);//设备连接列表；
                        } break;
                    case CommInfo.DeviceType.ClientServer://连接方式为定时Gprs服务器
                        {
                            // The port is parsed from the text after the first colon of the
                            // address, so a value ending in ":9000" gives 9000. Any parse failure
                            // leaves 0. No device is added for this type.
                            int Port = 0;
                            try
                            {
                                string str = pDev._DeviceAddr;
                                if (str.Contains(":")) str = str.Substring(str.IndexOf(':') + 1);
                                Port = Convert.ToInt32(str);
                            }
                            catch { }
                            //Gprs的服务器端口监听在UI线程进行
                        } break;
                    // This type and the two below add no device, so the table stays empty for
                    // them.
                    case 16://连接方式为主动GPRS测试
                        {
                        } break;
                    case 10://连接方式为二代gps
                        {
                        } break;
                    case 15://ATM通道
                        {
                        } break;
                }
            }
        }

        public void Dispose()
        {
            // Empties the table and drops the ClientServer reference. The table object itself
            // remains and can be refilled by LoadDevice.
            DeviceList.Clear();
            ClientServer = null;
        }
    }
}
