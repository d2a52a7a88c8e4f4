// Stand-in for a Q/GDW 376.1 terminal, for trying the master station here. It listens on 127.0.0.1
// (the TCP client channel), connects to 127.0.0.1 and logs in (the TCP server channel) or opens a
// serial path such as one end of a socat pty pair (the serial channel). It confirms AFN 04 and 05
// with AFN 00 F1 and keeps each AFN 04 data unit, answers AFN 0A Fn with the unit it kept (AFN 00 F2
// when it has none), AFN 0C F2 with its clock, and anything else with AFN 00 F2.
//
//   mono Terminal.exe --listen 9001 [--addr 32010001]
//   mono Terminal.exe --connect 9002 [--addr 32010001]
//   mono Terminal.exe --serial /tmp/ttyB [--addr 32010001]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Terminal
{
    class Program
    {
        static readonly Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
        static byte[] addr = new byte[4];
        static Stream link;
        static readonly object sendLock = new object();
        static int pseq;

        static int Main(string[] args)
        {
            string mode = null, target = null, address = "32010001";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--addr") address = args[i + 1];
                else { mode = args[i]; target = args[i + 1]; }
            }
            if (mode == null)
            {
                Console.WriteLine("usage: Terminal.exe --listen PORT | --connect PORT | --serial PATH [--addr 32010001]");
                return 1;
            }
            addr[0] = Convert.ToByte(address.Substring(2, 2), 16);
            addr[1] = Convert.ToByte(address.Substring(0, 2), 16);
            int a2 = Convert.ToInt32(address.Substring(4), 16);
            addr[2] = (byte)a2;
            addr[3] = (byte)(a2 >> 8);

            if (mode == "--listen")
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(target));
                listener.Start();
                Console.WriteLine("terminal {0} listening on 127.0.0.1:{1}", address, target);
                while (true)
                {
                    using (TcpClient master = listener.AcceptTcpClient())
                    {
                        Console.WriteLine("master connected");
                        Serve(master.GetStream(), master.GetStream());
                    }
                }
            }
            if (mode == "--connect")
            {
                using (TcpClient c = new TcpClient("127.0.0.1", int.Parse(target)))
                {
                    link = c.GetStream();
                    Console.WriteLine("terminal {0} connected to 127.0.0.1:{1}", address, target);
                    Send(Frame(0xC9, 0x02, (byte)(0x70 | pseq++ & 0x0F), 0x00, 0x00, 0x01, 0x00));
                    new Thread(delegate ()
                    {
                        while (true)
                        {
                            // The heartbeat comes every 60 s here, while a terminal follows the
                            // heartbeat period set by AFN 04 F1.
                            Thread.Sleep(60000);
                            Send(Frame(0xC9, 0x02, (byte)(0x70 | pseq++ & 0x0F), 0x00, 0x00, 0x04, 0x00));
                        }
                    }) { IsBackground = true }.Start();
                    Serve(link, link);
                }
                return 0;
            }
            // 读写各用一个流：同一个FileStream在两个线程里同时读写会乱
            using (FileStream tty = new FileStream(target, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (FileStream ttyOut = new FileStream(target, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                Console.WriteLine("terminal {0} on {1}", address, target);
                Serve(tty, ttyOut);
            }
            return 0;
        }

        // 从字节流中取出376.1帧并应答，直到对端关闭
        static void Serve(Stream s, Stream output)
        {
            link = output;
            List<byte> buf = new List<byte>();
            byte[] chunk = new byte[1024];
            int n;
            while ((n = s.Read(chunk, 0, chunk.Length)) > 0)
            {
                for (int i = 0; i < n; i++) buf.Add(chunk[i]);
                while (buf.Count >= 6)
                {
                    if (buf[0] != 0x68 || buf[5] != 0x68) { buf.RemoveAt(0); continue; }
                    int len = ((buf[1] | buf[2] << 8) >> 2) + 8;
                    if (buf.Count < len) break;
                    byte[] f = buf.GetRange(0, len).ToArray();
                    buf.RemoveRange(0, len);
                    // Only the end byte is checked, and frames are answered whatever terminal
                    // address they carry, while a terminal drops frames with a bad checksum or
                    // another terminal's address.
                    if (f[len - 1] == 0x16) Answer(f);
                }
            }
            Console.WriteLine("link closed");
        }

        static void Answer(byte[] f)
        {
            Console.WriteLine("recv " + BitConverter.ToString(f).Replace('-', ' '));
            if ((f[6] & 0xC0) != 0x40) return;      // 只应答主站的请求帧(DIR 0, PRM 1)，上行帧和主站的确认帧不应答
            byte afn = f[12];
            byte seq = (byte)(0x60 | f[13] & 0x0F);
            int end = f.Length - 2;
            string key = f[14] + "." + f[15] + "." + f[16] + "." + f[17];
            if (afn == 0x04 || afn == 0x05)
            {
                if (afn == 0x04)
                {
                    // Everything between DT and the 16-byte PW is kept as one unit under the first
                    // DA/DT, while a terminal sets each DA/DT group of a frame on its own.
                    byte[] unit = new byte[end - 16 - 18];
                    Array.Copy(f, 18, unit, 0, unit.Length);
                    kept[key] = unit;
                }
                Send(Frame(0x80, 0x00, seq, 0x00, 0x00, 0x01, 0x00));
            }
            else if (afn == 0x0A && kept.ContainsKey(key))
            {
                List<byte> body = new List<byte> { f[14], f[15], f[16], f[17] };
                body.AddRange(kept[key]);
                Send(Frame(0x88, 0x0A, seq, body.ToArray()));
            }
            else if (afn == 0x0C && f[16] == 0x02 && f[17] == 0x00)
            {
                DateTime t = DateTime.Now;
                int week = t.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)t.DayOfWeek;
                Send(Frame(0x88, 0x0C, seq, 0x00, 0x00, 0x02, 0x00, Bcd(t.Second), Bcd(t.Minute), Bcd(t.Hour), Bcd(t.Day),
                    (byte)(Bcd(t.Month) | week << 5), Bcd(t.Year % 100)));
            }
            else
            {
                Send(Frame(0x80, 0x00, seq, 0x00, 0x00, 0x02, 0x00));
            }
        }

        static byte Bcd(int v)
        {
            return (byte)(v / 10 * 16 + v % 10);
        }

        static byte[] Frame(byte c, byte afn, byte seq, params byte[] body)
        {
            int userLen = 8 + body.Length;
            byte[] f = new byte[userLen + 8];
            int L = userLen << 2 | 0x02;
            f[0] = f[5] = 0x68;
            f[1] = f[3] = (byte)L;
            f[2] = f[4] = (byte)(L >> 8);
            f[6] = c;
            Array.Copy(addr, 0, f, 7, 4);
            f[11] = 0x02;
            f[12] = afn;
            f[13] = seq;
            body.CopyTo(f, 14);
            int cs = 0;
            for (int i = 6; i < 6 + userLen; i++) cs += f[i];
            f[6 + userLen] = (byte)cs;
            f[7 + userLen] = 0x16;
            return f;
        }

        static void Send(byte[] f)
        {
            lock (sendLock)
            {
                link.Write(f, 0, f.Length);
                link.Flush();
            }
            Console.WriteLine("send " + BitConverter.ToString(f).Replace('-', ' '));
        }
    }
}
