/*
 * Checks that AFN 06 answers are parsed into stored values: an F7 answer stores its random number
 * for the F8 key command, and F12 and F13 answers are verified by the machine that GlbData.ESAMNet
 * chooses.
 */
using CommBaseFunc;
using CommInfo;
using DataFrameParse;
using Xunit;

namespace GWRtuTest.Tests
{
    public class KeyManagementTests
    {
        public KeyManagementTests()
        {
            TestSupport.FreshDatabase();
        }

        [Fact]
        public void KeyCommandUsesTheValueStoredFromTheTerminalsAnswer()
        {
            // AFN 06 F7 answer, request type 1: Rand1 and Serial1 are stored for the next F8
            byte[] answer = TestSupport.Hex("68 00 00 00 00 68 88 01 32 01 00 00 06 60 00 00 40 00 01"
                + " 88 77 66 55 44 33 22 11  08 07 06 05 04 03 02 01  00 16");
            int index = 18;
            string text = ParseFunc.ExplainOneFn(answer, "06", 7, ref index);
            Assert.Contains("1-主控公钥更新", text);
            // The eight bytes 88 77 … 11 are stored as hex, last byte first, which gives
            // 1122334455667788.
            Assert.Equal("1122334455667788", GlbDBAccess.m_acs.GetParaSetData("", "", "15", "8", "Rand1"));
            byte[] unit = DatabaseTests.DataUnit("", "", "15", 8, "密钥更新");
            // The F8 unit carries them back in wire order, at offset 147.
            Assert.Equal(TestSupport.Hex("88 77 66 55 44 33 22 11"), TestSupport.Slice(unit, 1 + 2 + 144, 8));
        }

        [Fact]
        public void SessionAnswersAreVerifiedByTheEncryptionMachine()
        {
            // F12 session recovery: length, version, state 01, Eks2(R2), R3, MAC2 -> card reader (ESAMNet 0)
            byte[] f12 = TestSupport.Hex("68 00 00 00 00 68 88 01 32 01 00 00 06 60 00 00 08 01 28 00 01 01"
                + " 11 11 11 11 11 11 11 11 11 11 11 11 11 11 11 11  22 22 22 22 22 22 22 22 22 22 22 22 22 22 22 22"
                + " 33 33 33 33  00 16");
            GlbData.ESAMNet = 0;
            int index = 18;
            string text = ParseFunc.ExplainOneFn(f12, "06", 12, ref index);
            Assert.Contains("验证成功", text);
            // Parsing moves past all 40 bytes of the unit, length field included, from 18 to 58.
            Assert.Equal(58, index);
            // Messages2 keeps the bytes after the length field in wire order, unlike Rand1.
            Assert.Equal("0101" + new string('1', 32) + new string('2', 32) + "33333333",
                GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "Messages2"));

            // F13 negotiation answer: R3 and MAC -> networked machine (ESAMNet 1)
            byte[] f13 = TestSupport.Hex("68 00 00 00 00 68 88 01 32 01 00 00 06 60 00 00 10 01"
                + " 44 44 44 44 44 44 44 44 44 44 44 44 44 44 44 44  55 55 55 55  00 16");
            GlbData.ESAMNet = 1;
            index = 18;
            text = ParseFunc.ExplainOneFn(f13, "06", 13, ref index);
            // ESAMNet is static and shared with other tests, so it is set back to 0 before the
            // assertion; a failing assertion would otherwise leave it at 1.
            GlbData.ESAMNet = 0;
            Assert.Contains("验证成功", text);
        }
    }
}
