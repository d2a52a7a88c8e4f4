// Stand-in for System.IO.Ports.SerialPort, which under Mono cannot open a pseudo-terminal and never
// raises DataReceived. It has only the members Dev232 and DevSMS call, opens the port name as a
// device path (such as one end of a socat pty pair) and raises DataReceived from a reader thread
// when bytes arrive. Compiled into CommDevice only where the real one can't serve.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    public class SerialDataReceivedEventArgs : EventArgs
    {
    }

    public class SerialPort
    {
        private readonly string portName;
        private FileStream stream, output;
        private Thread reader;
        private readonly Queue<byte> received = new Queue<byte>();

        /// <summary>
        /// ReadTimeout, WriteTimeout and RtsEnable are plain fields with no effect in this stub,
        /// while the library's properties set the timeouts and drive the RTS line.
        /// </summary>
        public int ReadTimeout;
        public int WriteTimeout;
        public bool RtsEnable;
        public event SerialDataReceivedEventHandler DataReceived;

        /// <summary>
        /// This stub ignores baudRate, parity, dataBits and stopBits, unlike the library, which
        /// applies them to the port when it opens.
        /// </summary>
        public SerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            this.portName = portName;
        }

        public void Open()
        {
            if (stream != null)
                throw new InvalidOperationException("The port is already open.");
            // 读写各用一个流：同一个FileStream在两个线程里同时读写会乱
            FileStream s = new FileStream(portName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            output = new FileStream(portName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            stream = s;
            reader = new Thread(delegate () { ReadLoop(s); });
            reader.IsBackground = true;
            reader.Start();
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events, revents;
        }

        [DllImport("libc")]
        private static extern int poll([In, Out] PollFd[] fds, UIntPtr nfds, int timeout);

        // 等数据只等100ms，好让Close之后读线程及时结束：关闭文件结束不了阻塞在它上面的read
        private void ReadLoop(FileStream s)
        {
            byte[] chunk = new byte[1024];
            PollFd[] fds = { new PollFd { fd = (int)s.SafeFileHandle.DangerousGetHandle(), events = 1 } };
            try
            {
                int n;
                while (stream == s)
                {
                    if (poll(fds, (UIntPtr)1, 100) <= 0)
                        continue;
                    if ((n = s.Read(chunk, 0, chunk.Length)) <= 0 || stream != s)
                        break;
                    lock (received)
                    {
                        for (int i = 0; i < n; i++)
                            received.Enqueue(chunk[i]);
                    }
                    SerialDataReceivedEventHandler handler = DataReceived;
                    if (handler != null)
                        handler(this, new SerialDataReceivedEventArgs());
                }
            }
            catch (Exception)
            {
            }
        }

        public void Close()
        {
            FileStream s = stream;
            stream = null;
            if (s != null)
            {
                // 读线程结束后才关闭描述符，免得它在别人重用的描述符上读
                if (reader != Thread.CurrentThread)
                    reader.Join();
                s.Close();
                output.Close();
            }
        }

        public void DiscardInBuffer()
        {
            lock (received)
                received.Clear();
        }

        /// <summary>
        /// Empty in this stub, while the library drops the bytes still waiting to be sent.
        /// </summary>
        public void DiscardOutBuffer()
        {
        }

        public int BytesToRead
        {
            get
            {
                lock (received)
                    return received.Count;
            }
        }

        /// <summary>
        /// Gives 0 at once when nothing is queued, unlike the library, which blocks until a byte
        /// arrives and throws TimeoutException once ReadTimeout passes.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            lock (received)
            {
                int n = Math.Min(count, received.Count);
                for (int i = 0; i < n; i++)
                    buffer[offset + i] = received.Dequeue();
                return n;
            }
        }

        public string ReadExisting()
        {
            byte[] b = new byte[BytesToRead];
            return Encoding.ASCII.GetString(b, 0, Read(b, 0, b.Length));
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (stream == null)
                throw new InvalidOperationException("The port is closed.");
            output.Write(buffer, offset, count);
            output.Flush();
        }

        public void Write(string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            Write(b, 0, b.Length);
        }
    }
}
