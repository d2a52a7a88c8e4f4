/*
 * Turns stored settings into the data bytes of outgoing frames. MakeFrame_SetPara receives a
 * command-type string ("1", "2", "3" or "15") and an Fn number and hands off to one builder for
 * that pair. Each builder fetches its fields with GlbDBAccess.m_acs.GetParaSetData under the same
 * type and Fn strings, often swaps an empty result for a default, and writes into the caller's
 * Frame starting at startIndex. A builder returns iFrameLength - startIndex, how far its write
 * position moved, so the caller can place the next part of the frame right after it. Numeric
 * fields are encoded by MakeUpData in a named format and addresses by SetIPValue and
 * SetIPPortValue; Frame is never resized here, so the caller must supply a buffer large enough for
 * the longest layout it requests.
 */
using System;
using System.Text;
using CommBaseFunc;
using System.Data;

namespace DataFrameParse
{
    /// <summary>
    /// All members are static and the class declares no fields, so each call depends only on its
    /// arguments and on what GetParaSetData returns at that moment; the only state shared between
    /// calls is the storage behind GlbDBAccess.m_acs and the Frame arrays callers pass in.
    /// </summary>
    public class MakeFrameFunc
    {
        #region 把日期枚举类型转换成int型，星期一至星期日对应1至7
        /// <summary>
        /// Sunday maps to 7 instead of its enum value 0, and Monday through Saturday keep 1 through
        /// 6. Any DayOfWeek outside the seven named members, such as an integer cast above 6, fails
        /// every test and yields -1, so a result of -1 marks an input that is not one of the seven
        /// days.
        /// </summary>
        private static int GetWeekIndex(DayOfWeek dayOfWeek)
        {
            if (dayOfWeek == DayOfWeek.Sunday)
            {
                return 7;
            }
            else if (dayOfWeek == DayOfWeek.Monday)
            {
                return 1;
            }
            else if (dayOfWeek == DayOfWeek.Tuesday)
            {
                return 2;
            }
            else if (dayOfWeek == DayOfWeek.Wednesday)
            {
                return 3;
            }
            else if (dayOfWeek == DayOfWeek.Thursday)
            {
                return 4;
            }
            else if (dayOfWeek == DayOfWeek.Friday)
            {
                return 5;
            }
            else if (dayOfWeek == DayOfWeek.Saturday)
            {
                return 6;
            }
            else return -1;
        }
        #endregion

        #region 设置参数

        #region 参数设置
        /// <summary>
        /// Builds a six-byte block from eight fields stored under Fn 1: one byte each for RTS and
        /// Delay, two bytes shared by the time-out and the retry count, one byte holding three CON
        /// flags, and one HeartTime byte. Every field falls back to a default when its stored value
        /// is empty, so the block is always complete; a non-numeric stored value makes int.Parse or
        /// double.Parse throw instead.
        /// </summary>
        private static int MakeFrame_F1(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "RTS");
            if(strTemp=="")
                strTemp = "5";
            string strBZ_20 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "Delay");
            if (strBZ_20 == "")
                strBZ_20 = "0";
            string strBZ_21 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "TimeOut");
            if (strBZ_21 == "")
                strBZ_21 = "20";
            string strBZ_22 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "RetryTimes");
            if (strBZ_22 == "")
                strBZ_22 = "3";
            string strBZ_23 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "CON1");
            if (strBZ_23 == "")
                strBZ_23 = "0";
            string strBZ_24 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "CON2");
            if (strBZ_24 == "")
                strBZ_24 = "0";
            string strBZ_25 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "CON3");
            if (strBZ_25 == "")
                strBZ_25 = "0";
            string strBZ_26 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "1", "HeartTime");
            if (strBZ_26 == "")
                strBZ_26 = "5";

            // BIN with one byte keeps only the value modulo 256, so a stored RTS of 300 would go
            // out as 44; the same holds for Delay and HeartTime below.
            MakeUpData(ref Frame, iFrameLength++, strTemp, "BIN", 1); 
             
            MakeUpData(ref Frame, iFrameLength++, strBZ_20, "BIN", 1); 
             
            // The time-out is spread over twelve bits: its low eight bits fill this byte and the
            // bits above them go into the low nibble of the next byte.
            Frame[iFrameLength++] = (byte)(int.Parse(strBZ_21) % 256);
            // The retry count is multiplied by 16 so it sits in the high nibble of the byte that
            // carries time-out bits 8 to 11. With the defaults TimeOut 20 and RetryTimes 3 the
            // previous byte is 20 and this one is 0 + 48 = 0x30. A TimeOut of 4096 or more, or a
            // RetryTimes of 16 or more, no longer fits its nibble.
            Frame[iFrameLength++] = (byte)(int.Parse(strBZ_21) / 256 + int.Parse(strBZ_22) * 16); 
             
            // CON1, CON2 and CON3 are weighted 1, 2 and 4, so when each is 0 or 1 they occupy bits
            // 0, 1 and 2; CON1 = 1 and CON3 = 1 give 5.
            Frame[iFrameLength++] =(byte)( int.Parse(strBZ_23) + int.Parse(strBZ_24) * 2 + int.Parse(strBZ_25) * 4);
            MakeUpData(ref Frame, iFrameLength++, strBZ_26, "BIN", 1);
        
            // Six bytes were written, so this is always 6 whatever startIndex was.
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// ConfigInfo is consumed two characters per byte, and every 54 characters form one 27-byte
        /// record. The record count goes first as two bytes, low byte first, then the records;
        /// characters left over short of a full record are dropped. Example: 120 characters give 2
        /// records, the count bytes 2 and 0, and 54 data bytes, 56 bytes in all.
        /// </summary>
        private static int MakeFrame_F10(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTemp = "";
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "10", "ConfigInfo");

            int i = strTemp.Trim().Length / 54;           
            
            Frame[iFrameLength++] = (byte)(i % 256);
            Frame[iFrameLength++] = (byte)(i / 256);
          
            for (int k = 0; k < i * 27; k++)
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * k, 2));           
      
            return iFrameLength - startIndex;
        }       
        /// <summary>
        /// Each 10 characters of ConfigInfo form one 5-byte record, preceded by a single count
        /// byte; 30 characters give 3 records and 1 + 15 = 16 bytes. A count above 255 would wrap
        /// in the byte cast.
        /// </summary>
        private static int MakeFrame_F11(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTemp = "";
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "11", "ConfigInfo");

            int i = strTemp.Trim().Length / 10;

            Frame[iFrameLength++] = (byte)i;
            for (int k = 0; k < i * 5; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * k, 2)); 
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Two flag bytes, SwitchInMark then PropertyMark, each handed to GetByteFromstrHex as a
        /// stored two-character string; an empty field is replaced by "FF", so the block is always
        /// 2 bytes.
        /// </summary>
        private static int MakeFrame_F12(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "12", "SwitchInMark");
            if (strTemp_0 == "")
                strTemp_0 = "FF";

            string strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "12", "PropertyMark");
            if (strTemp_1 == "")
                strTemp_1 = "FF";

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_1);

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Each 6 characters of ConfigInfo form one 3-byte record after a single count byte; 18
        /// characters give 3 records and 1 + 9 = 10 bytes.
        /// </summary>
        private static int MakeFrame_F13(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "13", "ConfigInfo");

            int i = strTemp.Trim().Length / 6;
            Frame[iFrameLength++] = (byte)i;

            for (int k = 0; k < i * 3; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * k, 2)); ;
            }


            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Unlike F11 and F13, the count byte comes from the separate ConfigNum field and every
        /// full character pair of ConfigInfo follows, so the count and the data are not checked
        /// against each other. A ConfigNum above 255 wraps in the byte cast and a non-numeric one
        /// makes int.Parse throw.
        /// </summary>
        private static int MakeFrame_F14(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "14", "ConfigNum");
            if (strTemp == "")
                strTemp = "0";
            Frame[iFrameLength++] = (byte)(int.Parse(strTemp));
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "14", "ConfigInfo");

            for (int i = 0; i < strTemp.Trim().Length / 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * i, 2)); 
            }     
              
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Each 18 characters of ConfigInfo form one 9-byte record after a single count byte; 36
        /// characters give 2 records and 19 bytes.
        /// </summary>
        private static int MakeFrame_F15(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "15", "ConfigInfo");

            int i = strTemp.Trim().Length / 18;

            Frame[iFrameLength++] = (byte)i;
            for (int k = 0; k < i *9 ; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * k, 2)); 
            }    
             
             
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Two fixed 32-byte text fields, user name then password. MakeUpData writes each character
        /// as one byte and zero-fills the rest, so each stored value must be at most 32 characters,
        /// and the block is always 64 bytes.
        /// </summary>
        private static int MakeFrame_F16(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";
            string strTemp_1 = "";

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "16", "VWebUserName");

            strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "16", "VWebUserPwd");

            MakeUpData(ref Frame, iFrameLength, strTemp_0 , "ASCII", 32); 
            iFrameLength = iFrameLength + 32; 

            MakeUpData(ref Frame, iFrameLength, strTemp_1, "ASCII", 32); 
            iFrameLength = iFrameLength + 32; 
           

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One two-byte GS02 value; the empty default "0" skips the scaling loop in MakeUpData and
        /// goes out as the low byte from GetBCDFromByte(0) and a high byte of 0xE0, the untouched
        /// exponent 7 times 0x20.
        /// </summary>
        private static int MakeFrame_F17(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";


            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "17", "SecurityValue");
            if (strTemp == "")
                strTemp = "0";

            MakeUpData(ref Frame, iFrameLength, strTemp, "GS02", 2); 
            iFrameLength += 2; 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// PeriodMark is padded by PadStr to 24 characters with "0" and then read as exactly 12
        /// pairs, so the block is always 12 bytes.
        /// </summary>
        private static int MakeFrame_F18(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "18", "PeriodMark");

            strTemp_0 = BaseFunction.PadStr(strTemp_0, 24, "0");
            for (int i = 0; i < 12; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0.Substring(2 * i, 2)); 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One GS04 byte: the magnitude goes through GetBCDFromByte and 0x80 is added for a
        /// negative value. GS04 uses int.Parse, so a fractional FloatRatio such as "1.5" throws.
        /// </summary>
        private static int MakeFrame_F19(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "19", "FloatRatio");
            if (strTemp_0 == "")
                strTemp_0 = "0";
            
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "GS04", 1); 
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One TransmitMark byte followed by TransmitAddr read 4 characters, that is 2 bytes, per
        /// address. No count precedes the addresses, so the block is 1 + 2 × addresses bytes: 12
        /// characters give 3 addresses and 7 bytes.
        /// </summary>
        private static int MakeFrame_F2(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTemp = 
                BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "2", "TransmitMark"), 2, "0");

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp); 
            

            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "2", "TransmitAddr");
         
            int i= strTemp_0.Trim().Length / 4;
            for (int k = 0; k < i*2; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0.Substring(2 * k, 2)); 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same one-byte GS04 layout as F19, but read under Fn 20; the position is advanced after
        /// the call instead of inside it.
        /// </summary>
        private static int MakeFrame_F20(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "20", "FloatRatio");
            if (strTemp_0 == "")
                strTemp_0 ="0";

            MakeUpData(ref Frame, iFrameLength, strTemp_0, "GS04", 1); 
            iFrameLength += 1; 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// PeriodMark padded to 96 characters yields exactly 48 bytes, followed by TariffCount as
        /// one BIN byte with a default of 4, so the block is always 49 bytes.
        /// </summary>
        private static int MakeFrame_F21(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";
            string strTemp_0 = "";

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "21", "PeriodMark");

            strTemp = BaseFunction.PadStr(strTemp, 96, "0");
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "21", "TariffCount");

            if (strTemp_0 == "")
                strTemp_0 = "4";

            for (int i = 0; i < 48; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * i, 2));
            }
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "BIN", 1); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// A tariff count byte, then that many four-byte GS03 values read from Tariff1, Tariff2 and
        /// so on. The same count drives the loop, so 4 tariffs give 1 + 16 = 17 bytes. An empty
        /// tariff becomes "1"; GS03 uses int.Parse, so tariffs must be whole numbers.
        /// </summary>
        private static int MakeFrame_F22(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "22", "TariffCount");
            if (strTemp_0 == "")
                strTemp_0 = "4";
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "BIN", 1); 
             
            for (int i = 1; i <= int.Parse(strTemp_0); i++)
            {
                string strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "22", "Tariff" + i.ToString());
                if (strTemp_1 == "")
                    strTemp_1 = "1";

                MakeUpData(ref Frame, iFrameLength, strTemp_1, "GS03", 4); 
                iFrameLength = iFrameLength + 4; 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// AlarmMark is padded by PadStr with "F" to 6 characters and read as exactly three pairs,
        /// so the block is always 3 bytes.
        /// </summary>
        private static int MakeFrame_F23(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "23", "AlarmMark");

            strTemp_0 = BaseFunction.PadStr(strTemp_0, 6, "F");
            for (int i = 0; i < 3; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0.Substring(2 * i, 2)); 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte for the interval, 5 when nothing is stored.
        /// </summary>
        private static int MakeFrame_F24(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "24", "Interval");
            if(strTemp_0=="")
                strTemp_0 = "5";
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "BIN", 1); 
           
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// An 11-byte block: VoltMult and CurrentMult as two-byte BIN, FixedVolt as two-byte GS07,
        /// MaxCurrent as one GS22 byte, MaxValue as three GS23 bytes, and ConnectType last as one
        /// raw byte. ConnectType is fetched fifth but written last, so the write statements, not
        /// the reads, define the layout.
        /// </summary>
        private static int MakeFrame_F25(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";
            string strTemp_1 = "";

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "25", "VoltMult");
            if (strTemp_0 == "")
                strTemp_0 = "1";
            strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "25", "CurrentMult");
            if (strTemp_1 == "")
                strTemp_1 = "1";
            string strTemp_2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "25", "FixedVolt");
            if (strTemp_2 == "")
                strTemp_2 = "220";
            string strTemp_3 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "25", "MaxCurrent");
            if (strTemp_3 == "")
                strTemp_3 = "6";
            string strTemp_4 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "25", "ConnectType");
            if (strTemp_4 == "")
                strTemp_4 = "20";
            string strTemp_5 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "25", "MaxValue");
            if (strTemp_5 == "")
                strTemp_5 = "10000";

            // Two-byte BIN is little-endian: the default 1 goes out as 1 then 0, and 300 would go
            // out as 44 then 1.
            MakeUpData(ref Frame, iFrameLength, strTemp_0, "BIN", 2);
            iFrameLength = iFrameLength + 2;
          
            MakeUpData(ref Frame, iFrameLength, strTemp_1, "BIN", 2); 
            iFrameLength = iFrameLength + 2; 

            // GS07 scales by 10, so the default 220 becomes 2200; the pair at offset 2 of the
            // four-character form is written before the pair at offset 0.
            MakeUpData(ref Frame, iFrameLength, strTemp_2, "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            // GS22 scales by 10 and writes a single byte, so the default MaxCurrent of 6 is
            // encoded from 60.
            MakeUpData(ref Frame, iFrameLength++, strTemp_3 , "GS22", 1); 
            
            MakeUpData(ref Frame, iFrameLength, strTemp_5, "GS23", 3); 
            iFrameLength =iFrameLength + 3; 

            // ConnectType goes to GetByteFromstrHex as stored, so its default "20" is taken as a
            // two-character byte string rather than parsed as decimal like the fields above.
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_4);
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Reads 31 limit fields, each with its own default, and writes them as one 57-byte block.
        /// VoltTop, VoltBottom and VoltOffPhase are single GS07 values; from VoltTTop on, each
        /// threshold is followed by a one-byte BIN duration and a two-byte GS05 value. The
        /// threshold format changes by group: GS07 for voltages, three-byte GS25 for currents,
        /// three-byte GS23 for power and GS05 for the two OutB values. A final BIN byte carries
        /// TimeOffVolt, and the numbering strTemp_0 to strTemp_30 matches the write order.
        /// </summary>
        private static int MakeFrame_F26(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_0 = "";
            string strTemp_1 = "";
            string strTemp_2 = "";
            string strTemp_3 = "";
            string strTemp_4 = "";
            string strTemp_5 = "";
            string strTemp_6 = "";
            string strTemp_7 = "";
            string strTemp_8 = "";
            string strTemp_9 = "";
            string strTemp_10 = "";
            string strTemp_11 = "";
            string strTemp_12 = "";
            string strTemp_13 = "";
            string strTemp_14 = "";
            string strTemp_15 = "";
            string strTemp_16 = "";
            string strTemp_17 = "";
            string strTemp_18 = "";
            string strTemp_19 = "";
            string strTemp_20 = "";
           
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltTop");
            if (strTemp_0 == "")
                strTemp_0 = "242";
            strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltBottom");
            if (strTemp_1 == "")
                strTemp_1 = "198";
            strTemp_2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltOffPhase");
            if (strTemp_2 == "")
                strTemp_2 = "154";
            strTemp_3 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltTTop");
            if (strTemp_3 == "")
                strTemp_3 = "264";
            strTemp_4 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltTTopTm");
            if (strTemp_4 == "")
                strTemp_4 = "5";
            strTemp_5 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltTTopF");
            if (strTemp_5 == "")
                strTemp_5 = "5";
            strTemp_6 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltBBottom");
            if (strTemp_6 == "")
                strTemp_6 = "176";
            strTemp_7 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltBBottomTm");
            if (strTemp_7 == "")
                strTemp_7 = "5";
            strTemp_8 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltBBottomF");
            if (strTemp_8 == "")
                strTemp_8 = "5";
            strTemp_9 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentTTop");
            if (strTemp_9 == "")
                strTemp_9 = "6";
            strTemp_10 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentTTopTm");
            if (strTemp_10 == "")
                strTemp_10 = "5";
            strTemp_11 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentTTopF");
            if (strTemp_11 == "")
                strTemp_11 = "5";
            strTemp_12 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentTop");
            if (strTemp_12 == "")
                strTemp_12 = "5";
            strTemp_13 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentTopTm");
            if (strTemp_13 == "")
                strTemp_13 = "5";
            strTemp_14 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentTopF");
            if (strTemp_14 == "")
                strTemp_14 = "5";
            strTemp_15 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "ZeroCurrentTop");
            if (strTemp_15 == "")
                strTemp_15 = "5";
            strTemp_16 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "ZeroCurrentTopTm");
            if (strTemp_16 == "")
                strTemp_16 = "5";
            strTemp_17 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "ZeroCurrentTopF");
            if (strTemp_17 == "")
                strTemp_17 = "5";
            strTemp_18 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "PowerTTop");
            if (strTemp_18 == "")
                strTemp_18 = "6";
            strTemp_19 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "PowerTTopTm");
            if (strTemp_19 == "")
                strTemp_19 = "5";
            strTemp_20 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "PowerTTopF");
            if (strTemp_20 == "")
                strTemp_20 = "5";
            string strTemp_21 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "PowerTop");
            if (strTemp_21 == "")
                strTemp_21 = "5";
            string strTemp_22 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "PowerTopTm");
            if (strTemp_22 == "")
                strTemp_22 = "5";
            string strTemp_23 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "PowerTopF");
            if (strTemp_23 == "")
                strTemp_23 = "5";
            string strTemp_24 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltOutB");
            if (strTemp_24 == "")
                strTemp_24 = "50";
            string strTemp_25 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltOutBTm");
            if (strTemp_25 == "")
                strTemp_25 = "5";
            string strTemp_26 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "VoltOutBF");
            if (strTemp_26 == "")
                strTemp_26 = "5";
            string strTemp_27 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentOutB");
            if (strTemp_27 == "")
                strTemp_27 = "50";
            string strTemp_28 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentOutBTm");
            if (strTemp_28 == "")
                strTemp_28 = "5";
            string strTemp_29 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "CurrentOutBF");
            if (strTemp_29 == "")
                strTemp_29 = "5";
            string strTemp_30 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "26", "TimeOffVolt");
            if (strTemp_30 == "")
                strTemp_30 = "5";
            
            // The first four fields are GS07 voltages; the default 242 is scaled to 2420 before
            // being written as two pairs, low pair first.
            MakeUpData(ref Frame, iFrameLength, strTemp_0 , "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_1, "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_2, "GS07", 2); 
            iFrameLength = iFrameLength + 2;

            MakeUpData(ref Frame, iFrameLength, strTemp_3 , "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            // Durations are single BIN bytes, so each one wraps modulo 256.
            MakeUpData(ref Frame, iFrameLength, strTemp_4, "BIN", 1); 
            iFrameLength =iFrameLength + 1; 

            // GS05 scales by 10 and writes two base-100 groups with the sign in bit 7 of the
            // second; the default 5 becomes 50, written as groups 50 and 0.
            MakeUpData(ref Frame, iFrameLength, strTemp_5, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 
            
            MakeUpData(ref Frame, iFrameLength, strTemp_6 , "GS07", 2); 
            iFrameLength =iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_7, "BIN", 1); 
            iFrameLength = iFrameLength + 1; 
           
            MakeUpData(ref Frame, iFrameLength, strTemp_8, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 
           
            // GS25 scales by 1000 into three base-100 groups, low first: the default 6 becomes
            // 6000, written as groups 0, 60 and 0, with 128 added to the last group for a negative
            // value.
            MakeUpData(ref Frame, iFrameLength, strTemp_9 , "GS25", 3); 
            iFrameLength = iFrameLength + 3; 

            MakeUpData(ref Frame, iFrameLength, strTemp_10, "BIN", 1); 
            iFrameLength = iFrameLength +1; 

            MakeUpData(ref Frame, iFrameLength, strTemp_11, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 
          
            MakeUpData(ref Frame, iFrameLength, strTemp_12 , "GS25", 3); 
            iFrameLength =iFrameLength + 3; 

            MakeUpData(ref Frame, iFrameLength, strTemp_13, "BIN", 1); 
            iFrameLength =iFrameLength + 1; 

            MakeUpData(ref Frame, iFrameLength, strTemp_14, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 
          
            MakeUpData(ref Frame, iFrameLength, strTemp_15, "GS25", 3); 
            iFrameLength = iFrameLength + 3; 

            MakeUpData(ref Frame, iFrameLength, strTemp_16, "BIN", 1); 
            iFrameLength = iFrameLength + 1; 

            MakeUpData(ref Frame, iFrameLength, strTemp_17, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            // GS23 scales by 10000 into three groups with no sign: 6 becomes 60000, written as
            // groups 0, 0 and 6.
            MakeUpData(ref Frame, iFrameLength, strTemp_18, "GS23", 3); 
            iFrameLength = iFrameLength + 3; 

            MakeUpData(ref Frame, iFrameLength, strTemp_19, "BIN", 1); 
            iFrameLength = iFrameLength + 1; 

            MakeUpData(ref Frame, iFrameLength, strTemp_20, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_21, "GS23", 3); 
            iFrameLength = iFrameLength + 3; 

            MakeUpData(ref Frame, iFrameLength, strTemp_22, "BIN", 1); 
            iFrameLength = iFrameLength + 1; 

            MakeUpData(ref Frame, iFrameLength, strTemp_23, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            // The two OutB values use the two-byte GS05 form instead of a three-byte threshold; 50
            // is encoded from 500, groups 0 and 5.
            MakeUpData(ref Frame, iFrameLength, strTemp_24, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_25, "BIN", 1); 
            iFrameLength = iFrameLength + 1; 

            MakeUpData(ref Frame, iFrameLength, strTemp_26, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_27, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_28, "BIN", 1); 
            iFrameLength = iFrameLength + 1; 

            MakeUpData(ref Frame, iFrameLength, strTemp_29, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            // The last byte brings the total to 57: 4 GS07 (8) + 10 BIN (10) + 13 GS05 (26) + 3
            // GS25 (9) + 2 GS23 (6) - plus one for the leading GS07 group counted in the 13? No: 4
            // × 2 + 10 × 1 + 12 × 2 + 3 × 3 + 2 × 3 = 57.
            MakeUpData(ref Frame, iFrameLength++, strTemp_30 , "BIN", 1); 
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Twelve two-byte GS26 values, 24 bytes, in the order RA, XA, GA, BA, then the same four
        /// for B and for C. GS26 keeps only the magnitude, v = |x| × 1000, as two base-100 groups,
        /// so 0.25 becomes 250 and goes out as groups 50 and 2; only inputs below 10 keep all their
        /// digits.
        /// </summary>
        private static int MakeFrame_F27(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp="";
            int iFrameLength = startIndex;
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "RA");
            if (strTemp == "")
                strTemp = "0.0";

            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2; 

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "XA");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2; 

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "GA");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "BA");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "RB");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "XB");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "GB");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2);
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "BB");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "RC");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2);
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "XC");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "GC");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "27", "BC");
            if (strTemp == "")
                strTemp = "0.0";
            MakeUpData(ref Frame, iFrameLength, strTemp, "GS26", 2); 
            iFrameLength = iFrameLength + 2;

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Two GS05 limits, 4 bytes; the default 50 becomes 500, written as groups 0 and 5, and 80
        /// becomes 800, groups 0 and 8.
        /// </summary>
        private static int MakeFrame_F28(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strLimit1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "28", "LimitValue1");
            if (strLimit1 == "")
            {
                strLimit1 = "50";
            }
            string strLimit2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "28", "LimitValue2");
            if (strLimit2 == "")
            {
                strLimit2 = "80";
            }

            MakeUpData(ref Frame, iFrameLength, strLimit1, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strLimit2, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 
           
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// A 12-byte text field; the default is twelve '0' characters, which MakeUpData writes as
        /// their character codes, not as zero bytes.
        /// </summary>
        private static int MakeFrame_F29(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strNo = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "29", "No");
            if (strNo == "")
                strNo = "000000000000";
           
            MakeUpData(ref Frame, iFrameLength, strNo, "ASCII", 12); 
            iFrameLength = iFrameLength + 12; 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte, 0 when nothing is stored.
        /// </summary>
        private static int MakeFrame_F30(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

           string strStopTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "30", "Stop");
            if (strStopTime == "")
                strStopTime = "0";
            MakeUpData(ref Frame, iFrameLength++, strStopTime, "BIN", 1); 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// The count byte comes from the length of Addrs, 12 characters per 6-byte address, not
        /// from the AddrCount field; 24 characters give a count of 2 and 1 + 12 = 13 bytes.
        /// </summary>
        private static int MakeFrame_F31(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strNum = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "31", "AddrCount"), 2, "0");

            string strAddr = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "31", "Addrs");

            int i = strAddr.Trim().Length / 12;

            Frame[iFrameLength++] = (byte)i;

            for (int k = 0; k < i * 6; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(2 * k, 2)); 
            }
         
            return iFrameLength - startIndex;
        }

        private static int MakeFrame_F3(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strIP1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "3", "IP1");
            if (strIP1 == "")
            {
                strIP1 = "0.0.0.0";
            }
            string strPort1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "3", "Port1");
            if (strPort1 == "")
            {
                strPort1 = "0";
            }
            string strIP2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "3", "IP2");
            if (strIP2 == "")
            {
                strIP2 = "0.0.0.0";
            }
            string strPort2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "3", "Port2");
            if (strPort1 == "")
            {
                strPort1 = "0";
            }
            string strAPN = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "3", "APN");
            

            // SetIPPortValue always writes 6 bytes and returns nothing, so the caller advances by
            // 6 itself; changing the helper's width means changing every such + 6.
            SetIPPortValue(ref Frame, iFrameLength, strIP1, strPort1); 
            iFrameLength = iFrameLength + 6; 

            SetIPPortValue(ref Frame, iFrameLength, strIP2, strPort2); 
            iFrameLength = iFrameLength + 6;
           
            // The APN is written as exactly 16 bytes, zero-filled when shorter, so it must not
            // exceed 16 characters.
            MakeUpData(ref Frame, iFrameLength,strAPN , "ASCII", 16); 
            iFrameLength=iFrameLength+16;

            return iFrameLength - startIndex;
        }
        
        /// <summary>
        /// One endpoint of 6 bytes followed by a 16-byte APN text: 22 bytes, with the same defaults
        /// as F3.
        /// </summary>
        private static int MakeFrame_F113(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strIP1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "113", "IP1");
            if (strIP1 == "")
            {
                strIP1 = "0.0.0.0";
            }
            string strPort1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "113", "Port1");
            if (strPort1 == "")
            {
                strPort1 = "0";
            }           
            string strAPN = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "113", "APN");
          
            SetIPPortValue(ref Frame, iFrameLength, strIP1, strPort1); 
            iFrameLength = iFrameLength + 6; 
         
            MakeUpData(ref Frame, iFrameLength, strAPN, "ASCII", 16); 
            iFrameLength = iFrameLength + 16; 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// HeartTime as two-byte BIN, low byte first: 300 would go out as 44 then 1.
        /// </summary>
        private static int MakeFrame_F114(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strHeartCircle = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "114", "HeartTime");
            if (strHeartCircle == "")
            {
                strHeartCircle = "0";
            }

            MakeUpData(ref Frame, iFrameLength, strHeartCircle, "BIN", 2); 
            iFrameLength = iFrameLength + 2; 

            return iFrameLength - startIndex;
        }

        private static int MakeFrame_F115(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strComm = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "115", "CommType");
            if (strComm == "")
            {
                strComm = "0";
            }
           
            MakeUpData(ref Frame, iFrameLength++, strComm, "BIN", 2); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte for AutoTag, 0 when nothing is stored.
        /// </summary>
        private static int MakeFrame_F116(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp_6 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "116", "AutoTag");
            if (strTemp_6 == "")
            {
                strTemp_6 = "0";
            }
           
            MakeUpData(ref Frame, iFrameLength++, strTemp_6, "BIN", 1); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same shape as F14 under Fn 33: a decimal count byte from ConfigNum, then every full
        /// character pair of ConfigInfo.
        /// </summary>
        private static int MakeFrame_F33(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strNum = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "33", "ConfigNum");
            if (strNum == "")
                strNum = "0";
            Frame[iFrameLength++] = (byte)(int.Parse(strNum));
            string strAddr = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "33", "ConfigInfo");

            for (int i = 0; i < strAddr.Trim().Length / 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(2 * i, 2));
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Each 12 characters of ParaInfo form one 6-byte entry after a single count byte; 36
        /// characters give 3 entries and 19 bytes.
        /// </summary>
        private static int MakeFrame_F34(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "34", "ParaInfo");

            int i = strTemp.Trim().Length / 12; 

            Frame[iFrameLength++] = (byte)i;
           
           for (int k = 0; k < i * 6; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * k, 2));
            }    
           
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// MAccountNum is padded to two characters and passed to GetByteFromstrHex, not parsed in
        /// decimal as ConfigNum is in F14; SeqNos then follows at 4 characters per 2-byte entry
        /// with no separate count of its own.
        /// </summary>
        private static int MakeFrame_F35(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strNum = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "35", "MAccountNum"), 2, "0");

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strNum); 
          
            string strAddr = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "35", "SeqNos");
          
            int i = strAddr.Trim().Length / 4 ;
            for (int k = 0; k < i*2; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(2 * k, 2)); 
              
            }
           
            return iFrameLength - startIndex;
        }

        private static int MakeFrame_F36(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strMonthMax = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "36", "MonthMax");
            if (strMonthMax == "")
                strMonthMax = "00000000";

            // This always reads 8 hex characters.
            for (int i = 0; i < 4; i++)
            {
                // A stored value shorter than 8 characters makes Substring throw; a longer one
                // contributes only its first 8 characters.
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strMonthMax.Substring(2 * i, 2)); 
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Seven single bytes, each taken straight from a stored two-character string with no
        /// default, then Addrs at 8 characters, that is 4 bytes, per entry; the block is 7 + 4 ×
        /// entries bytes.
        /// </summary>
        private static int MakeFrame_F37(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strIndex = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "CommPort");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex); 
           
            strIndex = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "CtrlByte");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex); 
            
            strIndex = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "TimeOutP");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex); 
            
            strIndex = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "TimeOutB");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex); 
          
            strIndex = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "RetryCount");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex); 
            
            strIndex = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "Period");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex); 
                       
            strIndex = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "Nums");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex); 
           
            string strWeek = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "37", "Addrs");
           
            int i = strWeek.Trim().Length / 8;
            for (int k = 0; k < i*4; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strWeek.Substring(2 * k, 2)); 
               
            }
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Two decimal bytes, BigAccount then ConfigNum, followed by every full character pair of
        /// ConfigInfo; strBigAccount is reused for the second field once the first byte is written.
        /// </summary>
        private static int MakeFrame_F38(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strBigAccount = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "38", "BigAccount");
            if (strBigAccount == "")
                strBigAccount = "0";
            Frame[iFrameLength++] = (byte)(int.Parse(strBigAccount));
            strBigAccount = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "38", "ConfigNum");
            if (strBigAccount == "")
                strBigAccount = "0";
            Frame[iFrameLength++] = (byte)(int.Parse(strBigAccount));
          
            string strAddr = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "38", "ConfigInfo");

            for (int i = 0; i < strAddr.Trim().Length / 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(2 * i, 2)); 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same layout as F38, read under Fn 39.
        /// </summary>
        private static int MakeFrame_F39(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strBigAccount = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "39", "BigAccount");
            if (strBigAccount == "")
                strBigAccount = "0";
            Frame[iFrameLength++] = (byte)(int.Parse(strBigAccount));
            strBigAccount = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "39", "ConfigNum");
            if (strBigAccount == "")
                strBigAccount = "0";
            Frame[iFrameLength++] = (byte)(int.Parse(strBigAccount));
            
            string strAddr = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "39", "ConfigInfo");

            for (int i = 0; i < strAddr.Trim().Length / 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(2 * i, 2)); 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Two phone numbers, each padded on the right with 'F' to 16 characters and split into 8
        /// pairs, 16 bytes in all. A 13-character number gains three 'F's, so its seventh pair is
        /// its last digit followed by 'F' and its eighth is "FF"; characters past the sixteenth are
        /// ignored.
        /// </summary>
        private static int MakeFrame_F4(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strMasterPhone = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "4", "MasterPhone");
            if (strMasterPhone == "")
                strMasterPhone = "8613900000000"; 

            string strSMSCenter = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "4", "SMSCenterPhone");
            if (strSMSCenter == "")
                strSMSCenter = "8613800571500"; 
           
            if (strMasterPhone.Length < 16)
                for (int j = strMasterPhone.Length; j < 16; j++)
                    strMasterPhone = strMasterPhone + 'F';
           
             for (int i = 0; i < 8; i++)
             {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strMasterPhone.Substring(i * 2, 2)); 
                
            }
            if (strSMSCenter.Length < 16)
                for (int j = strSMSCenter.Length; j < 16; j++)
                    strSMSCenter = strSMSCenter + 'F';
            for (int i = 0; i < 8; i++)
            {
             
                    Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strSMSCenter.Substring(i * 2, 2));

            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// The first byte is ProgramMark; bits 0x01, 0x02 and 0x04 each switch on one optional
        /// block made of a PeriodMark byte and every character pair of the matching PowerValue. A
        /// mark of "05" writes blocks 1 and 3 and skips block 2, so the length is 1 plus, per set
        /// bit, 1 + PowerValue length / 2. Bits above 0x04 go out in the mark byte but add no
        /// block.
        /// </summary>
        private static int MakeFrame_F41(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strMark = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "41", "ProgramMark");
            if (strMark == "")
                strMark = "00";
            int iMark = BaseFunction.GetByteFromstrHex(strMark);
            Frame[iFrameLength++] = (byte)(iMark);

            string strPeriodMark, strPara;
            if ((iMark & 0x01) > 0)
            {
                strPeriodMark = "";
                strPara = "";
                strPeriodMark = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "41", "PeriodMark1");
                if (strPeriodMark == "")
                    strPeriodMark = "00";
                strPara = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "41", "PowerValue1");
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPeriodMark); 
                
                // The loop uses the raw PowerValue length, so an empty value adds nothing after
                // the period byte and an odd trailing character is dropped.
                for (int i = 0; i < strPara.Length / 2; i++)
                {
                    Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPara.Substring(2 * i, 2)); 
                    
                }
            }

            if ((iMark & 0x02) > 0)
            {
                strPeriodMark = "";
                strPara = "";
                strPeriodMark = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "41", "PeriodMark2");
                if (strPeriodMark == "")
                    strPeriodMark = "00";
                strPara = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "41", "PowerValue2");
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPeriodMark); 
                
                for (int i = 0; i < strPara.Length / 2; i++)
                {
                    Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPara.Substring(2 * i, 2)); 
                    
                }
            }
            if ((iMark & 0x04) > 0)
            {
                strPeriodMark = "";
                strPara = "";
                strPeriodMark = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "41", "PeriodMark3");
                if (strPeriodMark == "")
                    strPeriodMark = "00";
                strPara = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "41", "PowerValue3");

                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPeriodMark); 
               
                for (int i = 0; i < strPara.Length / 2; i++)
                {
                    Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPara.Substring(2 * i, 2)); 
                }
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Six bytes: FixedValue as GS02 (2), StartTime as two raw pairs (2), ContinueTime as BIN
        /// (1) and the first pair of LimitWeekDay (1). StartTime must hold at least 4 characters
        /// and LimitWeekDay at least 2.
        /// </summary>
        private static int MakeFrame_F42(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strFixedValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "42", "FixedValue");
            if (strFixedValue == "")
                strFixedValue = "9990";
          
            string strStartTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "42", "StartTime");
            if (strStartTime == "")
                strStartTime = "3008"; 
         
            string strContinueTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "42", "ContinueTime");
            if (strContinueTime == "")
                strContinueTime = "16";
          
            string strWeek = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "42", "LimitWeekDay");
            if (strWeek == "")
                strWeek = "00"; 
            
            // GS02 of the default 9990: floor(9990 × 1000) = 9990000 loses trailing zeros over
            // four divisions to 999 with exponent 7 - 4 = 3, so the low byte comes from
            // GetBCDFromByte(99) and the high byte is 9 + 3 × 0x20 = 0x69.
            MakeUpData(ref Frame, iFrameLength, strFixedValue, "GS02", 2); 
            iFrameLength = iFrameLength + 2; 
           
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strStartTime.Substring(0, 2));
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strStartTime.Substring(2, 2));
            
            MakeUpData(ref Frame, iFrameLength++, strContinueTime , "BIN", 1); 
            
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strWeek.Substring(0, 2)); 
            
            return iFrameLength - startIndex;
        }

        private static int MakeFrame_F43(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "43", "SlipTime");
            if (strTime == "")
                strTime = "1"; 
            MakeUpData(ref Frame, iFrameLength++, strTime , "BIN", 1);
           
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Start and end times as three raw pairs each from 6-character strings, then FixedValue as
        /// GS02: 8 bytes. Both time strings must be at least 6 characters long.
        /// </summary>
        private static int MakeFrame_F44(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strStartTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "44", "StartTime");
            if (strStartTime == "")
                strStartTime = "010106"; 
          
            string strEndTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "44", "EndTime");
            if (strEndTime == "")
                strEndTime = "010106"; 
           
            string strFixedValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "44", "FixedValue");
            if (strFixedValue == "")
                strFixedValue = "9990";

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strStartTime.Substring(0, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strStartTime.Substring(2, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strStartTime.Substring(4, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strEndTime.Substring(0, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strEndTime.Substring(2, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strEndTime.Substring(4, 2)); 
          
            MakeUpData(ref Frame, iFrameLength, strFixedValue, "GS02", 2); 
            iFrameLength = iFrameLength + 2; 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One byte from ControlMark after PadStr pads it to two characters.
        /// </summary>
        private static int MakeFrame_F45(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strMark = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "45", "ControlMark"),2,"0");

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strMark); 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// FixedValue as four-byte GS03 and FloatValue as one GS04 byte: 5 bytes. Both formats use
        /// int.Parse, so both values must be whole numbers.
        /// </summary>
        private static int MakeFrame_F46(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strFixedValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "46", "FixedValue");
            if (strFixedValue == "")
                strFixedValue = "0"; 
          
            string strFloatValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "46", "FloatValue");
            if (strFloatValue == "")
                strFloatValue = "0"; 

            MakeUpData(ref Frame, iFrameLength, strFixedValue, "GS03", 4); 
            iFrameLength = iFrameLength + 4; 

            MakeUpData(ref Frame, iFrameLength++, strFloatValue , "GS04", 1); 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// A 17-byte block: BuyNo as four-byte BIN, the raw mark byte, then three four-byte GS03
        /// values. BuyNo 70000 goes out as 112, 17, 1, 0, the base-256 digits low first.
        /// </summary>
        private static int MakeFrame_F47(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strBuyNo = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "47", "BuyNo");
            if (strBuyNo == "")
                strBuyNo = "0"; 
            string strMark = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "47", "AddRefreshMark");
            if (strMark == "")
                strMark = "55"; 
            string strBuyValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "47", "BuyValue");
            if (strBuyValue == "")
                strBuyValue = "0"; 
            string strAlarmValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "47", "AlarmValue");
            if (strAlarmValue == "")
                strAlarmValue = "999999"; 
            string strOffValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "47", "OffValue");
            if (strOffValue == "")
                strOffValue = "999999"; 
           

            MakeUpData(ref Frame, iFrameLength, strBuyNo, "BIN", 4); 
            iFrameLength = iFrameLength + 4; 

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strMark); 
          
            MakeUpData(ref Frame, iFrameLength, strBuyValue , "GS03", 4); 
            iFrameLength =iFrameLength + 4; 

            MakeUpData(ref Frame, iFrameLength, strAlarmValue, "GS03", 4); 
            iFrameLength = iFrameLength + 4; 

            MakeUpData(ref Frame, iFrameLength, strOffValue, "GS03", 4); 
            iFrameLength = iFrameLength + 4; 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One byte from ControlMark padded to two characters, like F45 but under Fn 48.
        /// </summary>
        private static int MakeFrame_F48(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strMark = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "48", "ControlMark"), 2, "0");

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strMark); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte, 5 when nothing is stored.
        /// </summary>
        private static int MakeFrame_F49(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "49", "AlarmTime");
            if (strTime == "")
                strTime = "5"; 
            
            MakeUpData(ref Frame, iFrameLength++, strTime , "BIN", 1); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// ProgramNo as one BIN byte, then ProgramPara left-padded with '0' to 4 characters and
        /// written last pair first: "1A2B" goes out as "2B" then "1A", and "12" becomes "0012" and
        /// goes out as "12" then "00". Always 3 bytes.
        /// </summary>
        private static int MakeFrame_F5(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;


            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "5", "ProgramNo");
            if (strTemp == "")
                strTemp = "0";
            string strPara = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "5", "ProgramPara").PadLeft(4, '0');
            
            MakeUpData(ref Frame, iFrameLength++, strTemp, "BIN", 1); 
            
            for (int i = 0; i < 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPara.Substring(2 - 2 * i, 2)); 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// SoundAlarmMark padded with "F" to 6 characters and read as three pairs in string order:
        /// 3 bytes.
        /// </summary>
        private static int MakeFrame_F57(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strIndex = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "57", "SoundAlarmMark"), 6, "F");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex.Substring(0, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex.Substring(2, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strIndex.Substring(4, 2)); 
         
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// OffTime is padded to two characters by PadStr and then parsed as a decimal number by BIN
        /// into one byte.
        /// </summary>
        private static int MakeFrame_F58(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strIndex = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "58", "OffTime"), 2, "0");
            MakeUpData(ref Frame, iFrameLength++, strIndex , "BIN", 1); 
            

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Five bytes: two GS22 thresholds scaled by 10 (the defaults 5.5 and 9.9 become 55 and
        /// 99), StopThreshold as one BIN byte and TimingThreshold as two BIN bytes.
        /// </summary>
        private static int MakeFrame_F59(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "59", "SurPassThreshold");
            if (strTemp == "")
                strTemp = "5.5"; 
            
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "59", "FastThreshold");
            if (strTemp_0 == "")
                strTemp_0 = "9.9"; 
            
            string strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "59", "StopThreshold");
            if (strTemp_1 == "")
                strTemp_1 = "1"; 
            
            string strTemp_2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "59", "TimingThreshold");
            if (strTemp_2 == "")
                strTemp_2 = "15"; 

            MakeUpData(ref Frame, iFrameLength++, strTemp , "GS22", 1); 
             
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "GS22", 1); 
            
            MakeUpData(ref Frame, iFrameLength++, strTemp_1 , "BIN", 1); 
             
            MakeUpData(ref Frame, iFrameLength, strTemp_2 , "BIN", 2); 
            iFrameLength =iFrameLength + 2;
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Addr1 to Addr8, each two-byte BIN, low byte first: 16 bytes.
        /// </summary>
        private static int MakeFrame_F6(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            for (int i = 1; i <= 8; i++)
            {
                string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "6", "Addr" + i.ToString());
                if (strTemp == "")
                    strTemp = "0";

                MakeUpData(ref Frame, iFrameLength, strTemp, "BIN", 2); 
                iFrameLength = iFrameLength + 2; 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// An 80-byte block: three GS05 totals and one GS06 current (8 bytes), then four runs of
        /// nine two-byte values. Loop index i from 1 to 9 builds keys 2i and 2i + 1, so the runs
        /// are VoltTop2, 4, …, 18, then VoltTop3, 5, …, 19 (GS05), then the same even and odd runs
        /// of CurrentTop (GS06).
        /// </summary>
        private static int MakeFrame_F60(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";
            string strTemp_0 = "";
            string strTemp_1 = "";          

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "VoltTopTotal");
            if (strTemp == "")
                strTemp = "30";
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "VoltTopOdd");
            if (strTemp_0 == "")
                strTemp_0 = "30";
            strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "VoltTopEven");
            if (strTemp_1 == "")
                strTemp_1 = "30";
         
            MakeUpData(ref Frame, iFrameLength, strTemp , "GS05", 2);
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_0, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_1, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 
            
            // strTemp_0 is reused for CurrentTop only after VoltTopOdd has been written, so moving
            // this read above that write would change what goes out.
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "CurrentTop");
            if (strTemp_0 == "")
                strTemp_0 = "5";
            
            // GS06 scales by 100: the default 5 becomes 500, written as groups 0 and 5.
            MakeUpData(ref Frame, iFrameLength, strTemp_0, "GS06", 2); 
            iFrameLength = iFrameLength + 2; 

           for (int i = 1; i <= 9; i++)
            {
                strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "VoltTop" + (2 * i).ToString());
                if (strTemp == "")
                    strTemp = "5";
                MakeUpData(ref Frame, iFrameLength, strTemp, "GS05", 2); 
                iFrameLength = iFrameLength + 2; 
            }

            for (int i = 1; i <= 9; i++)
            {
                strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "VoltTop" + (2 * i + 1).ToString());
                if (strTemp == "")
                    strTemp = "5";
                MakeUpData(ref Frame, iFrameLength, strTemp, "GS05", 2); 
                iFrameLength = iFrameLength + 2; 
            }

            for (int i = 1; i <= 9; i++)
            {
                strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "CurrentTop" + (2 * i).ToString());
                if (strTemp == "")
                    strTemp = "5";
                MakeUpData(ref Frame, iFrameLength, strTemp, "GS06", 2); 
                iFrameLength = iFrameLength + 2; 
            }

            for (int i = 1; i <= 9; i++)
            {
                strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "60", "CurrentTop" + (2 * i + 1).ToString());
                if (strTemp == "")
                    strTemp = "5";
                MakeUpData(ref Frame, iFrameLength, strTemp, "GS06", 2); 
                iFrameLength = iFrameLength + 2; 
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One byte from SwitchInMark after padding to two characters.
        /// </summary>
        private static int MakeFrame_F61(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strNum = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "61", "SwitchInMark"), 2, "0");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strNum); 
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Five bytes: WorkMode as one BIN byte, RetryInterval as two (60 goes out as 60, 0), then
        /// RetryTimes and AutoOffTime as one each.
        /// </summary>
        private static int MakeFrame_F62(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strMode = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "62", "WorkMode");
            if (strMode == "")
                strMode = "1"; 
          
            string strTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "62", "RetryInterval");
            if (strTime == "")
                strTime = "60";
         
            string strRetryTimes = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "62", "RetryTimes");
            if (strRetryTimes == "")
                strRetryTimes = "3"; 
            string strAutoTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "62", "AutoOffTime");
            if (strAutoTime == "")
                strAutoTime = "0"; 

            MakeUpData(ref Frame, iFrameLength++, strMode , "BIN", 1); 
            
            MakeUpData(ref Frame, iFrameLength, strTime , "BIN", 2); 
            iFrameLength = iFrameLength + 2; 
            
            MakeUpData(ref Frame, iFrameLength++, strRetryTimes , "BIN", 1); 

            MakeUpData(ref Frame, iFrameLength++, strAutoTime , "BIN", 1); 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// The first byte is SendUnit × 64 + SendPeriod, so the unit fills the top two bits when
        /// below 4 and the period the low six when below 64: unit 1 and period 15 give 79.
        /// SendPeriod has no default, so an empty value makes int.Parse throw. Then come 6 bytes
        /// from the 12-character BaseTime, DrawMult, a count byte and the InfoValue bytes.
        /// </summary>
        private static int MakeFrame_F65(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strUnit = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "65", "SendUnit");
            if (strUnit == "")
                strUnit = "0"; 
            
            string strPeriod = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "65", "SendPeriod");
          
            string strTime=GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "65", "BaseTime");
            if(strTime=="")
                strTime="000000010107"; 
           
            string strMult = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "65", "DrawMult");
            if (strMult == "")
                strMult = "1"; 
          
            string strCount = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "65", "InfoNum");
            if (strCount == "")
                strCount = "0"; 
           
            string strData = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "65", "InfoValue");

            Frame[iFrameLength++] = (byte)(int.Parse(strUnit) * 64 + int.Parse(strPeriod));


            for (int i = 0; i < 6; i++)
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTime.Substring(2 * i, 2)); 
           
            MakeUpData(ref Frame, iFrameLength++, strMult , "BIN", 1); 
            
            // The stored InfoNum is replaced whenever it differs from InfoValue length / 8, so the
            // count byte always matches the data: 24 characters give a count of 3 followed by 12
            // data bytes, whatever InfoNum holds.
            if (int.Parse(strCount) != strData.Length / 8)
                strCount = (strData.Length / 8).ToString(); 
           
            MakeUpData(ref Frame, iFrameLength++, strCount , "BIN", 1); 

            int iDataLength = strData.Trim().Length;
            for (int i = 0; i < iDataLength / 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strData.Substring(2 * i, 2)); 
             
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same layout as F65, read under Fn 66.
        /// </summary>
        private static int MakeFrame_F66(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strUnit = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "66", "SendUnit");
            if (strUnit == "")
                strUnit = "0"; 
           
            string strPeriod = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "66", "SendPeriod");
            
            string strTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "66", "BaseTime");
            if (strTime == "")
                strTime = "000000010107"; 
         
            string strMult = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "66", "DrawMult");
            if (strMult == "")
                strMult = "1";
          
            string strCount = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "66", "InfoNum");
            if (strCount == "")
                strCount = "0"; 
          
            string strData = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "66", "InfoValue");

            Frame[iFrameLength++] = (byte)(int.Parse(strUnit) * 64 + int.Parse(strPeriod));

            for (int i = 0; i < 6; i++)
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTime.Substring(2 * i, 2)); 
                        
            MakeUpData(ref Frame, iFrameLength++, strMult , "BIN", 1); 
           
            if (int.Parse(strCount) != strData.Length / 8)
                strCount = (strData.Length / 8).ToString(); 
           
            MakeUpData(ref Frame, iFrameLength++, strCount , "BIN", 1); 

            int iDataLength = strData.Trim().Length;
            for (int i = 0; i < iDataLength / 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strData.Substring(2 * i, 2)); 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Any stored value other than exactly "55", including an empty one, becomes "AA", so only
        /// those two strings ever reach GetByteFromstrHex.
        /// </summary>
        private static int MakeFrame_F67(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strMark = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "67", "MarkValue");
            if (strMark != "55")
                strMark = "AA";
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strMark); 
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same rule as F67 under Fn 68: "55" passes, everything else becomes "AA".
        /// </summary>
        private static int MakeFrame_F68(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strMark = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "68", "MarkValue");
            if (strMark != "55")
                strMark = "AA";
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strMark); 
            
            return iFrameLength - startIndex;           
        }

        /// <summary>
        /// Layout: IP, mask and gateway (4 bytes each), proxy type (1), proxy IP and port (6),
        /// proxy link type (1), name length (1) and name, password length (1) and password, and
        /// last the port as two-byte BIN: 24 + name length + password length bytes. The two lengths
        /// come from their own stored fields, not from the strings.
        /// </summary>
        private static int MakeFrame_F7(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strIP = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "IP");
            if (strIP == "")
                strIP = "192.168.0.1";
            string strPort = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "Port");
            if (strPort == "")
                strPort = "7750";
            string strMask, strGateWay, strProxyIP;
            int iProxyType,iProxyLinkType;
            string strProxyPort = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "ProxyPort");

            if (strProxyPort == "")
                strProxyPort = "7750";
           
            strGateWay = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "GateWayAddr");
            if (strGateWay == "")
                strGateWay = "192.168.0.1";
            strMask = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "SubMaskAddr");
            if (strMask == "")
                strMask = "192.168.0.1";
            strProxyIP = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "ProxyAddr");
            if (strProxyIP == "")
                strProxyIP = "192.168.0.1";

            String strName = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "Name");
            String strPwd = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "PassWord");
            int iNameLength,iPwdLen;
            string strTemp=GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "ProxyType");
            if (strTemp == "")
                iProxyType = 0;
            else
                iProxyType = int.Parse(strTemp);

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "ProxyLinkType");
            if (strTemp == "")
                iProxyLinkType = 0;
            else
                iProxyLinkType = int.Parse(strTemp);
          
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "PwdLength");
            if (strTemp == "")
                iPwdLen = 0;
            else
                iPwdLen = int.Parse(strTemp);
            strTemp=GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "7", "NameLength ");
            if (strTemp=="")
                iNameLength = 0;
            else
                iNameLength = int.Parse(strTemp);
            int iFrameLength = startIndex;

            // SetIPValue writes exactly four bytes and does not advance the caller, so each call
            // is followed by a manual + 4.
            SetIPValue(ref Frame, iFrameLength, strIP); 
            iFrameLength = iFrameLength + 4; 

            SetIPValue(ref Frame, iFrameLength, strMask); 
            iFrameLength = iFrameLength + 4; 
          
            SetIPValue(ref Frame, iFrameLength, strGateWay); 
            iFrameLength = iFrameLength + 4; 

            MakeUpData(ref Frame, iFrameLength++, iProxyType.ToString(), "BIN", 1); 
            
            SetIPPortValue(ref Frame, iFrameLength, strProxyIP, strProxyPort); 
            iFrameLength = iFrameLength + 6; 
            
            MakeUpData(ref Frame, iFrameLength++, iProxyLinkType.ToString(), "BIN", 1); 
            
            MakeUpData(ref Frame, iFrameLength++, iNameLength.ToString(), "BIN", 1); 
            // With ASCII, exactly iNameLength bytes are written and a shorter name is zero-filled;
            // a length of 0 writes nothing. The name must not be longer than iNameLength, since
            // MakeUpData copies it into an array of that size.
            MakeUpData(ref Frame, iFrameLength, strName, "ASCII", iNameLength); 
            iFrameLength = iFrameLength + iNameLength; 

            MakeUpData(ref Frame, iFrameLength++, iPwdLen.ToString(), "BIN", 1); 
            MakeUpData(ref Frame, iFrameLength, strPwd, "ASCII", iPwdLen); 
            iFrameLength = iFrameLength + iPwdLen; 
         
            // The port goes last, low byte first: the default 7750 is 30 × 256 + 70 and goes out
            // as 70, 30.
            MakeUpData(ref Frame, iFrameLength, strPort, "BIN", 2); 
            iFrameLength = iFrameLength + 2; 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Sixteen entries keyed MakeUpPara1 to 16 and Capacity1 to 16, each a raw type byte
        /// followed by a two-byte GS02 capacity: 48 bytes.
        /// </summary>
        private static int MakeFrame_F73(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            for (int i = 1; i <= 16; i++)
            {
                string strType = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "73", "MakeUpPara" + i.ToString());
                if (strType == "")
                    strType = "47";
              
                string strCapacity = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "73", "Capacity" + i.ToString());
                if (strCapacity == "")
                    strCapacity = "50";

                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strType); 
              
                // GS02 of the default 50: 50000 drops four trailing zeros to 5 with exponent 3, so
                // the bytes are GetBCDFromByte(5) and 0x60.
                MakeUpData(ref Frame, iFrameLength, strCapacity, "GS02", 2); 
                iFrameLength = iFrameLength + 2; 
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Ten bytes: Factor as GS05, the switch-in and switch-off values as three-byte GS23, then
        /// DelayTime and ActionInterval as one BIN byte each.
        /// </summary>
        private static int MakeFrame_F74(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "74", "Factor");
            if (strTemp == "")
                strTemp = "0";
          
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "74", "SwitchInValue");
            if (strTemp_0 == "")
                strTemp_0 = "0";
            
            string strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "74", "SwitchOffValue");
            if (strTemp_1 == "")
                strTemp_1 = "0";
            
            string strTemp_2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "74", "DelayTime");
            if (strTemp_2 == "")
                strTemp_2 = "0";
            
            string strTemp_3 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "74", "ActionInterval");
            if (strTemp_3 == "")
                strTemp_3 = "0";
            
            MakeUpData(ref Frame, iFrameLength, strTemp , "GS05", 2); 
            iFrameLength = iFrameLength + 2;

            MakeUpData(ref Frame, iFrameLength, strTemp_0, "GS23", 3); 
            iFrameLength = iFrameLength + 3; 

            MakeUpData(ref Frame, iFrameLength, strTemp_1, "GS23", 3); 
            iFrameLength = iFrameLength + 3; 

            MakeUpData(ref Frame, iFrameLength++, strTemp_2 , "BIN", 1); 
           
            MakeUpData(ref Frame, iFrameLength++, strTemp_3 , "BIN", 1); 
           
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Four GS07 voltages followed by four GS05 values, each two bytes: 16 bytes, with 0 as
        /// every default.
        /// </summary>
        private static int MakeFrame_F75(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "AboveVolt");
            if (strTemp == "")
                strTemp = "0";
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "AboveVolt1");
            if (strTemp_0 == "")
                strTemp_0 = "0";
            string strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "LessVolt");
            if (strTemp_1 == "")
                strTemp_1 = "0";
            string strTemp_2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "LessVolt1");
            if (strTemp_2 == "")
                strTemp_2 = "0";
            string strTemp_3 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "CurrentTopValue");
            if (strTemp_3 == "")
                strTemp_3 = "0";
            string strTemp_4 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "CurrentTopValue1");
            if (strTemp_4 == "")
                strTemp_4 = "0";
            string strTemp_5 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "VoltTopValue");
            if (strTemp_5 == "")
                strTemp_5 = "0";
            string strTemp_6 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "75", "VoltTopValue1");
            if (strTemp_6 == "")
                strTemp_6 = "0";
          
            MakeUpData(ref Frame, iFrameLength, strTemp , "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_0, "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_1, "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_2, "GS07", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_3, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_4, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_5, "GS05", 2);
            iFrameLength = iFrameLength + 2;

            MakeUpData(ref Frame, iFrameLength, strTemp_6, "GS05", 2); 
            iFrameLength = iFrameLength + 2; 
           
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte, 1 when nothing is stored.
        /// </summary>
        private static int MakeFrame_F76(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "76", "ControlType");
            if (strTemp == "")
                strTemp = "1"; 
            MakeUpData(ref Frame, iFrameLength++, strTemp , "BIN", 1); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Two 16-character masks, each split into 8 pairs in string order: 16 bytes. A stored mask
        /// shorter than 16 characters makes Substring throw.
        /// </summary>
        private static int MakeFrame_F9(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "9", "RecordMark");
            if (strTime == "")
                strTime = "0000000000000000";
         
            string strEngry = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "9", "ImportantMark");
            if (strEngry == "")
                strEngry = "0000000000000000";
           
            for (int i = 0; i < 8; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTime.Substring(2 * i, 2)); 
               
            }
            for (int i = 0; i < 8; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strEngry.Substring(2 * i, 2)); 
                               
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Two GS02 values, 4 bytes; the empty default "0" goes out as the low byte from
        /// GetBCDFromByte(0) and 0xE0.
        /// </summary>
        private static int MakeFrame_F81(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "81", "StartValue");
            if (strTemp == "")
                strTemp = "0";
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "81", "EndValue");
            if (strTemp_0 == "")
                strTemp_0 = "0";
           
            MakeUpData(ref Frame, iFrameLength, strTemp , "GS02", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_0, "GS02", 2); 
            iFrameLength = iFrameLength + 2; 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// CTRate is left-padded with '0' to 4 characters and written low pair first ("0100" goes
        /// out as "00" then "01"), then Seq1 to Seq7 follow as two-byte BIN: 16 bytes.
        /// </summary>
        private static int MakeFrame_F32(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "CTRate");
            if (strTemp == "")
                strTemp = "0";
            strTemp=strTemp.PadLeft(4, '0');
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2)); 
            
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "Seq1");
            if (strTemp_0 == "")
                strTemp_0 = "0";
 
            MakeUpData(ref Frame, iFrameLength, strTemp_0 , "BIN", 2); 
            iFrameLength = iFrameLength + 2;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "Seq2");
            if (strTemp == "")
                strTemp = "0";
            
            MakeUpData(ref Frame, iFrameLength, strTemp , "BIN", 2); 
            iFrameLength =iFrameLength + 2; 

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "Seq3");
            if (strTemp == "")
                strTemp = "0"; 
           
            MakeUpData(ref Frame, iFrameLength, strTemp, "BIN", 2); 
            iFrameLength = iFrameLength + 2; 

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "Seq4");
            if (strTemp == "")
                strTemp = "0"; 
           
            MakeUpData(ref Frame, iFrameLength, strTemp, "BIN", 2); 
            iFrameLength = iFrameLength + 2; 

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "Seq5");
            if (strTemp == "")
                strTemp = "0"; 
          
            MakeUpData(ref Frame, iFrameLength, strTemp, "BIN", 2);
            iFrameLength = iFrameLength + 2; 

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "Seq6");
            if (strTemp == "")
                strTemp = "0"; 
            
            MakeUpData(ref Frame, iFrameLength, strTemp, "BIN", 2);
            iFrameLength = iFrameLength + 2; 

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "Seq7");
            if (strTemp == "")
                strTemp = "0"; 
            
            MakeUpData(ref Frame, iFrameLength, strTemp, "BIN", 2); 
            iFrameLength = iFrameLength + 2; 
            return iFrameLength - startIndex;
        }
        /// <summary>
        /// Only the CTRate part of F32, 2 bytes; an empty value becomes "0001", which goes out as
        /// "01" then "00".
        /// </summary>
        private static int MakeFrame_F32_GX(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "32", "CTRate");
            if (strTemp == "")
                strTemp = "0001";
            strTemp = strTemp.PadLeft(4, '0');
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2, 2));
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2));
            return iFrameLength - startIndex;
        }
        /// <summary>
        /// Two GS02 values, TopValue (default 100) then BottomValue (default 0): 4 bytes.
        /// </summary>
        private static int MakeFrame_F82(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "82", "TopValue");
            if (strTemp == "")
                strTemp = "100";
           
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "82", "BottomValue");
            if (strTemp_0 == "")
                strTemp_0 = "0";
          
            MakeUpData(ref Frame, iFrameLength, strTemp , "GS02", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strTemp_0, "GS02", 2); 
            iFrameLength = iFrameLength + 2; 

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte, 1 when nothing is stored.
        /// </summary>
        private static int MakeFrame_F83(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTemp  = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "83", "Density");
            if (strTemp == "")
                strTemp = "1"; 
            MakeUpData(ref Frame, iFrameLength++, strTemp , "BIN", 1); 
          
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// RegionCode and AddrCode are each padded by PadStr to 4 characters and written last pair
        /// first, so "1234" goes out as "34" then "12": 4 bytes.
        /// </summary>
        private static int MakeFrame_F89(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
           
            string strRegion = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "89", "RegionCode"),4,"0");
            
            string strAddr = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "89", "AddrCode"),4,"0");

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strRegion.Substring(2, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strRegion.Substring(0, 2)); 
           
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(2, 2)); 
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(0, 2)); 
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Eight bytes: Number, SendF and Baute as one BIN byte each, NetID as two, Router as one,
        /// and two closing bytes.
        /// </summary>
        private static int MakeFrame_F204(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strNumber = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "204", "Number");
            if (strNumber == "")
                strNumber = "0";
            string strSendF = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "204", "SendF");
            if (strSendF == "")
                strSendF = "0";
            string strBaud = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "204", "Baute");
            if (strBaud == "")
                strBaud = "0";
            string strNetID = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "204", "NetID");
            if (strNetID == "")
                strNetID = "0";
            string strRouter = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "204", "Router");
            if (strRouter == "")
                strRouter = "0";

            MakeUpData(ref Frame, iFrameLength++, strNumber, "BIN", 1);

            MakeUpData(ref Frame, iFrameLength++, strSendF, "BIN", 1);

            MakeUpData(ref Frame, iFrameLength++, strBaud, "BIN", 1);

            MakeUpData(ref Frame, iFrameLength, strNetID, "BIN", 2);
            iFrameLength = iFrameLength + 2;

            MakeUpData(ref Frame, iFrameLength++, strRouter, "BIN", 1);

            // BIN parses "0000" as 0, so these two closing bytes are always zero.
            MakeUpData(ref Frame, iFrameLength, "0000", "BIN", 2);
            iFrameLength = iFrameLength + 2;

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same layout as F89, read under Fn 240.
        /// </summary>
        private static int MakeFrame_F240(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strRegion = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "240", "RegionCode"), 4, "0");

            string strAddr = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "240", "AddrCode"), 4, "0");

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strRegion.Substring(2, 2));
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strRegion.Substring(0, 2));

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(2, 2));
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strAddr.Substring(0, 2));

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Five single BIN bytes in the order frequency, date, hour, minute, interval, with
        /// defaults 0, 0, 4, 5 and 3.
        /// </summary>
        private static int MakeFrame_F241(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strFrequency = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "241", "SetTimeFrequency");
            if (strFrequency == "")
                strFrequency = "0";
            string strDate = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "241", "SetTimeDate");
            if (strDate == "")
                strDate = "0";
            string strHour = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "241", "SetTimeHour");
            if (strHour == "")
                strHour = "4";
            string strMin = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "241", "SetTimeMin");
            if (strMin == "")
                strMin = "5";
            string strInterval = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "241", "IntervalTime");
            if (strInterval == "")
                strInterval = "3";

            MakeUpData(ref Frame, iFrameLength++, strFrequency, "BIN", 1);
            MakeUpData(ref Frame, iFrameLength++, strDate, "BIN", 1);
            MakeUpData(ref Frame, iFrameLength++, strHour, "BIN", 1);
            MakeUpData(ref Frame, iFrameLength++, strMin, "BIN", 1);
            MakeUpData(ref Frame, iFrameLength++, strInterval, "BIN", 1);

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Chosen for Fn 241 when fnname contains 搜表时间; it reads two other fields under the same Fn
        /// string and writes each as two-byte BIN, 4 bytes in all.
        /// </summary>
        private static int MakeFrame_F241_ZJ(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strStartSearch = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "241", "StartSearchTime");
            if (strStartSearch == "")
                strStartSearch = "0";
            string strReadMeterNo = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "241", "ReadMeterNoTime");
            if (strReadMeterNo == "")
                strReadMeterNo = "0";

            MakeUpData(ref Frame, iFrameLength, strStartSearch, "BIN", 2);
            iFrameLength = iFrameLength + 2;

            MakeUpData(ref Frame, iFrameLength, strReadMeterNo, "BIN", 2);
            iFrameLength = iFrameLength + 2;

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte, 5 when nothing is stored.
        /// </summary>
        private static int MakeFrame_F242(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strRelayTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "242", "RelayTm");
            if (strRelayTime == "")
                strRelayTime = "5";

            MakeUpData(ref Frame, iFrameLength++, strRelayTime, "BIN", 1);

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// SIM is left-padded with '0' to 16 characters and split into 8 pairs in string order;
        /// from a longer value only the first 16 characters are used.
        /// </summary>
        private static int MakeFrame_F243(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strSIM = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "243", "SIM");
            strSIM = strSIM.PadLeft(16, '0');

            for (int i = 0; i < 8; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strSIM.Substring(2 * i, 2));
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// PWD is left-padded with '0' to 4 characters and written low pair first, so "1234" goes
        /// out as "34" then "12".
        /// </summary>
        private static int MakeFrame_F244(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strPwd = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "244", "PWD");
            strPwd = strPwd.PadLeft(4, '0');

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPwd.Substring(2, 2));
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPwd.Substring(0, 2));

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Eight bytes: WorkType as one byte, RetryTime as two-byte BIN, RetryCount and OffTime as
        /// one BIN byte each, then three raw bytes from OnLine.
        /// </summary>
        private static int MakeFrame_F8(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strWorkType = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "8", "WorkType");
            if (strWorkType == "")
                strWorkType = "10001000";
            string strRetryTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "8", "RetryTime");
            if (strRetryTime == "")
                strRetryTime = "1000";
            string strRetryCount = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "8", "RetryCount");
            if (strRetryCount == "")
                strRetryCount = "3";
            string strOffTime = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "8", "OffTime");
            if (strOffTime == "")
                strOffTime = "100";
            string strOnLine = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "8", "OnLine");
            if (strOnLine == "")
                strOnLine = "FFFFFF";

            // WorkType is read as a base-2 string by Convert.ToInt16(s, 2): the default "10001000"
            // is 136, 0x88. More than 8 significant bits are cut to the low 8 by the byte cast,
            // and any character other than 0 or 1 makes Convert throw.
            Frame[iFrameLength++] = (byte)Convert.ToInt16(strWorkType, 2);

            MakeUpData(ref Frame, iFrameLength, strRetryTime, "BIN", 2);
            iFrameLength = iFrameLength + 2;

            MakeUpData(ref Frame, iFrameLength++, strRetryCount, "BIN", 1);

            MakeUpData(ref Frame, iFrameLength++, strOffTime, "BIN", 1);

            for (int i = 0; i < 3; i++)
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strOnLine.Substring(2 * i, 2));

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// ComparePoint is written first and Occur_DecideTime second, the reverse of the order they
        /// are read in.
        /// </summary>
        private static int MakeFrame_F90(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "90", "Occur_DecideTime");
            if (strTemp == "")
                strTemp = "255";
           
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "90", "ComparePoint");
            if (strTemp_0 == "")
                strTemp_0 = "254";
           
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "BIN", 1); 
            MakeUpData(ref Frame, iFrameLength++, strTemp , "BIN", 1); 
           
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Longitude then latitude, 5 bytes each: seconds as GS066 (scaled by 100, no sign),
        /// minutes as a raw pair, and degrees left-padded to four characters and written low pair
        /// first. The high degree byte gets 0x80 OR-ed in when its hemisphere field, longitude_J or
        /// latitude_W, is anything other than "0".
        /// </summary>
        private static int MakeFrame_F91(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "longitude_D");
            if (strTemp == "")
                strTemp = "0";
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "longitude_M");
            if (strTemp_0 == "")
                strTemp_0 = "0";
            string strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "longitude_S");
            if (strTemp_1 == "")
                strTemp_1 = "0";
            string strTemp_2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "latitude_D");
            if (strTemp_2 == "")
                strTemp_2 = "0";
            string strTemp_3 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "latitude_M");
            if (strTemp_3 == "")
                strTemp_3 = "0";
            string strTemp_4 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "latitude_S");
            if (strTemp_4 == "")
                strTemp_4 = "0";
            string strTemp_5 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "longitude_J");
            if (strTemp_5 == "")
                strTemp_5 = "0";
            string strTemp_6 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "91", "latitude_W");
            if (strTemp_6 == "")
                strTemp_6 = "0";

            MakeUpData(ref Frame, iFrameLength, strTemp_1 , "GS066", 2); 
            iFrameLength = iFrameLength + 2; 

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0); 
          
            // Degrees "120" become "0120": the byte from "20" goes first, then the byte from "01",
            // with 0x80 added when longitude_J is set.
            strTemp = strTemp.PadLeft(4, '0');
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2, 2)); 
            if (strTemp_5 == "0")
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2)); 
            else
                Frame[iFrameLength++] = (byte)((BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2))) | 0x80); 

           
            MakeUpData(ref Frame, iFrameLength, strTemp_4, "GS066", 2); 
            iFrameLength = iFrameLength + 2; 

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_3); 
            
            strTemp_2 = strTemp_2.PadLeft(4, '0');
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_2.Substring(2, 2)); 
            if (strTemp_6 == "0")
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_2.Substring(0, 2)); 
            else
                Frame[iFrameLength++] = (byte)((BaseFunction.GetByteFromstrHex(strTemp_2.Substring(0, 2))) | 0x80); 
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Eighteen GS05 values, VoltTop2, 4, …, 18 then VoltTop3, 5, …, 19, each two bytes: 36
        /// bytes, with 0 as every default.
        /// </summary>
        private static int MakeFrame_F92(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strTemp = "";

            for (int i = 1; i <= 9; i++)
            {
                strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "92", "VoltTop" + (2 * i).ToString());
                if (strTemp == "")
                    strTemp = "0";
                MakeUpData(ref Frame, iFrameLength, strTemp, "GS05", 2); 
                iFrameLength = iFrameLength + 2; 
            }

            for (int i = 1; i <= 9; i++)
            {
                strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "92", "VoltTop" + (2 * i + 1).ToString());
                if (strTemp == "")
                    strTemp = "0";
                MakeUpData(ref Frame, iFrameLength, strTemp, "GS05", 2); 
                iFrameLength = iFrameLength + 2; 
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Index i runs from 0 to 8 inclusive, so nine addresses keyed Addr0 to Addr8 are written,
        /// each padded to 16 characters and emitted as 8 bytes: 72 bytes in all.
        /// </summary>
        private static int MakeFrame_F96(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            for (int i = 0; i <= 8; i++)
            {
                string strTemp = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "96", "Addr" + i.ToString()),16,"0");

                // j counts down from the pair count, so the last pair goes first:
                // "0011223344556677" goes out as 77, 66, …, 00.
                for (int j = strTemp.Length / 2; j >0; j--)
                {
                    Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * (j-1), 2)); 
                    
                }
            }
          
            return iFrameLength - startIndex;
        }
        /// <summary>
        /// A raw tag byte, Interval and Max as one BIN byte each, Count as two bytes low first (300
        /// goes out as 44, 1), then PointIDs at 4 characters per 2-byte id.
        /// </summary>
        private static int MakeFrame_F97(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "97", "Tag");
            if (strTemp == "")
                strTemp = "00";
            string strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "97", "Interval");
            if (strTemp_0 == "")
                strTemp_0 = "00";
            string strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "97", "Max");
            if (strTemp_1 == "")
                strTemp_1 = "00";
            string strTemp_2 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "97", "Count");
            if (strTemp_2 == "")
                strTemp_2 = "00";

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp); 
            
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "BIN", 1); 
           
            MakeUpData(ref Frame, iFrameLength++, strTemp_1 , "BIN", 1); 
            
            Frame[iFrameLength++] = (byte)(int.Parse(strTemp_2) % 256);
            Frame[iFrameLength++] = (byte)(int.Parse(strTemp_2) / 256); 

            string strPointIDs = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "97", "PointIDs");

            int i = strPointIDs.Trim().Length / 4;
            for (int k = 0; k < i*2; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strPointIDs.Substring(2 * k, 2)); 
            }
          
           
            return iFrameLength - startIndex;
        }
        /// <summary>
        /// Thirteen bytes: RTS, Delay, TimeOut and RetryTimes as two-byte BIN, the two heartbeat
        /// values as GS07, and CON1 last as a raw byte.
        /// </summary>
        private static int MakeFrame_F98(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;

            string strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "98", "RTS");
            if (strTemp == "")
                strTemp = "0";
            string strBZ_20 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "98", "Delay");
            if (strBZ_20 == "")
                strBZ_20 = "0";
            string strBZ_21 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "98", "TimeOut");
            if (strBZ_21 == "")
                strBZ_21 = "0";
            string strBZ_22 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "98", "RetryTimes");
            if (strBZ_22 == "")
                strBZ_22 = "0";
            string strBZ_23 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "98", "CON1");
            if (strBZ_23 == "")
                strBZ_23 = "0";
            string strBZ_26 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "98", "HeartTime");
            if (strBZ_26 == "")
                strBZ_26 = "0";
            string strBZ_27 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "2", "98", "HeartTime2");
            if (strBZ_27 == "")
                strBZ_27 = "0";

            
            MakeUpData(ref Frame, iFrameLength, strTemp , "BIN", 2); 
            iFrameLength = iFrameLength + 2; 
            
            MakeUpData(ref Frame, iFrameLength, strBZ_20 , "BIN", 2); 
            iFrameLength = iFrameLength + 2; 
          
            MakeUpData(ref Frame, iFrameLength, strBZ_21 , "BIN", 2); 
            iFrameLength = iFrameLength + 2; 
           
            MakeUpData(ref Frame, iFrameLength, strBZ_22 , "BIN", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength, strBZ_26 , "GS07", 2); 
            iFrameLength = iFrameLength + 2;

            MakeUpData(ref Frame, iFrameLength, strBZ_27, "GS07", 2);
            iFrameLength = iFrameLength + 2; 
                        
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strBZ_23); 
            return iFrameLength - startIndex;
        }

        #endregion 

        #region 密钥管理
        /// <summary>
        /// 密钥管理
        /// </summary>
        /// <param name="Frame"></param>
        /// <param name="startIndex"></param>
        /// <param name="iFn">区分不同协议</param>
        /// <returns></returns>
        public static Int32 MakeFrame_Key(ref byte[] Frame, int startIndex, int iFn)
        {
            // Builds key-management blocks for command type "15". Every lookup passes empty plan
            // and info IDs, so these values are not tied to a plan. Hex text is converted by
            // ParseFunc.HexStringToByteArray into a given byte count at the current position, and
            // the position is then advanced by hand; an iFn with no case below writes nothing and
            // returns 0.
            string strTemp;
            string strDataText;
            int iFrameLength = startIndex;
            int iKeyType = 0;
            int iNumber = 0;
            int iLen, i;
            string strValue;
            int iPIID;

            switch (iFn)
            {
                // One type byte, an 8-byte random and a 128-byte signature, the "1" or "2" field
                // names chosen by whether KeyType parses to 1: 137 bytes. KeyType is parsed in
                // decimal by Int32.Parse, so an empty or non-numeric value throws.
                case 6:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "6", "KeyType");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iKeyType = Int32.Parse(strTemp);
                    iFrameLength += 1;
                    
                    if (iKeyType == 1)
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "6", "Rand1");
                    else
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "6", "Rand2");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                    iFrameLength += 8;

                    if (iKeyType == 1)
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "6", "Sign1");
                    else
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "6", "Sign2");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                    iFrameLength += 128;
                    break;

                case 7:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "7", "QryType");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iFrameLength += 1;
                    break;

                // After the QryType byte is written, it is read back from Frame to choose the
                // layout, so the branch follows the converted byte rather than a decimal parse of
                // the string as in case 6.
                case 8:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "QryType");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iKeyType = Frame[iFrameLength];
                    iFrameLength += 1;
                    switch (iKeyType)
                    {
                        // Types 1 and 2 write a two-byte prefix, a 144-byte key, an 8-byte random
                        // and a 128-byte signature, 1 + 282 = 283 bytes with the type byte.
                        case 1:
                            ParseFunc.HexStringToByteArray("118", Frame, iFrameLength, 2, true);
                            iFrameLength += 2;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "key1");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 144, true);
                            iFrameLength += 144;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Rand1");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                            iFrameLength += 8;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Sign1");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            break;

                        case 2:
                            ParseFunc.HexStringToByteArray("118", Frame, iFrameLength, 2, true);
                            iFrameLength += 2;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "key2");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 144, true);
                            iFrameLength += 144;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Rand2");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                            iFrameLength += 8;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Sign2");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            break;

                        // Type 3 carries two keys: prefix 2 + 128 + 144 + random 8 + signature 128
                        // = 410 bytes, 411 with the type byte.
                        case 3:
                            ParseFunc.HexStringToByteArray("198", Frame, iFrameLength, 2, true);
                            iFrameLength += 2;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "key31");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "key32");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 144, true);
                            iFrameLength += 144;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Rand3");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                            iFrameLength += 8;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Sign3");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            break;

                        // Type 9 overwrites the type byte just written with 8, so the frame shows
                        // type 8 while the fields are read under the R-prefixed names.
                        case 9:
                            Frame[iFrameLength - 1] = 8;
                            strDataText = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "RKey42");
                            // Each 64 hex characters make one 32-byte block; 0 or 1 block is sent
                            // as 1 and anything from 4 up is capped at 4, so 130 characters give 2
                            // blocks and 64 bytes. The two-byte prefix in each branch changes with
                            // the block count.
                            iNumber = strDataText.Length / 64;      //1--4
                            switch (iNumber)
                            {
                                case 0:
                                case 1:
                                    ParseFunc.HexStringToByteArray("128", Frame, iFrameLength, 2, true);
                                    iNumber = 1;
                                    break;
                                case 2:
                                    ParseFunc.HexStringToByteArray("148", Frame, iFrameLength, 2, true);
                                    break;
                                case 3:
                                    ParseFunc.HexStringToByteArray("168", Frame, iFrameLength, 2, true);
                                    break;
                                default:
                                    iNumber = 4;
                                    ParseFunc.HexStringToByteArray("188", Frame, iFrameLength, 2, true);
                                    break;
                            }
                            iFrameLength += 2;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "RKey41");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            // Only iNumber × 32 bytes of the key text are used, so with the cap of
                            // 4 characters past the 256th are ignored.
                            ParseFunc.HexStringToByteArray(strDataText, Frame, iFrameLength, iNumber * 32, true);
                            iFrameLength += iNumber * 32;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Rand8");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                            iFrameLength += 8;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "RSign8");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            break;

                        // Same layout as type 9 under the key41, key42 and Sign8 names, without
                        // rewriting the type byte.
                        case 8:
                            strDataText = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "key42");
                            iNumber = strDataText.Length / 64;      //1--4
                            switch (iNumber)
                            {
                                case 0:
                                case 1:
                                    ParseFunc.HexStringToByteArray("128", Frame, iFrameLength, 2, true);
                                    iNumber = 1;
                                    break;
                                case 2:
                                    ParseFunc.HexStringToByteArray("148", Frame, iFrameLength, 2, true);
                                    break;
                                case 3:
                                    ParseFunc.HexStringToByteArray("168", Frame, iFrameLength, 2, true);
                                    break;
                                default:
                                    iNumber = 4;
                                    ParseFunc.HexStringToByteArray("188", Frame, iFrameLength, 2, true);
                                    break;
                            }
                            iFrameLength += 2;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "key41");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            ParseFunc.HexStringToByteArray(strDataText, Frame, iFrameLength, iNumber * 32, true);
                            iFrameLength += iNumber * 32;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Rand8");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                            iFrameLength += 8;
                            strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Sign8");
                            ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                            iFrameLength += 128;
                            break;
                    }
                    break;

                // A type byte, an 8-byte Rand1, then Rand4 and Sign4 when the type is 3 or Rand5
                // and Sign5 otherwise: 145 bytes either way.
                case 9:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "9", "QryType");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iKeyType = Int32.Parse(strTemp);
                    iFrameLength += 1;

                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "9", "Rand1");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                    iFrameLength += 8;

                    if (iKeyType == 3)
                    {

                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "9", "Rand4");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                        iFrameLength += 8;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "9", "Sign4");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                        iFrameLength += 128;
                    }
                    else
                    {
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "9", "Rand5");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                        iFrameLength += 8;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "9", "Sign5");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                        iFrameLength += 128;
                    }
                    break;

                // Type 5 selects Key6, Rand6 and Sign6 and any other type Key7, Rand7 and Sign7,
                // both with Rand1: 1 + 128 + 8 + 8 + 128 = 273 bytes.
                case 10:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "QryType");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iKeyType = Int32.Parse(strTemp);
                    iFrameLength += 1;

                    if (iKeyType == 5)
                    {
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Key6");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                        iFrameLength += 128;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Rand1");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                        iFrameLength += 8;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Rand6");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                        iFrameLength += 8;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Sign6");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                        iFrameLength += 128;
                    }
                    else
                    {
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Key7");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                        iFrameLength += 128;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Rand1");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                        iFrameLength += 8;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Rand7");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 8, true);
                        iFrameLength += 8;
                        strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "10", "Sign7");
                        ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 128, true);
                        iFrameLength += 128;
                    }
                    break;

                // The length prefix counts the CRL bytes plus 86, which is the sum of the fixed
                // fields this code steps over after the prefix: Ver 1, SessionID 1, R 16, MAC 4,
                // SignData 64. A 200-character CRL is 100 bytes, so iLen is 186 and {0:X4} yields
                // "00BA".
                case 12:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "CRL");
                    iLen = strTemp.Length / 2 + 86;
                    strValue = string.Format("{0:X4}", iLen);
                    ParseFunc.HexStringToByteArray(strValue, Frame, iFrameLength, 2, true);
                    iFrameLength += 2;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "Ver");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iFrameLength += 1;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "SessionID");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iFrameLength += 1;

                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "CRL");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, iLen, true);
                    // Advancing by iLen - 86 moves exactly the CRL's byte length.
                    iFrameLength += iLen - 86;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "R");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 61, true);
                    iFrameLength += 16;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "MAC");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 4, true);
                    iFrameLength += 4;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "SignData");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 64, true);
                    iFrameLength += 64;
                    break;

                // The fixed length 278 is the sum of the four fields that follow: 113 + 97 + 4 +
                // 64.
                case 13:
                    iLen = 278;
                    strValue = string.Format("{0:X4}", iLen);
                    ParseFunc.HexStringToByteArray(strValue, Frame, iFrameLength, 2, true);
                    iFrameLength += 2;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "13", "R");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 113, true);
                    iFrameLength += 113;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "13", "SignData");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 97, true);
                    iFrameLength += 97;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "13", "MAC");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 4, true);
                    iFrameLength += 4;
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "13", "SignData2");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 64, true);
                    iFrameLength += 64;
                    break;

                // A zero byte, a decimal key-count byte, then that many 32-byte keys cut 64
                // characters at a time from Keys. KeyNum must be 0 to 255 for Byte.Parse, and Keys
                // must hold at least 64 × KeyNum characters or Substring throws.
                case 14:
                    Frame[iFrameLength] = 0;
                    iFrameLength += 1;

                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "14", "KeyNum");
                    Frame[iFrameLength] = Byte.Parse(strTemp);
                    iFrameLength += 1;
                    iNumber = Int32.Parse(strTemp);
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "14", "Keys");

                    for (i = 0; i < iNumber; i++)
                    {
                        strDataText = strTemp.Substring(i * 64, 64);
                        ParseFunc.HexStringToByteArray(strDataText, Frame, iFrameLength, 32, true);
                        iFrameLength += 32;
                    }
                    break;

                // A two-byte length equal to R's byte count, then R itself; a 40-character R gives
                // 20, written from "0014".
                case 16:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "16", "R");
                    iPIID = strTemp.Length / 2;
                    strValue = string.Format("{0:X4}", iPIID);
                    ParseFunc.HexStringToByteArray(strValue, Frame, iFrameLength, 2, true);
                    iFrameLength += 2;
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, iPIID, true);
                    iFrameLength += iPIID;
                    break;

                // A fixed 16-byte random.
                case 17:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "17", "Random");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 16, true);
                    iFrameLength += 16;
                    break;

                case 18:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "18", "ER5");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 16, true);
                    iFrameLength += 16;
                    break;

                // A TypeID byte, a 16-byte ER6 and a 4-byte MAC6: 21 bytes.
                case 19:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "19", "TypeID");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 1, false);
                    iFrameLength += 1;

                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "19", "ER6");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 16, true);
                    iFrameLength += 16;

                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "19", "MAC6");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 4, true);
                    iFrameLength += 4;
                    break;

                case 20:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "20", "R");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 20, true);
                    iFrameLength += 20;
                    break;

                // Random and MAC are joined before conversion and fill one 32-byte field together,
                // so how much each contributes depends on its stored length.
                case 21:
                    strTemp = GlbDBAccess.m_acs.GetParaSetData("", "", "15", "21", "Random");
                    strTemp += GlbDBAccess.m_acs.GetParaSetData("", "", "15", "21", "MAC");
                    ParseFunc.HexStringToByteArray(strTemp, Frame, iFrameLength, 32, true);
                    iFrameLength += 32;
                    break;
            }
            return iFrameLength - startIndex;
        }
        #endregion

        /// <summary>
        /// Entry point: m_CmdType selects the family and iFn the builder, and the builder's byte
        /// count is returned. fnname matters only for Fn 32 and Fn 241 of type "2", where its text
        /// picks one of two layouts. An unlisted type or Fn returns 0 without touching Frame.
        /// </summary>
        public static Int32 MakeFrame_SetPara(string m_PlanID, string m_InfoID, string m_CmdType, ref byte[] Frame, int startIndex, int iFn,string fnname)
        {
            switch (m_CmdType)
            {
                #region 密钥管理
                // Fn 11 and 15 are routed to MakeFrame_Key, whose switch has no case for them, so
                // they also yield 0 bytes.
                case "15":
                    switch (iFn)
                    {
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                            return MakeFrame_Key(ref Frame, startIndex, iFn);
                    }
                    return 0;
                #endregion

                #region 上行控制命令
                case "3":

                    switch (iFn)
                    {
                        case 1:
                            return MakeFrameCtrlCmd1(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 9:
                            return MakeFrameCtrlCmd9(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 12:
                            return MakeFrameCtrlCmd12(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 25:
                            return MakeFrameCtrlCmd25(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 30:
                            return MakeFrameCtrlCmd30(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 31:
                            return MakeFrameCtrlCmd31(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 32:
                            return MakeFrameCtrlCmd32(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 41:
                            return MakeFrameCtrlCmd41(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 42:
                            return MakeFrameCtrlCmd42(m_PlanID, m_InfoID, ref Frame, startIndex);

                        // Fn 49 to 53 share one builder, which receives iFn so each reads its own
                        // stored Port field.
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                            return MakeFrameCtrlCmd49(m_PlanID, m_InfoID, ref Frame, startIndex, iFn);
                        case 103:
                            return MakeFrameCtrlCmd103(m_PlanID, m_InfoID, ref Frame, startIndex);
                        // Fn 149 passes iFn on so the builder reads IsUse under its own Fn string.
                        case 149:
                            return MakeFrameCtrlCmd149(m_PlanID, m_InfoID, ref Frame, startIndex, iFn);
                        default:
                            return 0;
                    }
                    
                #endregion

                #region 参数设置

                case "2":
                    switch (iFn)
                    {
                        case 1:
                            return MakeFrame_F1(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 2:
                            return MakeFrame_F2(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 3:
                            return MakeFrame_F3(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 4:
                            return MakeFrame_F4(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 5:
                            return MakeFrame_F5(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 6:
                            return MakeFrame_F6(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 7:
                            return MakeFrame_F7(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 8:
                            return MakeFrame_F8(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 9:
                            return MakeFrame_F9(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 10:
                            return MakeFrame_F10(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 11:
                            return MakeFrame_F11(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 12:
                            return MakeFrame_F12(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 13:
                            return MakeFrame_F13(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 14:
                            return MakeFrame_F14(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 15:
                            return MakeFrame_F15(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 16:
                            return MakeFrame_F16(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 17:
                            return MakeFrame_F17(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 18:
                            return MakeFrame_F18(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 19:
                            return MakeFrame_F19(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 20:
                            return MakeFrame_F20(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 21:
                            return MakeFrame_F21(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 22:
                            return MakeFrame_F22(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 23:
                            return MakeFrame_F23(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 24:
                            return MakeFrame_F24(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 25:
                            return MakeFrame_F25(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 26:
                            return MakeFrame_F26(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 27:
                            return MakeFrame_F27(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 28:
                            return MakeFrame_F28(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 29:
                            return MakeFrame_F29(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 30:
                            return MakeFrame_F30(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 31:
                            return MakeFrame_F31(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 32:
                            // fnname containing "CT" selects the two-byte CTRate-only layout; any
                            // other name gives the 16-byte layout with Seq1 to Seq7.
                            if (fnname.Contains("CT"))
                                return MakeFrame_F32_GX(m_PlanID, m_InfoID, ref Frame, startIndex);
                            else
                                return MakeFrame_F32(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 33:
                            return MakeFrame_F33(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 34:
                            return MakeFrame_F34(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 35:
                            return MakeFrame_F35(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 36:
                            return MakeFrame_F36(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 37:
                            return MakeFrame_F37(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 38:
                            return MakeFrame_F38(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 39:
                            return MakeFrame_F39(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 41:
                            return MakeFrame_F41(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 42:
                            return MakeFrame_F42(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 43:
                            return MakeFrame_F43(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 44:
                            return MakeFrame_F44(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 45:
                            return MakeFrame_F45(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 46:
                            return MakeFrame_F46(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 47:
                            return MakeFrame_F47(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 48:
                            return MakeFrame_F48(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 49:
                            return MakeFrame_F49(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 57:
                            return MakeFrame_F57(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 58:
                            return MakeFrame_F58(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 59:
                            return MakeFrame_F59(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 60:
                            return MakeFrame_F60(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 61:
                            return MakeFrame_F61(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 62:
                            return MakeFrame_F62(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 65:
                            return MakeFrame_F65(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 66:
                            return MakeFrame_F66(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 67:
                            return MakeFrame_F67(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 68:
                            return MakeFrame_F68(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 73:
                            return MakeFrame_F73(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 74:
                            return MakeFrame_F74(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 75:
                            return MakeFrame_F75(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 76:
                            return MakeFrame_F76(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 81:
                            return MakeFrame_F81(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 82:
                            return MakeFrame_F82(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 83:
                            return MakeFrame_F83(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 89:
                            return MakeFrame_F89(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 90:
                            return MakeFrame_F90(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 91:
                            return MakeFrame_F91(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 92:
                            return MakeFrame_F92(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 96:
                            return MakeFrame_F96(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 97:
                            return MakeFrame_F97(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 98:
                            return MakeFrame_F98(m_PlanID, m_InfoID, ref Frame, startIndex);

                        case 204: 
                            return MakeFrame_F204(m_PlanID, m_InfoID, ref Frame, startIndex);

                        case 240:
                            return MakeFrame_F240(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 241:
                            // Only the text 搜表时间 in fnname selects the 4-byte variant; otherwise
                            // the 5-byte layout is built. Both read under Fn 241.
                            if (fnname.Contains("搜表时间"))
                                return MakeFrame_F241_ZJ(m_PlanID, m_InfoID, ref Frame, startIndex);
                            else
                                return MakeFrame_F241(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 242:
                            return MakeFrame_F242(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 243:
                            return MakeFrame_F243(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 244:
                            return MakeFrame_F244(m_PlanID, m_InfoID, ref Frame, startIndex);

                        case 113://F113主站IP地址和端口
                            return MakeFrame_F113(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 114://F114心跳周期，秒
                            return MakeFrame_F114(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 115://F115通信方式控制
                            return MakeFrame_F115(m_PlanID, m_InfoID, ref Frame, startIndex);
                        case 116://F116主动上报控制
                            return MakeFrame_F116(m_PlanID, m_InfoID, ref Frame, startIndex);
                    }
                    return 0;
                #endregion

                #region 查询
                case "1":
                    switch (iFn)
                    {
                        case 10:
                            return MakeFrame_QueryF10(m_PlanID, m_InfoID, ref Frame, startIndex);   //查询指定测量点的参数
                        // Fn 11, 13, 14, 15, 33 and 34 share one builder that reads its fields
                        // under the Fn string it is given.
                        case 11:
                        case 13:
                        case 14:
                        case 15:
                        case 33:
                        case 34:
                            return MakeFrame_QueryF11(m_PlanID, m_InfoID, ref Frame, startIndex,iFn);   //查询若干测量点的参数
                        case 38:
                        case 39:
                            return MakeFrame_QueryF38(m_PlanID, m_InfoID, ref Frame, startIndex,iFn);
                    }
                    return 0;
                #endregion
            }

            return 0;
        }

        #region 控制命令
        /// <summary>
        /// AlarmDelayTime fills the high nibble and LimitTime the low one: the defaults 10 and 10
        /// give 170, 0xAA. Values of 16 or more spill into the other nibble or wrap in the byte
        /// cast.
        /// </summary>
        private static int MakeFrameCtrlCmd1(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            string strTemp_0;
            int iFrameLength = startIndex;
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "1", "AlarmDelayTime");
            if (strTemp == "")
            {
                strTemp = "10";
            }
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "1", "LimitTime");
            if (strTemp_0 == "")
            {
                strTemp_0 = "10";
            }

            Frame[iFrameLength++] = (byte)(int.Parse(strTemp) * 16 + int.Parse(strTemp_0)); 
            
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Time as two-byte BIN (the default "0001" parses to 1 and goes out as 1, 0) and IfSaveAdd
        /// as one byte: 3 bytes.
        /// </summary>
        private static int MakeFrameCtrlCmd103(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            string strTemp_0;
            int iFrameLength = startIndex;
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "103", "Time");
            if (strTemp == "")
            {
                strTemp = "0001";
            }
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "103", "IfSaveAdd");
            if (strTemp_0 == "")
            {
                strTemp_0 = "0";
            }

            MakeUpData(ref Frame, iFrameLength, strTemp , "BIN", 2); 
            iFrameLength = iFrameLength + 2; 

            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "BIN", 1); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Eight bytes: SlipTime, FloatValue as GS04 sign-and-magnitude, DelayTime, ControlTime,
        /// then AlarmTime1 to AlarmTime4, each one byte.
        /// </summary>
        private static int MakeFrameCtrlCmd12(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            string strTemp_0;
            string strTemp_1;

            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "12", "SlipTime");
            if (strTemp == "")
            {
                strTemp = "1";
            }
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "12", "FloatValue");
            if (strTemp_0 == "")
            {
                strTemp_0 = "0";
            }
            strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "12", "DelayTime");
            if (strTemp_1 == "")
            {
                strTemp_1 = "5";
            }

            MakeUpData(ref Frame, iFrameLength++, strTemp , "BIN", 1); 
            
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "GS04", 1); 
           
            MakeUpData(ref Frame, iFrameLength++, strTemp_1 , "BIN", 1);

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "12", "ControlTime");
            if (strTemp == "")
                strTemp = "5";
            MakeUpData(ref Frame, iFrameLength++, strTemp, "BIN", 1);

            //4段报警时间
            for (int i = 1; i <= 4; i++)
            {
                strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "12", "AlarmTime" + i.ToString());
                if (strTemp == "")
                    strTemp = "0";
                MakeUpData(ref Frame, iFrameLength++, strTemp, "BIN", 1);
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// One BIN byte for ContinueTime, 0 when nothing is stored.
        /// </summary>
        private static int MakeFrameCtrlCmd25(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            
            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "25", "ContinueTime");
            if (strTemp == "")
            {
                strTemp = "0";
            }

            MakeUpData(ref Frame, iFrameLength++, strTemp , "BIN", 1); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Writes 6 bytes from the first 12 characters of TargetTime. When none is stored, the
        /// current time is formatted by ConvertDataTimeToGS01 and saved back with UpdateParaSetData
        /// before use, so a later build for the same plan and info reuses that time instead of
        /// reading the clock again.
        /// </summary>
        private static int MakeFrameCtrlCmd31(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "31", "TargetTime");
            if (strTemp == "")
            {
                strTemp = BaseFunction.ConvertDataTimeToGS01(DateTime.Now);
                GlbDBAccess.m_acs.UpdateParaSetData(m_PlanID, m_InfoID, "3", "31", "TargetTime", strTemp);
            }

            for (int i = 0; i < 6; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * i, 2)); 
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// The first byte is No when Type is 0 and 0x10 + No otherwise, so No 3 with Type 1 gives
        /// 0x13; then come the byte length of Data in GB2312 and those bytes. Only lengths up to
        /// 255 fit the length byte.
        /// </summary>
        private static int MakeFrameCtrlCmd32(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            string strTemp_0;
            string strTemp_1;
            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "32", "Type");
            if (strTemp == "")
                strTemp = "0";
           
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "32", "No");
            if (strTemp_0 == "")
                strTemp_0 = "0";
           
            strTemp_1 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "32", "Data");

            int i = Int32.Parse(strTemp_0);

            if (Int32.Parse(strTemp) == 0)
                Frame[iFrameLength++] = (byte)i; 
            else
                Frame[iFrameLength++] = (byte)(0x10 + i);

            // GB2312 gives one byte per ASCII character and two per Chinese character, so the
            // length byte counts bytes, not characters.
            byte[] bBase = System.Text.Encoding.GetEncoding("GB2312").GetBytes(strTemp_1);
            Frame[iFrameLength++] = (byte)bBase.GetLength(0);
            for (int j = 0; j < bBase.GetLength(0); j++)
                Frame[iFrameLength++] = bBase[j];
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// SwitchOnMark's first 4 characters go out as 2 bytes in string order; the default "0000"
        /// gives two bytes from "00".
        /// </summary>
        private static int MakeFrameCtrlCmd41(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            int iFrameLength = startIndex;
            
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "41", "SwitchOnMark");
            if (strTemp == "")
            {
                strTemp = "0000";
            }
            for (int i = 0; i < 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * i, 2)); 
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same as command 41 but reading SwitchOffMark under Fn 42.
        /// </summary>
        private static int MakeFrameCtrlCmd42(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "42", "SwitchOffMark");
            if (strTemp == "")
            {
                strTemp = "0000";
            }
            for (int i = 0; i < 2; i++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2 * i, 2)); 
            }

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// A raw byte from SwitchInMark followed by ProgramNo as one BIN byte.
        /// </summary>
        private static int MakeFrameCtrlCmd9(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp;
            string strTemp_0;

            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "9", "SwitchInMark");
            if (strTemp == "")
            {
                strTemp = "00";
            }
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "9", "ProgramNo");
            if (strTemp_0 == "")
            {
                strTemp_0 = "0";
            }

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp); 
            
            MakeUpData(ref Frame, iFrameLength++, strTemp_0 , "BIN", 1); 
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// The stored Port is parsed in decimal, so the default "00" becomes 0 and a value above
        /// 255 wraps in the byte cast.
        /// </summary>
        private static int MakeFrameCtrlCmd49(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex,int iFn)
        {
            int iFrameLength = startIndex;
            string strValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", iFn.ToString(), "Port");
            if (strValue == "") strValue = "00";

            Frame[iFrameLength++] = (byte)Int32.Parse(strValue);

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same one-byte decimal encoding as command 49, reading IsUse under the Fn it is given.
        /// </summary>
        private static int MakeFrameCtrlCmd149(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex, int iFn)
        {
            int iFrameLength = startIndex;
            string strValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", iFn.ToString(), "IsUse");
            if (strValue == "") strValue = "00";

            Frame[iFrameLength++] = (byte)Int32.Parse(strValue);

            return iFrameLength - startIndex;
        }

        /// <summary>
        /// Same one-byte decimal encoding of IsUse, fixed to Fn 30.
        /// </summary>
        private static int MakeFrameCtrlCmd30(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            int iFrameLength = startIndex;
            string strValue = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "3", "30", "IsUse");
            if (strValue == "") strValue = "00";

            Frame[iFrameLength++] = (byte)Int32.Parse(strValue);

            return iFrameLength - startIndex;
        }
        #endregion

        #region 查询
        /// <summary>
        /// QueryCount is padded on the right with '0' to 4 characters and split in string order, so
        /// a stored "2" becomes "2000" and yields the pairs "20" and "00"; then Nos follows at 4
        /// characters per 2-byte entry.
        /// </summary>
        private static int MakeFrame_QueryF10(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex)
        {
            string strTemp, strTemp_0;
            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "1", "10", "QueryCount");
            strTemp = strTemp.PadRight(4, '0');

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2));
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2, 2));

            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "1", "10", "Nos");

            int i = strTemp_0.Trim().Length / 4;
            for (int k = 0; k < i*2; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0.Substring(2 * k, 2));
            }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// The count is padded on the right to 2 characters ("5" becomes "50") and written as one
        /// byte, then every full pair of Nos; the count is not checked against Nos.
        /// </summary>
        private static int MakeFrame_QueryF11(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex,int iFn)
        {
            string strTemp, strTemp_0;
            int iFrameLength = startIndex;
            
            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "1", iFn.ToString(), "QueryCount");

            strTemp = strTemp.PadRight(2, '0');

            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2)); 
            
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "1", iFn.ToString(), "Nos");
            int i = strTemp_0.Trim().Length / 2;
            for (int k = 0; k < i; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0.Substring(2 * k, 2)); 
             }
            return iFrameLength - startIndex;
        }

        /// <summary>
        /// BigNo is right-padded and QueryCount padded by PadStr, each to one byte, followed by
        /// every full pair of Nos.
        /// </summary>
        private static int MakeFrame_QueryF38(string m_PlanID, string m_InfoID, ref byte[] Frame, int startIndex,int iFn)
        {
            string strTemp, strTemp_0;
            int iFrameLength = startIndex;

            strTemp = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "1", iFn.ToString(), "BigNo");

            strTemp = strTemp.PadRight(2, '0');
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2)); 
            
            strTemp = BaseFunction.PadStr(GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "1", iFn.ToString(), "QueryCount"), 2, "0");
            Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2)); 
            
            strTemp_0 = GlbDBAccess.m_acs.GetParaSetData(m_PlanID, m_InfoID, "1", iFn.ToString(), "Nos");
            int i = strTemp_0.Trim().Length / 2;
            for (int k = 0; k < i; k++)
            {
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp_0.Substring(2 * k, 2)); 
              }
            return iFrameLength - startIndex;
        }
        #endregion

        #endregion

        #region 参数设置子函数
        /// <summary>
        /// 按指定数据格式将数据写入帧
        /// </summary>
        /// <param name="Frame"></param>
        /// <param name="startIndex"></param>
        /// <param name="strValue"></param>
        /// <param name="DataFormat"></param>
        /// <param name="iByteCount"></param>
        public static void MakeUpData(ref byte[] Frame, int startIndex, string strValue, string DataFormat, int iByteCount)
        {
            // Writes strValue at startIndex in the named format. BIN and ASCII use iByteCount,
            // while each GS format writes its own fixed width whatever iByteCount says: GS02,
            // GS05, GS06, GS066, GS07 and GS26 two bytes, GS03 four, GS04 and GS22 one, GS23 and
            // GS25 three. An unrecognised format writes nothing, and callers advance past the
            // bytes themselves.
            int iFrameLength = startIndex;
            double dTemp;

            if (DataFormat == "BIN")
            {
                // BIN parses a double and writes byte i as (value mod 256^(i+1)) / 256^i
                // truncated, which is little-endian base 256: 300 in two bytes gives 44 then 1, in
                // one byte only 44, and 5.7 becomes 5.
                dTemp = double.Parse(strValue);
                for (int i = 0; i < iByteCount; i++)
                {
                    int v = (int)((dTemp % Math.Pow(256, i + 1)) / (Math.Pow(256, i))); Frame[iFrameLength + i] = (byte)v; 
                    
                }
            }
            else if (DataFormat == "ASCII")
            {
                // Each character is cast to a byte, keeping its low 8 bits; a shorter string is
                // zero-filled up to iByteCount, and a longer one does not fit the iByteCount-sized
                // array bt.
                char[] ch = strValue.ToCharArray();
                byte[] bt = new byte[iByteCount];
                for (int i = 0; i < ch.Length; i++)
                {
                    bt[i] = (byte)ch[i];
                }
                for (int i = ch.Length; i < iByteCount; i++)
                {
                    bt[i] = 0;
                }
                for (int i = 0; i < iByteCount; i++)
                    Frame[iFrameLength++] = bt[i]; 
            }
            else if (DataFormat == "GS02")
            {
                // Nonzero values are scaled by 1000 and floored, then divided by 10 while the last
                // digit is 0 or the value is above 1000, lowering the exponent i from 7 once per
                // division: 50 becomes 50000 and ends as 5 after four divisions with i = 3. Zero
                // skips the loop and keeps i = 7.
                dTemp = double.Parse(strValue);
                int i = 7;
                int n = 0;
                if (dTemp < 0) n = 1;
                if (dTemp != 0)
                {
                    dTemp = Math.Floor(Math.Abs(dTemp) * 1000);
                    while ((dTemp % 10 == 0) || (dTemp > 1000))
                    {
                        dTemp /= 10;
                        i = i - 1;
                    }
                }
                int v = (int)dTemp;
                // The low byte carries the last two decimal digits through GetBCDFromByte; the
                // high byte is the hundreds digit plus 0x10 for a negative value plus i × 0x20. So
                // 50 gives GetBCDFromByte(5) and 0x60, and 0 gives 0xE0.
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v % 100); 
                Frame[iFrameLength++] = (byte)(v / 100 + n*0x10 + i*0x20); 
            }
            else if (DataFormat == "GS03")
            {
                // GS03 uses int.Parse, so a value with a fraction throws.
                int v = int.Parse(strValue);
                int n = 0;
                string strTemp;
                if (v < 0) n = 1;
                // The sign digit 0 or 1 is put in front, and pairs are taken from offsets 6, 4, 2
                // and 0, last pair first, so the sign digit ends up as the first character of the
                // final byte.
                strTemp = BaseFunction.IntToSpecStr(Math.Abs(v), 7, "0");
                strTemp = n.ToString() + strTemp;
                for (int i = 0; i < 4; i++)
                    Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(6 - 2 * i, 2)); 
                             
            }
            else if (DataFormat == "GS04")
            {
                int n = 0;
                int v = int.Parse(strValue);
                if (v < 0) n = 1;
                v = Math.Abs(v);
                // A single byte: GetBCDFromByte of the magnitude, plus 0x80 for a negative value.
                Frame[iFrameLength++] = (byte)(BaseFunction.GetBCDFromByte(v)+ n * 0x80);  
            }
            else if (DataFormat == "GS05")
            {
                int n = 0;
                dTemp = double.Parse(strValue);
                if (dTemp < 0) n = 1;
                // GS05 scales the magnitude by 10 and writes two base-100 groups low first, with
                // 0x80 added to the second for a negative value: 30 becomes 300, groups 0 and 3,
                // and -5.5 becomes 55, groups 55 and 0 with 0x80.
                int v = (int)Math.Abs(dTemp * 10);

                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v % 100); 
                Frame[iFrameLength++] = (byte)(BaseFunction.GetBCDFromByte(v / 100)+n*0x80); 
            }
            else if (DataFormat == "GS06")
            {
                int n = 0;
                dTemp = double.Parse(strValue);
                if (dTemp < 0) n = 1;
                // GS06 is GS05 with a factor of 100: 5 becomes 500, groups 0 and 5.
                int v= (int)Math.Abs(dTemp * 100);

                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v % 100); 
                Frame[iFrameLength++] = (byte)(BaseFunction.GetBCDFromByte(v / 100)+n*0x80); 
            }

            else if (DataFormat == "GS066")
            {
                dTemp = double.Parse(strValue);
                // GS066 scales by 100 without Math.Abs or a sign flag: 30.5 becomes 3050, groups
                // 50 and 30.
                int v = (int)(dTemp * 100);

                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v % 100);
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v / 100); 
             }

            else if (DataFormat == "GS07")
            {
                // GS07 scales the magnitude by 10 and formats it with IntToSpecStr at width 4; the
                // pair at offset 2 goes out before the pair at offset 0. For 220, v is 2200.
                int v= (int)Math.Abs(double.Parse(strValue) * 10);
                string strTemp = BaseFunction.IntToSpecStr(v, 4, "0");
         
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(2, 2));
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2));
            }
            else if (DataFormat == "GS22")
            {
                // GS22 scales the magnitude by 10 and writes one byte from the first two
                // characters of IntToSpecStr at width 2.
                int v = (int)Math.Abs(double.Parse(strValue) * 10);
                string strTemp = BaseFunction.IntToSpecStr(v, 2, "0");
                Frame[iFrameLength++] = BaseFunction.GetByteFromstrHex(strTemp.Substring(0, 2));
            }
            else if (DataFormat == "GS23")
            {
                // GS23 scales the magnitude by 10000 into three base-100 groups, low first: 6
                // becomes 60000, groups 0, 0 and 6, and 0.5 becomes 5000, groups 0, 50 and 0.
                int v =(int)Math.Abs(double.Parse(strValue) * 10000);
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v % 100);
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v / 100 % 100);
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v / 10000 % 100);   
            }
            else if (DataFormat == "GS25")
            {
                int n = 0;
                dTemp = double.Parse(strValue);
                if (dTemp < 0) n = 1;

                // GS25 scales the magnitude by 1000 into three groups, adding 128 to the top one
                // for a negative value: 5 becomes 5000, groups 0, 50 and 0.
                int v = (int)Math.Abs(double.Parse(strValue) * 1000);
               
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v % 100);
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v / 100 % 100);
                Frame[iFrameLength++] = (byte)(BaseFunction.GetBCDFromByte(v / 10000) + n * 128);                
            }
            else if (DataFormat == "GS26")
            {
                // GS26 scales by 1000 into two groups with no sign, so only magnitudes below 10
                // keep all their digits.
                int v = (int)Math.Abs(double.Parse(strValue) * 1000);
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v % 100); 
                Frame[iFrameLength++] = BaseFunction.GetBCDFromByte(v / 100 % 100); 
            }
        }
        /// <summary>
        /// 填充ＩＰ,参数不足4位補0
        /// </summary>
        /// <param name="bData"></param>
        /// <param name="StartIndex"></param>
        /// <param name="strIP"></param>
        private static void SetIPValue(ref byte[] bData, int StartIndex, string strIP)
        {
            // Splits a dotted string into up to four parts, parses each with Byte.Parse and writes
            // four bytes. Fewer than four parts are right-aligned behind zeros: "10.1" fills b
            // with 10 and 1 and is written as 0, 0, 10, 1. Each part must be a number from 0 to
            // 255, not empty, and there can be at most four.
            int i;
            int k = 0;
            int iFrameLength = StartIndex;
            // The appended dot gives the final part a terminator, so the same IndexOf loop parses
            // every part.
            strIP += ".";
            //IP地址处理
            int m = 0;
            int v = strIP.IndexOf(".");
            byte[] b = new byte[4];
            k = 0;
            while (v >= 0)
            {
                b[k++] = Byte.Parse(strIP.Substring(m, v - m));
                m = v + 1;
                v = strIP.IndexOf(".", m);
            }
            // The copy runs from index 3 downward, so each move reads a slot not yet overwritten;
            // with k = 4 every element is copied onto itself.
            for (i = 3; i >= 4 - k; i--)
            {
                b[i] = b[i - (4 - k)];
            }
            // The leading slots left free by the shift are cleared to zero.
            for (i = 0; i < 4 - k; i++)
            {
                b[i] = 0;
            }
            for (i = 0; i < 4; i++)
            {
                bData[iFrameLength++] = b[i]; 
            }
        }
        /// <summary>
        /// 填充ＩＰ,参数不足4位補0
        /// </summary>
        /// <param name="bData"></param>
        /// <param name="StartIndex"></param>
        /// <param name="strIP"></param>
        /// <param name="strPort"></param>
        private static void SetIPPortValue(ref byte[] bData, int StartIndex, string strIP, string strPort)
        {
            // Writes the IP exactly as SetIPValue does, then the port as two bytes, low byte
            // first: "7750" gives 70 then 30, and an empty port gives 0, 0. The port must parse as
            // an Int32, and from 65536 up its high byte wraps in the cast.
            int i;
            int k = 0;
            int iLow=0;
            int iHigh=0;
            int iFrameLength = StartIndex;
            strIP += ".";
            //IP地址处理
            int m = 0;
            int v = strIP.IndexOf(".");
            byte[] b = new byte[4];
            k = 0;
            while (v >= 0)
            {
                b[k++] = Byte.Parse(strIP.Substring(m, v - m));
                m = v + 1;
                v = strIP.IndexOf(".", m);
            }
            for (i = 3; i >= 4 - k; i--)
            {
                b[i] = b[i - (4 - k)];
            }
            for (i = 0; i < 4 - k; i++)
            {
                b[i] = 0;
            }
            for (i = 0; i < 4; i++)
            {
                bData[iFrameLength++] = b[i]; 
            }
           
            // Only a non-empty port is parsed; iLow and iHigh otherwise stay 0.
            if (strPort != "")
            {
                int t = Int32.Parse(strPort);
                iHigh = t / 256;
                iLow = t % 256;
            }
            bData[iFrameLength++] = (byte)iLow; 
            bData[iFrameLength++] = (byte)iHigh; 
        }
       
        #endregion
    }
}
