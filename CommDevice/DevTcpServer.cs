/*
 * Runs a TCP listener on all IPv4 interfaces and gives each accepted socket a DevTcpClient, kept
 * in ClientList under SockLock. Each client gets its own asynchronous receive loop, which stores
 * incoming bytes and raises RecvData. A client that disconnects, fails or is idle only gets
 * flagged through CloseClient. MaintainDevice is meant to be called repeatedly: it moves the
 * actual status toward the requested one and pushes flagged or idle clients into a 10240-slot ring
 * buffer. ClearGprsGarbage then drains that ring into a delay list, and after enough calls raises
 * ClientClose and closes the socket.
 */
using System;
using System.Net.Sockets;
using System.Net;
using CommInfo;
using System.Collections;
namespace CommDevice
{
	/// <summary>
	/// tcpserver类
	/// </summary>
    public class DevTcpServer : IDevice
	{
		#region 变量定义	
		
		/// <summary>
		/// 设备标识
		/// </summary>
		public int DeviceID
		{
			get{return deviceinfo._DeviceID;}
		}
		public int DevType
		{
			get{return deviceinfo._DeviceType;}
		}
		/// <summary>
		/// OpenDevice and CloseDevice check this flag so repeated calls do nothing, and AcceptConn
		/// stops re-arming once it is false.
		/// </summary>
		private bool Opened = false;
		/// <summary>
		/// 监听套接字
		/// </summary>
		private System.Net.Sockets.Socket SvrSock;
		/// <summary>
		/// 监听套接字
		/// </summary>

		public System.Net.Sockets.Socket ServerSocket
		{
			get
			{
				return SvrSock;
			}
		}

		/// <summary>
		/// 客户端连接数
		/// </summary>
		public int clientCount
		{
			get
			{
				// ClientList is null before OpenDevice and after a close, so the count falls back
				// to 0.
				return ClientList == null ? 0 : ClientList.Count;
			}
		}
        /// <summary>
        /// 服务器的ip配置格式  "ip:port"
        /// </summary>
        private string  csName;                           
		/// <summary>
		/// ip地址
		/// </summary>
		private System.Net.IPEndPoint  iep;

		/// <summary>
		/// 客户端连接列表句柄
		/// </summary> 
		private ArrayList ClientList;

		/// <summary>
		/// 客户端连接列表
		/// </summary>
		public ArrayList ClientConnection
		{
			get
			{
				return ClientList;
			}
		}

		/// <summary>
		/// 管理下的通道对象
		/// </summary>
		public System.Collections.Hashtable ChanelInfoList;
        /// <summary>
        /// Channels are keyed by IdentityCode through AddChannelInfo. In ClientServer mode
        /// AcceptConn binds each new connection to one of them.
        /// </summary>
        public System.Collections.Hashtable channelInfoList
        {
            get
            {
                return ChanelInfoList;
            }
        }

		/// <summary>
		/// 是否客户机
		/// </summary>
		private bool m_bClientServer;
		
		/// <summary>
		/// Allocated only for devices that are not ClientServer, with one flag per
		/// HeartBeatType.ITEMNUM; it stays null otherwise.
		/// </summary>
		private bool[] m_hearttype;

		/// <summary>
		/// 心跳包检测类型
		/// </summary>
		public bool[] HeartType
		{
			get{return m_hearttype;}
			set{m_hearttype = value;}
		}
        /// <summary>
        /// 客户机
        /// </summary>
        public bool IfClientSvr
        {
            get
            {
                return m_bClientServer;
            }
         
        }
        
		//设备信息
		public InfoDevice deviceinfo;
		
		/// <summary>
		/// DevStatus is the actual state and RequestStatus is the target set by SetStatus.
		/// MaintainDevice moves the first toward the second.
		/// </summary>
		private DeviceStatus DevStatus;
		private DeviceStatus RequestStatus;
		/// <summary>
		/// Shared retry counter, used both for failed opens and for the wait spent in Shutdown.
		/// </summary>
		private int count = 0;
		private int maxRetryCount;

		/// <summary>
		/// Idle limit in whole minutes; MaintainDevice flags any client that sends nothing for
		/// longer than this.
		/// </summary>
		private int HeartSpan;

		/// <summary>
		/// 客户端列表锁
		/// </summary>
		public object SockLock = new object();
		#endregion

		#region 事件处理
		/// <summary>
		/// 客户端关闭事件
		/// </summary>
		public event NetEvent ClientClose;
		
		/// <summary>
		/// 客户端收到数据事件
		/// </summary>
		public event NetEvent RecvData;
		#endregion

		#region 垃圾链表相关变量
		/// <summary>
		/// RecvPtr is the ring's write index and DealPtr its read index; when they are equal the
		/// ring is empty.
		/// </summary>
		public int m_nGprsTcpRecvPtr;   //客户端断开连接socket 列表
		public int m_nGprsTcpDealPtr;
		/// <summary>
		/// The size must match the modulus 10240 used when either pointer advances.
		/// </summary>
		public DevTcpClient[] m_ppGprsTcpGarbage = new DevTcpClient[10240];
		public ArrayList m_connListDelay;//若客户端超时还在delay列表内，则不删改客户端
		#endregion

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="devinfo"></param>
		public DevTcpServer(InfoDevice devinfo)
		{
			deviceinfo = devinfo;

			//单位秒
			if (deviceinfo._HeartBeatTimeOut != 0)
			{
				// The timeout is in seconds and becomes whole minutes by integer division: 90
				// gives 1, and 30 gives 0, which is raised to 1. A timeout of 0 uses 5 minutes.
				HeartSpan = deviceinfo._HeartBeatTimeOut/60;	//min 为单位
				
				if(HeartSpan == 0)HeartSpan = 1;
			}
			else HeartSpan = 5;

			//端口
			int nPort ;
			// The address is either "ip:port" or a bare port. Only the text after the first colon
			// is used, because the bind is to 0.0.0.0. Convert.ToInt32 throws on non-numeric text,
			// which makes the constructor fail.
			int n = deviceinfo._DeviceAddr.IndexOf(":");
			if(n != -1)
			{
				nPort = Convert.ToInt32(deviceinfo._DeviceAddr.Substring(n+1));
			}
			else
			{
				nPort = Convert.ToInt32(deviceinfo._DeviceAddr);
			}
			iep = new IPEndPoint(IPAddress.Parse("0.0.0.0"),nPort);
			SvrSock = new Socket(System.Net.Sockets.AddressFamily.InterNetwork,System.Net.Sockets.SocketType.Stream,System.Net.Sockets.ProtocolType.Tcp);
			m_bClientServer = false;
			//n 种类型的heartbeat
			if(deviceinfo._DeviceType == DeviceType.ClientServer)
			m_bClientServer=true;
			else
				m_hearttype = new bool[(int)HeartBeatType.ITEMNUM];
			csName = deviceinfo._DeviceAddr;
			ChanelInfoList = new System.Collections.Hashtable(53);
            // Starting in Connecting with Reading requested means the first MaintainDevice call
            // opens the listener.
            DevStatus = DeviceStatus.Connecting;
            RequestStatus = DeviceStatus.Reading;
			//垃圾回收
			m_nGprsTcpRecvPtr = 0;
			m_nGprsTcpDealPtr = 0;
			m_connListDelay = new ArrayList();	
			count = 0;
			maxRetryCount = 3;
		}

		#region 设备操作
		/// <summary>
		/// 打开设备
		/// </summary>
		public bool OpenDevice()
		{
			try
			{
				if(Opened == true)    //Device already opened
				{
					return Opened;
				}
				// CloseDevice sets the socket to null, so reopening after a close needs a fresh
				// socket.
				if(SvrSock == null)
					SvrSock = new Socket(System.Net.Sockets.AddressFamily.InterNetwork,System.Net.Sockets.SocketType.Stream,System.Net.Sockets.ProtocolType.Tcp);
				// If binding fails (for example, the port is in use), the catch returns false and
				// MaintainDevice counts it as a retry.
				SvrSock.Bind(iep);
				SvrSock.Listen(1000);
				Opened = true;
				DevStatus = DeviceStatus.Reading;
				ClientList = new ArrayList();
				// Only one accept is pending at a time; AcceptConn posts the next one itself.
				SvrSock.BeginAccept(new AsyncCallback(AcceptConn),SvrSock);
			}
			catch (Exception exp)
			{
				Opened = false;
				DevStatus = DeviceStatus.Connecting;
				Logger.WriteLine(exp.TargetSite+" : "+exp.Message);
			}
			return Opened;
		}
		/// <summary>
		/// 关闭设备
		/// </summary>
		public void CloseDevice()
		{
			try
			{
				if(Opened == false)    //Device already closed
				{
					return;
				}
				//关闭监听通道
					SvrSock.Close();
					SvrSock = null;
					// With Opened cleared, a late accept callback returns without posting another
					// accept.
					Opened = false;
				DevStatus = DeviceStatus.Connecting;
					//关闭所有客户端
					CloseAllClient();
					if (ClientList != null)
					{
						ClientList.Clear();
						ClientList = null;
					}
				
			}
			catch (Exception exp)
			{
				Logger.WriteLine(exp.TargetSite+" : "+exp.Message);
			}
		}
		/// <summary>
		/// 关闭所有客户端
		/// </summary>
		public  void CloseAllClient()
		{
			try
			{
				lock(SockLock)
				{
					if(ClientList == null)
						return;
					DevTcpClient closeSocket = null;
					// Unlike the other close paths, this one closes each client socket at once and
					// skips the garbage ring and the ClientClose event.
					for (int i=0; i< ClientList.Count; i++)
					{
						closeSocket = (DevTcpClient)ClientList[i];
						CloseClient(closeSocket);
						closeSocket.CloseDevice();
						closeSocket = null;
					}
					ClientList.Clear();
					ClientList = null;
				}
			}
			catch(Exception exp) 
			{
				Logger.WriteLine(exp.TargetSite+" : "+exp.Message);
			}
		}


		/// <summary>
		/// 关闭指定客户端
		/// </summary>
		/// <param name="closeClient"></param>
		
		public virtual void CloseClient(DevTcpClient closeClient)
		{
			// Does not close the socket. It only marks the client so that MaintainDevice moves it
			// to the garbage ring and ClearGprsGarbage closes it later.
			if(closeClient != null)
			{
                if (closeClient.m_sRemoteTerminalAddr != null)
                {
                    closeClient.m_sRemoteTerminalAddr = "";
                }
                closeClient.m_bNeedDelete = true;
				closeClient.StatusSet = DeviceStatus.Connecting;
			}
		}


		/// <summary>
		/// 接收socket连接
		/// </summary>
		/// <param name="iar"></param>
		private void AcceptConn(IAsyncResult iar)
		{
			// An accept can complete after CloseDevice has run; in that case nothing is registered
			// or re-armed.
			if(Opened == false)    //Device closed
			{
				return;
			}
			Socket Listensocket;
			Socket ClientSock = null;
			DevTcpClient ClientSocket =null;
			//Listen            
			try
			{
				Listensocket = (Socket)iar.AsyncState;
				ClientSock = Listensocket.EndAccept(iar);
				ClientSocket = new DevTcpClient(ClientSock,this);
				lock(SockLock)
				{
				// The client is listed before channel binding, so it is tracked even if the later
				// steps throw.
				ClientList.Add(ClientSocket);	//保持连接
				}
				if(IfClientSvr)		//客户机
				{	
					bool bFind = true;
					ChannelIdentity firstChannel = null;
					// Each new connection takes the first channel with no device; when all are
					// taken the block below replaces the device of the first channel listed.
					foreach(ChannelIdentity channelInfo in channelInfoList.Values)
					{
						if(firstChannel == null)
							firstChannel = channelInfo;
						if(channelInfo.Device == null)
						{
							channelInfo.Device = ClientSocket;
							ClientSocket.m_sRemoteTerminalAddr = channelInfo.IdentityCode;
							bFind = false;
							break;
						}
					}
					if(bFind)
					{
						firstChannel.Device.CloseDevice();
						firstChannel.Device = ClientSocket;
						ClientSocket.m_sRemoteTerminalAddr = firstChannel.IdentityCode;
					}
				}
				//开始接收
				ClientSock.BeginReceive(ClientSocket.SocketRecvBuf, 0, ClientSocket.SocketRecvBuf.Length, SocketFlags.None, new AsyncCallback(ReceiveData), ClientSocket);
			}
			catch(Exception exp)
			{
				Logger.WriteLine(exp.TargetSite+" : "+exp.Message);
			}
			// Kept in a separate try, so the next accept is posted even if handling this
			// connection failed. If posting fails, the whole server closes.
			try
			{
				//再绑定一个Accept
				SvrSock.BeginAccept(new AsyncCallback(AcceptConn), SvrSock);
			}
			catch(Exception exp)
			{
				CloseDevice();
				Logger.WriteLine(exp.TargetSite+" : "+exp.Message);
			}
		}
		/// <summary>
		/// 接收数据
		/// </summary>
		/// <param name="iar"></param>
		private void ReceiveData(IAsyncResult iar)
		{
			DevTcpClient ClientSocket = (DevTcpClient)iar.AsyncState; 
			if(ClientSocket == null)
			{
				return;
			}
			System.Net.Sockets.Socket ClientSock;
			int recvCount = 0;
			try
			{
				// ModifyLock keeps the client's socket from being swapped or closed while
				// EndReceive runs.
				lock(ClientSocket.ModifyLock)
				{
				ClientSock = ClientSocket.ClientSocket;
				if(ClientSock == null)return;
				recvCount = ClientSock.EndReceive(iar);
				}
			}
			catch(Exception exp) 
			{
				Logger.WriteLine(exp.TargetSite+" : "+exp.Message);
				if(ClientSocket == null)
				{
					return;
				}
				// A receive failure counts as an abnormal exit, and the client is flagged for
				// removal.
				ClientSocket.TypeOfExit = ExitType.ExceptionExit; 
				ClientSocket.StatusSet	= DeviceStatus.Connecting;
				CloseClient(ClientSocket);
				return;
			}
			try
			{
				if(ClientSocket == null || ClientSock == null)return;

				if(recvCount == 0)//用异步方法，终止条件是接收到的字节数为0
				{
					// Zero bytes means the peer shut the connection down, which is recorded as a
					// normal exit.
					ClientSocket.TypeOfExit = ExitType.NormalExit; 
					ClientSocket.StatusSet	= DeviceStatus.Connecting;
					CloseClient(ClientSocket);
					return;
				}
				//数据接收到ClientSocket.RecvBuf,由調用者从ClientSocket.RecvBuf取时设锁
				ClientSocket.SaveRcv(ClientSocket.SocketRecvBuf,0,recvCount);

				// Raised on the I/O callback thread once for each received chunk.
				if (RecvData != null)
				{
					RecvData(this,ClientSocket);		//客户机数据处理
				}
				// The next receive is posted only while the client is unflagged and the server is
				// reading or writing; otherwise this client's loop ends here.
				if (!ClientSocket.m_bNeedDelete	&& (DevStatus == DeviceStatus.Reading || DevStatus == DeviceStatus.Writting))
				{
					//若使用CloseClient delete掉了对应的clientSocket 那么之后的该socket的数据就接受不到
					ClientSock.BeginReceive(ClientSocket.SocketRecvBuf, 0, ClientSocket.SocketRecvBuf.Length,SocketFlags.None,new AsyncCallback(ReceiveData),ClientSocket);
				}
			}
			catch(SocketException sockex)
			{
				Logger.WriteLine(sockex.TargetSite + " : " + sockex.Message);
				// 10054 is the Winsock connection-reset code. Other socket errors are only logged,
				// and the client stays unflagged.
				if (sockex.ErrorCode == 10054) //远程关闭
				{
					if(ClientSocket == null)
					{
						return;
					}
					ClientSocket.TypeOfExit = ExitType.ExceptionExit; 
					ClientSocket.StatusSet = DeviceStatus.Connecting;
					CloseClient(ClientSocket);
					return;
				}
			}
			catch(Exception exp)
			{
				Logger.WriteLine(exp.TargetSite+" : "+exp.Message);
			}
		}
		#endregion

		/// <summary>
		/// 添加通道信息
		/// </summary>
		/// <param name="channel"></param>
		public void AddChannelInfo(ChannelIdentity channel)
		{
			// Hashtable.Add throws on a duplicate IdentityCode.
			ChanelInfoList.Add(channel.IdentityCode,channel);
		}
		/// <summary>
		/// 对设备进行心跳维护
		/// </summary>
		public void MaintainDevice()
		{
			// Worked example: four failed opens in a row push count to 4, which is above 3, so the
			// status becomes Shutdown. Three more calls then close the device and reset to
			// Connecting with Reading requested, so the next call tries to open again.
			if(DevStatus == DeviceStatus.Shutdown)
			{
				count++;
				if(count>=maxRetryCount)
				{				
					CloseDevice();
					RequestStatus = DeviceStatus.Reading;
					DevStatus = DeviceStatus.Connecting;
					count = 0;
				}
				
			}
			else
			{
				if((RequestStatus == DeviceStatus.Reading || RequestStatus == DeviceStatus.Writting) && DevStatus == DeviceStatus.Connecting)
				{
					OpenDevice();
					if(Opened)
					{
						count =0;
						// A successful open leaves the status at Writting, which still allows
						// receive loops and client sweeps.
						DevStatus = DeviceStatus.Writting;
						return;
					}
					else
					{
						if((count+=1) > maxRetryCount)
						{
							DevStatus = DeviceStatus.Shutdown;
							count = 0;
							return;
						}
					}

				}

				if(RequestStatus == DeviceStatus.Connecting && (DevStatus==DeviceStatus.Reading || DevStatus == DeviceStatus.Writting))
				{
					// Requesting Connecting while the device is active closes it; SetStatus is the
					// only way to make that request.
					CloseDevice();
				}
				else
				{
					lock(SockLock)
					{
						if(ClientList == null)
							return;
						// The loop runs backward so that RemoveAt does not shift entries that are
						// still to be visited.
						for(int k=ClientList.Count-1;k>=0;k--)
						{
							DevTcpClient pSock = (DevTcpClient)ClientList[k];
							if(pSock == null)
							{
								ClientList.RemoveAt(k);
							}
							else if(pSock.m_bNeedDelete)		//删除副链表，以后再删除
							{
								// If the ring is full, the client stays in ClientList and is tried
								// again on a later call.
								if(ThrowTcpClientToGarbage(pSock))ClientList.RemoveAt(k);
							}
							else if(DateTime.Now - pSock.LastRcvTime > TimeSpan.FromMinutes(HeartSpan))
							{ //说明超过xx分钟没有数据发来
								// No data for longer than HeartSpan: with HeartSpan 5, a client
								// whose last data came 6 minutes ago is flagged and moved here.
								CloseClient(pSock);
							    if(ThrowTcpClientToGarbage(pSock))ClientList.RemoveAt(k);
							}
						}
					}
				}
			}		
		}

		/// <summary>
		/// 加入扔垃圾
		/// </summary>
		public bool ThrowTcpClientToGarbage(DevTcpClient pSocket)
		{
			// A null entry counts as already discarded, so the caller removes it.
			if(pSocket == null)
				return true;
			// An occupied slot at the write index means the writer has caught up with entries not
			// yet drained.
			if(m_ppGprsTcpGarbage[m_nGprsTcpRecvPtr] != null)	//满了
			{
				return false;
			}
			// Resets the counter that ClearGprsGarbage uses to delay the close.
			pSocket.m_nDelayToDel = 0;
			m_ppGprsTcpGarbage[m_nGprsTcpRecvPtr] = pSocket;
			m_nGprsTcpRecvPtr = (m_nGprsTcpRecvPtr + 1)%10240;
			return true;
		}
		/// <summary>
		/// 清理Tcp,Gprs垃圾
		/// </summary>
		public void ClearGprsGarbage(uint nDelay) 
		{
			// Moves every entry between the read and write pointers into the delay list and frees
			// each ring slot.
			while(m_nGprsTcpDealPtr != m_nGprsTcpRecvPtr)	//清除垃圾
			{
				if(m_ppGprsTcpGarbage[m_nGprsTcpDealPtr] != null)
				{
					m_connListDelay.Add(m_ppGprsTcpGarbage[m_nGprsTcpDealPtr]);
					m_ppGprsTcpGarbage[m_nGprsTcpDealPtr] = null;
				}
				m_nGprsTcpDealPtr = (m_nGprsTcpDealPtr + 1)%10240;
			}
			
			for (int j = m_connListDelay.Count-1 ; j >= 0; j--)
			{
				DevTcpClient pSocket = (DevTcpClient)m_connListDelay[j];
				if(pSocket == null)
				{
					m_connListDelay.RemoveAt(j);
					continue;
				}
				// The counter rises once per call, and the client closes on the call where it
				// reaches nDelay. With nDelay 3, that is the third call, counting the one that
				// drained it. With nDelay 0 or 1, it is the first call.
				pSocket.m_nDelayToDel++;
				if (pSocket.m_nDelayToDel >= nDelay)
				{
					m_connListDelay.RemoveAt(j);
					if (ClientClose != null)	{
						// ClientClose is raised before CloseDevice, so handlers still see the
						// client's state.
						ClientClose(this,pSocket);		//客户机关闭处理
					}
					pSocket.CloseDevice();		//关闭socket
					pSocket = null;
				}
				else
				{
					continue;
				}
			}
		}

        public string DeviceName
        {
            get
            {
                return deviceinfo._DeviceName;
            }
        }

        /// <summary>
		/// 获取设备状态
		/// </summary>
		/// <returns></returns>
		public DeviceStatus GetDeviceStatus()
		{
			// Returns the actual state, not the one requested through SetStatus.
			return DevStatus;
		}

		/// <summary>
		/// 设置状态
		/// </summary>
		/// <param name="deviceStatus"></param>
		public void SetStatus(DeviceStatus deviceStatus)
		{
			// Only records the request; MaintainDevice acts on it on its next call.
			RequestStatus = deviceStatus;
		}

		/// <summary>
		/// 设备读
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public int ReadDevice(byte[] buffer,int offset,int count)
		{
			// Always returns -1; client data arrives through RecvData instead.
			return -1;
		}
		/// <summary>
		/// 设备写
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public int WriteDevice(byte[] buffer,int offset,int count)
		{
			return -1; 
		}
	}
}
