/*
 * Checks the SMS PDU encoder against fixed SUBMIT strings for 7-bit, UCS2 and 8-bit content.
 * Checks the decoder against a stored DELIVER and against encoder output rewritten into DELIVER
 * form.
 */
using System;
using CommDevice;
using Xunit;

namespace GWRtuTest.Tests
{
    public class PduCodingTests
    {
        [Theory]
        [InlineData("+46708251358", "hellohello", SMSCode.Bit7, "0011000B916407281553F80000A70AE8329BFD4697D9EC37", 23)]
        [InlineData("8613912345678", "你好", SMSCode.UCS2, "0011000D91683119325476F80008A7044F60597D", 19)]
        [InlineData("8613912345678", "681E001E0068", SMSCode.Bit8, "0011000D91683119325476F80004A706681E001E0068", 21)]
        public void EncodesSmsSubmit(string number, string content, SMSCode code, string pdu, int tpduLength)
        {
            PDU_EnCoding enc = new PDU_EnCoding();
            Assert.Equal(pdu, enc.smsEncodedsms(number, content, code));
            // nLength counts the octets after the leading SMSC-length octet, which is the count
            // AT+CMGS takes: the first case has 48 hex digits, 24 octets, and dropping the leading
            // 00 leaves 23.
            Assert.Equal(tpduLength, enc.nLength);
        }

        [Fact]
        public void DecodesARealSmsDeliver()
        {
            string sender = null, content = null, id = null;
            DateTime time = DateTime.MinValue;
            // code is seeded with Bit8, so the UCS2 assertion proves that DecodingMsg wrote it.
            SMSCode code = SMSCode.Bit8;
            Assert.True(new PDU_DeCoding().DecodingMsg("0891683108501705F0040D91683119325476F8000852401191421523044F60597D",
                ref sender, ref content, ref time, ref code, ref id));
            Assert.Equal("8613912345678", sender);
            Assert.Equal("你好", content);
            Assert.Equal(new DateTime(2025, 4, 11, 19, 24, 51), time);
            Assert.Equal(SMSCode.UCS2, code);
        }

        [Theory]
        [InlineData(SMSCode.Bit7, "Hello [GW] {1+1=2} @home")]
        [InlineData(SMSCode.Bit8, "684A004A0068")]
        [InlineData(SMSCode.UCS2, "主站测试")]
        public void DecodesItsOwnOutputTurnedIntoADeliver(SMSCode code, string text)
        {
            string submit = new PDU_EnCoding().smsEncodedsms("8613900000001", text, code);
            // SUBMIT -> DELIVER: 9-octet SMSC, first octet 04, same OA, PID/DCS, a time stamp instead of MR/VP
            string tpdu = submit.Substring(2);
            // The address length field counts digits, so 13 digits give (13 + 1) / 2 = 7 octets,
            // and oa spans 4 + 14 = 18 hex characters: length, type and digits.
            int daOctets = (Convert.ToInt32(tpdu.Substring(4, 2), 16) + 1) / 2;
            string oa = tpdu.Substring(4, 4 + 2 * daOctets);
            string rest = tpdu.Substring(8 + 2 * daOctets);
            // rest.Substring(0, 4) keeps PID and DCS, the 14-digit time stamp replaces the
            // one-octet validity period, and rest.Substring(6) carries the user data length and
            // the data unchanged.
            string deliver = "0891683108501705F0" + "04" + oa + rest.Substring(0, 4) + "62211131000023" + rest.Substring(6);

            string sender = null, content = null, id = null;
            DateTime time = DateTime.MinValue;
            SMSCode got = SMSCode.Bit7;
            Assert.True(new PDU_DeCoding().DecodingMsg(deliver, ref sender, ref content, ref time, ref got, ref id));
            Assert.Equal("8613900000001", sender);
            Assert.Equal(text, content);
            Assert.Equal(code, got);
            Assert.Equal(new DateTime(2026, 12, 11, 13, 0, 0), time);
        }
    }
}
