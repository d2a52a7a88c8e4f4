/*
 * Turns the bit-field (BS) bytes of a received frame into readable Chinese text, usually one
 * labelled line for each flag whether it is set or cleared. The one method here switches first on
 * the AFN code string, then on the Fn number, and often on a keyword found in the sub-item name.
 * Each branch reads one or more bytes from pData starting at startIndex and appends lines to a
 * single result string. Combinations without their own branch either fall to a default that lists
 * the bytes after "BS值:" through GetStringFromByte, or add nothing. At the end, one trailing CRLF
 * is removed and the text is returned.
 */
using System;

namespace DataFrameParse
{
    public partial class ParseFunc
    {
        #region 数据内容计算器

        /// <summary>
        /// 数据算法计算
        /// </summary>
        /// <param name="pData">待计算数据</param>
        /// <param name="strAFN">AFN</param>
        /// <param name="iFn">Fn</param>
        /// <param name="strSubItemName">子项</param>
        /// <param name="startIndex">起始无嘏</param>
        /// <param name="ByteCount">占用字节数</param>
        /// <returns>计算结果</returns>
        private static string ExplainBSData(byte[] pData, string strAFN, int iFn, string strSubItemName, int startIndex, int ByteCount)
        {
            // Accumulator for every branch. If no branch appends anything, the empty string is
            // returned. For example, an AFN of "0D", or AFN "03" with Fn 2 and a sub-item name
            // lacking the relay keyword, both give "".
            string retValue = "";
            // Scratch list used only by the list-building branches of AFN 0C Fn 5 and Fn 6. Each
            // of those branches sets it to "" before its loop, so nothing carries over between
            // calls or branches.
            string tempValue;

            // The AFN match is an exact, case-sensitive string comparison, so "0a" or "A" matches
            // no case. A null strAFN also matches no case. The switch has no default, so any other
            // AFN skips straight to the trailing-CRLF step and returns "".
            switch (strAFN)
            {
                // AFN "03": Fn 1 to 4 decode the relay-station working-state byte. Every other Fn
                // falls to the raw byte dump.
                case "03":
                    // Within AFN 03, only the Fn number chooses the path. The sub-item name is
                    // checked inside the Fn 1–4 branch.
                    switch (iFn)
                    {
                        // Fn 1, 2, 3 and 4 share one branch. When the sub-item name lacks the
                        // relay keyword, this branch appends nothing and, unlike the default, does
                        // not dump the bytes either.
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            //中继站工作状态字
                            if (strSubItemName.IndexOf("中继站工作状态") >= 0)
                            {
                                // Index 0 labels the low nibble as unit A and index 1 labels the
                                // high nibble as unit B. Both units come from the single byte at
                                // startIndex.
                                string[] cols = { "A", "B" };
                                for (int i = 0; i < 2; i++)
                                {
                                    // Holds one 4-bit nibble, 0 to 15, whose bits are read below
                                    // as state (bits 0–1), on-duty flag (bit 2) and relay-forward
                                    // flag (bit 3).
                                    int gzzt = 0;
                                    if (i == 0)
                                    {
                                        // Low nibble for unit A. For the byte 0x5D, 0x5D & 0x0F =
                                        // 13, which is binary 1101.
                                        gzzt = pData[startIndex] & 0x0F;
                                    }
                                    else
                                    {
                                        // High nibble for unit B. Dividing the masked value by 16
                                        // is the same as shifting right by 4, so for 0x5D it gives
                                        // 0x50 / 16 = 5, binary 0101.
                                        gzzt = (pData[startIndex] & 0xF0) / 16;
                                    }

                                    retValue += cols[i] + "机工作状态: \r\n";
                                    // The low two bits choose one of four states, and every value
                                    // 0 to 3 has a label. In the example, A = 13 gives 13 & 3 = 1
                                    // (normal), and B = 5 gives 5 & 3 = 1 (normal).
                                    switch (gzzt & 3)
                                    {
                                        case 0:
                                            retValue += cols[i] + "机状态: 不存在\r\n";
                                            break;
                                        case 1:
                                            retValue += cols[i] + "机状态: 正常\r\n";
                                            break;
                                        case 2:
                                            retValue += cols[i] + "机状态: 故障\r\n";
                                            break;
                                        case 3:
                                            retValue += cols[i] + "机状态: 备用\r\n";
                                            break;
                                    }
                                    // Bit 2 separates the on-duty unit from the backup unit. Both
                                    // 13 and 5 have this bit set, so in the example both A and B
                                    // are reported as on duty.
                                    if ((gzzt & 4) > 0)
                                    {
                                        retValue += cols[i] + "机为值班机\r\n";
                                    }
                                    else
                                    {
                                        retValue += cols[i] + "机为备份机\r\n";
                                    }
                                    // Bit 3 allows or forbids relay forwarding. A = 13 has it set,
                                    // so forwarding is allowed; B = 5 has it clear, so forwarding
                                    // is forbidden.
                                    if ((gzzt & 8) > 0)
                                    {
                                        retValue += cols[i] + "机允许中继转发\r\n";
                                    }
                                    else
                                    {
                                        retValue += cols[i] + "机禁止中继转发\r\n";
                                    }
                                    // A blank line separates the A block from the B block. After
                                    // B, the result ends in two CRLFs, and the final strip removes
                                    // only one of them.
                                    retValue += "\r\n";
                                }
                            }
                            break;
                        // Fallback for any Fn without its own branch: "BS值:" followed by one entry
                        // per byte. It reads pData[startIndex] through pData[startIndex +
                        // ByteCount - 1], so ByteCount 0 yields just "BS值:", and a range past the
                        // array end throws.
                        default:
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                // Each byte entry starts with a space and ends with CRLF. A 2-byte
                                // field therefore looks like "BS值: x\r\n y\r\n", and the last CRLF
                                // is removed at the end.
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                    }
                    break;
                // AFN "0A": parameter words. Most Fn values decode one byte and only when the
                // sub-item name contains a keyword. Fn 9, 10, 34/37 and 150 always add a raw dump
                // after the decoded text.
                case "0A":
                    switch (iFn)
                    {
                        case 1:
                            // Fn 1: bits 0, 1 and 2 of one byte say whether class 1, 2 and 3
                            // auto-reported data must be confirmed. A byte of 0x05 gives confirm,
                            // no confirm, confirm.
                            if (strSubItemName.IndexOf("需要主站确认") >= 0)
                            {
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "1类数据自动上报 : 需要确认 \r\n";
                                }
                                else
                                {
                                    retValue += "1类数据自动上报 : 不需要确认 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "2类数据自动上报 : 需要确认 \r\n";
                                }
                                else
                                {
                                    retValue += "2类数据自动上报 : 不需要确认 \r\n";
                                }
                                if ((pData[startIndex] & 4) > 0)
                                {
                                    retValue += "3类数据自动上报 : 需要确认 \r\n";
                                }
                                else
                                {
                                    retValue += "3类数据自动上报 : 不需要确认 \r\n";
                                }
                            }
                            break;
                        case 7:
                            // Fn 7: four bytes hold one flag per day of the month. Bit j-1 of byte
                            // i is day 8i + j.
                            if (strSubItemName.IndexOf("抄表日期") >= 0)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        // Skipping the top bit of the fourth byte stops the list
                                        // at day 31 instead of producing a day 32.
                                        if (i == 3 && j == 8)
                                            continue;
                                        // Worked example: i = 2 and j = 5 give day 21, which is
                                        // tested with mask 16 on pData[startIndex + 2].
                                        int day = j + i * 8;
                                        // (int)Math.Pow(2, j - 1) yields the single-bit masks 1,
                                        // 2, 4 … 128 for j = 1..8, the same as 1 << (j - 1). The
                                        // same idiom recurs throughout this method.
                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            retValue += "每月" + day.ToString() + "日: 有效 \r\n";
                                        }
                                        else
                                        {
                                            retValue += "每月" + day.ToString() + "日: 无效 \r\n";
                                        }
                                    }
                                }
                            }
                            break;
                        case 8:
                            // Fn 8 has two sub-items. The mode byte splits into protocol,
                            // working-mode and online-mode fields, and the time-slot flags are
                            // printed as raw hex.
                            if (strSubItemName.IndexOf("工作模式") >= 0)
                            {
                                // Bit 7 chooses UDP when set and TCP when clear.
                                int gzms = pData[startIndex] & 0x80;
                                if (gzms > 0)
                                {
                                    retValue += "SOCKET协议：UDP\r\n";
                                }
                                else
                                {
                                    retValue += "SOCKET协议：TCP\r\n";
                                }
                                // Bits 4–5 give the working mode: 0 is mixed, 16 is client and 32
                                // is server. The value 48 matches none of these and adds no line.
                                gzms = pData[startIndex] & 0x30;
                                if (gzms == 0)
                                {
                                    retValue += "工作模式:混合模式\r\n";
                                }
                                else if (gzms == 16)
                                {
                                    retValue += "工作模式:客户机模式\r\n";
                                }
                                else if (gzms == 32)
                                {
                                    retValue += "工作模式:服务器模式\r\n";
                                }
                                // Bits 0–1 give the online mode for the values 1, 2 and 3. The
                                // value 0 adds no line.
                                gzms = pData[startIndex] & 3;
                                if (gzms == 1)
                                {
                                    retValue += "在线模式:永久在线模式\r\n";
                                }
                                else if (gzms == 2)
                                {
                                    retValue += "在线模式:被动激活模式\r\n";
                                }
                                else if (gzms == 3)
                                {
                                    retValue += "在线模式:时段在线模式\r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("时段在线模式允许在线时段标志") >= 0)
                            {
                                // Three bytes are each written as uppercase hex with no padding
                                // and no separator. For example, 0x0F, 0x00, 0xA0 becomes "F0A0".
                                // No CRLF is added.
                                retValue += pData[startIndex].ToString("X") + pData[startIndex + 1].ToString("X") + pData[startIndex + 2].ToString("X");
                            }
                            break;
                        // Fn 9 decodes 8 bytes (64 flags) for either sub-item. The "BS值:" dump
                        // after the if/else runs every time, even when neither keyword matches.
                        case 9:
                            if (strSubItemName.IndexOf("事件记录有效标志位") >= 0)
                            {
                                // The heading explains the bit meaning (1 = record the alarm
                                // event, 0 = do not) before the per-byte rows.
                                retValue += "\r\n1表示需要对告警事件进行记录 \r\n0表示不需要对告警事件进行记录 \r\n";
                                // Row i covers flags 8i+1 to 8i+8. For i = 2 the row reads
                                // "第3字节---17～24个告警标志---" followed by that byte's GetStringFromByte
                                // text.
                                for (int i = 0; i < 8; i++)
                                {
                                    retValue += "第" + (i + 1).ToString() + "字节---" + (i * 8 + 1).ToString() + "～" + ((i + 1) * 8).ToString() + "个告警标志---" + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                                    // Bits are printed least-significant first, so flag 8i+1 comes
                                    // first. A byte of 0x05 prints " 1 0 1 0 0 0 0 0".
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            retValue += " 1";
                                        }
                                        else
                                        {
                                            retValue += " 0";
                                        }
                                    }
                                    retValue += "\r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("事件重要性等级") >= 0)
                            {
                                // Same 8-byte layout as the recording flags, but a 1 marks an
                                // important event and a 0 a normal one.
                                retValue += "\r\n1表示告警事件为重要事件 \r\n0表示告警事件为一般事件 \r\n";
                                for (int i = 0; i < 8; i++)
                                {
                                    retValue += "第" + (i + 1).ToString() + "字节---" + (i * 8 + 1).ToString() + "～" + ((i + 1) * 8).ToString() + "个重要性标志---" + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            retValue += " 1";
                                        }
                                        else
                                        {
                                            retValue += " 0";
                                        }
                                    }
                                    retValue += "\r\n";
                                }
                            }
                            // The raw dump always follows the decoded rows. It reads ByteCount
                            // bytes from startIndex, which may be more or fewer than the 8 bytes
                            // decoded above.
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                        // Fn 10 has two one-byte fields, and the raw "BS值:" dump runs after either
                        // one or neither.
                        case 10:
                            //AFN=0AH　Fn=10用户大类号和用户小类号,电能表有功无功示值整数位及小数位个数
                            if (strSubItemName.IndexOf("有功电能示值整数位及小数位个数") >= 0)
                            {
                                //获取状态字
                                int code = pData[startIndex];

                                // Decimal digits are the low two bits plus 1 (range 1–4). Integer
                                // digits are bits 2–3 divided by 4, plus 4 (range 4–7). For code
                                // 0x06 (0110b): (2) + 1 = 3 decimals and 4 / 4 + 4 = 5 integer
                                // digits.
                                retValue += "\r\n有功电能示值的小数位个数：" + ((code & 0x03) + 1).ToString() + " \r\n有功电能示值的整数位个数：" +
                                    ((code & 0x0C) / 4 + 4).ToString() + " ";
                            }
                            else if (strSubItemName.IndexOf("用户大类号及用户小类号") >= 0)
                            {
                                int code = pData[startIndex];

                                // The high nibble is the major class and the low nibble the minor
                                // class. For 0x23 the output is major 2 and minor 3, each in the
                                // range 0–15.
                                retValue += "\r\n用户大类号：" + ((code & 0xF0) >> 4).ToString() + " \r\n用户小类号：" + (code & 0x0F).ToString() + " ";
                            }
                            // The dump has no CRLF before it, so "BS值:" continues the line after
                            // the trailing space of the decoded text.
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                        case 11:
                            // Fn 11: the low two bits pick one of four pulse attributes, and every
                            // value 0–3 has a label. The upper six bits are not read.
                            if (strSubItemName.IndexOf("脉冲属性") >= 0)
                            {
                                int mcsx = pData[startIndex] & 3;
                                if (mcsx == 0)
                                {
                                    retValue += "正向有功\r\n";
                                }
                                else if (mcsx == 1)
                                {
                                    retValue += "正向无功\r\n";
                                }
                                else if (mcsx == 2)
                                {
                                    retValue += "反向有功\r\n";
                                }
                                else if (mcsx == 3)
                                {
                                    retValue += "反向无功\r\n";
                                }
                            }
                            break;
                        case 12:
                            // Fn 12: three sub-items use one byte of eight channel flags each. The
                            // set bits are joined into a list, and a fixed sentence covers the
                            // remaining channels.
                            if (strSubItemName.IndexOf("接入标志") >= 0)
                            {
                                int ztl = pData[startIndex];
                                string yxl = "";
                                // Channel i is bit i-1. A byte of 0x05 builds "1路 、3路 、".
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((ztl & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        yxl += i.ToString() + "路 、";
                                    }
                                }
                                if (yxl.Length > 0)
                                {
                                    // Removing one character drops only the final "、". In the
                                    // example the text becomes "1路 、3路 ", which keeps the space
                                    // before the removed separator.
                                    yxl = yxl.Substring(0, yxl.Length - 1);
                                    retValue += yxl + " 已接入\r\n其他路未接入\r\n";
                                }
                                else
                                {
                                    // A zero byte gives the single "all eight not connected" line
                                    // instead of an empty list.
                                    retValue += "1~8路 均未接入\r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("属性标志") >= 0)
                            {
                                // Same list building as the connection flags. Here a set bit means
                                // a normally-open contact and a clear bit a normally-closed one.
                                int ztl = pData[startIndex];
                                string yxl = "";
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((ztl & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        yxl += i.ToString() + "路 、";
                                    }
                                }
                                if (yxl.Length > 0)
                                {
                                    yxl = yxl.Substring(0, yxl.Length - 1);
                                    retValue += yxl + " 为动合触点\r\n其他路为动断触点\r\n";
                                }
                                else
                                {
                                    retValue += "1~8路 均为动断触点\r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("告警标志") >= 0)
                            {
                                // Same list building again. A set bit marks the channel's
                                // state-change alarm as important, and a clear bit as normal.
                                int ztl = pData[startIndex];
                                string yxl = "";
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((ztl & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        yxl += i.ToString() + "路 、";
                                    }
                                }
                                if (yxl.Length > 0)
                                {
                                    yxl = yxl.Substring(0, yxl.Length - 1);
                                    retValue += yxl + " 对应状态量发生变位产生的告警事件为重要事件\r\n其他路对应状态量发生变位产生的告警事件为一般事件\r\n";
                                }
                                else
                                {
                                    retValue += "1~8路 对应状态量发生变位产生的告警事件为一般事件\r\n";
                                }
                            }
                            break;
                        case 13:
                            // Fn 13: the low three bits choose phase A/B/C voltage (0–2) or
                            // current (3–5). The values 6 and 7 add no line.
                            if (strSubItemName.IndexOf("模拟量属性") >= 0)
                            {
                                int mnlsx = pData[startIndex] & 7;
                                if (mnlsx == 0)
                                {
                                    retValue += "A相电压\r\n";
                                }
                                else if (mnlsx == 1)
                                {
                                    retValue += "B相电压\r\n";
                                }
                                else if (mnlsx == 2)
                                {
                                    retValue += "C相电压\r\n";
                                }
                                else if (mnlsx == 3)
                                {
                                    retValue += "A相电流\r\n";
                                }
                                else if (mnlsx == 4)
                                {
                                    retValue += "B相电流\r\n";
                                }
                                else if (mnlsx == 5)
                                {
                                    retValue += "C相电流\r\n";
                                }
                            }
                            break;
                        case 14:
                            // Fn 14: bits 0–5 hold the measurement point number (0–63), bit 6 the
                            // direction and bit 7 the operator. For 0xC5 the output is point 5,
                            // reverse, subtraction.
                            if (strSubItemName.IndexOf("测量点号及总加标志") >= 0)
                            {
                                int cldh = pData[startIndex] & 0x3F;
                                string fxbz = (pData[startIndex] & 0x40) > 0 ? "反向" : "正向";
                                string ysfbz = (pData[startIndex] & 0x80) > 0 ? "减运算" : "加运算";
                                retValue += "测量点号：" + cldh.ToString() + "\r\n电能量参与总加的方向标志：" + fxbz + "\r\n参与总加运算的运算符标志：" + ysfbz + "\r\n";
                            }
                            break;
                        case 15:
                            // Fn 15: bits 0–1 choose the time span. The value 1 gives 30 minutes,
                            // 2 gives 15, and both 0 and 3 keep the initial "60". Bit 7 chooses
                            // absolute or relative comparison.
                            if (strSubItemName.IndexOf("时间区间及对比方法标志") >= 0)
                            {
                                int sjqj = pData[startIndex] & 3;
                                string dbff = (pData[startIndex] & 0x80) > 0 ? "绝对对比" : "相对对比";
                                string sjkd = "60";
                                if (sjqj == 1)
                                {
                                    sjkd = "30";
                                }
                                else if (sjqj == 2)
                                {
                                    sjkd = "15";
                                }
                                retValue += "电能量的时间跨度：" + sjkd + "分钟电量\r\n对比方法标志：" + dbff + "\r\n";
                            }
                            break;
                        // Fn 18: twelve bytes of four 2-bit fields give 48 half-hour slots that
                        // cover 24 hours. It always reads 12 bytes, whatever ByteCount is.
                        case 18:
                            for (int i = 0; i < 12; i++)
                            {
                                int kzzt = pData[startIndex + i];
                                for (int j = 0; j < 4; j++)
                                {
                                    // Slot n = 4i + j. The hour is n·30 / 60 and the minute is
                                    // n·30 % 60. For i = 5 and j = 3, n = 23, 690 / 60 = 11 and
                                    // 690 % 60 = 30, so the slot is 11:30 to 12:00.
                                    int sint = (i * 4 + j) * 30 / 60;
                                    int fint = (i * 4 + j) * 30 % 60;
                                    string srtSj = "";
                                    // The minute is only ever 0 or 30. A :30 start ends at the
                                    // next hour, and a :00 start ends at :30 of the same hour.
                                    // Hours are formatted through IntToStr with width argument 2.
                                    if (fint == 30)
                                    {
                                        srtSj = IntToStr(sint, 2) + ":30 - " + IntToStr(sint + 1, 2) + ":00";
                                    }
                                    else
                                    {
                                        srtSj = IntToStr(sint, 2) + ":00 - " + IntToStr(sint, 2) + ":30";
                                    }
                                    // The mask 3 << 2j isolates bits 2j and 2j+1, and the shift
                                    // back gives 0–3. For 0x9C (1001 1100): j = 0 gives 0, j = 1
                                    // gives 3, j = 2 gives 1 and j = 3 gives 2.
                                    int kz = (kzzt & (3 << (2 * j))) >> (2 * j);
                                    // The label starts as "保留" so that the value 3, which has no
                                    // case below, keeps it.
                                    string kzStr = "保留";
                                    switch (kz)
                                    {
                                        case 0:
                                            kzStr = "不控制";
                                            break;
                                        case 1:
                                            kzStr = "控制1";
                                            break;
                                        case 2:
                                            kzStr = "控制2";
                                            break;
                                    }
                                    retValue += srtSj + " 时段控制状态： " + kzStr + "\r\n";
                                }
                            }
                            break;
                        // Fn 21: 48 bytes, one per half-hour slot. An even i is the first half of
                        // hour i / 2 and an odd i the second half; for example, i = 17 is hour 8
                        // from :30 to 9:00.
                        case 21:
                            retValue += "\r\n";
                            for (int i = 0; i < 48; i++)
                            {
                                int jsf = pData[startIndex + i];
                                int sint = i / 2;
                                //时间值
                                string srtSj = "";
                                if ((i % 2) != 0)
                                {
                                    srtSj = IntToStr(sint, 2) + ":30 - " + IntToStr(sint + 1, 2) + ":00";
                                }
                                else
                                {
                                    srtSj = IntToStr(sint, 2) + ":00 - " + IntToStr(sint, 2) + ":30";
                                }
                                //费率
                                int fl = (jsf & 0x0F) + 1;

                                retValue += srtSj + " 时段费率： 费率" + fl.ToString() + "\r\n";
                            }
                            break;
                        // Fn 23: three bytes of 8 bits give 24 one-hour slots. Bit j of byte i is
                        // hour 8i + j, so byte 1, bit 2 is the 10:00–11:00 slot.
                        case 23:
                            for (int i = 0; i < 3; i++)
                            {
                                int gjbz = pData[startIndex + i];
                                for (int j = 0; j < 8; j++)
                                {
                                    int sint = i * 8 + j;
                                    string srtSj = IntToStr(sint, 2) + ":00 - " + IntToStr(sint + 1, 2) + ":00";
                                    // j starts at 0 here, so Math.Pow(2, j) is the bit mask
                                    // directly, unlike the j - 1 form used in the 1-based loops.
                                    if ((gjbz & (int)Math.Pow(2, j)) > 0)
                                    {
                                        retValue += srtSj + " 时段： 告警\r\n";
                                    }
                                    else
                                    {
                                        retValue += srtSj + " 时段： 不告警\r\n";
                                    }
                                }
                            }
                            break;
                        case 25:
                            // Fn 25: the low two bits choose the wiring type (spare, three-phase
                            // three-wire, three-phase four-wire, single-phase), and every value
                            // 0–3 has a label.
                            if (strSubItemName.IndexOf("接线方式") >= 0)
                            {
                                int jxfs = pData[startIndex] & 3;
                                if (jxfs == 0)
                                {
                                    retValue += "备用 \r\n";
                                }
                                else if (jxfs == 1)
                                {
                                    retValue += "三相三线 \r\n";
                                }
                                else if (jxfs == 2)
                                {
                                    retValue += "三相四线 \r\n";
                                }
                                else if (jxfs == 3)
                                {
                                    retValue += "单相表 \r\n";
                                }
                            }
                            break;
                        // Fn 34 and Fn 37 share the serial control word decode, followed by the
                        // raw dump of ByteCount bytes.
                        case 34:
                        case 37:
                            if (strSubItemName.IndexOf("通信控制字") >= 0)
                            {
                                string endValue = "";
                                // Bits 5–7 index eight baud rates from 300 to 19200. For 0x6B
                                // (0110 1011), the value 3 selects 2400. Bit 4 is clear, so stop
                                // bits are 1. Bit 3 is set, so parity is on. Bit 2 is clear, so
                                // parity is even. Bits 0–1 are 3, so data bits are 8.
                                switch ((pData[startIndex] & 0xE0) >> 5)
                                {
                                    case 0:
                                        endValue = "波特率为:300";
                                        break;
                                    case 1:
                                        endValue = "波特率为:600";
                                        break;
                                    case 2:
                                        endValue = "波特率为:1200";
                                        break;
                                    case 3:
                                        endValue = "波特率为:2400";
                                        break;
                                    case 4:
                                        endValue = "波特率为:4800";
                                        break;
                                    case 5:
                                        endValue = "波特率为:7200";
                                        break;
                                    case 6:
                                        endValue = "波特率为:9600";
                                        break;
                                    case 7:
                                        endValue = "波特率为:19200";
                                        break;

                                }
                                // Bit 4: clear gives one stop bit and set gives two.
                                int  stopBit= pData[startIndex] & 0x10;
                                if (  stopBit==0)
                                    endValue += " 停止位:1";
                                else
                                    endValue += " 停止位:2";
                                // Bit 3 switches parity on or off.
                                int  sj= pData[startIndex] & 0x08;
                                if (  sj==0)
                                    endValue += " 无校验";
                                else
                                    endValue += " 有校验";
                                 // Bit 2 chooses odd or even parity. This text is appended even
                                 // when bit 3 reports no parity.
                                 int  jybz= pData[startIndex] & 0x04;
                                if (  jybz==0)
                                    endValue += " 偶校验";
                                else
                                    endValue += " 奇校验";
                               // Bits 0–1 map 0–3 onto 5–8 data bits, so every value has a label.
                               int  shujuwei= pData[startIndex] & 0x03;
                               if (shujuwei == 0)
                                   endValue += " 数据位:5 ";
                               else if (shujuwei == 1)
                                   endValue += " 数据位:6 ";
                               else if (shujuwei == 2)
                                   endValue += " 数据位:7 ";
                               else if (shujuwei == 3)
                                   endValue += " 数据位:8 ";
                               // endValue carries no CRLF, so the "BS值:" dump that follows
                               // continues on the same line.
                               retValue += endValue;
                            }
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                        case 42:
                            // Fn 42: the loop tests bits 1 to 7 (masks 2 to 128) and maps bit i to
                            // weekday i, so bit 1 is Monday and bit 7 is Sunday. Bit 0 is not
                            // read.
                            if (strSubItemName.IndexOf("每周限电日") >= 0)
                            {
                                string[] weeks = { "一", "二", "三", "四", "五", "六", "日" };
                                string week = "";
                                int jsf = pData[startIndex];
                                for (int i = 1; i <= 7; i++)
                                {
                                    if ((jsf & (int)Math.Pow(2, i)) > 0)
                                    {
                                        week += "星期" + weeks[i - 1] + "、";
                                    }
                                }

                                // An empty list gives "no power limit on any day". Otherwise the
                                // last "、" is removed from the joined weekdays.
                                if (week == "")
                                    retValue += "  周一到周日均不限电 \r\n";
                                else
                                    retValue += week.Substring(0, week.Length - 1) + " \r\n";
                            }
                            break;
                        case 45:
                            // Fn 45: bit i-1 is round i. The set rounds are listed as controlled,
                            // and a zero byte gives "no round controlled".
                            if (strSubItemName.IndexOf("功控轮次标志位") >= 0)
                            {
                                string lc = "";
                                int lcbz = pData[startIndex];
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((lcbz & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        lc += i.ToString() + "、";
                                    }
                                }
                                if (lc.Length == 0)
                                {
                                    retValue += "所有轮次开关均不受控\r\n";
                                }
                                else
                                {
                                    lc = lc.Substring(0, lc.Length - 1);
                                    retValue += lc + " 轮次开关受控,其他不受控\r\n";
                                }
                            }
                            break;
                        case 48:
                            // Fn 48 uses the same round-flag decode as Fn 45, applied to the
                            // energy-control round byte.
                            if (strSubItemName.IndexOf("电控轮次标志位") >= 0)
                            {
                                string lc = "";
                                int lcbz = pData[startIndex];
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((lcbz & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        lc += i.ToString() + "、";
                                    }
                                }
                                if (lc.Length == 0)
                                {
                                    retValue += "所有轮次开关均不受控\r\n";
                                }
                                else
                                {
                                    lc = lc.Substring(0, lc.Length - 1);
                                    retValue += lc + " 轮次开关受控,其他不受控\r\n";
                                }
                            }
                            break;
                        case 57:
                            // Fn 57: same 24-hour, three-byte layout as Fn 23, with "alarm
                            // allowed" or "alarm not allowed" in place of "alarm" or "no alarm".
                            for (int i = 0; i < 3; i++)
                            {
                                int gjbz = pData[startIndex + i];
                                for (int j = 0; j < 8; j++)
                                {
                                    int sint = i * 8 + j;
                                    string srtSj = IntToStr(sint, 2) + ":00 - " + IntToStr(sint + 1, 2) + ":00";
                                    if ((gjbz & (int)Math.Pow(2, j)) > 0)
                                    {
                                        retValue += srtSj + " 时段： 允许告警\r\n";
                                    }
                                    else
                                    {
                                        retValue += srtSj + " 时段： 不允许告警\r\n";
                                    }
                                }
                            }
                            break;
                        case 61:
                            // Fn 61: bit i-1 marks analog input port i as connected. A zero byte
                            // gives the "none connected" line.
                            if (strSubItemName.IndexOf("模拟量接入标志位") >= 0)
                            {
                                string jrdk = "";
                                int jrbz = pData[startIndex];
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((jrbz & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        jrdk += i.ToString() + "、";
                                    }
                                }
                                if (jrdk.Length == 0)
                                {
                                    retValue += "所有模拟量输入端口均未接入\r\n";
                                }
                                else
                                {
                                    jrdk = jrdk.Substring(0, jrdk.Length - 1);
                                    retValue += "第" + jrdk + " 路模拟量输入端口已接入,其他未接入\r\n";
                                }
                            }
                            break;
                        case 73:
                            // Fn 73: one byte carries the compensation mode in bits 6–7 and
                            // per-phase flags in bits 0–2.
                            if (strSubItemName.IndexOf("补偿") >= 0)
                            {
                                string bcx = "";
                                // (byte & 0xC0) / 64 is bits 6–7 as 0–3. Only 1 (common) and 2
                                // (split) are named; 0 and 3 print "无效".
                                int bcfs = (pData[startIndex] & 0xC0) / 64;
                                int fbx = pData[startIndex] & 0x07;
                                retValue += "补偿方式: ";
                                if (bcfs == 1)
                                {
                                    retValue += "共补 \r\n";
                                }
                                else if (bcfs == 2)
                                {
                                    retValue += "分补 \r\n";
                                }
                                else
                                {
                                    retValue += "无效 \r\n";
                                }
                                retValue += "分补相: ";
                                string[] cps = { "A相", "B相", "C相" };
                                for (int i = 0; i < 3; i++)
                                {
                                    if ((fbx & (int)Math.Pow(2, i)) > 0)
                                    {
                                        bcx += cps[i] + "、";
                                    }
                                }
                                // The empty-list test comes before the all-set test, so fbx 0
                                // gives "none" and fbx 7 gives "all". Any other value lists
                                // phases: fbx 5 gives "A相、C相 补偿". These lines end in " \r\n ",
                                // with a trailing space, so the final CRLF strip leaves them
                                // unchanged.
                                if (bcx.Length == 0)
                                {
                                    retValue += "各相均不补偿 \r\n ";
                                }
                                else if (fbx == 7)
                                {
                                    retValue += "所有相均补偿 \r\n ";
                                }
                                else
                                {
                                    bcx = bcx.Substring(0, bcx.Length - 1);
                                    retValue += bcx + " 补偿,其他相不补偿 \r\n ";
                                }
                            }
                            break;
                        case 150:
                            // Fn 150: the validity sub-item reads 256 bytes (2048 points), and any
                            // other sub-item reads 8 change-flag bytes. The raw dump always
                            // follows.
                            if (strSubItemName.IndexOf("测量点有效标志") >= 0)
                            {
                                retValue += "\r\n1表示有效 \r\n0表示无效 \r\n";
                                // pData must hold at least startIndex + 256 bytes here, whatever
                                // ByteCount says, or the indexer throws.
                                for (int i = 0; i < 256; i++)
                                {
                                    retValue += "第" + (i + 1).ToString() + "字节---" + (i * 8 + 1).ToString() + "～" + ((i + 1) * 8).ToString() + "个重要性标志---" + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            retValue += " 1";
                                        }
                                        else
                                        {
                                            retValue += " 0";
                                        }
                                    }
                                    retValue += "\r\n";
                                }
                            }
                            else
                            {
                                // The else branch catches every sub-item name without the validity
                                // keyword and reads 8 bytes as change flags.
                                retValue += "\r\n1表示变更有效 \r\n0表示变更无效 \r\n";
                                for (int i = 0; i < 8; i++)
                                {
                                    retValue += "第" + (i + 1).ToString() + "字节---" + (i * 8 + 1).ToString() + "～" + ((i + 1) * 8).ToString() + "个告警标志---" + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            retValue += " 1";
                                        }
                                        else
                                        {
                                            retValue += " 0";
                                        }
                                    }
                                    retValue += "\r\n";
                                }
                            }
                            // As in Fn 9 and 10, the dump length comes from ByteCount and is
                            // independent of how many bytes were decoded above.
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                        default:
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                    }
                    break;
                // AFN "0C": state and flag decodes. Fn 4 and Fn 8 run regardless of the sub-item
                // name. The other Fn values need a keyword, and unmatched names add nothing.
                case "0C":
                    switch (iFn)
                    {
                        case 3:
                            // Exact string equality is used here, not the IndexOf substring test
                            // found in most other branches, so the name must match in full.
                            if (strSubItemName == "参数映射表")
                            {
                                retValue += "设置参数报文中的F1~F248所定义的参数情况: \r\n";

                                // 31 bytes of 8 bits cover parameters F1 to F248, with f = 8i + j.
                                // For example, i = 4 and j = 3 (mask 4) is F35.
                                for (int i = 0; i < 31; i++)
                                {
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            int f = (i * 8) + j;
                                            retValue += "F" + f.ToString() + ":终端已有该项参数 \r\n";
                                        }
                                        else
                                        {
                                            int f = (i * 8) + j;
                                            retValue += "F" + f.ToString() + ":终端无该项数据 \r\n";
                                        }
                                    }
                                }
                            }
                            break;
                        case 4:
                            // Fn 4: bits 0–1 give auto-report, where 1 allows it, 2 forbids it,
                            // and 0 or 3 is invalid. Bits 2–3 give talk, where 4 allows it, 8
                            // forbids it, and 0 or 12 is invalid. For 0x09, report is allowed and
                            // talk is forbidden.
                            if ((pData[startIndex] & 3) == (1))
                            {
                                retValue += "允许/禁止终端主动上报:允许终端主动上报 \r\n";
                            }
                            else if ((pData[startIndex] & 3) == 2)
                            {
                                retValue += "允许/禁止终端主动上报:禁止终端主动上报 \r\n";
                            }
                            else
                            {
                                retValue += "允许/禁止终端主动上报: 无效 \r\n";
                            }
                            if ((pData[startIndex] & 12) == 4)
                            {
                                retValue += "允许/禁止终端通话:允许终端通话 \r\n";
                            }
                            else if ((pData[startIndex] & 12) == 8)
                            {
                                retValue += "允许/禁止终端通话:禁止终端通话  \r\n";
                            }
                            else
                            {
                                retValue += "允许/禁止终端通话: 无效 \r\n";
                            }
                            break;
                        case 5:
                            // Fn 5 chains keyword tests in order, and the first name match wins.
                            // Each branch reads only the byte at startIndex.
                            if (strSubItemName.IndexOf("催费告警") >= 0)
                            {
                                // Bits 0, 1 and 2 are the keep-power, exclusion and fee-reminder
                                // alarm states, each reported as on (投入) or off (解除).
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "保电状态 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "保电状态 : 解除 \r\n";
                                }

                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "剔除状态 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "剔除状态 : 解除 \r\n";
                                }

                                if ((pData[startIndex] & 4) > 0)
                                {
                                    retValue += "催费告警状态 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "催费告警状态 : 解除 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("功控状态") >= 0)
                            {
                                // Bits 0–3 are the time-slot, rest-day, business-stop and
                                // current-power-down-float controls. Bits 4–7 are not read.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "时段控 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "时段控 : 解除 \r\n";
                                }

                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "厂休控 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "厂休控 : 解除 \r\n";
                                }

                                if ((pData[startIndex] & 4) > 0)
                                {
                                    retValue += "营业报停控 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "营业报停控 : 解除 \r\n";
                                }

                                if ((pData[startIndex] & 8) > 0)
                                {
                                    retValue += "当前功率下浮控 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "当前功率下浮控 : 解除 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("电控状态") >= 0)
                            {
                                // Only bits 0 and 1 (monthly energy control and purchase control)
                                // are decoded for the energy-control state.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "月电控 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "月电控 : 解除 \r\n";
                                }

                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "购电控 : 投入 \r\n";
                                }
                                else
                                {
                                    retValue += "购电控 : 解除 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("功控时段有效标志位") >= 0)
                            {
                                // Slot i is bit i-1. 0x05 builds "1时段、3时段、", and the last
                                // character is cut before output. A zero byte prints "无".
                                tempValue = "";
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        tempValue += i.ToString() + "时段、";
                                    }
                                }
                                retValue += "1~8时段控投入的有效时段：";
                                if (tempValue == "")
                                {
                                    retValue += "无";
                                }
                                else
                                {
                                    retValue += tempValue.Substring(0, tempValue.Length - 1) + "";
                                }
                            }
                            else if (strSubItemName.IndexOf("功控轮次状态") >= 0)
                            {
                                // Same bit-to-list idiom, listing switches 1–8 under power
                                // control.
                                tempValue = "";

                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        tempValue += i.ToString() + "开关、";
                                    }
                                }
                                retValue += "1~8轮次开关的功控受控状态：";
                                if (tempValue == "")
                                {
                                    retValue += "无开关处于功控受控状态";
                                }
                                else
                                {
                                    retValue += tempValue.Substring(0, tempValue.Length - 1) + "处于功控受控状态";
                                }
                            }
                            else if (strSubItemName.IndexOf("电控轮次状态") >= 0)
                            {
                                // Same idiom, listing switches 1–8 under energy control.
                                tempValue = "";

                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        tempValue += i.ToString() + "开关、";
                                    }
                                }
                                retValue += "1~8轮次开关的电控受控状态：";
                                if (tempValue == "")
                                {
                                    retValue += "无开关处于电控受控状态";
                                }
                                else
                                {
                                    retValue += tempValue.Substring(0, tempValue.Length - 1) + "处于电控受控状态";
                                }
                            }

                            break;
                        case 6:
                            // Fn 6 decodes alarm and trip-output states from the byte at
                            // startIndex, again choosing by the first keyword found in the name.
                            if (strSubItemName.IndexOf("当前催费告警状态") >= 0)
                            {
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "终端处于催费告警状态 \r\n";
                                }
                                else
                                {
                                    retValue += "终端未处于催费告警状态 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("功控越限告警状态") >= 0)
                            {
                                // Bits 0–3 give the over-limit alarm state of the four
                                // power-control types, in the same bit order as Fn 5's
                                // power-control state.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "时段控 : 处于功控越限告警状态 \r\n";
                                }
                                else
                                {
                                    retValue += "时段控 : 未处于功控越限告警状态 \r\n";
                                }

                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "厂休控 : 处于功控越限告警状态 \r\n";
                                }
                                else
                                {
                                    retValue += "厂休控 : 未处于功控越限告警状态 \r\n";
                                }

                                if ((pData[startIndex] & 4) > 0)
                                {
                                    retValue += "营业报停控 : 处于功控越限告警状态 \r\n";
                                }
                                else
                                {
                                    retValue += "营业报停控 : 未处于功控越限告警状态 \r\n";
                                }

                                if ((pData[startIndex] & 8) > 0)
                                {
                                    retValue += "当前功率下浮控 : 处于功控越限告警状态 \r\n";
                                }
                                else
                                {
                                    retValue += "当前功率下浮控 : 未处于功控越限告警状态 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("电控越限告警状态") >= 0)
                            {
                                // Bits 0 and 1 cover monthly and purchase energy control.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "月电控 : 处于功控越限告警状态 \r\n";
                                }
                                else
                                {
                                    retValue += "月电控 : 未处于功控越限告警状态 \r\n";
                                }

                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "购电控 : 处于功控越限告警状态 \r\n";
                                }
                                else
                                {
                                    retValue += "购电控 : 未处于功控越限告警状态 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("遥控跳闸输出状态") >= 0)
                            {
                                // Rounds whose bit is set are listed as tripped, and the rest are
                                // reported as closed. A zero byte gives the all-closed line.
                                tempValue = "";

                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        tempValue += i.ToString() + "轮次、";
                                    }
                                }
                                retValue += "1~8轮次遥控跳闸输出状态：";
                                if (tempValue == "")
                                {
                                    retValue += "所有轮次均在合闸状态\r\n";
                                }
                                else
                                {
                                    retValue += tempValue.Substring(0, tempValue.Length - 1) + "在跳闸状态，其他在合闸状态\r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("功控跳闸输出状态") >= 0)
                            {
                                // Same list idiom for power-control trip outputs.
                                tempValue = "";

                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        tempValue += i.ToString() + "轮次、";
                                    }
                                }
                                retValue += "1~8轮次功控跳闸输出状态：";
                                if (tempValue == "")
                                {
                                    retValue += "所有轮次均未处于功控跳闸状态\r\n";
                                }
                                else
                                {
                                    retValue += tempValue.Substring(0, tempValue.Length - 1) + "处于功控跳闸状态，其他未处于功控跳闸状态\r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("月电控跳闸输出状态") >= 0)
                            {
                                // Same list idiom for monthly energy-control trip outputs.
                                tempValue = "";

                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        tempValue += i.ToString() + "轮次、";
                                    }
                                }
                                retValue += "1~8轮次月电控跳闸输出状态：";
                                if (tempValue == "")
                                {
                                    retValue += "所有轮次均未处于功控跳闸状态\r\n";
                                }
                                else
                                {
                                    retValue += tempValue.Substring(0, tempValue.Length - 1) + "处于月电控跳闸状态，其他未处于月电控跳闸状态\r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("购电控跳闸输出状态") >= 0)
                            {
                                // Same list idiom for purchase-control trip outputs.
                                tempValue = "";

                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        tempValue += i.ToString() + "轮次、";
                                    }
                                }
                                retValue += "1~8轮次购电控跳闸输出状态：";
                                if (tempValue == "")
                                {
                                    retValue += "所有轮次均未处于购电控跳闸状态\r\n";
                                }
                                else
                                {
                                    retValue += tempValue.Substring(0, tempValue.Length - 1) + "处于购电控跳闸状态，其他未处于购电控跳闸状态\r\n";
                                }
                            }
                            break;
                        case 8:
                            //终端ERC值
                            retValue += "ERC1~ERC64事件状态标志: \r\n";

                            // Fn 8: eight bytes give ERC1 to ERC64, with ERC number 8i + j for bit
                            // j-1 of byte i. For example, byte 1, bit 0 is ERC9.
                            for (int i = 0; i < 8; i++)
                            {
                                for (int j = 1; j <= 8; j++)
                                {
                                    if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                    {
                                        int f = (i * 8) + j;
                                        retValue += "ERC" + f.ToString() + ":有事件 \r\n";
                                    }
                                    else
                                    {
                                        int f = (i * 8) + j;
                                        retValue += "ERC" + f.ToString() + ":无事件 \r\n";
                                    }
                                }
                            }
                            break;
                        case 9:
                            //状态ST位
                            if (strSubItemName.IndexOf("状态ST") > 0)
                            {
                                // Fn 9 ST: bit j-1 is input j, where set means "合" (closed) and
                                // clear means "分" (open).
                                for (int j = 1; j <= 8; j++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, j - 1)) > 0)
                                    {
                                        retValue += j.ToString() + "路状态量的状态ST: \"合\"状态 \r\n";
                                    }
                                    else
                                    {
                                        retValue += j.ToString() + "路状态量的状态ST: \"分\"状态 \r\n";
                                    }
                                }
                            }
                            else if (strSubItemName.IndexOf("变位CD") > 0)
                            {
                                // The CD sub-item uses the same bit positions to show whether
                                // input j changed since the last remote-signal transmission.
                                for (int j = 1; j <= 8; j++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, j - 1)) > 0)
                                    {
                                        retValue += j.ToString() + "路状态量的变位CD: 自前次遥信传送后至少有一次状态变化 \r\n";
                                    }
                                    else
                                    {
                                        retValue += j.ToString() + "路状态量的变位CD: 自前次遥信传送后无状态变化 \r\n";
                                    }
                                }
                            }
                            break;
                        case 12:
                            //状态ST位
                            if (strSubItemName.IndexOf("状态ST") > 0)
                            {
                                // Fn 12: j = 1..4 tests mask 2^(2j-1), which is bits 1, 3, 5 and
                                // 7. The even bits of the byte are not read.
                                for (int j = 1; j <= 4; j++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, j * 2 - 1)) > 0)
                                    {
                                        retValue += j.ToString() + "路控制输出的动合、动断触点接入开关跳闸回路状态量的状态ST: \"接入\"状态 \r\n";
                                    }
                                    else
                                    {
                                        retValue += j.ToString() + "路控制输出的动合、动断触点接入开关跳闸回路状态量的状态ST: \"未接入\"状态 \r\n";
                                    }
                                }
                            }
                            else if (strSubItemName.IndexOf("变位CD") > 0)
                            {
                                // Same odd-bit mapping for the change flags of the four control
                                // outputs.
                                for (int j = 1; j <= 4; j++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, j * 2 - 1)) > 0)
                                    {
                                        retValue += j.ToString() + "路控制输出的动合、动断触点接入开关跳闸回路状态量的变位CD: 自前次遥信传送后至少有一次状态变化 \r\n";
                                    }
                                    else
                                    {
                                        retValue += j.ToString() + "路控制输出的动合、动断触点接入开关跳闸回路状态量的变位CD: 自前次遥信传送后无状态变化 \r\n";
                                    }
                                }
                            }
                            break;
                        // Fn 14: 128 bytes of flags cover 1024 file segments. A first pass decides
                        // whether every byte is zero.
                        case 14:
                            //示例：组内各数据段未收到标志
                            if (strSubItemName == "组内各数据段未收到标志")
                            {
                                retValue += "组内各数据段未收到标志 以每个字节二进制字符串显示: \r\n";
                                // i is declared outside the loop so its value survives the first
                                // pass. Reaching 128 means no nonzero byte was found.
                                int i, j;
                                for (i = 0; i < 128; i++)
                                {
                                    if (pData[startIndex + i] != 0)
                                    {
                                        break;
                                    }
                                }
                                // All zeros gives a single "all segments received" sentence
                                // instead of 128 rows.
                                if (i == 128)
                                    retValue += "本终端已收到传输文件的所有数据段.";
                                else
                                {
                                    // A byte of 0 or 0xFF gets a one-line summary. Any other value is
                                    // expanded bit by bit, where a set bit j-1 of byte i marks
                                    // segment 8i + j as not yet received.
                                    for (i = 0; i < 128; i++)
                                    {
                                        if (pData[startIndex + i] == 0)
                                        {
                                            // Summary lines end in "\n" only, not "\r\n", so the
                                            // final strip never removes them.
                                            retValue += Convert.ToString(pData[startIndex + i], 2).PadLeft(8, '0') + "从第" + (i * 8).ToString() + "段到第" + ((i + 1) * 8).ToString() + "都已收到\n";
                                        }
                                        else if (pData[startIndex + i] == 0xFF)
                                        {
                                            retValue += Convert.ToString(pData[startIndex + i], 2).PadLeft(8, '0') + "从第" + (i * 8).ToString() + "段到第" + ((i + 1) * 8).ToString() + "都没收到\n";
                                        }
                                        else
                                        {
                                            j = 1;
                                            // Convert.ToString(…, 2).PadLeft(8, '0') prints the
                                            // most significant bit first, so 0x05 shows
                                            // "00000101". The list that follows starts from bit 0,
                                            // so segments 8i+1 and 8i+3 are reported missing.
                                            retValue += Convert.ToString(pData[startIndex + i], 2).PadLeft(8, '0') + "\n";
                                            while (j <= 8)
                                            {
                                                if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                                {
                                                    int f = (i * 8) + j;
                                                    retValue += "第" + f.ToString() + "段未收到 \r\n";
                                                }
                                                else
                                                {
                                                    int f = (i * 8) + j;
                                                    retValue += "第" + f.ToString() + "段已收到 \r\n";
                                                }
                                                j++;
                                            }
                                        }


                                    }
                                }
                            }
                            break;
                        case 27:
                            // Fn 27 has two status words, each read from the byte at startIndex.
                            if (strSubItemName.IndexOf("电表运行状态字") >= 0)
                            {
                                // The meter run word uses bits 0, 1, 2, 4 and 5. Bits 3, 6 and 7
                                // are not reported.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "抄表方式 : 手动 \r\n";
                                }
                                else
                                {
                                    retValue += "抄表方式 : 自动 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "最大需量积算方式 : 区间 \r\n";
                                }
                                else
                                {
                                    retValue += "最大需量积算方式 : 滑差 \r\n";
                                }
                                if ((pData[startIndex] & 4) > 0)
                                {
                                    retValue += "电池电压 : 欠压 \r\n";
                                }
                                else
                                {
                                    retValue += "电池电压 : 正常 \r\n";
                                }
                                if ((pData[startIndex] & 16) > 0)
                                {
                                    retValue += "有功电能方向 : 反向 \r\n";
                                }
                                else
                                {
                                    retValue += "有功电能方向 : 正向 \r\n";
                                }
                                if ((pData[startIndex] & 32) > 0)
                                {
                                    retValue += "无功电能方向 : 反向 \r\n";
                                }
                                else
                                {
                                    retValue += "无功电能方向 : 正向 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("电网状态字") >= 0)
                            {
                                // The grid word uses bits 0–2 for phase power loss and bits 4–6
                                // for phase over-voltage. Bits 3 and 7 are not reported.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "A相断电 : 断电 \r\n";
                                }
                                else
                                {
                                    retValue += "A相断电 : 正常 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "B相断电 : 断电 \r\n";
                                }
                                else
                                {
                                    retValue += "B相断电 : 正常 \r\n";
                                }
                                if ((pData[startIndex] & 4) > 0)
                                {
                                    retValue += "C相断电 : 断电 \r\n";
                                }
                                else
                                {
                                    retValue += "C相断电 : 正常 \r\n";
                                }
                                if ((pData[startIndex] & 16) > 0)
                                {
                                    retValue += "A相过压 : 过压 \r\n";
                                }
                                else
                                {
                                    retValue += "A相过压 : 正常 \r\n";
                                }
                                if ((pData[startIndex] & 32) > 0)
                                {
                                    retValue += "B相过压 : 过压 \r\n";
                                }
                                else
                                {
                                    retValue += "B相过压 : 正常 \r\n";
                                }
                                if ((pData[startIndex] & 64) > 0)
                                {
                                    retValue += "C相过压 : 过压 \r\n";
                                }
                                else
                                {
                                    retValue += "C相过压 : 正常 \r\n";
                                }
                            }
                            break;
                        case 65:
                            // Fn 65 run mode is another exact-name match. Bits 0–7 map in order to
                            // the eight labels in yxfs, each reported as valid or invalid.
                            if (strSubItemName == "运行方式")
                            {
                                string[] yxfs = { "当地控制", "远方控制", "硬件闭锁", "软件闭锁", "过压闭锁", "设备故障闭锁", "执行回路故障闭锁", "备用" };
                                byte yxzt = pData[startIndex];
                                for (int i = 0; i < 8; i++)
                                {
                                    if ((yxzt & (int)Math.Pow(2, i)) > 0)
                                    {
                                        retValue += yxfs[i] + ":有效\r\n";
                                    }
                                    else
                                    {
                                        retValue += yxfs[i] + ":无效\r\n";
                                    }
                                }
                            }
                            else if (strSubItemName.IndexOf("投切状态") > 0)
                            {
                                // Two bytes are combined low-byte-first: 0x03, 0x01 gives 0x0103,
                                // so groups 1, 2 and 9 are switched in. Only bits 0–8 are read, so
                                // the upper seven bits of the second byte are ignored.
                                int tqzt = pData[startIndex] + pData[startIndex + 1] * 256;
                                for (int i = 1; i <= 9; i++)
                                {
                                    if ((tqzt & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += "电容器" + i.ToString() + "组的投切状态: 投入\r\n";
                                    }
                                    else
                                    {
                                        retValue += "电容器" + i.ToString() + "组的投切状态: 切除\r\n";
                                    }
                                }
                            }
                            break;
                        case 183:
                            // Fn 183 current switch info: the low nibble is the trip type, where
                            // 0–13 have labels and 14 or 15 add nothing. The upper bits then give
                            // the phase, lock state and open/closed state.
                            if (strSubItemName.IndexOf("当前开关信息") >= 0)
                            {
                                int tzlx = pData[startIndex] & 0x0F;
                                if (tzlx == 0)
                                {
                                    retValue += "漏电跳闸 \r\n";
                                }
                                else if (tzlx == 1)
                                {
                                    retValue += "突变跳闸 \r\n";
                                }
                                else if (tzlx == 2)
                                {
                                    retValue += "特波跳闸 \r\n";
                                }
                                else if (tzlx == 3)
                                {
                                    retValue += "过载跳闸 \r\n";
                                }
                                else if (tzlx == 4)
                                {
                                    retValue += "短路跳闸 \r\n";
                                }
                                else if (tzlx == 5)
                                {
                                    retValue += "欠压跳闸 \r\n";
                                }
                                else if (tzlx == 6)
                                {
                                    retValue += "短路跳闸 \r\n";
                                }
                                else if (tzlx == 7)
                                {
                                    retValue += "手动跳闸 \r\n";
                                }
                                else if (tzlx == 8)
                                {
                                    retValue += "停电跳闸 \r\n";
                                }
                                else if (tzlx == 9)
                                {
                                    retValue += "互感器故障跳闸 \r\n";
                                }
                                else if (tzlx == 10)
                                {
                                    retValue += "远程跳闸 \r\n";
                                }
                                else if (tzlx == 11)
                                {
                                    retValue += "其它原因跳闸 \r\n";
                                }
                                else if (tzlx == 12)
                                {
                                    retValue += "合闸过程中 \r\n";
                                }
                                else if (tzlx == 13)
                                {
                                    retValue += "合闸失败 \r\n";
                                }
                                if ((pData[startIndex] & 16) > 0)
                                {
                                    retValue += "A相过压 : 过压 \r\n";
                                }
                                else
                                {
                                    retValue += "A相过压 : 正常 \r\n";
                                }
                                // Bits 4–5 name the phase: 48 is C, 32 is B and 16 is A. A value
                                // of 0 adds no phase line.
                                if ((pData[startIndex] & 48) == 48)
                                {
                                    retValue += "C相 \r\n";
                                }
                                else if ((pData[startIndex] & 48) == 32)
                                {
                                    retValue += "B相 \r\n";
                                }
                                else if ((pData[startIndex] & 48) == 16)
                                {
                                    retValue += "A相 \r\n";
                                }
                                // Bit 6 reports locked or unlocked.
                                if ((pData[startIndex] & 64) > 0)
                                {
                                    retValue += "锁死 \r\n";
                                }
                                else
                                {
                                    retValue += "未锁死 \r\n";
                                }
                                // Bit 7 reports open (分闸) or closed (合闸).
                                if ((pData[startIndex] & 128) > 0)
                                {
                                    retValue += "分闸状态 \r\n";
                                }
                                else
                                {
                                    retValue += "合闸状态 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("开关功能设定字") >= 0)
                            {
                                // The function word has one on/off flag per bit, 0 to 7. Bit 7
                                // chooses between the 30mA and 50mA action values, not an on/off
                                // state.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "久压保护功能 : 开启 \r\n";
                                }
                                else
                                {
                                    retValue += "久压保护功能 : 关闭 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "过压保护功能 : 开启 \r\n";
                                }
                                else
                                {
                                    retValue += "过压保护功能 : 关闭 \r\n";
                                }
                                if ((pData[startIndex] & 4) > 0)
                                {
                                    retValue += "突变保护功能 : 开启 \r\n";
                                }
                                else
                                {
                                    retValue += "突变保护功能 : 关闭 \r\n";
                                }
                                if ((pData[startIndex] & 8) > 0)
                                {
                                    retValue += "缓变保护功能 : 开启 \r\n";
                                }
                                else
                                {
                                    retValue += "缓变保护功能 : 关闭 \r\n";
                                }
                                if ((pData[startIndex] & 16) > 0)
                                {
                                    retValue += "特波保护功能 : 开启 \r\n";
                                }
                                else
                                {
                                    retValue += "特波保护功能 : 关闭 \r\n";
                                }
                                if ((pData[startIndex] & 32) > 0)
                                {
                                    retValue += "自动跟踪功能 : 开启 \r\n";
                                }
                                else
                                {
                                    retValue += "自动跟踪功能 : 关闭 \r\n";
                                }
                                if ((pData[startIndex] & 64) > 0)
                                {
                                    retValue += "告警功能 : 允许 \r\n";
                                }
                                else
                                {
                                    retValue += "告警功能 : 禁止 \r\n";
                                }
                                if ((pData[startIndex] & 128) > 0)
                                {
                                    retValue += "特波动作值 : 30mA \r\n";
                                }
                                else
                                {
                                    retValue += "特波动作值 : 50mA \r\n";
                                }
                            }
                            break;
                        case 184:
                            // Fn 184 repeats the Fn 183 switch-info decode under the trip-type
                            // keyword, reading the same bit layout from the byte at startIndex.
                            if (strSubItemName.IndexOf("跳闸类型") >= 0)
                            {
                                int tzlx = pData[startIndex] & 0x0F;
                                if (tzlx == 0)
                                {
                                    retValue += "漏电跳闸 \r\n";
                                }
                                else if (tzlx == 1)
                                {
                                    retValue += "突变跳闸 \r\n";
                                }
                                else if (tzlx == 2)
                                {
                                    retValue += "特波跳闸 \r\n";
                                }
                                else if (tzlx == 3)
                                {
                                    retValue += "过载跳闸 \r\n";
                                }
                                else if (tzlx == 4)
                                {
                                    retValue += "短路跳闸 \r\n";
                                }
                                else if (tzlx == 5)
                                {
                                    retValue += "欠压跳闸 \r\n";
                                }
                                else if (tzlx == 6)
                                {
                                    retValue += "短路跳闸 \r\n";
                                }
                                else if (tzlx == 7)
                                {
                                    retValue += "手动跳闸 \r\n";
                                }
                                else if (tzlx == 8)
                                {
                                    retValue += "停电跳闸 \r\n";
                                }
                                else if (tzlx == 9)
                                {
                                    retValue += "互感器故障跳闸 \r\n";
                                }
                                else if (tzlx == 10)
                                {
                                    retValue += "远程跳闸 \r\n";
                                }
                                else if (tzlx == 11)
                                {
                                    retValue += "其它原因跳闸 \r\n";
                                }
                                else if (tzlx == 12)
                                {
                                    retValue += "合闸过程中 \r\n";
                                }
                                else if (tzlx == 13)
                                {
                                    retValue += "合闸失败 \r\n";
                                }
                                if ((pData[startIndex] & 16) > 0)
                                {
                                    retValue += "A相过压 : 过压 \r\n";
                                }
                                else
                                {
                                    retValue += "A相过压 : 正常 \r\n";
                                }
                                if ((pData[startIndex] & 48) == 48)
                                {
                                    retValue += "C相 \r\n";
                                }
                                else if ((pData[startIndex] & 48) == 32)
                                {
                                    retValue += "B相 \r\n";
                                }
                                else if ((pData[startIndex] & 48) == 16)
                                {
                                    retValue += "A相 \r\n";
                                }
                                if ((pData[startIndex] & 64) > 0)
                                {
                                    retValue += "锁死 \r\n";
                                }
                                else
                                {
                                    retValue += "未锁死 \r\n";
                                }
                                if ((pData[startIndex] & 128) > 0)
                                {
                                    retValue += "分闸状态 \r\n";
                                }
                                else
                                {
                                    retValue += "合闸状态 \r\n";
                                }
                            }
                            break;
                        default:
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                    }
                    break;
                // AFN "0E": event-record flags. Every branch needs a keyword in the name, and each
                // reads from the byte at startIndex, except Fn 15, Fn 16 and Fn 18, which read
                // neighbouring bytes as well.
                case "0E":
                    switch (iFn)
                    {
                        case 1:
                            // Fn 1: bit 0 flags an initialization event and bit 1 a version
                            // change.
                            if (strSubItemName.IndexOf("事件标志") >= 0)
                            {
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "终端进行参数及数据区初始化，记录初始化时间 \r\n";
                                }
                                else
                                {
                                    retValue += "无初始化发生 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "终端版本变更，记录变更时间和变更前后版本号 \r\n";
                                }
                                else
                                {
                                    retValue += "版本未变更  \r\n";
                                }
                            }
                            break;
                        case 4:
                            if (strSubItemName.IndexOf("状态变位") >= 0)
                            {
                                // Fn 4: bit i-1 says whether state input i changed.
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += "状态量" + i.ToString() + "发生变位 \r\n";
                                    }
                                    else
                                    {
                                        retValue += "状态量" + i.ToString() + "无变位发生 \r\n";
                                    }
                                }
                            }
                            else if (strSubItemName.IndexOf("变位后状态") >= 0)
                            {
                                // The same eight bits, read as the post-change state of each input
                                // (closed or open).
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += i.ToString() + "路状态量的状态: \"合\"状态 \r\n";
                                    }
                                    else
                                    {
                                        retValue += i.ToString() + "路状态量的状态: \"分\"状态 \r\n";
                                    }
                                }
                            }
                            break;
                        case 5:
                            if (strSubItemName.IndexOf("跳闸轮次") >= 0)
                            {
                                // Fn 5: bit i-1 set means control round i tripped.
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += "第 " + i.ToString() + " 个控制轮次跳闸 \r\n";
                                    }
                                    else
                                    {
                                        retValue += "第 " + i.ToString() + " 个控制轮次未跳闸 \r\n";
                                    }
                                }
                            }
                            break;
                        case 6:
                            if (strSubItemName.IndexOf("跳闸轮次") >= 0)
                            {
                                // Fn 6 repeats the round decode under the same keyword.
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += "第 " + i.ToString() + " 个控制轮次跳闸 \r\n";
                                    }
                                    else
                                    {
                                        retValue += "第 " + i.ToString() + " 个控制轮次未跳闸 \r\n";
                                    }
                                }
                            }
                            else if (strSubItemName.IndexOf("功控类别") >= 0)
                            {
                                // Fn 6's category flags use bits 0–3 for the four power-control
                                // types.
                                string[] gkgzts = { "时段控", "厂休控", "营业报停控", "当前功率下浮控" };
                                for (int i = 0; i < 4; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i)) > 0)
                                    {
                                        retValue += gkgzts[i] + ": 有效 \r\n";
                                    }
                                    else
                                    {
                                        retValue += gkgzts[i] + ": 无效 \r\n";
                                    }
                                }
                            }

                            break;
                        case 7:
                            if (strSubItemName.IndexOf("跳闸轮次") >= 0)
                            {
                                // Fn 7 uses the same round decode as Fn 5 and Fn 6.
                                for (int i = 1; i <= 8; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += "第 " + i.ToString() + " 个控制轮次跳闸 \r\n";
                                    }
                                    else
                                    {
                                        retValue += "第 " + i.ToString() + " 个控制轮次未跳闸 \r\n";
                                    }
                                }
                            }
                            else if (strSubItemName.IndexOf("电控类别") >= 0)
                            {
                                // Fn 7's category flags use bits 0 and 1 for monthly and purchase
                                // control.
                                string[] gkgzts = { "月电控", "购电控" };
                                for (int i = 0; i < 2; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i)) > 0)
                                    {
                                        retValue += gkgzts[i] + ": 有效 \r\n";
                                    }
                                    else
                                    {
                                        retValue += gkgzts[i] + ": 无效 \r\n";
                                    }
                                }
                            }

                            break;
                        case 8:
                            if (strSubItemName.IndexOf("变更标志") >= 0)
                            {
                                // Fn 8: bits 0–5 map onto six meter parameters. Bit 5 (maximum
                                // demand) reads as "清零" (cleared), and the other five read as "更改"
                                // (changed).
                                string[] bgbzts = { "费率时段", "编程时间", "抄表日", "脉冲常数", "互感器倍率", "最大需量" };
                                string str = "";
                                for (int i = 0; i <= 5; i++)
                                {
                                    if (i == 5)
                                    {
                                        str = "清零";
                                    }
                                    else
                                    {
                                        str = "更改";
                                    }

                                    if ((pData[startIndex] & (int)Math.Pow(2, i)) > 0)
                                    {
                                        retValue += "电能表" + bgbzts[i] + str + " \r\n";
                                    }
                                    else
                                    {
                                        retValue += "电能表" + bgbzts[i] + "未" + str + "\r\n";
                                    }
                                }
                            }
                            break;
                        case 9:
                            if (strSubItemName.IndexOf("异常标志") >= 0)
                            {
                                // Fn 9: bits 0–2 are the A, B and C phase flags, and bits 6–7 are
                                // the current-loop fault type. For 0x83, bits 0–2 = 3 gives
                                // "A相、B相" and 0x80 / 64 = 2 gives open circuit.
                                int cpdysyxbz = pData[startIndex] & 0x07;
                                int dldydylx = (pData[startIndex] & 0xC0) / 64;
                                string[] cps = { "A相", "B相", "C相" };
                                string cp = "";
                                // All three phases set and none set each get one sentence. Any
                                // other combination, 1 to 6, builds a list of the affected phases.
                                if (cpdysyxbz == 7)
                                {
                                    retValue += "A相、B相、C相均发生异常 \r\n";
                                }
                                else if (cpdysyxbz == 0)
                                {
                                    retValue += "A相、B相、C相均未发生异常 \r\n";
                                }
                                else
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if ((cpdysyxbz & (int)Math.Pow(2, i)) > 0)
                                        {
                                            cp += cps[i] + "、";
                                        }
                                    }
                                    // The list here always has at least one entry, so the
                                    // Substring cannot start from an empty string.
                                    cp = cp.Substring(0, cp.Length - 1) + " 发生异常，其他相未发生异常 \r\n";
                                    retValue += cp;
                                }

                                if (dldydylx == 1)
                                {
                                    retValue += "电流回路的异常类型: 短路 \r\n";
                                }
                                else if (dldydylx == 2)
                                {
                                    retValue += "电流回路的异常类型: 开路 \r\n";
                                }
                                else if (dldydylx == 3)
                                {
                                    retValue += "电流回路的异常类型: 反向 \r\n";
                                }
                                else
                                {
                                    retValue += "电流回路的异常类型: 无效值 \r\n";
                                }
                            }
                            break;
                        case 10:
                            if (strSubItemName.IndexOf("异常标志") >= 0)
                            {
                                // Fn 10 has the same phase layout. For the voltage-loop type, only
                                // 1 (phase break) and 2 (voltage loss) are named, and 0 and 3 both
                                // print "无效值".
                                int cpdysyxbz = pData[startIndex] & 0x07;
                                int dldydylx = (pData[startIndex] & 0xC0) / 64;
                                string[] cps = { "A相", "B相", "C相" };
                                string cp = "";
                                if (cpdysyxbz == 7)
                                {
                                    retValue += "A相、B相、C相均发生异常 \r\n";
                                }
                                else if (cpdysyxbz == 0)
                                {
                                    retValue += "A相、B相、C相均未发生异常 \r\n";
                                }
                                else
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if ((cpdysyxbz & (int)Math.Pow(2, i)) > 0)
                                        {
                                            cp += cps[i] + "、";
                                        }
                                    }
                                    cp = cp.Substring(0, cp.Length - 1) + " 发生异常，其他相未发生异常。\r\n";
                                    retValue += cp;
                                }
                                if (dldydylx == 1)
                                {
                                    retValue += "电压回路的异常类型: 断相 \r\n";
                                }
                                else if (dldydylx == 2)
                                {
                                    retValue += "电压回路的异常类型: 失压 \r\n";
                                }
                                else
                                {
                                    retValue += "电压回路的异常类型: 无效值 \r\n";
                                }
                            }
                            break;
                        case 13:
                            //电能表异常判别阈值
                            if (strSubItemName.IndexOf("异常标志") >= 0)
                            {
                                //示例：编程次数或最大需量清零次数、断相次数、失压次数、停电次数、电池欠压、失流次数
                                string[] dnbycs = { "编程次数或最大需量清零次数", "断相次数", "失压次数", "停电次数", "电池", "失流次数" };
                                string str = "";
                                // Fn 13: bits 0–5 map onto the six counters in dnbycs. Bit 4
                                // (battery) reads as "欠压" (under-voltage) and the others as "变化"
                                // (changed).
                                for (int i = 0; i <= 5; i++)
                                {
                                    if (i == 4) str = "欠压";
                                    else str = "变化";

                                    if ((pData[startIndex] & (int)Math.Pow(2, i)) > 0)
                                    {
                                        retValue += "电能表" + dnbycs[i] + str + " \r\n";
                                    }
                                    else
                                    {
                                        retValue += "电能表" + dnbycs[i] + "未" + str + "\r\n";
                                    }
                                }
                            }

                            break;
                        case 14:
                            // Fn 14: bit 0 decides whether the event is normal and bit 1 whether
                            // it is valid, each with a fixed explanation when clear.
                            if (strSubItemName.IndexOf("属性标志") >= 0)
                            {
                                string jldzt = "";
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "D0置“1”：事件正常" + jldzt + " \r\n";
                                }
                                else
                                {
                                    retValue += "D0置“0”：事件异常，此处是对停电时间有效间隔的判断 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "D1置“1”：事件有效" + jldzt + " \r\n";
                                }
                                else
                                {
                                    retValue += "D1置“0”：事件无效，此处是对停电时间偏差限值的判断 \r\n";
                                }
                            }
                            break;
                        case 15:
                            if (strSubItemName.IndexOf("异常标志") >= 0)
                            {
                                string[] xbmc;
                                string ycxb = "";
                                // Fn 15: bit 7 chooses the current-harmonic or voltage-harmonic
                                // label set. Bits 0–2 then mark which of its three quantities are
                                // abnormal.
                                if ((pData[startIndex] & 128) > 0)
                                {
                                    retValue += "谐波电流越限事件: ";
                                    xbmc = new string[] { "Iab/Ia", "Ib", "Icb/Ic" };
                                }
                                else
                                {
                                    retValue += "谐波电压越限事件: ";
                                    xbmc = new string[] { "Uab/Ua", "Ub", "Ucb/Uc" };
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i)) > 0)
                                    {
                                        ycxb += xbmc[i] + "、";
                                    }
                                }
                                if (ycxb == "")
                                {
                                    retValue += "各项数据均未发生异常 \r\n";
                                }
                                else
                                {
                                    // TrimEnd('、') removes the trailing separator. For example,
                                    // bits 0 and 2 in voltage mode give "Uab/Ua、Ucb/Uc 发生异常".
                                    retValue += ycxb.TrimEnd('、') + " 发生异常 \r\n";
                                }
                            }
                            else if (strSubItemName.IndexOf("谐波越限标志") >= 0)
                            {
                                // Three bytes carry flags 1 to 19 at index 8i + j. Flag 1 is total
                                // distortion and flags 2–19 are the harmonic orders. Byte 1, bit 2
                                // is flag 11, the 11th harmonic.
                                bool zfh;
                                string gjjxx = string.Empty;
                                for (int i = 0; i < 3; i++)
                                {
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        zfh = (i * 8) + j > 19;
                                        // Index 20 and above leaves the inner loop, so only bits
                                        // 0–2 of the third byte are read.
                                        if (zfh) break;
                                        if ((i * 8) + j == 1) gjjxx = "总畸变谐波越限标志: ";
                                        else gjjxx = ((i * 8) + j).ToString() + "次谐波越限标志: ";

                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            retValue += gjjxx + " 越限\r\n";
                                        }
                                        else
                                        {
                                            retValue += gjjxx + " 未越限\r\n";
                                        }
                                    }
                                }
                            }


                            break;
                        case 16:
                            if (strSubItemName.IndexOf("越限标志") >= 0)
                            {
                                string jldzt = "";
                                // The occurred/recovered word comes from bit 7 of the byte just
                                // before startIndex, so this branch needs startIndex ≥ 1. The word
                                // appears only on the limit lines whose bit is set.
                                if ((pData[startIndex - 1] & 128) > 0)
                                {
                                    jldzt = "发生";
                                }
                                else
                                {
                                    jldzt = "恢复";
                                }

                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "越上限： 越限" + jldzt + " \r\n";
                                }
                                else
                                {
                                    retValue += "越上限： 未越限 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "越下限： 越限" + jldzt + " \r\n";
                                }
                                else
                                {
                                    retValue += "越下限： 未越限 \r\n";
                                }
                            }
                            break;
                        case 17:
                            if (strSubItemName.IndexOf("异常标志") >= 0)
                            {
                                // Fn 17: bit 0 is voltage imbalance over-limit and bit 1 is
                                // current imbalance over-limit.
                                if ((pData[startIndex] & 1) > 0)
                                {
                                    retValue += "电压不平衡度越限： 有效 \r\n";
                                }
                                else
                                {
                                    retValue += "电压不平衡度越限： 无效 \r\n";
                                }
                                if ((pData[startIndex] & 2) > 0)
                                {
                                    retValue += "电流不平衡度越限： 有效 \r\n";
                                }
                                else
                                {
                                    retValue += "电流不平衡度越限： 无效\r\n";
                                }
                            }
                            break;
                        case 18:
                            if (strSubItemName.IndexOf("异常标志") >= 0)
                            {
                                //各分项标志
                                string[] bz = { "过压", "装置故障", "执行回路故障" };
                                // Fn 18: bits 0–2 mark over-voltage, device fault and
                                // execution-loop fault.
                                for (int i = 0; i <= 2; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i)) > 0)
                                    {
                                        retValue += bz[i] + ": 有效 \r\n";
                                    }
                                    else
                                    {
                                        retValue += bz[i] + ": 无效 \r\n";
                                    }
                                }
                            }
                            else if (strSubItemName.IndexOf("电容器组标志") >= 0)
                            {
                                // Capacitor groups 1–9 take the eight bits of the first byte plus
                                // bit 0 of the second byte, with group number 8i + j.
                                int dqzsx = 0;
                                string zszcdqz = "";
                                for (int i = 0; i < 2; i++)
                                {
                                    for (int j = 1; j <= 8; j++)
                                    {
                                        dqzsx = (i * 8) + j;
                                        // Leaving at group 10 stops the inner loop after bit 0 of
                                        // the second byte. The outer loop ends there too.
                                        if (dqzsx > 9)
                                            break;

                                        if ((pData[startIndex + i] & (int)Math.Pow(2, j - 1)) > 0)
                                        {
                                            zszcdqz += dqzsx.ToString()+"、";
                                        }
                                    }
                                }
                                
                                // The all-locked case is checked first: 0xFF in the first byte and
                                // bit 0 set in the second. Otherwise the set groups are listed;
                                // for example, 0x05 and 0x01 give "第1、3、9组".
                                if (pData[startIndex] == 0xff && (pData[startIndex + 1] & 0x01) > 0)
                                {
                                    retValue += "第1~9组电容器组都自锁\r\n";
                                }
                                else if (zszcdqz == "")
                                {
                                    retValue += "第1~9组电容器组都未自锁\r\n";
                                }
                                else
                                {
                                    zszcdqz = zszcdqz.Substring(0, zszcdqz.Length - 1);
                                    retValue += "第" + zszcdqz + "组电容器组自锁,其他组未自锁 \r\n";
                                }
                            }
                            break;
                        case 24:
                            if (strSubItemName.IndexOf("越限标志") >= 0)
                            {
                                // Fn 24 uses the same phase layout as Fn 9. Bits 6–7 = 1 means
                                // above the upper-upper limit, 2 means below the lower-lower
                                // limit, and 0 or 3 prints "备用".
                                int cpdysyxbz = pData[startIndex] & 0x07;
                                int dldydylx = (pData[startIndex] & 0xC0) / 64;
                                string[] cps = { "A相", "B相", "C相" };
                                string cp = "";
                                if (cpdysyxbz == 7)
                                {
                                    retValue += "A相、B相、C相均发生越限 \r\n";
                                }
                                else if (cpdysyxbz == 0)
                                {
                                    retValue += "A相、B相、C相均未发生越限 \r\n";
                                }
                                else
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if ((cpdysyxbz & (int)Math.Pow(2, i)) > 0)
                                        {
                                            cp += cps[i] + "、";
                                        }
                                    }
                                    cp = cp.Substring(0, cp.Length - 1) + " 发生越限，其他相未发生越限 \r\n";
                                    retValue += cp;
                                }

                                if (dldydylx == 1)
                                {
                                    retValue += "电压越限类型: 越上上限 \r\n";
                                }
                                else if (dldydylx == 2)
                                {
                                    retValue += "电压越限类型: 越下下限 \r\n";
                                }
                                else
                                {
                                    retValue += "电压越限类型: 备用 \r\n";
                                }
                            }
                            break;
                        case 25:
                            if (strSubItemName.IndexOf("越限标志") >= 0)
                            {
                                // Fn 25 uses the same layout for current. Bits 6–7 = 1 and 2 name
                                // the two over-limit grades, and the other values print "备用".
                                int cpdysyxbz = pData[startIndex] & 0x07;
                                int dldydylx = (pData[startIndex] & 0xC0) / 64;
                                string[] cps = { "A相", "B相", "C相" };
                                string cp = "";
                                if (cpdysyxbz == 7)
                                {
                                    retValue += "A相、B相、C相均发生越限 \r\n";
                                }
                                else if (cpdysyxbz == 0)
                                {
                                    retValue += "A相、B相、C相均未发生越限 \r\n";
                                }
                                else
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if ((cpdysyxbz & (int)Math.Pow(2, i)) > 0)
                                        {
                                            cp += cps[i] + "、";
                                        }
                                    }
                                    cp = cp.Substring(0, cp.Length - 1) + " 发生越限，其他相未发生越限 \r\n";
                                    retValue += cp;
                                }

                                if (dldydylx == 1)
                                {
                                    retValue += "电流越限类型: 越上上限 \r\n";
                                }
                                else if (dldydylx == 2)
                                {
                                    retValue += "电流越限类型: 越上限 \r\n";
                                }
                                else
                                {
                                    retValue += "电流越限类型: 备用 \r\n";
                                }
                            }
                            break;
                        case 26:
                            if (strSubItemName.IndexOf("越限标志") >= 0)
                            {
                                // Fn 26 has no phase flags. Only bits 6–7 are read for the
                                // apparent-power over-limit grade.
                                int dldydylx = (pData[startIndex] & 0xC0) / 64;

                                if (dldydylx == 1)
                                {
                                    retValue += "视在功率越限类型: 越上上限 \r\n";
                                }
                                else if (dldydylx == 2)
                                {
                                    retValue += "视在功率越限类型: 越上限 \r\n";
                                }
                                else
                                {
                                    retValue += "视在功率越限类型: 备用 \r\n";
                                }
                            }
                            break;
                        case 34:
                            if (strSubItemName.IndexOf("异常标志") >= 0)
                            {
                                //开关对应结构所有相的异常标志(3个相位)
                                int cpdysyxbz = pData[startIndex] & 0x07;
                                //开关对应结构的电流回路异常类型
                                int dldydylx = (pData[startIndex] & 0xC0) / 64;
                                //各个相的静态显示
                                string[] cps = { "A相", "B相", "C相" };
                                string cp = "";
                                if (cpdysyxbz == 7)
                                {
                                    retValue += "A相、B相、C相均有事件 \r\n";
                                }
                                else if (cpdysyxbz == 0)
                                {
                                    retValue += "A相、B相、C相均无事件 \r\n";
                                }
                                else
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if ((cpdysyxbz & (int)Math.Pow(2, i)) > 0)
                                        {
                                            cp += cps[i] + "、";
                                        }
                                    }
                                    cp = cp.Substring(0, cp.Length - 1) + " 有事件，其他相无事件 \r\n";
                                    retValue += cp;
                                }

                                if (dldydylx == 1)
                                {
                                    retValue += "一次侧短路 \r\n";
                                }
                                else if (dldydylx == 2)
                                {
                                    retValue += "二次侧短路 \r\n";
                                }
                                else
                                {
                                    retValue += "二次侧开路 \r\n";
                                }
                            }
                            break;
                        case 36:
                            // Fn 36 has two sub-items for control-output change flags and
                            // post-change states, both taken from the byte at startIndex.
                            if (strSubItemName.IndexOf("状态变位") >= 0)
                            {
                                for (int i = 1; i <= 4; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += "状态量" + i.ToString() + "发生变位 \r\n";
                                    }
                                    else
                                    {
                                        retValue += "状态量" + i.ToString() + "无变位发生 \r\n";
                                    }
                                    i++;
                                }
                            }
                            else if (strSubItemName.IndexOf("变位后状态") >= 0)
                            {
                                for (int i = 1; i <= 4; i++)
                                {
                                    if ((pData[startIndex] & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        retValue += i.ToString() + "路控制输出的动合、动断触点接入开关跳闸回路状态量的变位标志: \"合\"状态 \r\n";
                                    }
                                    else
                                    {
                                        retValue += i.ToString() + "路控制输出的动合、动断触点接入开关跳闸回路状态量的变位标志: \"分\"状态 \r\n";
                                    }
                                    i++;
                                }
                            }
                            break;
                        default:
                            // AFN 0E default: the raw "BS值:" dump of ByteCount bytes.
                            retValue += "BS值:";
                            for (int i = 0; i < ByteCount; i++)
                            {
                                retValue += " " + GetStringFromByte(pData[startIndex + i]) + "\r\n";
                            }
                            break;
                    }
                    break;
            }
            // Strips exactly one trailing CRLF, so "X\r\n\r\n" becomes "X\r\n". A result that ends
            // in "\n" alone, in " \r\n ", or is shorter than two characters is returned unchanged.
            if (retValue.Length >= 2 && retValue.Substring(retValue.Length - 2, 2) == "\r\n")
            {
                retValue = retValue.Substring(0, retValue.Length - 2);
            }
            return retValue;
        }
        #endregion
    }
}
