/*
 * Static helpers for building and reading frames: hex and BCD byte conversion, left padding of
 * strings, an additive checksum, a CRC16, and a BCD time stamp with the weekday packed into the
 * month byte. The methods are independent, except that IntToSpecStr builds on PadStr, Get_CRC16 on
 * CalcCRC16 and ConvertDataTimeToGS01 on GetBCDFromByte.
 */
using System;

namespace CommBaseFunc
{
    // 组帧、解帧用的基本函数
    public class BaseFunction
    {
        private static readonly string[] WeekNames = { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };

        // 两位十六进制字符转成字节，如"3C"转成0x3C
        public static byte GetByteFromstrHex(string strHex)
        {
            return Convert.ToByte(strHex, 16);
        }

        // 0～99的数转成BCD码，如12转成0x12
        public static byte GetBCDFromByte(int iValue)
        {
            // Tens go to the high nibble and units to the low one: 12 gives 1*16+2 = 0x12, 59
            // gives 0x59.
            return (byte)((iValue / 10) * 16 + iValue % 10);
        }

        // BCD码转成数值，如0x12转成12
        public static byte GetByteFromBCD(byte bValue)
        {
            return (byte)((bValue >> 4) * 10 + (bValue & 0x0F));
        }

        // 字符串左边补足到指定长度
        public static string PadStr(string strValue, int iLen, string strPad)
        {
            string strRet = strValue == null ? "" : strValue;
            while (strRet.Length < iLen)
            {
                // strPad is prepended whole each round, so a longer pad can pass iLen: ("5", 4,
                // "ab") gives "ab5" and then "abab5". A value already at least iLen long is
                // returned unchanged.
                strRet = strPad + strRet;
            }
            return strRet;
        }

        // 整数转成指定长度的字符串，左边补足，如(5, 4, "0")转成"0005"
        public static string IntToSpecStr(int iValue, int iLen, string strPad)
        {
            return PadStr(iValue.ToString(), iLen, strPad);
        }

        // 累加和校验：从start开始的len个字节之和模256
        public static byte CheckSum(byte[] data, int start, int len)
        {
            int sum = 0;
            for (int i = start; i < start + len; i++)
            {
                sum += data[i];
            }
            // Only the low byte of the sum is kept: 0xF0 + 0x20 = 0x110 gives 0x10.
            return (byte)(sum & 0xFF);
        }

        // CRC16校验(多项式0xA001，初值0xFFFF)
        public static ushort CalcCRC16(byte[] data, int start, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = start; i < start + len; i++)
            {
                // Each byte is XORed into the low byte of the register and then shifted out bit by
                // bit, low bit first. 0xA001 is XORed in whenever the bit shifted out was 1.
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x0001) != 0)
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    else
                        crc = (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        // 从头开始的len个字节的CRC16
        public static ushort Get_CRC16(byte[] data, int len)
        {
            return CalcCRC16(data, 0, len);
        }

        // 星期序号(1～7)转成名称，其它值为无效
        public static string GetWeekIndexName(int iWeek)
        {
            if (iWeek >= 1 && iWeek <= 7)
                return WeekNames[iWeek - 1];
            return "";
        }

        // 时间转成数据格式01的十六进制串：秒 分 时 日 星期-月 年，如"302515136212"
        public static string ConvertDataTimeToGS01(DateTime dt)
        {
            // DayOfWeek counts Sunday as 0, so Sunday is mapped to 7 to give Monday = 1 through
            // Sunday = 7, the same order as WeekNames.
            int iWeek = dt.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)dt.DayOfWeek;
            // The weekday goes into the top three bits of the month byte. The BCD month is at most
            // 0x12, so the sum never carries into the weekday bits. In "302515136212", the byte
            // 0x62 is weekday 3 (0x60) plus February (0x02).
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}",
                GetBCDFromByte(dt.Second), GetBCDFromByte(dt.Minute), GetBCDFromByte(dt.Hour),
                GetBCDFromByte(dt.Day), GetBCDFromByte(dt.Month) + (iWeek << 5), GetBCDFromByte(dt.Year % 100));
        }
    }
}
