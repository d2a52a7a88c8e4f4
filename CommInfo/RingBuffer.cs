using System;

namespace CommInfo
{
    /// <summary>
    /// 环形缓冲区类
    /// </summary>
    public class RingBuffer
    {
        /// <summary>
        /// 接收缓冲区大小
        /// </summary>
        public const int RecvSize = 10240;
        /// <summary>
        /// 发送缓冲区大小
        /// </summary>
        public const int SendSize = 512;
        /// <summary>
        /// 多次接收抄读到一帧时，删除已解释部分的字节大小
        /// </summary>
        public const int MinimumDiscardData = 1024;

        /// <summary>
        /// 接收缓冲区
        /// </summary>
        public byte[] RecvData;
        /// <summary>
        /// 发送缓冲区
        /// </summary>
        public byte[] SendData;

        /// <summary>
        /// 接收数据计数
        /// </summary>
        public int RecvIndex;
        /// <summary>
        /// 接收数据已处理计数
        /// </summary>
        public int RecvDealIndex;
        /// <summary>
        /// 发送数据计数
        /// </summary>
        public int SendIndex;
        /// <summary>
        /// 发送数据已处理计数
        /// </summary>
        public int SendDealIndex;
        /// <summary>
        /// 日接收流量
        /// </summary>
        public int DayRecvByte;
        /// <summary>
        /// 日发送流量
        /// </summary>
        public int DaySendByte;
        /// <summary>
        /// 环形队列类构造函数
        /// </summary>
        public RingBuffer()
        {
            // Both arrays have a fixed size; every index below is taken modulo these lengths,
            // RecvSize 10240 for receiving.
            RecvData = new byte[RecvSize];
            SendData = new byte[SendSize];
            RecvIndex = 0;
            RecvDealIndex = 0;
            SendIndex = 0;
            SendDealIndex = 0;
            DayRecvByte = 0;
            DaySendByte = 0;
        }

        /// <summary>
        /// 取环形指针
        /// </summary>
        /// <param name="nPtr">待处理的指针</param>
        /// <param name="nMaxLen">环形队列长度</param>
        /// <returns>处理后的指针</returns>
        public int CirPtr(int nPtr, int nMaxLen)
        {
            // Adding nMaxLen before the modulo maps a pointer as low as -nMaxLen into range; -1
            // with length 10240 gives 10239.
            return (nPtr + nMaxLen) % nMaxLen;
        }

        /// <summary>
        /// 取环形指针
        /// </summary>
        /// <param name="nPtr">待处理的指针</param>
        /// <param name="nStep">所移动的长度</param>
        /// <param name="nMaxLen">环形队列长度</param>
        /// <returns>处理后的指针</returns>
        public int IncPtr(int nPtr, int nStep, int nMaxLen)
        {
            // A negative step moves backwards; from 1 by -3 with length 10 gives 8. The sum must
            // stay non-negative to land in range.
            return (nPtr + nMaxLen + nStep) % nMaxLen;
        }
        
        /// <summary>
        ///从队列读数据
        /// </summary>
        /// <param name="count">读取长度</param>
        /// <returns>读取到的数据</returns>
        public byte[] ReadRecvData(int count)
        {
            if ((RecvIndex + RecvData.Length - RecvDealIndex) % RecvData.Length < count)
                throw new ArgumentException("(RecvIndex +RecvData.Length- RecvDealIndex)%RecvData.Length<count");
            byte[] buffer = new byte[count];
            // Unread bytes do not wrap here, so one copy is enough. RecvDealIndex is not advanced;
            // the caller moves it after consuming.
            if (RecvDealIndex < RecvIndex)
            {
                Buffer.BlockCopy(RecvData, RecvDealIndex, buffer, 0, count);
            }
            else
            {
                // When both indexes are equal nothing is copied and the returned array stays all
                // zeros.
                if (RecvDealIndex > RecvIndex)
                    if (count >= RecvData.Length - RecvDealIndex)
                    {
                        // The request crosses the end of the array: the tail is copied first, then
                        // the rest from index 0. With RecvDealIndex 10200 and count 100, 40 bytes
                        // come from the end and 60 from the start.
                        Buffer.BlockCopy(RecvData, RecvDealIndex, buffer, 0, RecvData.Length - RecvDealIndex);
                        Buffer.BlockCopy(RecvData, 0, buffer, RecvData.Length - RecvDealIndex,
                            count - (RecvData.Length - RecvDealIndex));
                    }
                    else Buffer.BlockCopy(RecvData, RecvDealIndex, buffer, 0, count);
            }
            return buffer;
        }

        /// <summary>
        /// 写入接收数据
        /// </summary>
        /// <param name="buffer">接收到的数据</param>
        /// <param name="offset">偏移量</param>
        /// <param name="count">长度</param>
        /// <returns>写入的数据长度</returns>
        public Int32 Write(ref  Byte[] buffer, Int32 offset, Int32 count)
        {
            // The argument checks follow the pattern of Stream.Write: non-null buffer,
            // non-negative offset and count, and offset plus count within the buffer.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "ArgumentNull_Buffer");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "ArgumentOutOfRange_NeedNonNegNumRequired");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "ArgumentOutOfRange_NeedNonNegNumRequired");
            }
            if (buffer.Length - offset < count)
            {
                throw new ArgumentException("Argument_InvalidOffLen");
            }
            // Taken while the unread bytes plus the new ones stay less than RecvSize, so no unread
            // byte is overwritten.
            int unread = (RecvIndex + RecvSize - RecvDealIndex) % RecvSize;
            if (unread + count < RecvSize)
            {
                if (RecvIndex + count < RecvSize)
                {
                    Buffer.BlockCopy(buffer, offset, RecvData, RecvIndex, count);
                }
                else
                {
                    // Splits the copy at the end of the array; with RecvIndex 10200 and count 100,
                    // 40 bytes go to the end, 60 to the start, and RecvIndex becomes 60.
                    Buffer.BlockCopy(buffer, offset, RecvData, RecvIndex, RecvSize - RecvIndex);
                    Buffer.BlockCopy(buffer, offset + RecvSize - RecvIndex, RecvData, 0, count - (RecvSize - RecvIndex));
                }
                RecvIndex = (RecvIndex + count) % RecvSize;
            }
            else
            {
                if (RecvIndex + count < RecvSize)
                {
                    Buffer.BlockCopy(buffer, offset, RecvData, RecvIndex, count);
                }
                else
                {
                    Buffer.BlockCopy(buffer, offset, RecvData, RecvIndex, RecvSize - RecvIndex);
                    Buffer.BlockCopy(buffer, offset + RecvSize - RecvIndex, RecvData, 0, count - (RecvSize - RecvIndex));
                }
                RecvIndex = (RecvIndex + count) % RecvSize;
                // The data is written anyway, and the processed index jumps forward by
                // MinimumDiscardData (1024 bytes), or past every overwritten byte if that is more,
                // giving up the oldest unprocessed bytes to make room.
                RecvDealIndex = (RecvDealIndex + Math.Max(unread + count - RecvSize + 1, MinimumDiscardData))
                    % RecvSize;
            }
            return count;
        }
    }
}
