/*
 * Checks the byte and text helpers of BaseFunction, and the signed number coding of
 * MakeFrameFunc.MakeUpData, against worked values.
 */
using System;
using CommBaseFunc;
using DataFrameParse;
using Xunit;

namespace GWRtuTest.Tests
{
    public class BaseFunctionTests
    {
        [Fact]
        public void CheckSumIsTheByteSumOfTheRange()
        {
            byte[] frame = TestSupport.Hex("68 32 00 32 00 68 4B 01 32 01 00 02 0A 61 00 00 01 00 ED 16");
            Assert.Equal(0xED, BaseFunction.CheckSum(frame, 6, 12));
            // 0x80 + 0x80 wraps to 0x00, so the sum keeps only its low byte.
            Assert.Equal(0x00, BaseFunction.CheckSum(new byte[] { 0x80, 0x80 }, 0, 2));
        }

        [Fact]
        public void BcdConvertsBothWays()
        {
            Assert.Equal(0x59, BaseFunction.GetBCDFromByte(59));
            Assert.Equal(59, BaseFunction.GetByteFromBCD(0x59));
            Assert.Equal(0x3C, BaseFunction.GetByteFromstrHex("3C"));
        }

        [Fact]
        public void PaddingIsOnTheLeft()
        {
            Assert.Equal("0005", BaseFunction.IntToSpecStr(5, 4, "0"));
            Assert.Equal("FFFF12", BaseFunction.PadStr("12", 6, "F"));
            Assert.Equal("00", BaseFunction.PadStr(null, 2, "0"));
        }

        [Fact]
        public void SignedFormatsKeepTheSignInBit7OfTheTopByte()
        {
            byte[] f = new byte[3];
            // GS25 has three decimals, so -1.5 is the digits 001500 written low byte first as 00
            // 15 00, with bit 7 of the top byte set; GS05 has one decimal, so -12.5 is 125,
            // written as 25 01 with 0x80 added to the top byte.
            MakeFrameFunc.MakeUpData(ref f, 0, "-1.5", "GS25", 3);
            Assert.Equal(TestSupport.Hex("00 15 80"), f);
            MakeFrameFunc.MakeUpData(ref f, 0, "-12.5", "GS05", 2);
            Assert.Equal(TestSupport.Hex("25 81"), new byte[] { f[0], f[1] });
        }

        [Fact]
        public void Gs01TextHoldsSecondsFirstAndTheWeekdayInTheMonthByte()
        {
            // 2026-12-13 is a Sunday: week 7 in bits 5-7 of the month byte
            Assert.Equal("30251513F226",
                BaseFunction.ConvertDataTimeToGS01(new DateTime(2026, 12, 13, 15, 25, 30)));
            // Weekday 7 is Sunday, the same code that the month byte above carries.
            Assert.Equal("星期日", BaseFunction.GetWeekIndexName(7));
        }
    }
}
