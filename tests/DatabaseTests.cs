using CommBaseFunc;
using DataFrameParse;
using Xunit;

namespace GWRtuTest.Tests
{
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            TestSupport.FreshDatabase();
        }

        [Fact]
        public void DefaultAndPlanValuesAreReadAndWrittenBackSeparately()
        {
            GWDataAccess db = GlbDBAccess.m_acs;
            Assert.Equal("5", db.GetParaSetData("", "", "2", "1", "HeartTime"));
            Assert.Equal("15", db.GetParaSetData("1", "0", "2", "1", "HeartTime"));
            Assert.True(db.UpdateParaSetData("", "", "2", "1", "HeartTime", "7"));
            Assert.True(db.UpdateParaSetData("1", "0", "2", "1", "HeartTime", "9"));
            Assert.Equal("7", db.GetParaSetData("", "", "2", "1", "HeartTime"));
            Assert.Equal("9", db.GetParaSetData("1", "0", "2", "1", "HeartTime"));
            // a plan row that does not exist gives "", not the default
            Assert.Equal("", db.GetParaSetData("1", "0", "2", "26", "VoltTop"));
        }

        [Fact]
        public void DataMarkDescriptionShowsPnOnlyForPnCommands()
        {
            Assert.Equal("终端上行通信口通信参数设置   p0", GlbDBAccess.m_acs.GetDataMarkDiscription("04", 1, 0));
            Assert.Equal("测量点基本参数   pn 3", GlbDBAccess.m_acs.GetDataMarkDiscription("04", 25, 3));
            Assert.Equal("", GlbDBAccess.m_acs.GetDataMarkDiscription("04", 40, 0));
        }

        internal static byte[] DataUnit(string plan, string info, string cmdType, int fn, string name)
        {
            byte[] frame = new byte[8192];
            int n = MakeFrameFunc.MakeFrame_SetPara(plan, info, cmdType, ref frame, 18, fn, name);
            byte[] unit = new byte[n];
            System.Array.Copy(frame, 18, unit, 0, n);
            return unit;
        }

        [Fact]
        public void CommandsOfEachTypeAreBuiltFromTheStoredValues()
        {
            // AFN 04 F1: RTS 5, delay 0, timeout 30 with 3 retries, CON flags, heartbeat
            Assert.Equal(TestSupport.Hex("05 00 1E 30 01 05"), DataUnit("", "", "2", 1, "终端上行通信口通信参数设置"));
            Assert.Equal(TestSupport.Hex("05 00 1E 30 01 0F"), DataUnit("1", "0", "2", 1, "终端上行通信口通信参数设置"));
            // AFN 04 F3: IP, port, backup IP, port, APN
            Assert.Equal(TestSupport.Hex("C0 A8 01 64 29 23 C0 A8 01 65 29 23 43 4D 4E 45 54 00 00 00 00 00 00 00 00 00 00 00"),
                DataUnit("", "", "2", 3, "主站IP地址和端口"));
            // AFN 05 F31: the stored GS01 time
            Assert.Equal(TestSupport.Hex("00 00 12 15 01 24"), DataUnit("", "", "3", 31, "对时命令"));
            // AFN 0A F10: count and point numbers in wire order
            Assert.Equal(TestSupport.Hex("01 00 01 00"), DataUnit("", "", "1", 10, "终端电能表/交流采样装置配置参数"));
            // AFN 0C F2 has no data unit
            Assert.Empty(DataUnit("", "", "4", 2, "终端日历时钟"));
        }

        [Fact]
        public void FixedLengthUnitsKeepTheirLength()
        {
            // AFN 04 F241 search times: two 2-byte fields
            Assert.Equal(TestSupport.Hex("00 00 00 00"), DataUnit("", "", "2", 241, "搜表时间设置"));
            // AFN 04 F36 for plan 1, which holds no MonthMax
            Assert.Equal(TestSupport.Hex("00 00 00 00"), DataUnit("1", "0", "2", 36, "终端上行通信流量门限设置"));
        }

        [Fact]
        public void TableDrivenAnswerIsExplainedByItsRules()
        {
            // AFN 0A F1 answer: RTS 5, delay 0, timeout 30 s with 3 retries, CON 01, heartbeat 5
            byte[] answer = TestSupport.Hex("68 00 00 00 00 68 88 01 32 01 00 00 0A 60 00 00 01 00 05 00 1E 30 01 05 00 16");
            int index = 18;
            string text = ParseFunc.ExplainOneFn(answer, "0A", 1, ref index);
            Assert.Contains("F1:终端上行通信口通信参数设置", text);
            Assert.Contains("确认超时时间：30 秒", text);
            Assert.Contains("重发次数：3 次", text);
            Assert.Equal(24, index);

            // AFN 0C F2: the terminal's clock
            byte[] clock = TestSupport.Hex("68 00 00 00 00 68 88 01 32 01 00 00 0C 60 00 00 02 00 30 25 15 13 F2 26 00 16");
            index = 18;
            text = ParseFunc.ExplainOneFn(clock, "0C", 2, ref index);
            Assert.Contains("2026年12月13日15时25分30秒", text);

            index = 18;
            Assert.Equal("相应的解析规则未制定，无法解析！", ParseFunc.ExplainOneFn(clock, "0C", 3, ref index));
            Assert.Equal(-1, index);
        }

        [Fact]
        public void EventAnswerIsExplainedByTheErcRules()
        {
            // AFN 0E F1: EC1 EC2 Pm Pn, then ERC14 Le=10, power off and power on times (GS15)
            byte[] answer = TestSupport.Hex("68 00 00 00 00 68 88 01 32 01 00 00 0E 60 00 00 01 00 01 00 00 01"
                + " 0E 0A 30 08 12 12 26 45 09 12 12 26  00 16");
            int index = 18;
            string text = ParseFunc.ExplainOneFn(answer, "0E", 1, ref index);
            Assert.Contains("终端停/上电事件", text);
            Assert.Contains("2026年12月12日08时30分", text);
            Assert.Contains("2026年12月12日09时45分", text);
        }
    }
}
