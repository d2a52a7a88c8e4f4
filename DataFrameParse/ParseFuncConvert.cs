/*
 * Turns pairs of bytes into lists of 1-based numbers and formats raw values as text.
 * GetFnFromFnByte and GetPnFromPnByte both split the low byte into its set bits with
 * GetBytesFromConByte. They turn each bit mask back into its position with GetPowY and offset that
 * position by eight per unit of the high byte. GetRealValueStr places a decimal point into a
 * string of digits, and the other two helpers render a byte as two hex digits or pad an integer
 * with spaces. All members are static and share no state.
 */
using System;
using CommBaseFunc;
using CommInfo;
using System.Globalization;

namespace DataFrameParse {
    public partial class ParseFunc {
        /// <summary>
        /// 解析功能序列及存储单元组合字节
        /// </summary>
        private static byte[] GetBytesFromConByte(byte byteValue) {
            int i;
            // At most eight masks can be set, so a fixed buffer collects them before they are
            // copied into an array of exact size.
            byte[] tempB = new byte[8];
            int m = 0;
            for (i = 0; i < 8; i++) {
                // This is the mask for bit i, 1 through 128, and kept masks come out in ascending
                // order, so 0x05 yields {1, 4} and 0 yields an empty array.
                int sourceNum = Convert.ToInt32(Math.Pow(2, i));
                if ((byteValue & sourceNum) == sourceNum) {
                    tempB[m]=Convert.ToByte(sourceNum);
                    m++;
                }
            }
            byte[] realBytes = new byte[m];
            for (i = 0; i < m; i++) {
                realBytes[i] = tempB[i];
            }
            return realBytes;
        }

        /// <summary>
        /// 从字节中得到功能序号
        /// </summary>
        public static int[] GetFnFromFnByte(byte LowByte, byte HighByte) {
            byte[] fnFromLowBytes = GetBytesFromConByte(LowByte);
            int[] fnValues = new int[fnFromLowBytes.Length];
            for (int i = 0; i < fnFromLowBytes.Length; i++) {
                // Each value is the bit position plus one, shifted by eight per high-byte unit:
                // low 0x05 with high 1 has bits 0 and 2, giving 9 and 11.
                fnValues[i] = GetPowY(fnFromLowBytes[i]) + 1 + HighByte * 8;
            }
            return fnValues;
        }
        /// <summary>
        /// 从字节中得到存储单元
        /// </summary>
        public static int[] GetPnFromPnByte(byte LowByte, byte HighByte) {
            // When both bytes are zero, the result is a single-element array holding 0, not an
            // empty one; a zero low byte with a nonzero high byte falls through and returns an
            // empty array.
            if( (LowByte==0) && (HighByte==0)) {
                return new int[1];
            } else {
                byte[] fnFromLowBytes = GetBytesFromConByte(LowByte);
                int[] intValues = new int[fnFromLowBytes.Length];
                for (int i = 0; i < fnFromLowBytes.Length; i++) {
                    // Here the high byte counts from 1, so low 0x01 gives 1 with high 1 and 9 with
                    // high 2.
                    intValues[i] = GetPowY(fnFromLowBytes[i]) + 1 + (HighByte - 1) * 8;
                }
                return intValues;
            }
        }
        /// <summary>
        /// Power y，不涉及0的情况
        /// </summary>
        private static int GetPowY(byte XData) {
            int y = 0;
            int tempData = XData;
            // The loop counts halvings until one remains, so a single-bit mask gives its bit
            // position: 8 gives 3, and 1 or 0 gives 0.
            while (tempData > 1) {
                tempData /= 2;
                y++;
            }
            return y;
        }
        /// <summary>
        /// 根据小数点位数得到正确颖的值
        /// </summary>
        private static string GetRealValueStr(string strValue,int DecCount) {
            string strTempResult = strValue;
            string strSign = "";
            // An empty string throws here. The sign is removed so padding and the decimal point
            // apply to the digits only, and it is put back at the end even when the value is zero.
            if (strTempResult[0] == '-') {
                strSign = "-";
                strTempResult=strValue.Substring(1, strValue.Length-1);
            }
            int strTempLen=strTempResult.Length;
            //位数不够，补零
            if (strTempLen < DecCount + 1) {
                for (int i = 0; i < DecCount + 1 - strTempLen; i++) {
                    strTempResult = "0" + strTempResult;
                }
                strTempLen = strTempResult.Length;
            }
            //添加小数点
            if (DecCount > 0) {
                // Parsing and reformatting drops leading and trailing zeros, so "1.50" comes back
                // as "1.5". Both parse and format use the period, whatever the current culture, and
                // the format keeps every decimal without exponent notation.
                strTempResult = double.Parse( strTempResult.Substring(0, strTempLen -DecCount) + 
                    "." + strTempResult.Substring(strTempLen-DecCount, DecCount), CultureInfo.InvariantCulture).ToString("0." + new string('#', DecCount), CultureInfo.InvariantCulture);
            } else {
                // With no decimals, parsing drops leading zeros, so "007" returns "7".
                strTempResult = int.Parse(strTempResult).ToString();
            }
            return strSign+strTempResult;
        }
        public static string GetStringFromByte(byte bData) {
            int i=bData;
            // The high nibble comes first and then the low nibble, each as an uppercase hex digit,
            // so 0x3C gives "3C" and 0x05 gives "05"; the result is always two characters.
            int iValue1=i / 16;
            string c1 = iValue1.ToString();
            if (iValue1 >= 10) {
                switch (iValue1) {
                    case 10:
                        c1 = "A";
                        break;
                    case 11:
                        c1 = "B";
                        break;
                    case 12:
                        c1 = "C";
                        break;
                    case 13:
                        c1 = "D";
                        break;
                    case 14:
                        c1 = "E";
                        break;
                    case 15:
                        c1 = "F";
                        break;
                }
            }
            int iValue2 = i % 16;
            string c2 = iValue2.ToString();
            if (iValue2 >= 10) {
                switch (iValue2) {
                    case 10:
                        c2 = "A";
                        break;
                    case 11:
                        c2 = "B";
                        break;
                    case 12:
                        c2 = "C";
                        break;
                    case 13:
                        c2 = "D";
                        break;
                    case 14:
                        c2 = "E";
                        break;
                    case 15:
                        c2 = "F";
                        break;
                }
            }
            return c1 + c2;
        }

        private static string IntToStr(int iValue,int iLen) {
            string iStr = iValue.ToString();
            int iLen2 = iStr.Length;
            // The number is left-padded with spaces up to iLen and a longer number is returned
            // whole, so 42 with width 5 gives "   42".
            for (int i = iLen2; i < iLen; i++)
                iStr = " " + iStr;
            return iStr;
        }
    }
}
