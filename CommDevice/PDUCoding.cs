/*
 * Encodes outgoing SMS-SUBMIT PDUs as hex text and decodes received SMS-DELIVER PDUs, for the
 * 7-bit default alphabet with its escape table, 8-bit data carried as hex text, and UCS2.
 * GsmAlphabet holds the character tables and the septet packing that both directions share.
 * PDU_EnCoding maps characters to septets and packs them, and PDU_DeCoding unpacks septets and
 * maps them back. The encoder leaves the TPDU length in nLength for the caller's AT+CMGS. The
 * decoder returns its results through ref parameters and turns any parse failure into false.
 */
using System;
using System.Text;

namespace CommDevice
{
    /// <summary>
    /// GSM 03.38 默认字母表，7bit编码和解码共用
    /// </summary>
    internal static class GsmAlphabet
    {
        /// <summary>
        /// The position of a character in Basic is its septet value: '@' is 0, the escape is 0x1B
        /// and 'A' is 0x41. Encoding and decoding both index this string, so its order must not
        /// change.
        /// </summary>
        public const string Basic =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\x1bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        // 扩展表(前缀0x1B)：字符与其编码
        public const string ExtChars = "\f^{}\\[~]|€";
        /// <summary>
        /// Paired by position with ExtChars: ExtCodes[i] is the septet sent after the 0x1B escape
        /// for ExtChars[i]. For example '{' at index 2 goes out as 0x1B 0x28.
        /// </summary>
        public static readonly byte[] ExtCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };

        /// <summary>
        /// 把septet按低位在前压缩成字节
        /// </summary>
        public static byte[] Pack(byte[] septets, int count)
        {
            // Seven bits per septet, rounded up to whole bytes: 8 septets make 7 bytes, and 3
            // septets make (21+7)/8 = 3.
            byte[] packed = new byte[(count * 7 + 7) / 8];
            for (int i = 0; i < count; i++)
            {
                int bit = i * 7;
                // Septet i starts at bit 7i. After the shift it can reach past bit 7, and that
                // overflow goes to the next byte. For example, septet 1 puts its lowest bit in bit
                // 7 of byte 0 and its other six bits in byte 1. The overflow write is skipped when
                // there is no next byte.
                int v = septets[i] << (bit % 8);
                packed[bit / 8] |= (byte)v;
                if (bit / 8 + 1 < packed.Length)
                    packed[bit / 8 + 1] |= (byte)(v >> 8);
            }
            return packed;
        }

        /// <summary>
        /// 从字节中取出count个septet
        /// </summary>
        public static byte[] Unpack(byte[] data, int start, int count)
        {
            byte[] septets = new byte[count];
            for (int i = 0; i < count; i++)
            {
                int bit = i * 7;
                // Two bytes are read as a little-endian 16-bit window, so a septet that crosses a
                // byte boundary is joined back together. At the end of data only one byte is used.
                int v = data[start + bit / 8];
                if (start + bit / 8 + 1 < data.Length)
                    v |= data[start + bit / 8 + 1] << 8;
                septets[i] = (byte)((v >> (bit % 8)) & 0x7F);
            }
            return septets;
        }
    }

    /// <summary>
    /// 短信PDU编码(GSM 03.40 SMS-SUBMIT)，短信中心号码用SIM卡中设置的("00")
    /// </summary>
    public class PDU_EnCoding
    {
        /// <summary>
        /// 最近一次编码的TPDU字节数(不含短信中心部分)，即AT+CMGS的长度
        /// </summary>
        public int nLength;

        /// <summary>
        /// 编码一条短信。Bit8时content为十六进制文本(如"681E0016")，按字节发送
        /// </summary>
        public string smsEncodedsms(string strNumber, string strContent, SMSCode code)
        {
            // The leading "00" is an empty SMSC part, so the modem uses the SIM's centre. The
            // trailing "0" is the high digit of the address-length octet, so the length digit
            // written next has to fit in one hex digit.
            StringBuilder sb = new StringBuilder("0011000");
            string number = strNumber.Trim();
            // A leading "86" also counts as international (type 91) even without '+'. Any other
            // number is sent with type 81.
            bool international = number.StartsWith("+") || number.StartsWith("86");
            number = number.TrimStart('+');
            sb.AppendFormat("{0:X1}{1}", number.Length, international ? "91" : "81");
            sb.Append(SwapSemiOctets(number));
            // After the PID "00" comes the DCS: 04 for 8-bit, 08 for UCS2, 00 for 7-bit. A7 is a
            // relative validity period of 24 hours (12 h + (167-143) * 30 min).
            sb.Append("00");
            sb.Append(code == SMSCode.Bit8 ? "04" : code == SMSCode.UCS2 ? "08" : "00");
            sb.Append("A7");

            byte[] ud;
            int udl;
            if (code == SMSCode.Bit8)
            {
                // Two hex characters make one byte, so "681E0016" gives 4 bytes. An odd last
                // character is ignored, and the data is capped at the 140-byte user-data limit.
                string hex = strContent.Replace(" ", "");
                udl = Math.Min(hex.Length / 2, 140);
                ud = new byte[udl];
                for (int i = 0; i < udl; i++)
                    ud[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            else if (code == SMSCode.UCS2)
            {
                // UTF-16 big-endian uses two bytes per code unit, so 70 units fill the 140-byte
                // limit. Here udl counts bytes.
                ud = Encoding.BigEndianUnicode.GetBytes(strContent.Length > 70 ? strContent.Substring(0, 70) : strContent);
                udl = ud.Length;
            }
            else
            {
                // In 7-bit mode udl counts septets, up to 160. An extension character takes two
                // septets (escape plus code) and is dropped whole rather than split when only one
                // septet is left. A character in neither table becomes '?', which is 0x3F in Basic
                // too.
                byte[] septets = new byte[160];
                udl = 0;
                foreach (char c in strContent)
                {
                    int ext = GsmAlphabet.ExtChars.IndexOf(c);
                    if (ext >= 0)
                    {
                        if (udl + 2 > 160) break;
                        septets[udl++] = 0x1B;
                        septets[udl++] = GsmAlphabet.ExtCodes[ext];
                        continue;
                    }
                    if (udl + 1 > 160) break;
                    int idx = GsmAlphabet.Basic.IndexOf(c);
                    septets[udl++] = (byte)(idx >= 0 ? idx : '?');
                }
                ud = GsmAlphabet.Pack(septets, udl);
            }
            // This UDL is the septet count for 7-bit and the byte count for 8-bit and UCS2.
            sb.AppendFormat("{0:X2}", udl);
            foreach (byte b in ud)
                sb.AppendFormat("{0:X2}", b);

            // Subtracting 2 removes the "00" SMSC part, and halving turns hex characters into
            // octets: a 30-character string gives 14.
            nLength = (sb.Length - 2) / 2;
            return sb.ToString();
        }

        /// <summary>
        /// 号码按半字节交换，奇数位补F，如"8613912345678"成"683119325476F8"
        /// </summary>
        internal static string SwapSemiOctets(string digits)
        {
            // An odd number of digits gets an F filler before the pairs are swapped, as in the
            // example above.
            if (digits.Length % 2 == 1)
                digits += "F";
            StringBuilder sb = new StringBuilder(digits.Length);
            for (int i = 0; i < digits.Length; i += 2)
                sb.Append(digits[i + 1]).Append(digits[i]);
            return sb.ToString();
        }
    }

    /// <summary>
    /// 短信PDU解码(GSM 03.40 SMS-DELIVER)，含短信中心部分
    /// </summary>
    public class PDU_DeCoding
    {
        /// <summary>
        /// 解一条收到的短信。8bit数据的内容为十六进制文本；MessageID为长短信的"参考号/总条数/序号"
        /// </summary>
        public bool DecodingMsg(string strPdu, ref string strSender, ref string strContent, ref DateTime dtTime, ref SMSCode code, ref string strMessageID)
        {
            // The outputs are reset first, so a false return leaves defaults, plus any field that
            // was filled before the failure (such as the sender).
            strSender = "";
            strContent = "";
            dtTime = new DateTime();
            code = SMSCode.Bit7;
            strMessageID = "";
            try
            {
                // Two hex characters make one byte, and an odd last character is ignored. Non-hex
                // text, a short PDU or a bad date all throw, and the catch turns that into false.
                byte[] pdu = new byte[strPdu.Length / 2];
                for (int i = 0; i < pdu.Length; i++)
                    pdu[i] = Convert.ToByte(strPdu.Substring(2 * i, 2), 16);

                // pdu[0] is the length of the SMSC part in octets, so the TPDU starts right after
                // it.
                int pos = 1 + pdu[0];
                int fo = pdu[pos++];
                // The low two bits of the first octet give the message type. Only 00 (SMS-DELIVER)
                // is decoded; anything else returns false.
                if ((fo & 0x03) != 0)
                    return false;

                int oaDigits = pdu[pos++];
                int toa = pdu[pos++];
                // The address length counts semi-octets, so 13 digits take 7 octets. With
                // type-of-number bits 101 the sender is alphanumeric packed text, and digits*4/7
                // turns the semi-octet count into septets: 14 semi-octets become 8 septets.
                int oaOctets = (oaDigits + 1) / 2;
                if ((toa & 0x70) == 0x50)
                    strSender = SeptetsToString(GsmAlphabet.Unpack(pdu, pos, oaDigits * 4 / 7));
                else
                    strSender = SemiOctets(pdu, pos, oaOctets).Replace("F", "").Substring(0, oaDigits);
                pos += oaOctets;

                pos++;  // PID
                int dcs = pdu[pos++];
                // If DCS bits 7-6 are zero, the alphabet comes from bits 3-2. In group 0xF_ it
                // comes from bit 2, and group 0xE_ is UCS2. Every other group, and the value 3 in
                // the first case, ends up as Bit7.
                int alphabet = (dcs & 0xC0) == 0 ? (dcs >> 2) & 0x03
                             : (dcs & 0xF0) == 0xF0 ? (dcs >> 2) & 0x01
                             : (dcs & 0xF0) == 0xE0 ? 2 : 0;
                code = alphabet == 1 ? SMSCode.Bit8 : alphabet == 2 ? SMSCode.UCS2 : SMSCode.Bit7;

                // The time stamp is seven swapped BCD octets: year, month, day, hour, minute,
                // second and time zone. Years are taken as 20yy, and the zone octet is skipped by
                // the pos += 7 below.
                string ts = SemiOctets(pdu, pos, 6);
                dtTime = new DateTime(2000 + int.Parse(ts.Substring(0, 2)), int.Parse(ts.Substring(2, 2)), int.Parse(ts.Substring(4, 2)),
                                      int.Parse(ts.Substring(6, 2)), int.Parse(ts.Substring(8, 2)), int.Parse(ts.Substring(10, 2)));
                pos += 7;

                int udl = pdu[pos++];
                int udStart = pos;
                int headerOctets = 0;
                // TP-UDHI (0x40) means the user data starts with a header. Its first byte, UDHL,
                // does not count itself, hence the +1.
                if ((fo & 0x40) != 0)
                {
                    headerOctets = pdu[pos] + 1;
                    // Each information element is an identifier, a length and data, and the next
                    // one starts at p + 2 + length. IEI 00 has an 8-bit reference; IEI 08 has a
                    // 16-bit one, so 08 04 12 34 03 01 gives "4660/3/1".
                    for (int p = pos + 1; p < pos + headerOctets; p += 2 + pdu[p + 1])
                    {
                        if (pdu[p] == 0x00)
                            strMessageID = string.Format("{0}/{1}/{2}", pdu[p + 2], pdu[p + 3], pdu[p + 4]);
                        else if (pdu[p] == 0x08)
                            strMessageID = string.Format("{0}/{1}/{2}", pdu[p + 2] * 256 + pdu[p + 3], pdu[p + 4], pdu[p + 5]);
                    }
                }

                if (code == SMSCode.Bit7)
                {
                    // For 7-bit, UDL counts septets including the header, and the header is padded
                    // to a septet boundary. The septets to skip are therefore ceil(header bits /
                    // 7): a 6-octet header (48 bits) skips 7.
                    int skip = (headerOctets * 8 + 6) / 7;
                    byte[] septets = GsmAlphabet.Unpack(pdu, udStart, udl);
                    byte[] text = new byte[udl - skip];
                    Array.Copy(septets, skip, text, 0, text.Length);
                    strContent = SeptetsToString(text);
                }
                else if (code == SMSCode.UCS2)
                {
                    // For UCS2 and 8-bit, UDL counts octets including the header, so the header
                    // length is subtracted.
                    strContent = Encoding.BigEndianUnicode.GetString(pdu, udStart + headerOctets, udl - headerOctets);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = udStart + headerOctets; i < udStart + udl; i++)
                        sb.AppendFormat("{0:X2}", pdu[i]);
                    strContent = sb.ToString();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // 半字节交换的BCD串，如0x31成"13"
        private static string SemiOctets(byte[] data, int start, int count)
        {
            StringBuilder sb = new StringBuilder(count * 2);
            for (int i = start; i < start + count; i++)
                sb.AppendFormat("{0:X1}{1:X1}", data[i] & 0x0F, data[i] >> 4);
            return sb.ToString();
        }

        private static string SeptetsToString(byte[] septets)
        {
            StringBuilder sb = new StringBuilder(septets.Length);
            for (int i = 0; i < septets.Length; i++)
            {
                // After 0x1B the next septet is read as an extension code, and an unknown code
                // becomes a space. A 0x1B in the last position is looked up in Basic like any
                // other septet.
                if (septets[i] == 0x1B && i + 1 < septets.Length)
                {
                    int ext = Array.IndexOf(GsmAlphabet.ExtCodes, septets[++i]);
                    sb.Append(ext >= 0 ? GsmAlphabet.ExtChars[ext] : ' ');
                    continue;
                }
                sb.Append(GsmAlphabet.Basic[septets[i]]);
            }
            return sb.ToString();
        }
    }
}
