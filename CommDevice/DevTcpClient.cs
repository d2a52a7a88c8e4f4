/*
 * Wraps a TCP connection as an IDevice in one of two roles: a connection accepted by a
 * DevTcpServer (first constructor), or an outgoing connection to an address taken from an
 * InfoDevice, an IPAddress or a host name (the other constructors). Received bytes land in
 * SocketRecvBuf from BeginReceive. SaveRcv copies them into the circular DevRecvBuf,
 * ReceivedDatagram is raised, and ReadDevice hands them out by advancing its own read index. For
 * accepted connections, SaveRcv also scans the ring for up to three heartbeat kinds enabled on the
 * server, answers them, binds the connection by terminal address and closes duplicate connections.
 * Outgoing connections are driven by repeated MaintainDevice calls, which open, retry, time out
 * and close according to DevStatus and the status requested through SetStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Sockets;

using CommInfo;
using CommBaseFunc;

namespace CommDevice
{
    #region DevTcpClient class
    /// <summary>
    /// Also acts as its own IEqualityComparer. Identity of two instances is the OS socket handle of
    /// ClientSock, so comparisons and hashing need a socket to be present.
    /// </summary>
    public class DevTcpClient : IDevice, IEqualityComparer<DevTcpClient>
    {
        #region IDevice constant
        /// <summary>
        /// All ring indexes (m_DevRecvIndex, m_DevRecvDealIndex and the three heartbeat scan
        /// pointers) wrap modulo this value. The unread length is (write index - read index) mod
        /// 10240, so it ranges from 0 to 10239.
        /// </summary>
        private const int DefaultDevCapacity = 10240;		//device receive buffer
        /// <summary>
        /// Also the count passed to every BeginReceive, so one receive delivers at most 1024 bytes
        /// to SaveRcv.
        /// </summary>
        private const int DefaultSocketCapacity = 1024;		//tcp receive buffer
        /// <summary>
        /// These back the three events. The custom accessors below update them with
        /// compare-and-swap, and the socket callbacks invoke them directly after a null check.
        /// </summary>
        private NetEvent connectedServerHandler;
        private NetEvent receivedDatagramHandler;
        private NetEvent disConnectedServerHandler;
        #endregion

        #region member field
		/// <summary>
		/// mLock guards the copy into DevRecvBuf in SaveRcv. mSendLock serialises BeginSend in
		/// WriteDevice. ModifyLock is public and guards socket creation, the connect/receive/send
		/// completions and CloseDevice.
		/// </summary>
		private object mLock = new object();
		private object mSendLock = new object();
		public object ModifyLock = new object();

        //Client id equal to the socket handle id
        private ClientId _id;

        //receive buffer for client	
        private byte[] DevRecvBuf;
        /// <summary>
        /// Write index into DevRecvBuf, advanced only by SaveRcv.
        /// </summary>
        private int m_DevRecvIndex;
        /// <summary>
        /// Read index advanced by ReadDevice; when it equals the write index there is nothing
        /// unread.
        /// </summary>
        private int m_DevRecvDealIndex;
        /// <summary>
        /// Landing buffer for every receive. It is reused safely only because RecvData starts the
        /// next BeginReceive after SaveRcv has copied the current content into the ring.
        /// </summary>
        public byte[] SocketRecvBuf;
		/// <summary>
		/// Time of the latest SaveRcv call, or of construction if nothing has arrived yet.
		/// </summary>
		public DateTime LastRcvTime = DateTime.Now;

        //numerical member field and reference member field
        private Socket ClientSock;				//socket for communicate with client
        /// <summary>
        /// Non-null only for connections accepted by a listening server. DevType, MaintainDevice,
        /// the send failure paths and SaveRcv all branch on it to tell the accepted role from the
        /// outgoing one.
        /// </summary>
        private DevTcpServer ServerSock;		//socket server
        private IPEndPoint iep;					//record the client ip address and port
        private ExitType TypeExit;				//record the connection exit type

        //basic info field
        private InfoDevice deviceinfo;
        /// <summary>
        /// Channel this connection is bound to. It is set by AddChannelInfo or by the 102 heartbeat
        /// lookup, and it is unlinked when a heartbeat reports a different terminal address.
        /// </summary>
        private ChannelIdentity ChanelInfo;

        //status field
        private bool Opened;					//connection opened flag
        /// <summary>
        /// Query means closed and reopenable, Busy means a connect is pending, Running means
        /// connected, and Failed is set by constructor errors or when MaintainDevice runs out of
        /// retries.
        /// </summary>
        private DeviceStatus DevStatus;			//startup, failure, running
        /// <summary>
        /// Target state set through SetStatus; MaintainDevice moves DevStatus toward it.
        /// </summary>
        private DeviceStatus RequestStatus;			//startup, failure, running
        /// <summary>
        /// Cleared on entry to SaveRcv and set back to true on every exit path.
        /// </summary>
        private bool readflag;					//read data operation flag

        //time field
        private int count;				//connection retrying count
        /// <summary>
        /// Limit for count, which MaintainDevice uses both for pending connect attempts and for
        /// calls spent in Failed; the outgoing constructors set it to 3.
        /// </summary>
        private int retryCount;				//max connection retrying count

        /// <summary>
        /// Start of the current connect attempt. MaintainDevice closes a device that has stayed
        /// Busy for three minutes after this time.
        /// </summary>
        private DateTime busytm;

        private ulong m_nRecvHeartTimes;
		public bool m_bNeedDelete = false;
        public uint m_nDelayToDel;
        /// <summary>
        /// Terminal address from the last valid heartbeat. Heartbeat detection compares it across
        /// the server's connections to find duplicates.
        /// </summary>
        public string m_sRemoteTerminalAddr;
        /// <summary>
        /// Each heartbeat kind has its own scan position in DevRecvBuf. Each detector resumes where
        /// it stopped, and none of them moves the index that ReadDevice uses.
        /// </summary>
        private int m_nDeal102Ptr;
        private int m_nDealZhgPtr;
        private int m_nDealGWPtr;
		private string _deviceName;			
		#endregion

        #region member property
        public Socket ClientSocket
        {
            get
            {
                return ClientSock;
            }
        }

        /// <summary>
        /// Built from the socket handle at accept time and again on each OpenDevice, so it changes
        /// when an outgoing connection is reopened.
        /// </summary>
        public ClientId ID
        {
            get
            {
                return _id;
            }
        }

        public ExitType TypeOfExit
        {
            get
            {
                return TypeExit;
            }
            set
            {
                TypeExit = value;
            }
        }
        
        public DeviceStatus StatusSet
        {
            set
            {
                DevStatus = value;
            }
        }

        /// <summary>
        /// Any accepted connection reports TcpClient regardless of deviceinfo. An instance with
        /// neither server nor InfoDevice reports NoChannel; otherwise the configured type is
        /// returned.
        /// </summary>
        public int DevType
        {
            get
            {
                if (ServerSock != null)
                    return DeviceType.TcpClient;
                else if (deviceinfo == null)
                    return DeviceType.NoChannel;
                else
                    return deviceinfo._DeviceType;
            }
        }
        
        public IPEndPoint IPPort
        {
            get
            {
                return iep;
            }
        }

        
        public string DeviceName
        {
            get
            {
                return this._deviceName;
            }
        }

        /// <summary>
        /// Links both ways: the channel points back to this device. Heartbeat handling later uses
        /// that back link to unlink or rebind it.
        /// </summary>
        public void AddChannelInfo(ChannelIdentity channel)
        {
            this.ChanelInfo = channel;
            channel.Device = this;
        }

        public int DeviceID
        {
            get
            {
                return this.deviceinfo._DeviceID;
            }
        }

        #endregion

        #region IDevice delegate
        // declare a event and come from IDevice Interface 
        public event NetEvent ConnectedServer
        {
            // Lock-free subscribe: combine with the current delegate, publish with
            // CompareExchange, and retry if another thread changed the field meanwhile, so
            // concurrent subscriptions are not lost.
            add
            {
                NetEvent netEvent_old = this.connectedServerHandler;
                NetEvent netEvent_combined;
                do
                {
                    netEvent_combined = netEvent_old;
                    NetEvent value_new = (NetEvent)System.Delegate.Combine(netEvent_combined, value);
                    netEvent_old = System.Threading.Interlocked.CompareExchange<NetEvent>(ref this.connectedServerHandler, value_new, netEvent_combined);
                }
                while (netEvent_old != netEvent_combined);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; it retries until no other
            // thread has swapped the field in between.
            remove
            {
                NetEvent netEvent_old = this.connectedServerHandler;
                NetEvent netEvent_removed;
                do
                {
                    netEvent_removed = netEvent_old;
                    NetEvent value_removed = (NetEvent)System.Delegate.Remove(netEvent_removed, value);
                    netEvent_old = System.Threading.Interlocked.CompareExchange<NetEvent>(ref this.connectedServerHandler, value_removed, netEvent_removed);
                }
                while (netEvent_old != netEvent_removed);		
            }
        }

        /// <summary>
        /// Same compare-and-swap subscription as ConnectedServer, applied to
        /// receivedDatagramHandler.
        /// </summary>
        public event NetEvent ReceivedDatagram
        {
            add 
            {
                NetEvent netEvent_old = this.receivedDatagramHandler;
                NetEvent netEvent_combined;	
                do
                {
                    netEvent_combined = netEvent_old;
                    NetEvent value_new = (NetEvent)System.Delegate.Combine(netEvent_combined, value);
                    netEvent_old = System.Threading.Interlocked.CompareExchange<NetEvent>(ref this.receivedDatagramHandler, value_new, netEvent_combined);
                }
                while (netEvent_old != netEvent_combined);
            }
            // Same compare-and-swap removal as ConnectedServer, applied to
            // receivedDatagramHandler.
            remove 
            {                
                NetEvent netEvent_old = this.receivedDatagramHandler;
                NetEvent netEvent_removed;
                do
                {
                    netEvent_removed = netEvent_old;
                    NetEvent value_removed = (NetEvent)System.Delegate.Remove(netEvent_removed, value);
                    netEvent_old = System.Threading.Interlocked.CompareExchange<NetEvent>(ref this.receivedDatagramHandler, value_removed, netEvent_removed);
                }
                while (netEvent_old != netEvent_removed);
            }
        }		

        /// <summary>
        /// Same compare-and-swap subscription as ConnectedServer, applied to
        /// disConnectedServerHandler.
        /// </summary>
        public event NetEvent DisConnectedServer
        {
            add
            {
                NetEvent netEvent_old = this.disConnectedServerHandler;
                NetEvent netEvent_combined;
                do
                {
                    netEvent_combined = netEvent_old;
                    NetEvent value_new = (NetEvent)System.Delegate.Combine(netEvent_combined, value);
                    netEvent_old = System.Threading.Interlocked.CompareExchange<NetEvent>(ref this.disConnectedServerHandler, value_new, netEvent_combined);
                }
                while (netEvent_old != netEvent_combined);
            }
            // Same compare-and-swap removal as ConnectedServer, applied to
            // disConnectedServerHandler.
            remove
            {
                NetEvent netEvent_old = this.disConnectedServerHandler;
                NetEvent netEvent_removed;
                do
                {
                    netEvent_removed = netEvent_old;
                    NetEvent value_removed = (NetEvent)System.Delegate.Remove(netEvent_removed, value);
                    netEvent_old = System.Threading.Interlocked.CompareExchange<NetEvent>(ref this.disConnectedServerHandler, value_removed, netEvent_removed);
                }
                while (netEvent_old != netEvent_removed);
            }
        }
        #endregion

        #region IDevice member function

        /// <summary>
        /// for local listen port client
        /// </summary>
        /// <param name="cliSock"></param>
        /// <param name="Svr"></param>
		public DevTcpClient(Socket cliSock, DevTcpServer Svr)
		{
			// With a missing socket or server the object is only marked Failed; no buffers, id or
			// endpoint are set.
			if (cliSock == null || Svr == null)
			{
				DevStatus = DeviceStatus.Failed;
				return;
			}
			
			ClientSock = cliSock;
			// An accepted connection takes its name from the server that accepted it.
			this._deviceName = Svr.DeviceName;
			DevRecvBuf = new byte[DevTcpClient.DefaultDevCapacity];		
			m_DevRecvIndex = 0;
			m_DevRecvDealIndex = 0;	
			SocketRecvBuf = new byte[DevTcpClient.DefaultSocketCapacity];	
			// The id is the OS socket handle, the same value that Equals and GetHashCode compare.
			_id = new ClientId(cliSock.Handle.ToInt32());
            m_nDeal102Ptr = 0;
            m_nDealZhgPtr = 0;
            m_nDealGWPtr = 0;
			//set socket server
			ServerSock = Svr;

            m_nRecvHeartTimes = 0;
            m_bNeedDelete = false;
            m_nDelayToDel = 0;

            LastRcvTime = DateTime.Now;
			//set ip address
			iep= (IPEndPoint) cliSock.RemoteEndPoint;
		
			//set initial status
			DevStatus = DeviceStatus.Running;
			// The accepted socket is already connected, so the object starts Running and Opened.
			// MaintainDevice skips it because ServerSock is set.
			readflag = true;			
			Opened = true;			
		}

		/// <summary>
		/// for remote connect client
		/// </summary>
		/// <param name="devinfo"></param>
    	public DevTcpClient(InfoDevice devinfo)
		{
			// Outgoing connection configured by InfoDevice. The connect itself is started later by
			// OpenDevice.
			deviceinfo = devinfo;

            _deviceName = deviceinfo._DeviceName;

            this.mLock = new object();
            this.mSendLock = new object();
            this.ModifyLock = new object();
            this.LastRcvTime = DateTime.Now;

            int nPort;
            IPAddress ipAddress;

            // _DeviceAddr holds either host:port or a bare port. Example: "host01:5000" has no
            // dot, so host01 is resolved by DNS, its first IPv4 entry is kept and the port is
            // 5000. "5000" alone targets the local machine's first IPv4 address.
            int nIndex = deviceinfo._DeviceAddr.IndexOf(":");
            try
            {
                if (nIndex != -1)//IP+Port
                {
				    string strIP = deviceinfo._DeviceAddr.Substring(0,nIndex);    
                    // A dot is taken to mean a literal address; any name without one goes through
                    // DNS.
                    if (strIP.Contains("."))
                       ipAddress = IPAddress.Parse(strIP);
                    else
                       ipAddress = Array.Find(Dns.GetHostEntry(strIP).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);

                    nPort = Convert.ToInt32(deviceinfo._DeviceAddr.Substring(nIndex+1));
                }
                else//Port
                {
                    nPort = Convert.ToInt32(deviceinfo._DeviceAddr);
                    ipAddress = Array.Find(Dns.GetHostEntry(Dns.GetHostName()).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
                }
            }
            catch (System.Exception e)
            {
                // A parse or DNS failure returns with iep still null and status Failed; OpenDevice
                // refuses to connect while iep is null.
                Debug.WriteLine(e.TargetSite + " : " + e.Message);
                DevStatus = DeviceStatus.Failed;
                return;
            }

			//create ip and port
			iep = new IPEndPoint(ipAddress,nPort);

			DevRecvBuf = new byte[DevTcpClient.DefaultDevCapacity];		
			m_DevRecvIndex = 0;
			m_DevRecvDealIndex = 0;	
			SocketRecvBuf = new byte[DevTcpClient.DefaultSocketCapacity];	
			
			//set initial status
			Opened = false;
			// Starts closed in Query with Startup requested, so the first MaintainDevice call
			// begins connecting; attempts are capped at three.
			DevStatus = DeviceStatus.Query;
			RequestStatus = DeviceStatus.Startup;
			count = 0;
			retryCount = 3;
            m_nDeal102Ptr = 0;
            m_nDealZhgPtr = 0;
            m_nDealGWPtr = 0;
		}
		
		/// <summary>
		/// Builds its own InfoDevice typed TcpClient, so DevType reports TcpClient even though no
		/// server is attached.
		/// </summary>
		public DevTcpClient(IPAddress ip,int port)
		{
			this.mLock = new object();
            this.mSendLock = new object();
            this.ModifyLock = new object();
            this.LastRcvTime = DateTime.Now;

			deviceinfo = new InfoDevice();
			deviceinfo._DeviceType = DeviceType.TcpClient;
			this._deviceName = "TcpClient:IP+Port";
			//create ip and port
			try
			{
				//create ip and port
				iep = new IPEndPoint(ip,port);

				DevRecvBuf = new byte[DevTcpClient.DefaultDevCapacity];		
				m_DevRecvIndex = 0;
				m_DevRecvDealIndex = 0;	
				SocketRecvBuf = new byte[DevTcpClient.DefaultSocketCapacity];
			}
			catch	(Exception e)
			{
				// IPEndPoint throws for a port outside the valid range; that lands here and marks
				// the object Failed.
				Debug.WriteLine(e.TargetSite + " : " + e.Message);
				DevStatus = DeviceStatus.Failed;
				return;
			}
			//set initial status
			Opened = false;
			DevStatus = DeviceStatus.Query;
			RequestStatus = DeviceStatus.Startup;
			count = 0;
			retryCount = 3;
		}

		/// <summary>
		/// The host name is resolved once, here; later reconnects reuse the same endpoint.
		/// </summary>
		public DevTcpClient(string hostname,int port)
		{
            this.mLock = new object();
            this.mSendLock = new object();
            this.ModifyLock = new object();
            this.LastRcvTime = DateTime.Now;

			deviceinfo = new InfoDevice();
			deviceinfo._DeviceType = DeviceType.TcpClient;
			this._deviceName = "TcpClient:IP+Port";
			//create ip and port
			try
			{
				IPAddress[] haddr = Dns.GetHostEntry(hostname).AddressList;			
				//create ip and port
				IPAddress ip;
				// Takes the first IPv4 entry. If DNS returns none, iep stays null and OpenDevice
				// will return false.
				for (int i=0;i< haddr.Length;i++)
				{
					//make sure that it is an IP address
					if(haddr[i].AddressFamily == AddressFamily.InterNetwork)
					{
						ip = haddr[i];  //get IPV4 address
						iep = new IPEndPoint(ip,port);
						break;
					}
				}

				DevRecvBuf = new byte[DevTcpClient.DefaultDevCapacity];		
				m_DevRecvIndex = 0;
				m_DevRecvDealIndex = 0;	
				SocketRecvBuf = new byte[DevTcpClient.DefaultSocketCapacity];
			}
			catch	(Exception e)
			{
				Debug.WriteLine(e.TargetSite + " : " + e.Message);
				DevStatus = DeviceStatus.Failed;
				return;
			}
			//set initial status
			Opened = false;
			DevStatus = DeviceStatus.Query;
			RequestStatus = DeviceStatus.Startup;
			count = 0;
			retryCount = 3;
		}		
		
		/// <summary>
		/// Finalizer that logs the remote endpoint, if any, when the object is collected.
		/// </summary>
		~DevTcpClient()
		{
			if (IPPort != null)
				Logger.WriteLine(IPPort.ToString());
		}
		
		/// <summary>
		/// Returns true once the asynchronous connect has been started, not once it completes;
		/// Connected sets Opened later. Returns false when iep is missing or socket creation or
		/// BeginConnect throws, leaving the device in Query.
		/// </summary>
		public bool OpenDevice()
		{
            if (this.Opened)
                return true;

            try
            {
                lock (ModifyLock)
                {
                    if (iep == null)
                        return false;

					// A new socket is made on every attempt, because CloseDevice closes and drops
					// the previous one.
					this.ClientSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    // Busy is set before BeginConnect because Connected ignores any completion
                    // unless the status is Busy. ModifyLock is held here, so even a completion
                    // that fires at once waits until _id and the indexes are set.
                    this.DevStatus = DeviceStatus.Busy;
					this.busytm = DateTime.Now;
                    this.ClientSock.BeginConnect(iep, new AsyncCallback(Connected), this.ClientSock);

                    // The id follows the new socket's handle, so it differs from any earlier
                    // attempt.
                    this._id = new ClientId(ClientSock.Handle.ToInt32());

                    // Unread data from a previous connection is discarded by resetting both ring
                    // indexes.
                    this.m_DevRecvIndex = 0;
                    this.m_DevRecvDealIndex = 0;
                }

                return true;
            }
            catch (System.Exception e)
            {
                Logger.WriteLine(e.TargetSite + " : " + e.Message);

                DevStatus = DeviceStatus.Query;
                this.Opened = false;
                return false;
            }

		}
		
		/// <summary>
		/// Completion of BeginConnect, run under ModifyLock. A refused or failed connect makes
		/// EndConnect throw, which leads to CloseDevice and Query so MaintainDevice can retry. On
		/// success it marks the device Running, zeroes the retry count, raises ConnectedServer and
		/// starts the first receive.
		/// </summary>
		protected void Connected(IAsyncResult iar)
		{
			Socket sock = null;

			try
			{
                lock (ModifyLock)
                {
                    // Drops stale completions: after a close or a busy timeout the status is
                    // Query, so a connect finishing late changes nothing.
                    if (DevStatus != DeviceStatus.Busy)
                        return;

                    sock = (Socket)iar.AsyncState;

                    if (sock == null)
                    {
                        DevStatus = DeviceStatus.Query;
                        return;
                    }

                    sock.EndConnect(iar);

                    this.Opened = true;
                    this.count = 0;
                    this.DevStatus = DeviceStatus.Running;

                    if (this.connectedServerHandler != null)
                    {
                        connectedServerHandler(this, this);
                    }

                    if (sock != null)
                        sock.BeginReceive(this.SocketRecvBuf, 0, DevTcpClient.DefaultSocketCapacity, SocketFlags.None, new AsyncCallback(RecvData), sock);

                }
			}
			catch	(Exception e)
			{
				Debug.WriteLine(e.TargetSite + " : " + e.Message);
				CloseDevice();
			}
		}
		
		/// <summary>
		/// Completion of each BeginReceive. The read is ended under ModifyLock, while storing the
		/// data, raising events and starting the next receive happen outside the lock. A zero-byte
		/// read is treated as the peer closing the connection.
		/// </summary>
		protected void RecvData(IAsyncResult iar)
		{
			Socket sock = null;
			int recvByteCount = -1;
			try
			{
                lock (ModifyLock)
                {
                    // After CloseDevice the status is Query, so a receive completing on the closed
                    // socket returns here without touching it.
                    if (DevStatus == DeviceStatus.Failed || DevStatus == DeviceStatus.Query)
                        return;

                    sock = (Socket)iar.AsyncState;
                    if (sock == null)
                    {
                        DevStatus = DeviceStatus.Query;
                        return;
                    }
                    
                    recvByteCount = sock.EndReceive(iar);
                }
			}
			catch (System.Exception e)
			{
				Logger.WriteLine(e.TargetSite + " : " + e.Message);
				// If the failure came before the socket was taken from the result, only the flags
				// are reset. Otherwise the exit is recorded as an exception and the socket is
				// closed; neither path raises DisConnectedServer.
				if (sock == null)
				{
				    DevStatus = DeviceStatus.Query;
				    Opened = false;
					return;
				}
				TypeOfExit = ExitType.ExceptionExit;
				CloseDevice();
				return;
			}

			try
			{
                // Zero bytes: the exit is recorded as normal, DisConnectedServer is raised, and
                // the device is closed without starting another receive.
                if (recvByteCount == 0)	//client close and this end may not get the close message
                {
                    TypeExit = ExitType.NormalExit;

                    if (disConnectedServerHandler != null)
                        disConnectedServerHandler(this, this);

                    CloseDevice();
                    return;
                }
                else
                {
                    // Data is stored (and any heartbeat answered) before subscribers are told, so
                    // a ReceivedDatagram handler can fetch it with ReadDevice.
                    SaveRcv(this.SocketRecvBuf, 0, recvByteCount);

                    if (this.receivedDatagramHandler != null)
                        this.receivedDatagramHandler(this, this);

                    // Receiving continues only while the status is Startup or Running. Anything
                    // that closed the device meanwhile has set Query, which ends the loop.
                    if ((sock != null) && (this.DevStatus == DeviceStatus.Startup || this.DevStatus == DeviceStatus.Running))
                    {
                        sock.BeginReceive(this.SocketRecvBuf, 0, DevTcpClient.DefaultSocketCapacity, SocketFlags.None, new AsyncCallback(RecvData), sock);
                    }
                }
			}
			catch (SocketException se)
            {
                // Socket error code 10054 is recorded as an exception exit and raises
                // DisConnectedServer. Any other socket error just sets Query and closes.
                if (10054 == se.ErrorCode)
                {
                    Logger.WriteLine(se.TargetSite + " : " + se.Message);

                    TypeExit = ExitType.ExceptionExit;//raise exception

                    if (disConnectedServerHandler != null)
                        disConnectedServerHandler(this, this);

                    CloseDevice();
                }
                else
                {
                    Logger.WriteLine(se.TargetSite + " : " + se.Message);
                    DevStatus = DeviceStatus.Query;
                    CloseDevice();
                }
			}
			catch (System.Exception e)
			{
				Logger.WriteLine(e.TargetSite + " : " + e.Message);
				DevStatus = DeviceStatus.Query;
                CloseDevice();
			}		
		}
		
		/// <summary>
		/// Closes the socket under ModifyLock and always ends with status Query and Opened false.
		/// If ClientSock is already null, only those flags are reset, so repeated calls do no
		/// further work.
		/// </summary>
		public void CloseDevice()
		{
			try
			{
                lock (ModifyLock)
                {
                    if (this.ClientSock == null)
                    {
                        Opened = false;
                        DevStatus = DeviceStatus.Query;
                        return;
                    }
                    // Shutdown is only attempted on an opened connection, and an error from it is
                    // logged so that Close still runs.
                    if (Opened)
                    {
                        try
                        {
                            this.ClientSock.Shutdown(SocketShutdown.Both);
                        }
                        catch (SocketException ex)
                        {
                            Logger.WriteLine(ex.TargetSite + " : " + ex.Message);
                        }
                    }

                    this.ClientSock.Close();

                    // Once the field is null, WriteDevice returns 0 and the next CloseDevice takes
                    // the early path.
                    this.ClientSock = null;
                    DevStatus = DeviceStatus.Query;
                    this.Opened = false;
                }
			}
			catch (SocketException  ex)
			{
				Logger.WriteLine(ex.TargetSite + " : " + ex.Message);
				return;
			}					
			return;
		}
		
		#endregion
		
		//save the received data from socket
		public void SaveRcv(byte[] data, int offset, int count)
		{
			// Bytes are copied under mLock without comparing against the read index, so if more
			// than the ring can hold arrives before ReadDevice, older unread bytes are
			// overwritten.
			readflag = false;
			lock(mLock)
			{
				// Wraps at the ring size. Example: write index 10238 and 4 bytes put data at
				// 10238, 10239, 0 and 1, leaving the index at 2.
				for(int i=0; i < count; i++)
				{
					DevRecvBuf[m_DevRecvIndex] = data[offset+i];					
					m_DevRecvIndex++;					
					m_DevRecvIndex %= DefaultDevCapacity;					
				}
			}
			LastRcvTime = DateTime.Now;

            try
            {
                // Heartbeat detection runs only for accepted connections whose server has
                // IfClientSvr false. The enabled kinds are tried in the order 102, ZJ, GW, and the
                // first one that sent a reply ends the call.
                if (this.ServerSock != null && this.ServerSock.IfClientSvr== false)
                {
                    bool[] heartType = ServerSock.HeartType;
                    // HeartType is indexed by HeartBeatType values; a detector runs only when its
                    // flag is set.
                    if (heartType[(int)HeartBeatType.HLGPRS])
                    {
                        if (Detect102HeartBeat())
                        {
                            readflag = true;
                            return;
                        }
                    }
                    if (heartType[(int)HeartBeatType.ZJLC])
                    {
                        if (DetectZJHeartBeat())
                        {
                            readflag = true;
                            return;
                        }
                    }
                    if (heartType[(int)HeartBeatType.GW_HEAT])
                    {
                        if (DetectGWHeartBeat())
                        {
                            readflag = true;
                            return;
                        }
                    } 
                }
                readflag = true;
            }
            catch(Exception err)
            {
                // A detection error is logged and swallowed, so RecvData still raises its event
                // and keeps receiving.
                Logger.WriteLine(err.Message + "\r\n" + err.StackTrace);
                readflag = true;
            }
		}
		
		//read data from receive buffer
		public int ReadDevice(byte[] buffer, int offset, int count)
		{
			// Copies unread ring bytes into buffer from offset and advances the read index. A
			// count of 0 means all unread bytes; otherwise at most count bytes are copied. The
			// copy is not done under mLock.
			int n;
			int dstIndex;
            bool bReturn = false;

			try
			{
                // Example: write index 5 and read index 10235 give (5 + 10240 - 10235) mod 10240 =
                // 10 unread bytes. With count 4 it copies 4 bytes and leaves the read index at
                // 10239.
                n = 0;
				//specify the length of the received data
      			if(count == 0)
					n = (m_DevRecvIndex + DefaultDevCapacity- m_DevRecvDealIndex) % DefaultDevCapacity ;
                else
					n = Math.Min((m_DevRecvIndex - m_DevRecvDealIndex + DefaultDevCapacity) % DefaultDevCapacity , count);
					
				dstIndex = offset;
							
				for(int i = 0; i < n; i++)
                {
					buffer[dstIndex] = DevRecvBuf[m_DevRecvDealIndex];						
					m_DevRecvDealIndex++;					
					m_DevRecvDealIndex %= DefaultDevCapacity;
                    // The destination index wraps at buffer.Length, so a read longer than the
                    // space after offset continues from buffer[0].
                    dstIndex = (dstIndex + 1) % buffer.Length;
				}

				return n;
			}
			catch (Exception)
			{
				// -1 reports that the copy threw, for example on an index outside buffer.
				return -1;//length=-1; not traffic
			}						
		}
		
		
		//write data to socket
		public int WriteDevice(byte[] buffer, int offset, int count)
		{
			// Queues an asynchronous send and returns count as soon as it is queued; completion is
			// handled in SendDataEnd. Returns 0 if there is no socket, if the status is neither
			// Running nor Startup, or if BeginSend throws.
			try
			{
                lock (mSendLock)
                {
                    if (this.ClientSock != null && (this.DevStatus == DeviceStatus.Running || this.DevStatus == DeviceStatus.Startup))
                    {
                        this.ClientSock.BeginSend(buffer, offset, count, SocketFlags.None, new AsyncCallback(SendDataEnd), this.ClientSock);
                        return count;
                    }

                    return 0;
                }
			}
			catch (Exception e)
			{
                // An outgoing connection is closed on failure so that MaintainDevice reconnects
                // it. An accepted one is only marked Query, and its socket is left open.
                if (this.ServerSock == null)
                {
                    this.DevStatus = DeviceStatus.Query;
                    this.CloseDevice();
                }
                else
                    this.DevStatus = DeviceStatus.Query;

				Logger.WriteLine(e.TargetSite + " : "+e.Message);
				return 0;
			}	
		}
		
		/// <summary>
		/// Ends a send under ModifyLock and ignores sends on a device already Failed or Query. On
		/// failure an outgoing connection is closed, while an accepted one is only marked not
		/// opened and Query.
		/// </summary>
		protected void SendDataEnd(IAsyncResult iar)
		{
			try
			{
				Socket sock;
                lock (this.ModifyLock)
                {
                    if (DevStatus == DeviceStatus.Failed || DevStatus == DeviceStatus.Query)
                        return;

                    sock = (Socket)iar.AsyncState;
                    if (sock == null)
                    {						
                        if (ServerSock == null)													
                        {
                            this.CloseDevice();
                        }
                        else//pause local listen port
                        {
                            this.Opened = false;
                            this.DevStatus = DeviceStatus.Query;
                        }

                        return;
                    }

                    sock.EndSend(iar);
                }
			}
			catch (Exception e)
			{
				Logger.WriteLine(e.TargetSite + " : "+e.Message);

                if (ServerSock == null)
                {
                    CloseDevice();
                    DevStatus = DeviceStatus.Query;
                }
                else//pause local listen port
                {
                    this.Opened = false;
                    this.DevStatus = DeviceStatus.Query;
                }
			}
		}

		/// <summary>
		/// Scans from m_nDeal102Ptr for 20-byte frames: 0x2F at byte 0, length 19 in bytes 1-2 high
		/// byte first, 0xFA at byte 5, and bytes 18-19 (high first) equal to CalcCRC16(frame, 1,
		/// 17). Any mismatch moves one byte on and tries again. A valid frame's bytes 6-16 become
		/// an 11-character terminal address, which is looked up in the server's channelInfoList; a
		/// hit rebinds that channel here and sends an 8-byte reply. Returns true if any reply was
		/// sent.
		/// </summary>
		private bool Detect102HeartBeat()
		{
            bool bSendFrm = false;
            int nHeartFrmLen = 0;
            ushort wCrc16Check = 0;
            byte[] HeartFrmData=new byte[20];
            byte[] tmpbuf=new byte[20];
            byte[] SendFrmData = new byte[8]{0x2F,0x00,0x07,0xFF,0xFF,0xFA,0xFF,0xFF};
            ChannelIdentity tmpchannelInfo = null;
            DevTcpClient tmpDevTcpCli = null;
            // A tail shorter than 20 bytes is left in place for the next SaveRcv.
            while ((m_DevRecvIndex - m_nDeal102Ptr + DevTcpClient.DefaultDevCapacity) % DevTcpClient.DefaultDevCapacity >= 20)
            {                     
                if (DevRecvBuf[m_nDeal102Ptr % DevTcpClient.DefaultDevCapacity] != 0x2f)
                {
                    m_nDeal102Ptr = (m_nDeal102Ptr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                // Example: bytes 0x00 and 0x13 give 0 * 256 + 19 = 19, the only length accepted.
                nHeartFrmLen = DevRecvBuf[(m_nDeal102Ptr + 1) % DevTcpClient.DefaultDevCapacity] * 256 + DevRecvBuf[(m_nDeal102Ptr + 2) % DevTcpClient.DefaultDevCapacity];
                if (nHeartFrmLen != 19)//frame length  bit0 bit1 + 1
                {
                    m_nDeal102Ptr = (m_nDeal102Ptr+1)%DevTcpClient.DefaultDevCapacity;
                    continue;
                }
                if (DevRecvBuf[(m_nDeal102Ptr + 5) % DevTcpClient.DefaultDevCapacity] != 0xfa)
                {
                    m_nDeal102Ptr = (m_nDeal102Ptr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }
                
                for (int i = 0; i < 20; i++)
                {
                    HeartFrmData[i] = DevRecvBuf[(m_nDeal102Ptr + i) % DevTcpClient.DefaultDevCapacity];
                }
                wCrc16Check = BaseFunction.CalcCRC16(HeartFrmData, 1, 17);
                // The frame stores the CRC high byte at 18 and the low byte at 19.
                if (HeartFrmData[19] + HeartFrmData[18] * 256 != wCrc16Check)
                {
                    m_nDeal102Ptr = (m_nDeal102Ptr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }
                
                //save channel info here
                string sOldRemoteTermAddr = m_sRemoteTerminalAddr;
                StringBuilder sbtermaddr = new StringBuilder(11);
                for (int i = 0; i < 11; ++i)
                    sbtermaddr.Append((char)HeartFrmData[6 + i]);
                m_sRemoteTerminalAddr = sbtermaddr.ToString();
                // When a connection reports a different address than before, its old channel link
                // is cleared in both directions before the new lookup.
                if (sOldRemoteTermAddr != null)
                {
                    if (!sOldRemoteTermAddr.Equals(m_sRemoteTerminalAddr))
                    {
                        Debug.WriteLine("Old" + sOldRemoteTermAddr + "-----new" + m_sRemoteTerminalAddr);
                        if (ChanelInfo != null)
                        {
                            this.ChanelInfo.Device = null;
                            ChanelInfo = null;
                        }
                    }
                }

                if (ServerSock != null)
                {
                    tmpchannelInfo = (ChannelIdentity)ServerSock.channelInfoList[m_sRemoteTerminalAddr];
                    // An existing link is kept; only a connection with no channel adopts the one
                    // looked up.
                    if (ChanelInfo == null)
                    {
                        ChanelInfo = tmpchannelInfo;
                    }
                    if (tmpchannelInfo != null)
                    {
                        tmpDevTcpCli = (DevTcpClient)tmpchannelInfo.Device;
                        if (tmpDevTcpCli != null)
                        {
                            // Equals compares socket handles, so a different connection holding
                            // the same channel is closed and this one takes it over.
                            if (tmpDevTcpCli.Equals(this) == false)
                            {
                                ServerSock.CloseClient(tmpDevTcpCli);                                                               
                            }
                        }
                        tmpchannelInfo.Device = this;

                        bSendFrm = true;

                        // Reply byte 5 is set, tmpbuf receives reply bytes 1-7, and
                        // Get_CRC16(tmpbuf, 5) is stored low byte first in reply bytes 6-7.
                        SendFrmData[5] = 0xfa;
                        for (int i = 0; i < 7; i++)
                            tmpbuf[i] = SendFrmData[i + 1];

                        wCrc16Check = BaseFunction.Get_CRC16(tmpbuf, 5);
                        SendFrmData[6] = (byte)(wCrc16Check & 0xff);
                        SendFrmData[7] = (byte)((wCrc16Check >> 8) & 0xff);

                        WriteDevice(SendFrmData, 0, 8);
                    }
                }

                // Moves past the whole frame whether or not a channel was found, so each frame is
                // handled once.
                m_nDeal102Ptr = (m_nDeal102Ptr + 20) % DevTcpClient.DefaultDevCapacity;
            }
            HeartFrmData = null;
            tmpbuf = null;
            SendFrmData = null;
            return bSendFrm;
		}

		/// <summary>
		/// Scans from m_nDealZhgPtr for frames with 0x68 at bytes 0 and 7, one of six accepted
		/// values at byte 8, and a length L in bytes 9-10 (low byte first). Byte 11+L must equal
		/// CheckSum(frame, 0, 11+L) and byte 12+L must be 0x16; the frame spans 13+L bytes, at most
		/// 20. A valid frame sets the terminal address from bytes 1-4, closes one other connection
		/// with that address, and then either replies with 13 bytes or closes this connection.
		/// </summary>
		private bool DetectZJHeartBeat()
		{
            bool bSendFrm = false;
            int nHeartFrmLen=0;
            ushort wCrc16Check=0;
            byte[] HeartFrmData=new byte[20];
            byte[] SendFrmData = new byte[13]{0x68,0x93,0x12,0x94,0x08,0x00,0x00,0x68,0x21,0x00,0x00,0x32,0x16};

            // 13 bytes is the smallest frame (L = 0). Longer frames are held back further down
            // until all 13+L bytes have arrived.
            while ((m_DevRecvIndex - m_nDealZhgPtr + DevTcpClient.DefaultDevCapacity) % DevTcpClient.DefaultDevCapacity >= 13)
            {
                if (DevRecvBuf[m_nDealZhgPtr % DevTcpClient.DefaultDevCapacity] != 0x68 || DevRecvBuf[(m_nDealZhgPtr + 7) % DevTcpClient.DefaultDevCapacity] != 0x68)
                {
                    m_nDealZhgPtr = (m_nDealZhgPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                // Example: byte 9 = 0x05 and byte 10 = 0x00 give L = 5, an 18-byte frame with its
                // checksum at 16 and end byte at 17. Any L above 7 would overflow the 20-byte
                // scratch buffer and is skipped.
                nHeartFrmLen = DevRecvBuf[(m_nDealZhgPtr + 10) % DevTcpClient.DefaultDevCapacity] * 256 + DevRecvBuf[(m_nDealZhgPtr + 9) % DevTcpClient.DefaultDevCapacity];
                if (nHeartFrmLen + 13 > HeartFrmData.Length)
                {
                    m_nDealZhgPtr = (m_nDealZhgPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }
                // Uses break rather than skip because the frame may still be arriving; the pointer
                // stays on its start.
                if ((m_DevRecvIndex - m_nDealZhgPtr + DevTcpClient.DefaultDevCapacity) % DevTcpClient.DefaultDevCapacity < nHeartFrmLen + 13)
                {
                    //Data frame is insufficient
                    break;
                }

                if (DevRecvBuf[(m_nDealZhgPtr + 8) % DevTcpClient.DefaultDevCapacity] != 0xA1 &&
                    DevRecvBuf[(m_nDealZhgPtr + 8) % DevTcpClient.DefaultDevCapacity] != 0xA2 &&
                    DevRecvBuf[(m_nDealZhgPtr + 8) % DevTcpClient.DefaultDevCapacity] != 0xA4 &&
                    DevRecvBuf[(m_nDealZhgPtr + 8) % DevTcpClient.DefaultDevCapacity] != 0x21 &&
                    DevRecvBuf[(m_nDealZhgPtr + 8) % DevTcpClient.DefaultDevCapacity] != 0x22 &&
                    DevRecvBuf[(m_nDealZhgPtr + 8) % DevTcpClient.DefaultDevCapacity] != 0x24)
                {
                    m_nDealZhgPtr = (m_nDealZhgPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                if (DevRecvBuf[(m_nDealZhgPtr + 12 + nHeartFrmLen) % DevTcpClient.DefaultDevCapacity] != 0x16)
                {
                    m_nDealZhgPtr = (m_nDealZhgPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                for (int i = 0; i < nHeartFrmLen + 13; i++)
                {
                    HeartFrmData[i] = DevRecvBuf[(m_nDealZhgPtr + i) % DevTcpClient.DefaultDevCapacity];
                }
                wCrc16Check = BaseFunction.CheckSum(HeartFrmData, 0, 11 + nHeartFrmLen);
                if (HeartFrmData[11 + nHeartFrmLen] != wCrc16Check)
                {
                    m_nDealZhgPtr = (m_nDealZhgPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                //save channel info here
                string sOldRemoteTermAddr = m_sRemoteTerminalAddr;
                // Formats bytes 1, 2, 4, 3 in that order as two hex digits each. Example: bytes
                // 0x12, 0x34, 0x56, 0x78 give "12347856".
                m_sRemoteTerminalAddr = string.Format("{0:X02}{1:X02}{3:X02}{2:X02}", HeartFrmData[1], HeartFrmData[2], HeartFrmData[3], HeartFrmData[4]);
                // The reply echoes the same four address bytes.
                for (int i = 1; i < 5; i++)
                {
                    SendFrmData[i] = HeartFrmData[i];
                }
                if (sOldRemoteTermAddr != null)
                {
                    if (!sOldRemoteTermAddr.Equals(m_sRemoteTerminalAddr))
                    {
                        Logger.WriteLine("Old" + sOldRemoteTermAddr + "-----new" + m_sRemoteTerminalAddr);
                        if (ChanelInfo != null)
                        {
                            this.ChanelInfo.Device = null;
                            ChanelInfo = null;
                        }
                    }
                }
                
                if (ServerSock != null)
                {
                    // The loop stops at the first connection with the same address, which may be
                    // this one; at most one other connection is closed.
                    ArrayList tmpClientCli = ServerSock.ClientConnection;

                    for (int i = 0; i < tmpClientCli.Count; i++)
                    {
                        DevTcpClient tmpDevTcpCli = (DevTcpClient)tmpClientCli[i];
                        if (this.m_sRemoteTerminalAddr == tmpDevTcpCli.m_sRemoteTerminalAddr)
                        {
                            if (tmpDevTcpCli.Equals(this) == false)
                            {
                                ServerSock.CloseClient(tmpDevTcpCli);
                            }
                            break;
                        }
                    }

                    bSendFrm = true;

                    // Reply byte 8 is request byte 8 with its top two bits cleared, so 0xA1
                    // becomes 0x21. CheckSum(SendFrmData, 0, 11) goes into reply byte 11.
                    SendFrmData[8] = (byte)(HeartFrmData[8] & 0x3F);
                    wCrc16Check = BaseFunction.CheckSum(SendFrmData, 0, 11);
                    SendFrmData[11] = (byte)(wCrc16Check & 0xff);

                    // A terminal whose address differs from GlbData.TermAddr gets no reply, and
                    // its connection is closed.
                    if (this.m_sRemoteTerminalAddr != GlbData.TermAddr)
                    {
                        ServerSock.CloseClient(this);
                    }
                    else
                    {
                        WriteDevice(SendFrmData, 0, 13);
                        SaveDataFrameToLog(SendFrmData, "Send");
                    }
                    // Request values 0xA2 and 0x22 close the connection after it is handled.
                    if (HeartFrmData[8] == 0xA2 || HeartFrmData[8] == 0x22)
                        ServerSock.CloseClient(this);	// and close the connection immediately
                }

                // Advances past the complete 13+L byte frame only after a successful match.
                m_nDealZhgPtr = (m_nDealZhgPtr + 13 + nHeartFrmLen) % DevTcpClient.DefaultDevCapacity;                
            }
            HeartFrmData = null;
            SendFrmData = null;
            return bSendFrm;
		}

		/// <summary>
		/// Scans from m_nDealGWPtr for frames with 0x68 at bytes 0 and 5, a word in bytes 1-2 (low
		/// first) that gives L when shifted right by two, 0x02 at byte 12 and 1, 2 or 4 at byte 16.
		/// Byte 6+L must equal CheckSum(frame, 6, L) and byte 7+L must be 0x16; the frame spans 8+L
		/// bytes, at most 30. Duplicate closing and the TermAddr check work as in
		/// DetectZJHeartBeat, with a 26-byte reply.
		/// </summary>
		private bool DetectGWHeartBeat()
		{
            bool bSendFrm = false;
            int nHeartFrmLen=0;
            ushort wCrc16Check=0;
            byte[] HeartFrmData=new byte[30];
		    byte[] SendFrmData=new byte[26]{0x68,0x4A,0x00,0x4A,0x00,0x68,
											0x0b,0x00,0x00,0x00,0x00,0x00,0x00,
											0x60,0x00,0x00,0x04,0x00,0x02,0x00,
											0x00,0x00,0x00,0x00,0x00,0x16};

            // Nothing is examined until at least 20 bytes are unread past the scan pointer.
            while ((m_DevRecvIndex - m_nDealGWPtr + DevTcpClient.DefaultDevCapacity) % DevTcpClient.DefaultDevCapacity >= 20)
            {
                if (DevRecvBuf[m_nDealGWPtr % DevTcpClient.DefaultDevCapacity] != 0x68 || DevRecvBuf[(m_nDealGWPtr + 5) % DevTcpClient.DefaultDevCapacity] != 0x68)
                {
                    m_nDealGWPtr = (m_nDealGWPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                // Example: bytes 0x32 and 0x00 give (50 + 0) >> 2 = 12, a 20-byte frame with its
                // checksum at 18 and end byte at 19. Any L above 22 would not fit the 30-byte
                // scratch buffer.
                nHeartFrmLen = ((DevRecvBuf[(m_nDealGWPtr + 1) % DevTcpClient.DefaultDevCapacity] + DevRecvBuf[(m_nDealGWPtr + 2) % DevTcpClient.DefaultDevCapacity] * 256) >> 2);
                if (nHeartFrmLen + 8 > HeartFrmData.Length)
                {
                    m_nDealGWPtr = (m_nDealGWPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }
                if ((m_DevRecvIndex - m_nDealGWPtr + DevTcpClient.DefaultDevCapacity) % DevTcpClient.DefaultDevCapacity < nHeartFrmLen + 8)
                {
                    //Data frame is insufficient
                    break;
                }

                if (DevRecvBuf[(m_nDealGWPtr + 12) % DevTcpClient.DefaultDevCapacity] != 0x02)// band heart frame identifier
                {
                    m_nDealGWPtr = (m_nDealGWPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                if (DevRecvBuf[(m_nDealGWPtr + 16) % DevTcpClient.DefaultDevCapacity] != 0x01 &&
                    DevRecvBuf[(m_nDealGWPtr + 16) % DevTcpClient.DefaultDevCapacity] != 0x02 &&
                    DevRecvBuf[(m_nDealGWPtr + 16) % DevTcpClient.DefaultDevCapacity] != 0x04)
                {
                    m_nDealGWPtr = (m_nDealGWPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                if (DevRecvBuf[(m_nDealGWPtr + 7 + nHeartFrmLen) % DevTcpClient.DefaultDevCapacity] != 0x16)
                {
                    m_nDealGWPtr = (m_nDealGWPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                for (int i = 0; i < nHeartFrmLen + 8; i++)
                {
                    HeartFrmData[i] = DevRecvBuf[(m_nDealGWPtr + i) % DevTcpClient.DefaultDevCapacity];
                }
                wCrc16Check = BaseFunction.CheckSum(HeartFrmData, 6, nHeartFrmLen);
                if (HeartFrmData[6 + nHeartFrmLen] != wCrc16Check)
                {
                    m_nDealGWPtr = (m_nDealGWPtr + 1) % DevTcpClient.DefaultDevCapacity;
                    continue;
                }

                //save channel info here
                string sOldRemoteTermAddr = m_sRemoteTerminalAddr;
                UInt16 tmpaddr;
                // Bytes 9-10 form a number, low byte first. It follows bytes 8 and 7 in hex,
                // written as four hex digits when GlbData.AddrBase is 1 and as five decimal digits
                // otherwise. Example: bytes 7-10 = 0x01, 0x02, 0x10, 0x00 give "02010010" or
                // "020100016".
                tmpaddr = (UInt16)(HeartFrmData[9] + HeartFrmData[10] * 256);
                if (GlbData.AddrBase == 1)
                    m_sRemoteTerminalAddr = string.Format("{0:X02}{1:X02}{2:X04}", HeartFrmData[8], HeartFrmData[7], tmpaddr);
                else
                {
                    m_sRemoteTerminalAddr = string.Format("{0:X02}{1:X02}{2:D05}", HeartFrmData[8], HeartFrmData[7], tmpaddr);
                }

                // The reply copies request bytes 7-11, and byte 21 takes request byte 16.
                for (int i = 7; i < 12; i++)
                    SendFrmData[i] = HeartFrmData[i];

                SendFrmData[21] = HeartFrmData[16];
                // Unlike the other detectors, the pointer moves past the frame before the channel
                // and server handling.
                m_nDealGWPtr = (m_nDealGWPtr + 8 + nHeartFrmLen) % DevTcpClient.DefaultDevCapacity;
                if (sOldRemoteTermAddr != null)
                {
                    if (!sOldRemoteTermAddr.Equals(m_sRemoteTerminalAddr))
                    {
                        Logger.WriteLine("Old" + sOldRemoteTermAddr + "-----new" + m_sRemoteTerminalAddr);
                        if (ChanelInfo != null)
                        {
                            this.ChanelInfo.Device = null;
                            ChanelInfo = null;
                        }
                    }
                }
                if (ServerSock != null)
                {
                    ArrayList tmpClientCli = ServerSock.ClientConnection;

                    for (int i = 0; i < tmpClientCli.Count; i++)
                    {
                        DevTcpClient tmpDevTcpCli = (DevTcpClient)tmpClientCli[i];
                        if (this.m_sRemoteTerminalAddr == tmpDevTcpCli.m_sRemoteTerminalAddr)
                        {
                            if (tmpDevTcpCli.Equals(this) == false)
                            {
                                ServerSock.CloseClient(tmpDevTcpCli);
                            }
                            break;
                        }
                    }

                    //only answer requested for band heart frame
                    bSendFrm = true;

                    // The low four bits of request byte 13 are added to reply byte 13. CheckSum
                    // over 18 reply bytes from index 6 goes into byte 24.
                    SendFrmData[13] = (byte)((HeartFrmData[13] & 0x0F) + SendFrmData[13]);
                    wCrc16Check = BaseFunction.CheckSum(SendFrmData, 6, SendFrmData.Length - 2 - 6);
                    SendFrmData[SendFrmData.Length - 2] = (byte)(wCrc16Check & 0xff);

                    if (this.m_sRemoteTerminalAddr != GlbData.TermAddr)
                    {
                        ServerSock.CloseClient(this);
                    }
                    else
                    {
                        WriteDevice(SendFrmData, 0, SendFrmData.Length);
                        SaveDataFrameToLog(SendFrmData, "Send");
                    }

                    // A request with 0x02 at byte 16 is closed after its reply.
                    if (HeartFrmData[16] == 0x02)
                    {
                        //and close the connection immediately
                        ServerSock.CloseClient(this);
                    }
                }

            }
            HeartFrmData = null;
            SendFrmData = null;
            return bSendFrm;
		}

		public DeviceStatus GetDeviceStatus()
		{
			return DevStatus;			
		}
		
		/// <summary>
		/// A periodic state step for outgoing connections only. In Failed, after retryCount calls
		/// it closes and returns to Query with Startup requested. With Startup or Running
		/// requested, Query starts a connect, or moves to Failed once retryCount attempts are
		/// pending. Busy for three minutes is closed, and a Query request closes the device. With
		/// retryCount 3, three unanswered attempts lead to Failed, and three later calls return it
		/// to Query.
		/// </summary>
		public void MaintainDevice()
		{
            // for remote client port ,may need retry to connect   The local port client unnessesary to maintain
            if (this.ServerSock != null)
                return;

            if (this.DevStatus == DeviceStatus.Failed)
            {
                count++;
                if (count >= retryCount)
                {
                    CloseDevice();
                    RequestStatus = DeviceStatus.Startup;
                    DevStatus = DeviceStatus.Query;
                    count = 0;
                }
                return;
            }

            switch (RequestStatus)
            {
                case DeviceStatus.Startup:
                case DeviceStatus.Running:
                    if (DevStatus == DeviceStatus.Query)
                    {
                        if (count >= retryCount)
                        {
                            DevStatus = DeviceStatus.Failed;
                            count = 0;
                            return;
                        }
                        OpenDevice();
                        // Opened is usually still false here because the connect completes later
                        // in Connected. count therefore rises once per attempt until Connected
                        // resets it.
                        if (Opened == true)
                        {

                            count = 0;
                            DevStatus = DeviceStatus.Running;
                        }
                        count++;
                    }
                    else if (DevStatus == DeviceStatus.Busy)//busy para error
                    {
                        // A connect still pending after three minutes is closed, and the resulting
                        // Query status lets the next call retry.
                        if (System.DateTime.Now - busytm >= System.TimeSpan.FromMinutes(3))
                        {
                            Logger.WriteLine(string.Format("Long Time Busy! Close! Try Again---ID:{0}--Count:{1}", this.ID, this.count));
                            this.CloseDevice();
                        }
                    }
                    break;
                case DeviceStatus.Query:
                    CloseDevice();
                    break;
                default:
                    break;
            }
		}

		/// <summary>
		/// Appends a header, with the current time plus one second and the hint, and the frame in
		/// hex to the shared log stream, encoded as gb2312. It locks on the stream so that
		/// concurrent writers do not interleave.
		/// </summary>
		private void SaveDataFrameToLog(byte[] DataFrame, string Hint)
		{
			//record frame data
			if (GlbData.log != null)
			{
                string strhex = Logger.GetStrFromBytes(DataFrame, 0, DataFrame.Length);

                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("gb2312");
				byte[] m2=encoding.GetBytes("\r\n-----"+ DateTime.Now.AddSeconds(1).ToString("yyyy-MM-dd HH:mm:ss") + " " + Hint + "-----\r\n" + strhex + "\r\n");	

				lock(GlbData.log)
				{
					GlbData.log.Seek(0,SeekOrigin.End); 
					GlbData.log.Write(m2,0,m2.Length);	
					GlbData.log.Flush();
				}
			}		
		}

        /// <summary>
        /// Only records the requested state; MaintainDevice acts on it.
        /// </summary>
        public void SetStatus(DeviceStatus deviceStatus)
        {
            this.RequestStatus = deviceStatus;
        }

		#region "IEqualityComparer<DevTcpClient> member function"
		/// <summary>
		/// The comparer methods and both overrides all use the socket handle, so an instance's hash
		/// changes whenever OpenDevice makes a new socket.
		/// </summary>
		public int GetHashCode(DevTcpClient obj)
		{
			return obj.ClientSock.Handle.ToInt32();
		}

		public bool Equals(DevTcpClient x, DevTcpClient y)
		{
			return x.GetHashCode() == y.GetHashCode();
		}


		public override int GetHashCode()
		{
			return ClientSock.Handle.ToInt32();
		}

		/// <summary>
		/// obj must be a DevTcpClient. Two instances are equal only when both have a socket with
		/// the same handle, so an instance without a socket is not equal even to itself.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			DevTcpClient other = (DevTcpClient)obj;
			if ((other.ClientSocket != null) && (this.ClientSock != null))
			{			
				return this.ClientSock.Handle.ToInt32() == other.ClientSocket.Handle.ToInt32();
			}
			else
				return false;
		}
		#endregion

		/// <summary>
		/// Reports the live socket's remote endpoint rather than the stored iep.
		/// </summary>
		public override string ToString()
		{
			string restr = string.Format("Client:{0},IP:{1}", ID, this.ClientSock.RemoteEndPoint.ToString());
						
			return restr;
		}
    }
    #endregion
}
