/*
 * Declares native entry points in two unmanaged libraries and supplies static helpers that turn
 * raw frame bytes into text. The native entry points marshal their string arguments as ANSI char
 * pointers and return an int status. HexStringToByteArray and ByteArrayToHexString convert between
 * hex text and bytes in either byte order, and ByteArrayToHexStringX gives a spaced dump.
 * CalcBCDData, checkBCDByte and checkBCDBytes validate and weigh packed-decimal bytes, and
 * CalcNormalBINData reads unsigned little-endian integers. ExplainBINData picks a decoding for one
 * field from the AFN string, the Fn number and the sub-item name, and falls back to
 * CalcNormalBINData when no rule matches. The helpers shown work only on their arguments, so they
 * can be called in any order.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using CommBaseFunc;

namespace DataFrameParse
{
    /// <summary>
    /// 数据解析功能类
    /// </summary>
    public partial class ParseFunc
    {
        #region 变量及函数定义

        #region 加密机通信命令
        //int
        [DllImport("MStationDll.dll", CharSet = CharSet.Ansi, EntryPoint = "MS_OpenPort", SetLastError = false)]//打开 USB
        public static extern int MS_OpenPort();

        //int
        [DllImport("MStationDll.dll", CharSet = CharSet.Ansi, EntryPoint = "MS_ClosePort", SetLastError = false)]//关闭 USB
        public static extern int MS_ClosePort();

        //int _stdcall SessionRecoveryVerify(const char* ESAMNo, const char* message2)
        [DllImport("MStationDll.dll", CharSet = CharSet.Ansi, EntryPoint = "SessionRecoveryVerify", SetLastError = false)]//链路恢复
        public static extern int SessionRecoveryVerify(string ESAMNo, string message2);

        //int _stdcall SessionConsultVerify(const char* message4)
        [DllImport("MStationDll.dll", CharSet = CharSet.Ansi, EntryPoint = "SessionConsultVerify", SetLastError = false)]//密钥协商
        public static extern int SessionConsultVerify(string message4);

        //===简化加密机===
        [DllImport("SocketApi.dll", CharSet = CharSet.Ansi, EntryPoint = "Terminal_Formal_SessionConsultVerify", SetLastError = false)]//密钥更新
        public static extern int Terminal_Formal_SessionConsultVerify(string PutMessage4);
        /// <summary>
        /// These imports and ConnectDevice take every argument as an ANSI string, so any numeric
        /// value must be formatted as text by the caller. The int result is returned unchanged,
        /// with no translation here. With SetLastError = false, Marshal.GetLastWin32Error does not
        /// reflect these calls.
        /// </summary>
        [DllImport("SocketApi.dll", CharSet = CharSet.Ansi, EntryPoint = "Terminal_Formal_SessionRecoveryVerify", SetLastError = false)]//链路建立
        public static extern int Terminal_Formal_SessionRecoveryVerify(string PutState, string PutTESAMNo, string PutMessage2);

        #endregion

        #region 正式简化加密机通信
        //int _stdcall ConnectDevice(char * PutIP,char * PutPort, char * PutCtime)
        [DllImport("SocketApi.dll", CharSet = CharSet.Ansi, EntryPoint = "ConnectDevice", SetLastError = false)]//1连接
        public static extern int ConnectDevice(string PutIP, string PutPort, string PutCtime);

        #endregion

        #endregion

        /// <summary>
        /// 将十六进制字符串转成Byte[]数组  例如：“0A 38 AC 0F” 转成  Byte[] 数组  10 56 172 15
        /// </summary>
        /// <param name="strVal">十六进制字符串</param>
        /// <param name="pData">Byte数组</param>
        /// <param name="startIndex">想要存放到 Byte数组的起始位置</param>
        /// <param name="count">要转换的字符个数</param>
        /// <param name="IsReverseOrder">是否倒序</param>
        public static void HexStringToByteArray(string strVal, Byte[] pData, int startIndex, int count, bool IsReverseOrder)
        {
            // Spaces are stripped first, so "0A 38 AC 0F" and "0A38AC0F" give the same bytes.
            // Other separators are not removed and would make Convert.ToByte throw
            // FormatException.
            strVal = strVal.Replace(" ", "");       // 去掉所有空格

            // Clears count bytes from startIndex before writing, so when the hex text holds fewer
            // than count bytes the remaining target bytes stay zero. The loops below write one
            // byte per digit pair, that is strVal.Length / 2 bytes, independently of count.
            for (int i = 0; i < count; i++) pData[startIndex + i] = 0x00;
            // k is the write offset from startIndex and advances by one for each converted pair in
            // either branch.
            int k = 0;

            // An odd digit count gets a leading zero so the pairs line up from the right: "ABC"
            // becomes "0ABC" and yields 0x0A, 0xBC in normal order.
            if (strVal.Length % 2 == 1) strVal = "0" + strVal;

            // Reverse order walks the pairs from the end of the string, so the last pair lands at
            // startIndex: "0A38AC0F" gives 0x0F, 0xAC, 0x38, 0x0A.
            if (IsReverseOrder)    // 倒序
            {
                // i marks the end of the current pair; stopping once i drops below 2 makes the
                // final iteration read the pair at position 0.
                for (int i = strVal.Length; i >= 2; i -= 2)
                {
                    pData[startIndex + k] = Convert.ToByte(strVal.Substring(i - 2, 2), 16);
                    ++k;
                }
            }
            else     // 正序
            {
                // Normal order keeps the text order: "0A38AC0F" gives 0x0A, 0x38, 0xAC, 0x0F.
                for (int i = 0; i < strVal.Length; i += 2)
                {
                    pData[startIndex + k] = Convert.ToByte(strVal.Substring(i, 2), 16);
                    ++k;
                }
            }
        }

        /// <summary>
        /// Byte数组转化成HEX字符串 例如：10 56 172 15  转化成 “0A38AC0F”
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <param name="IsReverseOrder">是否倒序</param>
        public static string ByteArrayToHexString(Byte[] pData, int startIndex, int count, bool IsReverseOrder)
        {
            // A capacity of two characters per byte matches the output length exactly.
            System.Text.StringBuilder strHbox = new System.Text.StringBuilder(count * 2);
            // Reverse order inserts each byte's digits at the front, so the last byte of the range
            // comes out first: bytes 10, 56, 172, 15 give "0FAC380A" instead of "0A38AC0F".
            if (IsReverseOrder)
            {
                for (int i = startIndex; i < startIndex + count; i++)
                    strHbox.Insert(0, Convert.ToString(pData[i], 16).PadLeft(2, '0'));
            }
            else
            {
                // Convert.ToString(byte, 16) gives lowercase digits without a leading zero, so 10
                // becomes "a"; PadLeft(2, '0') widens it to "0a" so every byte takes exactly two
                // characters.
                for (int i = startIndex; i < startIndex + count; i++)
                    strHbox.Append(Convert.ToString(pData[i], 16).PadLeft(2, '0'));
            }
            // ToUpper turns "0a" into "0A", so the result always uses capital hex letters, as in
            // "0A38AC0F"; count 0 returns "".
            return strHbox.ToString().ToUpper();
        }

        /// <summary>
        /// Byte数组转化成以空格隔开的HEX字符串 例如：10 56 172 15  转化成 “0A 38 AC 0F”
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <param name="nlen"></param>
        /// <returns></returns>
        public static String ByteArrayToHexStringX(Byte[] data, int start, int nlen)
        {
            // Three characters per byte: two hex digits plus one separator.
            System.Text.StringBuilder strHbox = new System.Text.StringBuilder(nlen * 3);
            // PadRight(3) appends the space after every byte, including the last, so 10, 56, 172,
            // 15 actually yields "0A 38 AC 0F " with a trailing space; nlen 0 yields "".
            for (int i = start; i < start + nlen; i++)
                strHbox.Append(Convert.ToString(data[i], 16).PadLeft(2, '0').PadRight(3, ' '));
            // Upper-casing after joining only affects the digits a to f, since the separators are
            // spaces.
            return strHbox.ToString().ToUpper();
        }

        /// <summary>
        ///  求BCD码数据的值
        /// </summary>
        /// <param name="iValue">长整理类型的变量，用于存储返回值</param>
        /// <param name="pData">Byte数组</param>
        /// <param name="startIndex">想要存放到 Byte数组的起始位置</param>
        /// <param name="count">要转换的字符个数</param>
        /// <param name="IsReverseOrder">是否倒序</param>
        private static bool CalcBCDData(out long iValue, Byte[] pData, int startIndex, int count, bool IsReverseOrder, bool bHaveSign)
        {
            // iValue is set to 0 first because an out parameter must be assigned before any
            // return, so callers see 0 whenever validation fails and the method returns false.
            iValue = 0;
            int i;
            // The sign byte is the most significant byte: the last one when IsReverseOrder is true
            // (least significant byte first) and the first one otherwise. It only matters when
            // bHaveSign is true.
            int SignIndex = 0;
            if (IsReverseOrder)
            {
                SignIndex = count - 1;
            }
            else
            {
                SignIndex = 0;
            }
            // Every byte is validated before any value is built, so a bad nibble anywhere returns
            // false with iValue still 0. The sign byte is checked with checkBCDByte(..., true),
            // which skips its high nibble so that bit 7 can carry the sign.
            for (i = 0; i < count; i++)
            {
                if (bHaveSign && i == SignIndex)
                {
                    if (!checkBCDByte(pData[startIndex + i], true))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!checkBCDByte(pData[startIndex + i], false))
                    {
                        return false;
                    }
                }
            }

            // iSign starts positive and becomes -1 only when bHaveSign is set and bit 7 of the
            // sign byte is 1.
            int iSign = 1;
            // In reverse order byte i carries weight 100^i, so with count 3 the weights are 1,
            // 100, 10000 from startIndex onward; each byte supplies two decimal digits.
            if (IsReverseOrder)
            {
                int iReverseIndex = 0;
                // The sign test reads the raw sign byte before any masking, so it sees bit 7
                // exactly as received.
                if (bHaveSign && (pData[startIndex + SignIndex] & 0x80) > 0)
                {
                    iSign = -1;
                }
                for (i = 0; i < count; i++)
                {
                    iReverseIndex = i;
                    if (bHaveSign && i == SignIndex)
                    {
                        // For the sign byte, bit 7 is masked off with 0x7F before conversion so
                        // the sign flag does not enter the magnitude; a sign byte 0x92 is
                        // converted as 0x12.
                        iValue = iValue + BaseFunction.GetByteFromBCD((Byte)(pData[startIndex + i] & 0x7F)) * (Int64)Math.Pow(100, iReverseIndex);
                    }
                    else
                    {
                        iValue = iValue + BaseFunction.GetByteFromBCD(pData[startIndex + i]) * (Int64)Math.Pow(100, iReverseIndex);
                    }
                }
            }
            else
            {
                // Forward order weights byte i by 100^(count - i - 1), so the first byte is the
                // most significant: with count 3 the weights are 10000, 100, 1.
                int iReverseIndex = 0;
                if (bHaveSign && (pData[startIndex + SignIndex] & 0x80) > 0)
                {
                    iSign = -1;
                }
                for (i = 0; i < count; i++)
                {
                    iReverseIndex = count - i - 1;
                    if (bHaveSign && i == SignIndex)
                    {
                        iValue = iValue + BaseFunction.GetByteFromBCD((Byte)(pData[startIndex + i] & 0x7F)) * (Int64)Math.Pow(100, iReverseIndex);
                    }
                    else
                    {
                        iValue = iValue + BaseFunction.GetByteFromBCD(pData[startIndex + i]) * (Int64)Math.Pow(100, iReverseIndex);
                    }
                }
            }

            // The sign is applied once, after the magnitude is summed, so a set sign bit turns a
            // positive sum such as 1234 into -1234.
            iValue = iSign * iValue;
            return true;
        }

        /// <summary>
        ///  转换一般的BIN数据
        /// </summary>
        /// <param name="pData">Byte数组</param>
        /// <param name="startIndex">想要存放到 Byte数组的起始位置</param>
        /// <param name="ByteCount">要转换的字符个数</param>
        private static string CalcNormalBINData(Byte[] pData, int startIndex, int ByteCount)
        {
            // Accumulates in a double and treats the bytes as an unsigned integer with the least
            // significant byte first; ByteCount 0 returns "0".
            double Value5ByteBCD = 0;
            for (int i = 0; i < ByteCount; i++)
            {
                // Byte i is weighted 256^i, so bytes 0x10, 0x27 give 16 + 39 * 256 = 10000.
                Value5ByteBCD = Value5ByteBCD + (pData[startIndex + i] * Math.Pow(0x100, i));
            }
            // The result is the decimal text of the value from double.ToString, with no scaling or
            // unit applied.
            return Value5ByteBCD.ToString();
        }

        /// <summary>
        /// 检查BCD字符
        /// </summary>
        private static bool checkBCDByte(Byte BCDByte, bool bHaveSign)
        {
            // The low nibble must be a decimal digit 0 to 9 in every case, so 0x1A fails here even
            // as a sign byte.
            if ((BCDByte & 0x0F) > 0x09)
            {
                return false;
            }
            else if (!bHaveSign && (BCDByte & 0xF0) > 0x90)
            {
                // Without a sign the high nibble must also be 0 to 9, so 0xA5 fails. With
                // bHaveSign the high nibble is not checked at all, which lets a sign byte such as
                // 0x92 pass.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates byteCount bytes as packed decimal and treats only the last byte of the range
        /// as the possible sign byte. This is the position CalcBCDData uses for the sign in reverse
        /// order. It returns false at the first byte that fails checkBCDByte and returns true for
        /// byteCount 0.
        /// </summary>
        private static bool checkBCDBytes(Byte[] pData, int startIndex, int byteCount, bool bHaveSign)
        {
            for (int i = 0; i < byteCount; i++)
            {
                // Bytes before the last are always checked as unsigned, whatever bHaveSign says.
                if (i < byteCount - 1)
                {
                    if (!checkBCDByte(pData[startIndex + i], false))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!checkBCDByte(pData[startIndex + i], bHaveSign))
                    {
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// 解释二进制数据
        /// </summary>
        private static String ExplainBINData(Byte[] pData, string strAFN, int iFn, string strSubItemName, int startIndex, int ByteCount)
        {
            // strValue starts empty and most branches append to it. A branch that matches on AFN
            // and Fn but not on the sub-item name leaves it empty, so the method then returns "".
            string strValue = "";
            int builder;

            // The density check runs before any AFN test, so a sub-item name containing either
            // density text is decoded this way for every AFN and Fn.
            if (strSubItemName.IndexOf("数据密度") >= 0 || strSubItemName.IndexOf("冻结密度") >= 0)
            {
                // Only the first byte is read; codes 0 to 3 are named and every other value
                // reports the spare text.
                builder = pData[startIndex];
                if (builder == 0x00)
                {
                    strValue = "不冻结";
                }
                else if (builder == 0x01)
                {
                    strValue = "15分钟";
                }
                else if (builder == 0x02)
                {
                    strValue = "30分钟";
                }
                else if (builder == 0x03)
                {
                    strValue = "60分钟";
                }
                else
                {
                    strValue = "备用";
                }
            }
            else if (strAFN == "10" && strSubItemName.IndexOf("转发结果标志") >= 0)
            {
                // AFN values are compared as exact two-character strings, so the caller must pass
                // them in that form, for example "0E" rather than "E" or "0e"; otherwise no AFN
                // branch matches.
                builder = pData[startIndex];
                // Codes 0 to 5 have texts; any other byte reports an invalid value.
                switch (builder)
                {
                    case 0x00:
                        strValue = "不能执行转发";
                        break;
                    case 0x01:
                        strValue = "转发接收超时";
                        break;
                    case 0x02:
                        strValue = "转发接收错误";
                        break;
                    case 0x03:
                        strValue = "转发接收确认";
                        break;
                    case 0x04:
                        strValue = "转发接收否认";
                        break;
                    case 0x05:
                        strValue = "转发接收数据";
                        break;
                    default:
                        strValue = "值无效";
                        break;
                }
            }
            else if (strAFN == "10" && strSubItemName.IndexOf("遥控跳闸/允许合闸标志") >= 0)
            {
                // 0xAA and 0x55 are the only accepted codes; any other byte yields the
                // invalid-value text.
                switch (pData[startIndex])
                {
                    case 0xAA:
                        strValue = "跳闸";
                        break;
                    case 0x55:
                        strValue = "允许合闸";
                        break;
                    default:
                        strValue = "值无效";
                        break;
                }
            }
            else if (strAFN == "0E")
            {
                // For AFN "0E" the sub-item tests run top to bottom and the first match wins, so
                // the order of these branches decides the decoding when a name could match
                // several.
                if (strSubItemName.IndexOf("数据单元标识") >= 0)
                {
                    // The data-unit identifier spans four bytes: the two Pn bytes at startIndex
                    // and startIndex + 1, then the two Fn bytes. The numbers from GetPnFromPnByte
                    // and GetFnFromFnByte are listed with "、" between them and nothing after the
                    // last.
                    int[] PnArray = GetPnFromPnByte(pData[startIndex], pData[startIndex + 1]);
                    int[] FnArray = GetFnFromFnByte(pData[startIndex + 2], pData[startIndex + 3]);
                    strValue = strValue + " Pn -- ";
                    for (int i = 0; i < PnArray.Length; i++)
                    {
                        if (i == PnArray.Length - 1)
                        {
                            strValue = strValue + PnArray[i].ToString();
                        }
                        else
                        {
                            strValue = strValue + PnArray[i].ToString() + "、";
                        }
                    }
                    strValue = strValue + "     Fn -- ";
                    for (int i = 0; i < FnArray.Length; i++)
                    {
                        if (i == FnArray.Length - 1)
                        {
                            strValue = strValue + FnArray[i].ToString();
                        }
                        else
                        {
                            strValue = strValue + FnArray[i].ToString() + "、";
                        }
                    }
                }
                else if ((iFn == 6 || iFn == 7 || iFn == 19) && (strSubItemName.IndexOf("总加组号") >= 0))
                {
                    // Only the low six bits hold the group number, so 0x45 gives 5 because bits 6
                    // and 7 are masked out.
                    int iGNum = pData[startIndex] & 0x3F;
                    strValue = strValue + iGNum.ToString() + " \r\n";
                }
                else if ((iFn == 8 || iFn == 13 || (iFn >= 27 && iFn <= 30) || iFn >= 33) && (strSubItemName.IndexOf("测量点号") >= 0))
                {
                    // As with the group number, only the low six bits form the point number, so
                    // values above 63 cannot come from this branch.
                    int iGNum = pData[startIndex] & 0x3F;
                    strValue = strValue + iGNum.ToString() + " \r\n";
                }
                else if ((iFn >= 9 && iFn <= 12 || iFn == 15 || iFn == 16 || iFn == 17 || iFn == 18 || iFn == 22 || (iFn >= 24 && iFn <= 26) || iFn == 31 || iFn == 34 || iFn == 40) && (strSubItemName.IndexOf("起/止标志") >= 0))
                {
                    // The leading "\r\n" puts the decoded lines below the field name; bit 7 of the
                    // second byte tells occurrence from recovery.
                    strValue = strValue + "\r\n";
                    if ((pData[startIndex + 1] & 0x80) > 0)
                    {
                        strValue = strValue + "起/止标志：发生 \r\n";
                    }
                    else
                    {
                        strValue = strValue + "起/止标志：恢复 \r\n";
                    }
                    // The label depends on Fn: Fn 16 and Fn 22 name their own kinds of number, and
                    // every other listed Fn uses the measurement-point label.
                    string meterSData = "";
                    if (iFn == 16)
                    {
                        meterSData = "直流模拟量点号";
                    }
                    else if (iFn == 22)
                    {
                        meterSData = "电能量差动组号";
                    }
                    else
                    {
                        meterSData = "测量点号";
                    }
                    // The number takes 14 bits: the low six bits of the second byte times 256 plus
                    // the first byte. Bytes 0x05, 0x81 give 1 * 256 + 5 = 261 with the flag
                    // showing occurrence; bit 6 of the second byte is dropped.
                    strValue = strValue + meterSData + "： " + ((pData[startIndex + 1] & 0x3F) * 0x100 + pData[startIndex]).ToString() + " \r\n";
                }
                else if (iFn == 19 && strSubItemName.IndexOf("追加/刷新标志") >= 0)
                {
                    // 0x55 means append and 0xAA refresh; any other byte is reported invalid.
                    if (pData[startIndex] == 0x55)
                    {
                        strValue = strValue + "     追加 \r\n";
                    }
                    else if (pData[startIndex] == 0xAA)
                    {
                        strValue = strValue + "     刷新 \r\n";
                    }
                    else
                    {
                        strValue = strValue + "     无效 \r\n";
                    }
                }
                else if (iFn == 21 && strSubItemName.IndexOf("终端故障编码") >= 0)
                {
                    // Fault codes 1 to 5 have names; 0 and anything above 5 fall to the spare
                    // text.
                    if (pData[startIndex] == 0x01)
                    {
                        strValue = strValue + "     终端主板内存故障 \r\n";
                    }
                    else if (pData[startIndex] == 0x02)
                    {
                        strValue = strValue + "     时钟故障 \r\n";
                    }
                    else if (pData[startIndex] == 0x03)
                    {
                        strValue = strValue + "     主板通信故障 \r\n";
                    }
                    else if (pData[startIndex] == 0x04)
                    {
                        strValue = strValue + "     485抄表故障 \r\n";
                    }
                    else if (pData[startIndex] == 0x05)
                    {
                        strValue = strValue + "     显示板故障 \r\n";
                    }
                    else
                    {
                        strValue = strValue + "     备用 \r\n";
                    }
                }
                else if (iFn == 40 && strSubItemName.IndexOf("设备类型") >= 0)
                {
                    // Device codes 0 to 2 have names; any higher byte gets the reserved text.
                    if (pData[startIndex] == 0x00)
                    {
                        strValue = strValue + "     终端外接传感器 \r\n";
                    }
                    else if (pData[startIndex] == 0x01)
                    {
                        strValue = strValue + "     采集器 \r\n";
                    }
                    else if (pData[startIndex] == 0x02)
                    {
                        strValue = strValue + "     电能表 \r\n";
                    }
                    else
                    {
                        strValue = strValue + "     保留 \r\n";
                    }
                }
                else if (iFn == 40 && strSubItemName.IndexOf("磁场异常类型") >= 0)
                {
                    // Magnetic-anomaly codes 0 to 2 have names; any higher byte reports the
                    // "other" text.
                    if (pData[startIndex] == 0x00)
                    {
                        strValue = strValue + "     高频磁场异常 \r\n";
                    }
                    else if (pData[startIndex] == 0x01)
                    {
                        strValue = strValue + "     工频磁场异常 \r\n";
                    }
                    else if (pData[startIndex] == 0x02)
                    {
                        strValue = strValue + "     强磁场异常 \r\n";
                    }
                    else
                    {
                        strValue = strValue + "     其它 \r\n";
                    }
                }
                else
                {
                    // Any other AFN "0E" sub-item, including a listed name used with an Fn that
                    // its condition excludes, is read as an unsigned little-endian integer over
                    // ByteCount bytes.
                    strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                }
            }
            else if (strAFN == "0C" && iFn == 84)
            {
                if (strSubItemName.IndexOf("台区当日线损率") >= 0)
                {
                    // The loss rate uses three bytes: the first holds hundredths, the second whole
                    // units, and any nonzero third byte makes the value negative. Bytes 25, 3, 1
                    // give 0.25 + 3 = 3.25, negated to -3.25; the bytes are added as plain binary,
                    // not packed decimal.
                    double quLossPercent = pData[startIndex] * 0.01 + pData[startIndex + 1];
                    if (pData[startIndex + 2] != 0)
                        quLossPercent = quLossPercent * (-1);
                    strValue = strValue + quLossPercent.ToString();
                }
            }
            else if ((strAFN == "0C" && iFn == 161) || (strAFN == "0D" && iFn == 209))
            {
                // Only 0x00 and 0x11 have meanings. Other sub-items of these Fn values leave
                // strValue empty and return "".
                if (strSubItemName.IndexOf("电能表通断电状态") >= 0)
                {
                    switch (pData[startIndex])
                    {
                        case 0x00:
                            strValue = "断电";
                            break;
                        case 0x11:
                            strValue = "通电";
                            break;
                        default:
                            strValue = "值无效";
                            break;
                    }
                }
            }
            else if (strAFN == "10" && iFn == 13)
            {
                // Task-type codes are matched as whole bytes 0x00, 0x01 and 0x10 (16 decimal);
                // every other value reports the reserved text.
                if (strSubItemName.IndexOf("任务类型") >= 0)
                {
                    switch (pData[startIndex])
                    {
                        case 0x00:
                            strValue = "电表对时任务";
                            break;
                        case 0x01:
                            strValue = "费率电价调整任务";
                            break;
                        case 0x10:
                            strValue = "阶梯电价调整任务";
                            break;
                        default:
                            strValue = "保留";
                            break;
                    }
                }
            }
            else if (strAFN == "0C" && iFn == 13)
            {
                // Protocol codes are compared as decimal numbers 0, 1, 2, 30 and 31, and any other
                // value reports the spare text. The appended "\r\n" is trimmed by the final step.
                if (strSubItemName.IndexOf("通信协议类型") >= 0)
                {
                    int i = pData[startIndex];
                    string strBuf = "";
                    if (i == 0)
                    {
                        strBuf = "表示终端无需对本序号的电能表进行抄表";
                    }
                    else if (i == 1)
                    {
                        strBuf = "DL/T 645-1997";
                    }
                    else if (i == 2)
                    {
                        strBuf = "交流采样装置通信协议";
                    }
                    else if (i == 30)
                    {
                        strBuf = "DL/T 645-2007";
                    }
                    else if (i == 31)
                    {
                        strBuf = "串行接口连接窄带低压载波通信模块接口协议";
                    }
                    else
                    {
                        strBuf = "备用";
                    }
                    strValue = strValue + strBuf + "\r\n";
                }
            }
            else if (strAFN == "0A")
            {
                // For AFN "0A" the Fn number selects a case, and inside each case a sub-item name
                // test picks the special decoding. Names that match nothing fall back to
                // CalcNormalBINData.
                switch (iFn)
                {
                    case 1:
                        if (strSubItemName.IndexOf("超时时间和重发次数") >= 0)
                        {
                            strValue = strValue + "\r\n";
                            // Two bytes carry two values. The timeout is the first byte plus the
                            // low nibble of the second times 256, and the retry count is bits 4 to
                            // 6 of the second byte. Bytes 0x1E, 0x32 give 30 + 2 * 256 = 542
                            // seconds and 3 retries; bit 7 of the second byte is ignored.
                            strValue = strValue + "确认超时时间：" + ((pData[startIndex] + ((pData[startIndex + 1] % 0x10) * 0x100)).ToString()) + " 秒 \r\n";
                            strValue = strValue + "重发次数：" + (((pData[startIndex + 1] / 0x10) & 0x07).ToString()) + " 次";
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 4:
                        if (strSubItemName.IndexOf("主站电话号码") >= 0 || strSubItemName.IndexOf("短信中心号码") >= 0)
                        {
                            string str;
                            str = "";
                            // The number is always read from eight bytes, whatever ByteCount is,
                            // and each byte is rendered by GetStringFromByte in order.
                            for (int i = 0; i < 8; i++)
                            {
                                str = GetStringFromByte(pData[startIndex + i]);
                                // For the main-station number, any "A" or "B" in a byte's text
                                // becomes "," or "#", and "C" to "F" are removed. For the other
                                // number all six letters are removed, because strReplace stays
                                // empty when the name lacks the main-station text.
                                string[] strASCII = new string[] { "A", "B", "C", "D", "E", "F" };
                                for (int j = 0; j < 6; j++)
                                {
                                    string strReplace = "";
                                    if (strSubItemName.IndexOf("主站电话号码") >= 0)
                                    {
                                        if (strASCII[j] == "A")
                                        {
                                            strReplace = ",";
                                        }
                                        else if (strASCII[j] == "B")
                                        {
                                            strReplace = "#";
                                        }
                                    }
                                    str = str.Replace(strASCII[j], strReplace);
                                }
                                strValue = strValue + str;
                            }
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 5:
                        if (strSubItemName.IndexOf("认证方案参数") >= 0)
                        {
                            string sTemp = " ";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                // Bytes are emitted from last to first, after one leading space
                                // and each followed by a space. Assignment rather than append
                                // replaces strValue, which is still empty here.
                                sTemp = sTemp + GetStringFromByte(pData[startIndex + ByteCount - 1 - i]) + " ";
                            }
                            strValue = sTemp;
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 10:
                        if (strSubItemName.IndexOf("通信速率及端口号") >= 0)
                        {
                            int itemp = pData[startIndex];
                            // One byte packs two fields: the low five bits (value modulo 32) are
                            // the port number and the top three bits (value divided by 32) are the
                            // baud-rate code. 0x62 (98) gives port 2 and code 3, which is 2400.
                            builder = itemp % 32;
                            int iBitratetemp = itemp / 32;
                            string strBitrate = "";
                            if (iBitratetemp == 1)
                            {
                                strBitrate = "600";
                            }
                            else if (iBitratetemp == 2)
                            {
                                strBitrate = "1200";
                            }
                            else if (iBitratetemp == 3)
                            {
                                strBitrate = "2400";
                            }
                            else if (iBitratetemp == 4)
                            {
                                strBitrate = "4800";
                            }
                            else if (iBitratetemp == 5)
                            {
                                strBitrate = "7200";
                            }
                            else if (iBitratetemp == 6)
                            {
                                strBitrate = "9600";
                            }
                            else if (iBitratetemp == 7)
                            {
                                strBitrate = "19200";
                            }
                            else
                            {
                                // Code 0 falls here and reports the protocol's default rate.
                                strBitrate = "规约默认通信速率";
                            }
                            strValue = strValue + "\r\n" + "电能表、交流采样装置接入终端的通信端口号：" + builder.ToString() + " \r\n" + "电能表、交流采样装置接入终端的通信波特率：" + strBitrate;
                        }
                        else if (strSubItemName.IndexOf("电能费率个数") >= 0)
                        {
                            int i = pData[startIndex];
                            // Bits 0 to 1 give the fraction-digit count minus one, and bits 2 to 3
                            // give the integer-digit count minus four. 0x05 gives 2 fraction
                            // digits and 5 integer digits; bits 4 to 7 are not shown.
                            strValue = strValue + "\r\n" + "有功电能示值的小数位个数：" + ((i & 0x03) + 1).ToString() + " \r\n" + "有功电能示值的整数位个数：" + (((i & 0x0C) / 0x04) + 4).ToString() + " \r\n";
                        }
                        else if (strSubItemName.IndexOf("通信规约类型") >= 0)
                        {
                            // This uses the same decimal code table as AFN "0C" Fn 13: 0, 1, 2, 30
                            // and 31 are named and everything else is spare.
                            int i = pData[startIndex];
                            string strBuf = "";
                            if (i == 0)
                            {
                                strBuf = "表示终端无需对本序号的电能表进行抄表";
                            }
                            else if (i == 1)
                            {
                                strBuf = "DL/T 645-1997";
                            }
                            else if (i == 2)
                            {
                                strBuf = "交流采样装置通信协议";
                            }
                            else if (i == 30)
                            {
                                strBuf = "DL/T 645-2007";
                            }
                            else if (i == 31)
                            {
                                strBuf = "串行接口连接窄带低压载波通信模块接口协议";
                            }
                            else
                            {
                                strBuf = "备用";
                            }
                            strValue = strValue + strBuf + "\r\n";
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 105:
                        if (strSubItemName.IndexOf("波特率") >= 0)
                        {
                            int itemp = pData[startIndex];
                            builder = itemp;
                            string strBitrate = "";
                            if (builder > 0)
                            {
                                // A nonzero byte is the rate in units of 300, so 32 gives 9600; 0
                                // reports the default 1200 text.
                                strBitrate = (itemp * 300).ToString();
                            }
                            else
                            {
                                strBitrate = "规约默认通信速率1200";
                            }
                            strValue = strValue + strBitrate + "\r\n";
                        }
                        else if (strSubItemName.IndexOf("通信规约类型") >= 0)
                        {
                            // These protocol codes differ from the Fn 10 table: only 1, 3 and 5
                            // are named, and all others, including 2 and 4, report spare.
                            int i = pData[startIndex];
                            string strBuf = "";
                            if (i == 1)
                            {
                                strBuf = "485";
                            }
                            else if (i == 3)
                            {
                                strBuf = "脉冲";
                            }
                            else if (i == 5)
                            {
                                strBuf = "交流采样装置通信协议";
                            }
                            else
                            {
                                strBuf = "备用";
                            }
                            strValue = strValue + strBuf + "\r\n";
                        }
                        else if (strSubItemName.IndexOf("校验位") >= 0)
                        {
                            // Parity codes 0 to 2 are named; any other byte reports the
                            // parity-error text.
                            int i = pData[startIndex];
                            string strBuf = "";
                            if (i == 0)
                            {
                                strBuf = "无校验";
                            }
                            else if (i == 1)
                            {
                                strBuf = "偶校验";
                            }
                            else if (i == 2)
                            {
                                strBuf = "奇校验";
                            }
                            else
                            {
                                strBuf = "错误校验位";
                            }
                            strValue = strValue + strBuf + "\r\n";
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 47:
                        // The match is a substring test, so any sub-item name containing the
                        // append text uses the 0x55 / 0xAA decoding.
                        if (strSubItemName.IndexOf("追加") >= 0)
                        {
                            int i = pData[startIndex];
                            if (i == 0x55)
                            {
                                strValue = strValue + " 追加 \r\n";
                            }
                            else if (i == 0xAA)
                            {
                                strValue = strValue + " 刷新 \r\n";
                            }
                            else
                            {
                                strValue = strValue + " 无效 \r\n";
                            }
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 89:
                    case 240:
                        if (strSubItemName.IndexOf("行政区划码") >= 0)
                        {
                            // Two-byte codes are shown with the second byte first, so the high
                            // byte comes first, each rendered by GetStringFromByte. The region
                            // code and the address code get identical treatment.
                            strValue = strValue + GetStringFromByte(pData[startIndex + 1]) + GetStringFromByte(pData[startIndex]) + " \r\n";
                        }
                        else if (strSubItemName.IndexOf("地址码") >= 0)
                        {
                            strValue = strValue + GetStringFromByte(pData[startIndex + 1]) + GetStringFromByte(pData[startIndex]) + " \r\n";
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 96:
                        if (strSubItemName.IndexOf("地址") >= 0)
                        {
                            // i runs from 1 to 8, so the index goes from startIndex + 7 down to
                            // startIndex: eight bytes are printed last first, whatever ByteCount
                            // is.
                            for (int i = 1; i <= 8; i++)
                            {
                                strValue = strValue + GetStringFromByte(pData[startIndex + 8 - i]);
                            }
                            strValue = strValue + " \r\n";
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 58:
                        // The special text appears only when the name matches and the byte is 0. A
                        // nonzero value of the same field is shown as a plain number through
                        // CalcNormalBINData.
                        if (strSubItemName.IndexOf("连续无通信") >= 0 && pData[startIndex] == 0x00)
                        {
                            strValue = strValue + " 终端无自动保电功能 \r\n";
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 62:
                        if (strSubItemName.IndexOf("公网通信模块") >= 0)
                        {
                            // Mode codes 1 and 2 have names; any other byte is reported invalid.
                            int i = pData[startIndex];
                            if (i == 0x01)
                            {
                                strValue = strValue + " 永久在线模式 \r\n";
                            }
                            else if (i == 0x02)
                            {
                                strValue = strValue + " 被动激活模式 \r\n";
                            }
                            else
                            {
                                strValue = strValue + " 无效 \r\n";
                            }
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 65:
                    case 66:
                        if (strSubItemName.IndexOf("定时发送") >= 0)
                        {
                            int i = pData[startIndex];
                            // The low six bits are the count (0 to 63) and the top two bits are
                            // the unit. All four unit codes are covered, so buf is always
                            // reassigned. 0x4F gives 15 with unit 1, shown as "15 时".
                            int iValue = i & 0x3F;
                            int iTimeUnit = (i & 0xC0) / 0x40;
                            string buf = "分";
                            if (iTimeUnit == 0)
                            {
                                buf = "分";
                            }
                            else if (iTimeUnit == 1)
                            {
                                buf = "时";
                            }
                            else if (iTimeUnit == 2)
                            {
                                buf = "日";
                            }
                            else if (iTimeUnit == 3)
                            {
                                buf = "月";
                            }
                            strValue = strValue + iValue.ToString() + " " + buf + " \r\n";
                        }
                        else if (strSubItemName == "数据单元标识")
                        {
                            // This branch needs the sub-item name to equal the data-unit text
                            // exactly, unlike the substring test used for AFN "0E", and it puts Pn
                            // and Fn on separate lines.
                            strValue = strValue + "\r\n";
                            int[] PnArray = GetPnFromPnByte(pData[startIndex], pData[startIndex + 1]);
                            int[] FnArray = GetFnFromFnByte(pData[startIndex + 2], pData[startIndex + 3]);
                            strValue = strValue + " Pn: ";
                            for (int i = 0; i < PnArray.Length; i++)
                            {
                                if (i == PnArray.Length - 1)
                                {
                                    strValue = strValue + PnArray[i].ToString();
                                }
                                else
                                {
                                    strValue = strValue + PnArray[i].ToString() + "、";
                                }
                            }
                            strValue = strValue + "\r\n Fn:";
                            for (int i = 0; i < FnArray.Length; i++)
                            {
                                if (i == FnArray.Length - 1)
                                {
                                    strValue = strValue + FnArray[i].ToString();
                                }
                                else
                                {
                                    strValue = strValue + FnArray[i].ToString() + "、";
                                }
                            }
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 67:
                    case 68:
                        if (strSubItemName.IndexOf("启动") >= 0)
                        {
                            // 0x55 means start and 0xAA means stop; any other byte is reported
                            // invalid.
                            int i = pData[startIndex];
                            if (i == 0x55)
                            {
                                strValue = strValue + " 启动 \r\n";
                            }
                            else if (i == 0xAA)
                            {
                                strValue = strValue + " 停止 \r\n";
                            }
                            else
                            {
                                strValue = strValue + " 无效 \r\n";
                            }
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 76:
                        if (strSubItemName.IndexOf("控制方式") >= 0)
                        {
                            // Control-mode codes 1 to 4 are named; 0 and values above 4 report the
                            // spare text.
                            int i = pData[startIndex];
                            if (i == 0x01)
                            {
                                strValue = strValue + " 当地控制 \r\n";
                            }
                            else if (i == 0x02)
                            {
                                strValue = strValue + " 远方控制 \r\n";
                            }
                            else if (i == 0x03)
                            {
                                strValue = strValue + " 闭锁 \r\n";
                            }
                            else if (i == 0x04)
                            {
                                strValue = strValue + " 解锁 \r\n";
                            }
                            else
                            {
                                strValue = strValue + " 备用 \r\n";
                            }
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    case 204:
                        if (strSubItemName.IndexOf("无线空中波特率") >= 0)
                        {
                            // Codes 1 to 7 map to rates from 1200 up to 38400, 0 is reserved, and
                            // anything above 7 reports spare.
                            int i = pData[startIndex];
                            if (i == 0)
                            {
                                strValue = strValue + " 保留 \r\n";
                            }
                            else if (i == 1)
                            {
                                strValue = strValue + " 1200 \r\n";
                            }
                            else if (i == 2)
                            {
                                strValue = strValue + " 2400 \r\n";
                            }
                            else if (i == 3)
                            {
                                strValue = strValue + " 4800 \r\n";
                            }
                            else if (i == 4)
                            {
                                strValue = strValue + " 7200 \r\n";
                            }
                            else if (i == 5)
                            {
                                strValue = strValue + " 9600 \r\n";
                            }
                            else if (i == 6)
                            {
                                strValue = strValue + " 19200 \r\n";
                            }
                            else if (i == 7)
                            {
                                strValue = strValue + " 38400 \r\n";
                            }
                            else
                            {
                                strValue = strValue + " 备用 \r\n";
                            }
                        }
                        else if (strSubItemName.IndexOf("路由方式") >= 0)
                        {
                            // Routing codes 0 to 3 are named; any higher byte reports spare.
                            int i = pData[startIndex];
                            if (i == 0x00)
                            {
                                strValue = strValue + " 不使用路由 \r\n";
                            }
                            else if (i == 0x01)
                            {
                                strValue = strValue + " 固定路由 \r\n";
                            }
                            else if (i == 0x02)
                            {
                                strValue = strValue + " 实时自动路由 \r\n";
                            }
                            else if (i == 0x03)
                            {
                                strValue = strValue + " 源路由 \r\n";
                            }
                            else
                            {
                                strValue = strValue + " 备用 \r\n";
                            }
                        }
                        else
                        {
                            strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        }
                        break;
                    default:
                        // An Fn number with no case here is decoded as a plain number.
                        strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
                        break;
                }
            }
            else
            {
                // Combinations that reach no branch, such as other AFN values or AFN "0C" with an
                // Fn that no branch names, are read as plain numbers. A combination that enters a
                // branch but matches none of its sub-item names returns "" instead.
                strValue = strValue + CalcNormalBINData(pData, startIndex, ByteCount);
            }

            // Removes one trailing "\r\n" so the text ends without a line break; internal line
            // breaks are kept. Branches ending in " \r\n" still leave a trailing space.
            if (strValue.Length >= 2 && strValue.Substring(strValue.Length - 2, 2) == "\r\n") strValue = strValue.Substring(0, strValue.Length - 2);

            return strValue;
        }
    }
}
