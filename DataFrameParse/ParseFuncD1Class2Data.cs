/*
 * Turns fields of a received frame's byte array into readable Chinese text, one field at a time.
 * ExplainData takes the buffer, a start offset, a byte count and a format code. It passes BIN and
 * BS codes on to ExplainBINData and ExplainBSData, and decodes DA, ASCII, BCD and the GS-numbered
 * formats itself, returning either the text or an error string. ExplainERCData walks a run of
 * event records from an index passed by ref: it reads each record's code byte, loads that code's
 * field list from the ERCInfo and ERCDetail tables through GlbDBAccess.m_acs, and feeds each field
 * to ExplainData, advancing the index by the field's byte count. The index it leaves behind tells
 * the caller where parsing stopped, or is -1 when the tables could not supply rules.
 */
using System;
using System.Data;
using CommBaseFunc;

namespace DataFrameParse
{
    public partial class ParseFunc
    {
        /// <summary>
        /// Decodes one field of ByteCount bytes at startIndex according to DataFormat; strAFN, iFn
        /// and strSubItemName only change unit or hemisphere wording in GS03 and GS28. Multi-byte
        /// values are read with the lowest address as the least significant part. Length and BCD
        /// problems come back as returned strings starting with "Error:", and a format code the
        /// switch does not know yields an empty string.
        /// </summary>
        private static string ExplainData(
            Byte[] pData,  
            string strAFN, int iFn,
            String strSubItemName, String DataFormat, 
            int startIndex, int ByteCount
        )
        {
            String strVal = "";
            
            Int64 lVal = 0;
            int i = 0;
            // Error texts shared by many cases: the byte count does not match the format, or the
            // bytes are not valid BCD.
            string strErrorOut = @"Error: 字节数与格式规定字节数不符";
            String strErrorBCD = @"Error: 数据不符合BCD码格式";
            string strTmp = "";
            Int64 lTmp = 0;
            
            // The field must end before the last byte of pData. With a 10-byte buffer and
            // startIndex 6, ByteCount 3 passes (6+3+1=10) but ByteCount 4 is rejected, so a field
            // never reaches the final byte.
            if (startIndex+ByteCount +1 > pData.Length)
            {
                return "Error: 索引已超出报文长度";
            }
            // BIN and any code whose first two characters are BS go to separate decoders before
            // the switch is reached.
            if (DataFormat == "BIN")
            {
                strVal += ExplainBINData(pData, strAFN, iFn, strSubItemName, startIndex, ByteCount);
                return strVal;
            }
            if (DataFormat.Substring(0, 2) == "BS")
            {
                strVal += ExplainBSData(pData, strAFN, iFn, strSubItemName, startIndex, ByteCount);
                return strVal;
            }
            switch (DataFormat)
            {
                // DA: the two bytes go to GetPnFromPnByte and only the first number of the
                // returned array is shown; a count under 2, or an empty array, leaves an empty
                // string.
                case "DA":
                    if (ByteCount >= 2)
                    {
                        Int32[] arrPn = GetPnFromPnByte(
                            pData[startIndex], pData[startIndex + 1]);
                        if (arrPn.Length > 0)
                            strVal += arrPn[0].ToString();
                    }
                    
                    break;
                // Each byte becomes one character; zero bytes are dropped wherever they occur, so
                // padding does not show in the output.
                case "ASCII":
                    for (i = 0; i < ByteCount; i++)
                    {
                        char c = Convert.ToChar(pData[startIndex + i]);
                        if (c != 0)
                        {
                            strVal += c;
                        }
                    }
                    break;
                case "BCD": //采用HEX形式解析
                    if (!checkBCDBytes(pData, startIndex, ByteCount, true))
                        return strErrorBCD;
                    
                    // Each decoded byte is written as two digits and prepended, so the byte at
                    // startIndex ends up as the last two digits: bytes 0x34 0x12 give "1234".
                    for (i = 0; i < ByteCount; i++)
                        strVal =
                            BaseFunction.GetByteFromBCD(pData[startIndex + i]).ToString("D02") + strVal;
                    // Leading zeros are trimmed, and an all-zero field gives "0".
                    strVal = strVal.TrimStart('0');
                    if (strVal == "")
                        strVal = "0";
                    break;
                // Six bytes from seconds at offset 0 up to year at offset 4+1; the month uses only
                // the low five bits of offset 4, and the top three bits of that same byte are the
                // weekday index given to GetWeekIndexName. The century is fixed as "20" and no BCD
                // check is made.
                case  "GS01" : /*YYMMDDhhmmss*/                    
                    // A wrong length stores the error text and breaks instead of returning; the
                    // outcome is the same because strVal is returned after the switch.
                    if (ByteCount != 6)
                    {
                        strVal = strErrorOut;
                        break;
                    }
                    strVal =
                        "20" + GetStringFromByte(pData[startIndex + 5]) + "年" //年
                        + GetStringFromByte((Byte)(pData[startIndex + 4] & 0x1f)) + "月" //月
                        + GetStringFromByte(pData[startIndex + 3]) + "日"      //日                        
                        + GetStringFromByte(pData[startIndex + 2]) + "时" //时
                        + GetStringFromByte(pData[startIndex + 1]) + "分" //分
                        + GetStringFromByte(pData[startIndex + 0]) + "秒" //秒
                        + "  "
                        + BaseFunction.GetWeekIndexName(pData[startIndex + 4] >> 5);
                    break;
                
 
                case "GS02":
                    if (ByteCount != 2)
                        return strErrorOut;
                    // checkBCDBytes gets true here and in the BCD, GS03 and GS04 cases, but false
                    // in GS12 and in the date and time cases from GS15 on.
                    if (!checkBCDBytes(pData, startIndex, ByteCount, true))
                        return strErrorBCD;

                    // Three BCD digits: byte 0 holds the two low digits and the low nibble of byte
                    // 1 holds the hundreds digit.
                    lVal = (
                        BaseFunction.GetByteFromBCD(pData[startIndex])
                        + BaseFunction.GetByteFromBCD((Byte)(pData[startIndex + 1] & 0x0f)) * 100
                        );
                    // Bit 4 of byte 1 is the sign bit.
                    if ((pData[startIndex + 1] & 0x10) > 0)
                    {
                        lVal = -lVal;
                    }
                    // Bits 5-7 of byte 1 give a scale, and the value is multiplied by 10^(4 -
                    // scale). Example: bytes 0x45 0x23 give 345 with the sign bit clear and scale
                    // 1, so the result is 345 * 1000 = 345000.
                    int iScale = ((pData[startIndex + 1] & 0xE0)) >> 5;
                    
                    Double f = Math.Pow(10, (4 - iScale));
                    Double fVal = lVal * f;
                    strVal = fVal.ToString();
                    break;

                case "GS03":
                    if (ByteCount != 4)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, true))
                        return strErrorBCD;

                    // Seven BCD digits over four bytes, least significant first, with only the low
                    // nibble of byte 3 as the millions digit. Example: 0x78 0x56 0x34 0x52 gives
                    // 78 + 5600 + 340000 + 2000000 = 2345678.
                    lVal = (
                        BaseFunction.GetByteFromBCD(pData[startIndex])
                        + BaseFunction.GetByteFromBCD(pData[startIndex + 1]) * 100
                        + BaseFunction.GetByteFromBCD(pData[startIndex + 2]) * 10000
                        + BaseFunction.GetByteFromBCD((Byte)(pData[startIndex + 3] & 0x0f)) * 1000000
                        );
                    // Bit 4 of byte 3 negates the value; in the example 0x52 has it set, so the
                    // value becomes -2345678.
                    if ((pData[startIndex + 3] & 0x10) > 0)
                    {
                        lVal = -lVal;
                    }
                    // Bit 6 of byte 3 picks the M-prefixed unit (or 元) instead of the k-prefixed
                    // one (or 厘). The unit pair comes from AFN 0E with Fn 19, or else from the
                    // first of these substrings found in strSubItemName in the order tested, with
                    // kWh/MWh as the fallback. A name holding several keys takes the earlier pair.
                    // ExplainERCData passes "0E" and the event code, so ERC19 fields get the fee
                    // units.
                    if (strAFN == "0E" && iFn == 19)
                    {
                        /*电能量费率及费用*/
                        if ((pData[startIndex + 3] & 0x40) > 0)
                        {
                            strTmp = "MWh(元)";
                        }
                        else
                        {
                            strTmp = "KWh(厘)";
                        }
                    }
                    else if (strSubItemName.IndexOf("无功功率") >= 0)
                    {
                        if ((pData[startIndex + 3] & 0x40) > 0)
                        {
                            strTmp = "Mvar";
                        }
                        else
                        {
                            strTmp = "kvar";
                        }
                    }
                    else if (strSubItemName.IndexOf("无功电能量") >= 0)
                    {
                        if ((pData[startIndex + 3] & 0x40) > 0)
                        {
                            strTmp = "Mvarh";
                        }
                        else
                        {
                            strTmp = "kvarh";
                        }
                    }
                    else if (strSubItemName.IndexOf("有功功率") >= 0)
                    {
                        if ((pData[startIndex + 3] & 0x40) > 0)
                        {
                            strTmp = "MW";
                        }
                        else
                        {
                            strTmp = "kW";
                        }
                    }
                    else if (strSubItemName.IndexOf("费率") >= 0)
                    {
                        if ((pData[startIndex + 3] & 0x40) > 0)
                        {
                            strTmp = "元";
                        }
                        else
                        {
                            strTmp = "厘";
                        }
                    }
                    else
                    {
                        if ((pData[startIndex + 3] & 0x40) > 0)
                        {
                            strTmp = "MWh";
                        }
                        else
                        {
                            strTmp = "kWh";
                        }
                    }
                    // The unit is appended after a space; the integer is printed with no decimal
                    // scaling.
                    strVal = lVal.ToString()+" "+strTmp;
                        
                    break;
                case "GS04":
                    if (ByteCount != 1)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, true))
                        return strErrorBCD;

                    // One byte: the low seven bits are a two-digit BCD value and bit 7 selects 下浮
                    // when set or 上浮 when clear. Example: 0x85 gives "下浮 5".
                    lVal = BaseFunction.GetByteFromBCD((Byte)(pData[startIndex] & 0x7f));
                    strTmp = "上浮";
                    if ((pData[startIndex] & 0x80) > 0)
                    {
                        strTmp = "下浮";
                    }
                    strVal = strTmp + " "  + lVal.ToString();
                    break;
                // The cases that call CalcBCDData differ only in the required byte count, the last
                // flag passed to it (true for GS05, GS06, GS09 and GS25, false for the rest) and
                // the number handed to GetRealValueStr.
                case "GS05":
                    if (ByteCount != 2)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, true)) 
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 1);
                    break;
                case "GS06":
                    if (ByteCount != 2)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, true))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 2);
                    break;
                case "GS07":
                    if (ByteCount != 2)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 1);
                    break;
                case "GS08":
                    if (ByteCount != 2)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    // GS08 prints the plain integer from CalcBCDData and skips GetRealValueStr.
                    strVal = lVal.ToString();
                    break; 
                case "GS09":
                    if (ByteCount != 3)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, true))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 4);
                    break;
                case "GS10":
                    if (ByteCount != 3)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 0);
                    break;
                case "GS11":
                    if (ByteCount != 4)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 2);
                    break;
                case "GS12"://日期格式 YYMMDDhhmmss
                    if (ByteCount != 6)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    // The six BCD bytes are combined as base-100 digits with byte 0 lowest: 0x56
                    // 0x34 0x12 0x00 0x00 0x00 gives 123456. The sum is built in double via
                    // Math.Pow and cast to Int64. The largest possible value, 999999999999, is
                    // well within double's exact integer range. The result is printed as a number,
                    // not as a date.
                    lTmp =
                        (Int64)(
                        (BaseFunction.GetByteFromBCD(pData[startIndex])) * Math.Pow(100, 0)
                        + (BaseFunction.GetByteFromBCD(pData[startIndex + 1])) * Math.Pow(100, 1)
                        + (BaseFunction.GetByteFromBCD(pData[startIndex + 2])) * Math.Pow(100, 2)
                        + (BaseFunction.GetByteFromBCD(pData[startIndex + 3])) * Math.Pow(100, 3)
                        + (BaseFunction.GetByteFromBCD(pData[startIndex + 4])) * Math.Pow(100, 4)
                        + (BaseFunction.GetByteFromBCD(pData[startIndex + 5])) * Math.Pow(100, 5)
                        );
                    strVal = lTmp.ToString();
                    break;

                case "GS13":
                    if (ByteCount != 4)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 4);
                    break;
                case "GS14":
                    if (ByteCount != 5)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 4);
                    break;
                // Five bytes from minutes at offset 0 to year at offset 4, with the century fixed
                // as "20"; unlike GS01 the month uses the whole byte and there is no weekday.
                case "GS15": //日期格式 YY MM DD hh mm 
                    if (ByteCount != 5)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    strVal =
                        "20" + GetStringFromByte(pData[startIndex + 4]) + "年" //年
                        + GetStringFromByte(pData[startIndex + 3]) + "月" //月
                        + GetStringFromByte(pData[startIndex + 2]) + "日" //日                        
                        + GetStringFromByte(pData[startIndex + 1]) + "时" //时
                        + GetStringFromByte(pData[startIndex + 0]) + "分" //分
                        ;
                    break;
                
                // The time formats from here to GS24 store the smallest unit at startIndex and
                // print fields from the highest offset down; GS21 prints the year without a "20"
                // prefix.
                case "GS16":
                    if (ByteCount != 4)
                        return strErrorOut;
                     if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    strVal =
                        GetStringFromByte(pData[startIndex + 3]) + "日" //日
                        + GetStringFromByte(pData[startIndex + 2]) + "时" //时
                        + GetStringFromByte(pData[startIndex + 1]) + "分" //分
                        + GetStringFromByte(pData[startIndex + 0]) + "秒" //秒
                        ;
                    break; /*DDHHmmss*/
                case "GS17":
                    if (ByteCount != 4)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    strVal =
                        GetStringFromByte(pData[startIndex + 3]) + "月" //月
                        + GetStringFromByte(pData[startIndex + 2]) + "日" //日                        
                        + GetStringFromByte(pData[startIndex + 1]) + "时" //时
                        + GetStringFromByte(pData[startIndex + 0]) + "分" //分
                        ;
                    break;/*MMDDhhmm*/
                case "GS18":/*DDhhmm*/
                    if (ByteCount != 3)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;

                    strVal =
                        GetStringFromByte(pData[startIndex + 2]) + "日" //日
                        + GetStringFromByte(pData[startIndex + 1]) + "时" //时
                        + GetStringFromByte(pData[startIndex + 0]) + "分" //分
                        ;
                    break;
                case "GS19":/*hhmm*/
                    if (ByteCount != 2)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;

                    strVal =
                        GetStringFromByte(pData[startIndex + 1]) + "时" //时
                        + GetStringFromByte(pData[startIndex + 0]) + "分" //分
                        ;
                    break;
                case "GS20"://日期格式 YY MM DD 
                    if (ByteCount != 3)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    strVal =
                        "20" + GetStringFromByte(pData[startIndex + 2]) + "年" //年
                        + GetStringFromByte(pData[startIndex + 1]) + "月" //月
                        + GetStringFromByte(pData[startIndex + 0]) + "日" //日                        
                        ;
                    break;

                case "GS21": /*YYMM*/
                    if (ByteCount != 2)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    strVal =
                        GetStringFromByte(pData[startIndex + 1]) + "年" //年
                        + GetStringFromByte(pData[startIndex + 0]) + "月" //月 
                        ;
                    break;
                // One byte: the text from GetStringFromByte is handed to GetRealValueStr with 1,
                // instead of a CalcBCDData result.
                case "GS22":
                    if (ByteCount != 1)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    strVal = 
                        GetRealValueStr(GetStringFromByte(pData[startIndex + 0]), 1);
                    break;
                case "GS23":
                    if (ByteCount != 3)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 4);
                    break;

                case "GS24":/*DDhh*/
                    if (ByteCount != 2)
                        return strErrorOut;
                    if (!checkBCDBytes(pData, startIndex, ByteCount, false))
                        return strErrorBCD;
                    strVal =
                        GetStringFromByte(pData[startIndex + 1]) + "日" //日
                        + GetStringFromByte(pData[startIndex + 0]) + "时" //时
                        ;
                    break;
                case "GS25":
                    if (ByteCount != 3)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, true))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 3);
                    break;
                case "GS26":
                    if (ByteCount != 2)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 3);
                    break;
                case "GS27":
                    if (ByteCount != 4)
                        return strErrorOut;
                    lVal = 0;
                    if (!CalcBCDData(out lVal, pData, startIndex, ByteCount, true, false))
                        return strErrorBCD;

                    strVal = GetRealValueStr(lVal.ToString(), 0);
                    break;
                // Five bytes: the low nibble of byte 4 plus byte 3 form the degrees, byte 2 the
                // minutes, and bytes 1 and 0 the seconds with a point between them. Bit 7 of byte
                // 4 selects 西经/南纬 when set and 东经/北纬 when clear. Longitude wording is used only
                // when strSubItemName contains 经度; any other name gets latitude wording. No BCD
                // check is made.
                case "GS28":
                    if (ByteCount != 5)
                    {
                        strVal = strErrorOut;
                        break;
                    }
                    if (strSubItemName.IndexOf("经度") >= 0)
                    {
                        if ((pData[startIndex + 4] & 0x80) == 0x80)
                        {
                            strVal =
                                "西经" + GetStringFromByte((Byte)(pData[startIndex + 4] & 0x0f))
                                + GetStringFromByte(pData[startIndex + 3]) + "度"
                                + GetStringFromByte(pData[startIndex + 2]) + "分"
                                + GetStringFromByte(pData[startIndex + 1]) + "."
                                + GetStringFromByte(pData[startIndex + 0]) + "秒";
                        }
                        else
                        {
                            strVal =
                                "东经" + GetStringFromByte((Byte)(pData[startIndex + 4] & 0x0f))
                                + GetStringFromByte(pData[startIndex + 3]) + "度"
                                + GetStringFromByte(pData[startIndex + 2]) + "分"
                                + GetStringFromByte(pData[startIndex + 1]) + "."
                                + GetStringFromByte(pData[startIndex + 0]) + "秒";
                        }
                    }
                    else
                    {
                        if ((pData[startIndex + 4] & 0x80) == 0x80)
                        {
                            strVal =
                                "南纬" + GetStringFromByte((Byte)(pData[startIndex + 4] & 0x0f))
                                + GetStringFromByte(pData[startIndex + 3]) + "度"
                                + GetStringFromByte(pData[startIndex + 2]) + "分"
                                + GetStringFromByte(pData[startIndex + 1]) + "."
                                + GetStringFromByte(pData[startIndex + 0]) + "秒";
                        }
                        else
                        {
                            strVal =
                                "北纬" + GetStringFromByte((Byte)(pData[startIndex + 4] & 0x0f))
                                + GetStringFromByte(pData[startIndex + 3]) + "度"
                                + GetStringFromByte(pData[startIndex + 2]) + "分"
                                + GetStringFromByte(pData[startIndex + 1]) + "."
                                + GetStringFromByte(pData[startIndex + 0]) + "秒";
                        }
                    }
                    break;
                // Unknown format codes leave strVal empty, so an empty string is returned.
                default:
                    break;

            }
            return strVal;
        }
        
        /// <summary>
        /// Parses event records from iIndex toward the end of pData and returns them as one text
        /// block. On return iIndex points past the last byte consumed, or is -1 when the database
        /// gave no rules for an event code. On that failure only the message is returned, and text
        /// built for earlier records is discarded.
        /// </summary>
        private static string ExplainERCData(Byte[] pData, ref int iIndex)
        {
            String strVal = "";
           
            int i = 0;
            int j = 0;
            // Exactly two bytes left at iIndex means the data area holds no records. With fewer
            // than two left the else branch runs but the loop body never executes, so only the
            // heading comes back.
            if (iIndex + 2 == pData.Length) /*数据域无事件记录*/
            {
                return "无事件记录";
            }
            else
            {
                strVal += "本次事件记录解析如下：\r\n";
                while ((iIndex + 2) < pData.Length)
                {
                    
                    // A record is started only while at least five bytes remain from iIndex; with
                    // four or fewer left the loop stops and returns the heading plus the records
                    // already parsed.
                    if (!((iIndex+4) < pData.Length))
                    {
                        break;
                    }
                    // The first byte of each record is the event code; it selects the parsing
                    // rules and is also passed to ExplainData as iFn.
                    i = (Int32)pData[iIndex];
                    iIndex++;
                    // Rows are ordered by SubItemID, and that order is the byte order in which the
                    // record's fields are consumed.
                    String strSql =
                        "select a.ERCName,b.* "
                        +"from ERCInfo a,ERCDetail b  "
                        +"where a.ERCInfoClass = b.ERCInfoClass"
                        +" and "
                        + "a.ERCINfoClass = " + i.ToString() + " order by SubItemID";
                    DataTable dt = CommBaseFunc.GlbDBAccess.m_acs.getTable(strSql);
                    // A missing table and an event code with no rule rows both set iIndex to -1 so
                    // the caller can tell that parsing stopped.
                    if (dt == null)
                    {
                        iIndex = -1;
                        return "数据库事件记录相关表不存在！";
                    }
                    if (dt.Rows.Count == 0)
                    {
                        iIndex = -1;
                        return "相应的事件记录解析规则未制定，无法解析！";
                    }
                    // The join puts ERCName on every row, so the first row supplies the event name
                    // for the section heading.
                    strVal += "=========== ERC" + i.ToString() + " 事件：" + dt.Rows[0]["ERCName"].ToString().Trim() + "============ \r\n";
                    String SubItemName;
                    String DataFormat;
                    int ByteCount;
                    for (j = 0; j < dt.Rows.Count; j++)
                    {
                        SubItemName = dt.Rows[j]["SubItemName"].ToString().Trim();
                        DataFormat = dt.Rows[j]["DataFormat"].ToString().Trim();
                        // ByteCount is stored as text; int.Parse throws if it is not a whole
                        // number.
                        ByteCount = int.Parse(dt.Rows[j]["ByteCount"].ToString().Trim());
                        string strFormat = "";
                        // BS values start on a new line after the item name, but this prefix is
                        // used only on the generic path below.
                        if (DataFormat.Substring(0, 2) == "BS")
                        {
                            strFormat = "\r\n";
                        }
                        if (i == 3 && SubItemName.IndexOf("数据单元标识") >= 0) //断相
                        {
                            // ERC3: the number of repeated identifiers comes from the byte seven
                            // positions before the current field, as (value - 6) / 4 with integer
                            // division. A byte of 14 gives 2 repeats; a byte below 10 gives none.
                            int iDataUnite = (pData[iIndex - 7] - 6) / 4;
                            for (int k = 1; k <= iDataUnite; k++)
                            {
                                strVal += SubItemName + k.ToString() + ": "
                                    + ExplainData(
                                    pData, "0E", i, 
                                    SubItemName, DataFormat, iIndex, ByteCount)
                                    + "  \r\n\r\n";
                                // Each repeat moves iIndex on by the row's byte count, so the next
                                // row starts after all repeats.
                                iIndex += ByteCount;
                            }
                        }
                        /*总加组*/
                        else if (i == 22 && SubItemName.IndexOf("越限时对比总加组测量点有功") >= 0) //总加组越限
                        {
                            // ERC22: the repeat count is the byte just before the current field,
                            // the last byte of the previous row's field.
                            int iDataUnite = pData[iIndex - 1];
                            for (int k = 1; k <= iDataUnite; k++)
                            {
                                strVal += "越限时对比总加组第" + k.ToString() + "测量点有功总电能示值: "
                                    + ExplainData(
                                    pData, "0E", i, 
                                    SubItemName, DataFormat, iIndex, ByteCount)
                                    + "  \r\n\r\n";
                                iIndex += ByteCount;
                            }
                        }
                        else if (i == 22 && SubItemName.IndexOf("越限时参照总加组测量点有功") >= 0) //参照总加组越限
                        {
                            // The reference group uses the same scheme, taking its count from the
                            // byte just before its first value.
                            int iDataUnite = pData[iIndex - 1];
                            for (int k = 1; k <= iDataUnite; k++)
                            {
                                strVal += "越限时参照总加组第" + k.ToString() + "测量点有功总电能示值: "
                                    + ExplainData(
                                    pData, "0E", i, 
                                    SubItemName, DataFormat, iIndex, ByteCount)
                                    + "  \r\n\r\n";
                                iIndex += ByteCount;
                            }
                        }

                        /*谐波超限*/
                        else if (i == 15 && SubItemName.IndexOf("谐波电压含有率") >= 0) 
                        {
                            String strDescript = "";
                            String strSubItemName = "";
                            // ERC15: bit 7 of the byte four positions back chooses how all 19
                            // values are read: clear gives GS05 voltage ratios, set gives GS06
                            // current values. The override lasts only for this row, since
                            // DataFormat is reloaded from the next row.
                            if ((pData[iIndex-4] & 0x80) == 0)
                            {
                                DataFormat = "GS05";
                                strDescript = "电压含有率(%)"; 
                            }
                            else
                            {
                                DataFormat = "GS06";
                                strDescript = "电流有效值(A)";
                            }
                            // Value 1 is labelled total distortion and values 2 to 19 are labelled
                            // harmonics of that order; each one uses the row's ByteCount.
                            for (int k = 1; k <= 19; k++)
                            {
                                strSubItemName = "";
                                if (k == 1)
                                {
                                    strSubItemName = "越限时总畸变"+strDescript;
                                }
                                else
                                {
                                    strSubItemName = "越限时该相" + k.ToString() + "次谐波" + strDescript;
                                }
                                strVal += strSubItemName + ": "
                                    + ExplainData(
                                    pData, "0E", i, 
                                    SubItemName, DataFormat, iIndex, ByteCount)
                                    + "  \r\n\r\n";
                                iIndex += ByteCount;
                            }
                        }
                        
                        
                        else if (i == 35 && SubItemName.IndexOf("未知电表通信地址") >= 0) //发现未知电表事件
                        {
                            // ERC35: each counted meter takes an address field in the row's
                            // format, then one byte of phase and signal quality and one byte of
                            // protocol, both decoded as BS.
                            int iDataUnite = pData[iIndex - 1];
                            for (int k = 1; k <= iDataUnite; k++)
                            {
                                strVal += string.Format("第{0}块未知电表通信地址：{1} \r\n\r\n",
                                    k.ToString(), ExplainData(
                                    pData, "0E", i, 
                                    SubItemName, DataFormat, iIndex, ByteCount));
                                iIndex += ByteCount;
                                strVal += string.Format("第{0}块未知电表所在相别及发现者接收到的信号品质：{1} \r\n\r\n",
                                    k.ToString(), ExplainData(
                                    pData, "0E", i, 
                                    "未知电表所在相别及发现者接收到的信号品质", "BS", iIndex, 1));
                                iIndex ++;
                                strVal += string.Format("第{0}块未知电表通信协议：{1} \r\n\r\n",
                                    k.ToString(), ExplainData(
                                    pData, "0E", i, 
                                    "未知电表通信协议", "BS", iIndex, 1));
                                iIndex ++;

                                
                            }
                            // This break leaves the row loop, so no ERCDetail rows after the
                            // address row are used for ERC35, and the while loop moves on to the
                            // next record.
                            break;
                        }
                        else
                        {
                            // Generic path: the field is decoded with the row's format and length,
                            // and iIndex moves past it even when ExplainData returned an error
                            // string.
                            strVal += SubItemName + ": " + strFormat
                                + ExplainData(
                                    pData, "0E", i, 
                                    SubItemName, DataFormat, iIndex, ByteCount)
                                    + "  \r\n\r\n";
                            iIndex += ByteCount;
                        }
                    }
                    // A separator closes this record; the while loop then reads the next event
                    // code at the updated iIndex.
                    strVal += "=================================================== \r\n";
                }
                
                return strVal;
            }
        }
    }
}
