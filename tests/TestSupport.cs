using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GWRtuTest.Tests
{
    static class TestSupport
    {
        // 处理窗口消息直到条件成立或超时
        public static bool WaitFor(Func<bool> done, int milliseconds = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        // 由GWManage.sql重建数据库
        public static void FreshDatabase()
        {
            System.IO.File.Delete("GWManage.mdb");
            CommBaseFunc.GlbDBAccess.Init();
        }

        public static byte[] Hex(string hex)
        {
            hex = hex.Replace(" ", "");
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return b;
        }
    }
}
