// Stand-in for a GSM modem in PDU mode on one end of a serial line (such as a socat pty pair), for
// trying the SMS channel here. Echo is on; setup commands are answered OK; AT+CMGS=n prompts "> ",
// takes the PDU up to Ctrl-Z, prints it and answers +CMGS: <ref> and OK. A PDU typed on standard
// input (an SMS-DELIVER with its SMSC part) is stored, announced with +CMTI: "SM",<index> and served
// to AT+CMGR / AT+CMGL; AT+CMGD deletes.
//
//   mono Modem.exe /tmp/ttyB
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Modem
{
    class Program
    {
        class Message
        {
            public string Pdu;
            public bool Read;
        }

        static readonly SortedDictionary<int, Message> store = new SortedDictionary<int, Message>();
        static FileStream tty, ttyOut;
        static readonly object ioLock = new object();
        static bool echo = true;
        static int messageRef;

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: Modem.exe TTY_PATH   (then type SMS-DELIVER PDUs, one a line)");
                return 1;
            }
            // 读写各用一个流：同一个FileStream在两个线程里同时读写会乱
            tty = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            ttyOut = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            new Thread(Incoming) { IsBackground = true }.Start();
            Console.WriteLine("modem on " + args[0]);

            StringBuilder line = new StringBuilder();
            bool inPdu = false;
            int b;
            while ((b = tty.ReadByte()) >= 0)
            {
                char c = (char)b;
                if (echo) Reply(c.ToString());
                if (inPdu)
                {
                    if (c == '\x1A')
                    {
                        inPdu = false;
                        Console.WriteLine("SMS-SUBMIT " + line.ToString().Trim());
                        Reply("\r\n+CMGS: " + (++messageRef % 256) + "\r\n\r\nOK\r\n");
                        line.Length = 0;
                    }
                    else if (c == '\x1B')
                    {
                        inPdu = false;
                        line.Length = 0;
                        Reply("\r\nOK\r\n");
                    }
                    else line.Append(c);
                    continue;
                }
                if (c != '\r')
                {
                    if (c != '\n') line.Append(c);
                    continue;
                }
                string cmd = line.ToString().Trim().ToUpper();
                line.Length = 0;
                if (cmd.StartsWith("AT+CMGS="))
                {
                    inPdu = true;
                    Reply("\r\n> ");
                }
                else if (cmd.Length > 0)
                    Reply(Command(cmd));
            }
            return 0;
        }

        static string Command(string cmd)
        {
            Console.WriteLine(cmd);
            if (cmd.Contains("E0")) echo = false;
            else if (cmd.Contains("E1")) echo = true;
            lock (store)
            {
                if (cmd.StartsWith("AT+CMGL="))
                {
                    StringBuilder sb = new StringBuilder();
                    // Only AT+CMGL=4 lists every message here, and any other argument lists the
                    // unread ones; a real modem in PDU mode lists read messages for 1 and stored
                    // ones for 2 or 3.
                    bool all = cmd.EndsWith("=4");
                    foreach (KeyValuePair<int, Message> m in store)
                    {
                        if (m.Value.Read && !all) continue;
                        sb.AppendFormat("\r\n+CMGL: {0},{1},,{2}\r\n{3}", m.Key, m.Value.Read ? 1 : 0, TpduLength(m.Value.Pdu), m.Value.Pdu);
                        m.Value.Read = true;
                    }
                    return sb + "\r\n\r\nOK\r\n";
                }
                if (cmd.StartsWith("AT+CMGR="))
                {
                    Message m;
                    if (!store.TryGetValue(int.Parse(cmd.Substring(8)), out m))
                        return "\r\n+CMS ERROR: 321\r\n";
                    string r = string.Format("\r\n+CMGR: {0},,{1}\r\n{2}\r\n\r\nOK\r\n", m.Read ? 1 : 0, TpduLength(m.Pdu), m.Pdu);
                    m.Read = true;
                    return r;
                }
                if (cmd.StartsWith("AT+CMGD="))
                {
                    string[] p = cmd.Substring(8).Split(',');
                    int flag = p.Length > 1 ? int.Parse(p[1]) : 0;
                    if (flag == 0)
                        store.Remove(int.Parse(p[0]));
                    else
                        foreach (int i in new List<int>(store.Keys))
                            if (flag >= 4 || store[i].Read) store.Remove(i);
                    return "\r\nOK\r\n";
                }
            }
            // Any other AT command gets OK here without being carried out, whereas a real modem
            // answers ERROR to commands it does not support.
            return cmd.StartsWith("AT") ? "\r\nOK\r\n" : "\r\nERROR\r\n";
        }

        // TPDU octets: the PDU less its SMSC part
        static int TpduLength(string pdu)
        {
            return pdu.Length / 2 - 1 - Convert.ToInt32(pdu.Substring(0, 2), 16);
        }

        static void Incoming()
        {
            string pdu;
            while ((pdu = Console.ReadLine()) != null)
            {
                pdu = pdu.Trim().ToUpper();
                if (pdu.Length == 0) continue;
                int index;
                lock (store)
                {
                    index = 1;
                    while (store.ContainsKey(index)) index++;
                    Message m = new Message();
                    m.Pdu = pdu;
                    store[index] = m;
                }
                Console.WriteLine("stored as " + index);
                Reply("\r\n+CMTI: \"SM\"," + index + "\r\n");
            }
        }

        static void Reply(string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            lock (ioLock)
            {
                ttyOut.Write(b, 0, b.Length);
                ttyOut.Flush();
            }
        }
    }
}
