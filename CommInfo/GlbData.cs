/*
 * Holds process-wide settings in static fields and declares the contract a communication channel
 * implements: upkeep, reading received bytes as a RingBuffer, raw and station-addressed writes,
 * and status. Init resets ChannelCount, swaps in a new lock object and opens DataLog.txt;
 * GlbData.log is a separate stream from the private one Logger writes to.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace CommInfo
{
    /// <summary>
    /// 通讯通道接口
    /// </summary>
    public interface IChannel
    {
        void MaintainChannel();
        RingBuffer ReadChannel();
        int WriteChannel(ref byte[] buffer, int offset, int count);
        int WriteStationChannel(Int64 addr, byte error, ref byte[] data, int offset, int count);
        ChannelStatus Status { set; get; }
        ChannelStatus RequestStatus { set; get; }
        int TaskSeq
        {
            set;
            get;
        }
    }

    
 /// <summary>
    /// 全局数据类
    /// </summary>
    public static class GlbData
    {
        public static int ChannelCount = 0;
        public static string TermAddr = "";
        public static ISaveData Datasave = null;
        public static int AddrBase = 1;
        public static int protocolid = 0;
        public static Object LockWriteCommLog = new Object();
        private static string fileName = "DataLog.txt";
        public static Stream log = null;
        public static int ESAMNet = 0;
        public static void Init()
        {
            ChannelCount = 0;
            LockWriteCommLog = new Object();
            try
            {
                 // OpenOrCreate keeps existing content and starts at position 0, so writes
                 // overwrite from the beginning. If the open fails, log keeps its earlier value.
                 log = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }
}
