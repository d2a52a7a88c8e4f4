/*
 * Turns one data unit of a received frame into readable text, starting at a byte offset and
 * reporting how far it read. ExplainOneFn switches on the strAFN code. For "06" it decodes fixed
 * security layouts by hand, copies the fields into the shared parameter store through
 * GlbDBAccess.m_acs, and in two cases runs a session check. "00", "0F", "02" and "0E" are also
 * decoded by hand. Any other code falls through to a rule-driven parser that loads ordered field
 * rows from the GwCmd and GwCmdParse tables and reads each row's ByteCount bytes in turn; some
 * CalcMark values mark count fields that make later rows repeat. The ref iIndex carries the cursor
 * in and out, and a value of -1 tells the caller the parse failed.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using CommInfo;
using CommBaseFunc;
using System.Windows.Forms;

namespace DataFrameParse
{
    public partial class ParseFunc
    {
        /// <summary>
        /// Decodes the unit numbered iFn under strAFN, reading pData from offset iIndex. On success
        /// it returns the display text and leaves iIndex just past the last byte it consumed, so a
        /// caller can chain calls for the units that follow. On a detected error it returns a short
        /// message instead and sets iIndex to -1. Any text built before such an error is dropped,
        /// except on the "0E" path, which returns what it has so far.
        /// </summary>
        public static string ExplainOneFn(byte[] pData, String strAFN, int iFn, ref int iIndex)
        {
            // iPos is the working cursor for the whole method. iIndex is written back only at the
            // exit points, so an early return can store -1 without leaving a half-advanced offset
            // in the caller's variable.
            int iPos = iIndex;
            // Holds the result of the local session-confirm check in the "06" F13 branch; no other
            // branch reads or writes it.
            int iVerifyResult = -1;
            // Accumulates the text for the hand-decoded "00", "0F", "02" and "0E" codes. It starts
            // empty so that "0E" can append its header straight onto it.
            string returnStr = "";
            // Each hand-decoded strAFN returns from inside its own case. Only the default case
            // breaks out, which sends unknown codes to the database-rule parser further down.
            switch (strAFN)
            {
                case "06":
                    // The "06" branch builds its text in its own builder, framed by an "F<n>:"
                    // header and a line of plus signs as a footer.
                    StringBuilder stringBuilder06 = new StringBuilder();
                    stringBuilder06.Append("++++++++  F" + iFn.ToString() + ":");
                    switch (iFn)
                    {
                        // F5 layout is 8 bytes of terminal random number followed by 8 bytes of
                        // module serial number, 16 bytes in all, and the cursor advances past each
                        // field as it is read.
                        case 5: //读取终端随机数
                            stringBuilder06.Append("读取终端随机数 ++++++++\r\n");
                            string random = ByteArrayToHexString(pData, iPos, 8, true);
                            iPos += 8;
                            stringBuilder06.Append("终端随机数:" + random + "\r\n");
                            string serial = ByteArrayToHexString(pData, iPos, 8, true);
                            iPos += 8;
                            stringBuilder06.Append("模块序列号:" + serial + "\r\n");

                            // Both values go under group "15", sub-key "5". F7 and the "00" F4
                            // error reply write the same two keys, so the store always holds the
                            // most recent random/serial pair seen from any of these three
                            // messages.
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", random);
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", serial);
                            break;
                        case 7: //密钥更新请求
                            stringBuilder06.Append("密钥更新请求 ++++++++\r\n");
                            // F7 layout is one request-type byte at iPos, then 8 bytes Rand at
                            // iPos+1 and 8 bytes Serial at iPos+9, 17 bytes in all. Both fields
                            // are read by fixed offset before the type is examined, so the cursor
                            // is only moved once, after the switch.
                            string Rand = ByteArrayToHexString(pData, iPos + 1, 8, true);
                            string Serial = ByteArrayToHexString(pData, iPos + 9, 8, true);
                            // The type byte picks the key pair: types 1-3 and 8 write
                            // RandN/SerialN under sub-key "8", types 4-5 under "9", and types 6-7
                            // under "10". Every listed type also refreshes the shared "5"
                            // random/serial pair. A type outside 1-8 gets no label and stores
                            // nothing, but the fields are still printed and skipped.
                            switch (pData[iPos])
                            {
                                case 1:
                                    stringBuilder06.Append("请求类型：1-主控公钥更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Rand1", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Serial1", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                                case 2:
                                    stringBuilder06.Append("请求类型：2-主站公钥公钥本地更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Rand2", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Serial2", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                                case 3:
                                    stringBuilder06.Append("请求类型：3-主站公钥公钥远程更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Rand3", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Serial3", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                                case 4:
                                    stringBuilder06.Append("请求类型：4-终端非对称密钥对1注册\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "9", "Rand4", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "9", "Serial4", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                                case 5:
                                    stringBuilder06.Append("请求类型：5-终端非对称密钥对2注册\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "9", "Rand5", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "9", "Serial5", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                                case 6:
                                    stringBuilder06.Append("请求类型：6-终端非对称密钥对1更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "Rand6", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "Serial6", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                                case 7:
                                    stringBuilder06.Append("请求类型：7-终端非对称密钥对2更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "Rand7", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "Serial7", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                                case 8:
                                    stringBuilder06.Append("请求类型：8-终端对称密钥更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Rand8", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "8", "Serial8", Serial);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", Rand);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", Serial);
                                    break;
                            }
                            // The 17 bytes are skipped whatever the type byte held, so an unknown
                            // type does not stall the cursor.
                            iPos = iPos + 17;
                            stringBuilder06.Append("终端随机数:" + Rand + "\r\n");
                            stringBuilder06.Append("模块序列号:" + Serial + "\r\n");
                            break;
                        case 9:
                            stringBuilder06.Append("终端非对称密钥注册 ++++++++\r\n");
                            // F9 layout is one type byte followed by a 256-byte block (terminal
                            // public key plus master random), 257 bytes in all. Type 3 stores the
                            // block as KeyRandom1 and type 4 as KeyRandom2, both under sub-key
                            // "9". Any other type only prints the block.
                            string pubKey = ByteArrayToHexString(pData, iPos + 1, 256, true);
                            switch (pData[iPos])
                            {
                                case 3:
                                    stringBuilder06.Append("请求类型：终端非对称密钥对1注册\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "9", "KeyRandom1", pubKey);
                                    break;
                                case 4:
                                    stringBuilder06.Append("请求类型：终端非对称密钥对2注册\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "9", "KeyRandom2", pubKey);
                                    break;
                            }
                            // Advances by 1 type byte plus 256 key bytes.
                            iPos = iPos + 257;
                            stringBuilder06.Append("终端公钥+主站随机数:" + pubKey + "\r\n");
                            break;
                        case 10:
                            stringBuilder06.Append("终端非对称密钥更新 ++++++++\r\n");
                            // F10 layout is one type byte, a 152-byte key block at iPos+1 and a
                            // 128-byte signature at iPos+153. That is 1 + 152 + 128 = 281 bytes,
                            // which matches the later advance. Types 5 and 6 store the key and
                            // signature under sub-key "10"; other types only print them.
                            string key = ByteArrayToHexString(pData, iPos + 1, 152, true);
                            string sign = ByteArrayToHexString(pData, iPos + 153, 128, true);
                            switch (pData[iPos])
                            {
                                case 5:
                                    stringBuilder06.Append("请求类型：终端非对称密钥对1更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "KeyRandom1", key);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "SignE5", sign);
                                    break;
                                case 6:
                                    stringBuilder06.Append("请求类型：终端非对称密钥对2更新\r\n");
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "KeyRandom2", key);
                                    CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "10", "SignE6", sign);
                                    break;
                            }
                            iPos = iPos + 281;
                            stringBuilder06.Append("新终端公钥+主站随机数:" + key + "\r\n");
                            stringBuilder06.Append("数据签名:" + sign + "\r\n");
                            break;
                        case 11:
                            stringBuilder06.Append("获取终端信息 ++++++++\r\n");
                            // F11 reads five consecutive fields: chip serial (8 bytes),
                            // certificate serial (16), counter (4), chip state (1) and key version
                            // (8). That is 37 bytes in all. They are stored under sub-key "11"
                            // only after all five have been read.
                            string ChipSerial = ByteArrayToHexString(pData, iPos, 8, true);
                            iPos += 8;
                            stringBuilder06.Append("芯片序列号:" + ChipSerial + "\r\n");
                            string CRL = ByteArrayToHexString(pData, iPos, 16, true);
                            iPos += 16;
                            stringBuilder06.Append("证书序列号:" + CRL + "\r\n");
                            string Counter = ByteArrayToHexString(pData, iPos, 4, true);
                            iPos += 4;
                            stringBuilder06.Append("计数器:" + Counter + "\r\n");
                            string ESAMState = ByteArrayToHexString(pData, iPos, 1, true);
                            iPos += 1;
                            stringBuilder06.Append("芯片状态:" + ESAMState + "\r\n");
                            string KeyVer = ByteArrayToHexString(pData, iPos, 8, true);
                            iPos += 8;
                            stringBuilder06.Append("密钥版本:" + KeyVer + "\r\n");

                            // ESAMSerial saved here is read back by the F12 session-resume path
                            // below, so an F11 reply must be parsed before an F12 resume for that
                            // check to use the current chip serial.
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "11", "ESAMSerial", ChipSerial);
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "11", "CRL", CRL);
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "11", "Counter", Counter);
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "11", "ESAMState", ESAMState);
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "11", "KeyVer", KeyVer);
                            break;
                        case 12: //会话初始化/恢复请求
                            stringBuilder06.Append("会话初始化/恢复 ++++++++\r\n");
                            // F12 starts with a 2-byte length field shown in decimal after a hex
                            // parse. For example, the hex text "0172" is shown as 370. The same
                            // value later sizes the certificate in the new-session branch.
                            string sLen = ByteArrayToHexString(pData, iPos, 2, true);
                            iPos += 2;
                            stringBuilder06.Append("数据长度:" + int.Parse(sLen, System.Globalization.NumberStyles.HexNumber) + "\r\n");
                            string sVer = ByteArrayToHexString(pData, iPos, 1, true);
                            iPos += 1;
                            stringBuilder06.Append("版本号:" + sVer + "\r\n");
                            string sState = ByteArrayToHexString(pData, iPos, 1, true);
                            iPos += 1;
                            // sState holds one byte as two hex characters and is parsed as a
                            // decimal integer. "00" gives 0, which means negotiate a new session;
                            // any other value that parses means resume the previous session. The
                            // same test chooses the field layout below.
                            if (int.Parse(sState) == 0)
                                stringBuilder06.Append("会话ID:" + sState + "协商新的会话\r\n");
                            else
                                stringBuilder06.Append("会话ID:" + sState + "恢复上一个会话\r\n");

                            // New-session layout after the version and state bytes: 16-byte CRL
                            // serial, 16-byte master certificate serial, a certificate of variable
                            // length, 16-byte Eks2(R2) and a 64-byte S2 signature.
                            if (int.Parse(sState) == 0)
                            {
                                string sCRL = ByteArrayToHexString(pData, iPos, 16, true);
                                iPos += 16;
                                stringBuilder06.Append("CRL序列号:" + sCRL + "\r\n");
                                string sSN = ByteArrayToHexString(pData, iPos, 16, true);
                                iPos += 16;
                                stringBuilder06.Append("主站证书序列号:" + sSN + "\r\n");
                                // The declared length counts every fixed field of this layout plus
                                // the certificate: 1 version + 1 state + 16 + 16 + 16 + 64 = 114.
                                // So the certificate length is the length minus 114. For example,
                                // a length of 370 gives a 256-byte certificate.
                                int CertLen = int.Parse(sLen, System.Globalization.NumberStyles.HexNumber) - 114;
                                // Rejects a negative certificate length, and any length that would
                                // leave fewer than the 80 bytes (16 Eks + 64 signature) still
                                // needed after the certificate inside pData.
                                if (CertLen < 0 || CertLen > pData.Length - iPos - 80)
                                {
                                    iIndex = -1;
                                    return "数据长度非法，无法解析！";
                                }
                                string sCert = ByteArrayToHexString(pData, iPos, CertLen, true);
                                iPos += CertLen;
                                stringBuilder06.Append("终端证书:" + sCert + "\r\n");
                                string sEks = ByteArrayToHexString(pData, iPos, 16, true);
                                iPos += 16;
                                stringBuilder06.Append("Eks2(R2):" + sEks + "\r\n");
                                string sSignS = ByteArrayToHexString(pData, iPos, 64, true);
                                iPos += 64;
                                stringBuilder06.Append("签名数据S2:" + sSignS + "\r\n");
                                //返回报文这里拼接需要注意
                                string message2 = sVer.PadLeft(2, '0') + sState.PadLeft(2, '0') + sCRL.PadLeft(32, '0')
                                     + sSN.PadLeft(32, '0') + sCert.PadLeft(CertLen * 2, '0') + sEks.PadLeft(32, '0') + sSignS.PadLeft(128, '0');
                                // message2 re-joins the fields just read, in frame order, as hex
                                // text. Each field is left-padded with '0' to twice its byte
                                // count, for example 32 characters for a 16-byte field, so every
                                // field keeps its full width. The result is stored as Messages2
                                // under sub-key "12".
                                CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "12", "Messages2", message2);
                            }
                            else
                            {
                                // Resume layout after the version and state bytes: 16-byte
                                // Eks2(R2), 16-byte R3 and a 4-byte MAC2, 36 bytes in all.
                                string sEks = ByteArrayToHexString(pData, iPos, 16, true);
                                iPos += 16;
                                stringBuilder06.Append("Eks2(R2):" + sEks + "\r\n");
                                string sR3 = ByteArrayToHexString(pData, iPos, 16, true);
                                iPos += 16;
                                stringBuilder06.Append("R3:" + sR3 + "\r\n");
                                string sMAC = ByteArrayToHexString(pData, iPos, 4, true);
                                iPos += 4;
                                stringBuilder06.Append("MAC2:" + sMAC + "\r\n");

                                // Fetches the chip serial that an earlier F11 reply stored, to
                                // pass into the resume check.
                                string esamSerial = CommBaseFunc.GlbDBAccess.m_acs.GetParaSetData("", "", "15", "11", "ESAMSerial");
                                //返回报文
                                string message2 = sVer.PadLeft(2, '0') + sState.PadLeft(2, '0') + sEks.PadLeft(32, '0') + sR3.PadLeft(32, '0') + sMAC.PadLeft(8, '0');
                                // The resume message is the version, state, Eks, R3 and MAC fields
                                // as padded hex: 2 + 2 + 32 + 32 + 8 = 76 characters. It is stored
                                // under Messages2 before verification, whatever the verification
                                // result turns out to be.
                                CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "12", "Messages2", message2);
                                // GlbData.ESAMNet chooses how the resume is verified. With 0 the
                                // check goes through the local reader port calls; with 1 it goes
                                // through Terminal_Formal_SessionRecoveryVerify. Any other value
                                // skips verification and returns only the decoded fields.
                                if (CommInfo.GlbData.ESAMNet == 0)
                                {
                                    // The port must open with return 0 before
                                    // SessionRecoveryVerify is called. The port is closed only on
                                    // that path, and a nonzero close result just adds a note to
                                    // the text.
                                    if (MS_OpenPort() == 0)
                                    {
                                        // Only results 0, 1001 and 1002 produce a message. Any
                                        // other return code leaves no verification line in the
                                        // output.
                                        switch (SessionRecoveryVerify(esamSerial, message2))
                                        {
                                            case 0:
                                                stringBuilder06.Append("验证成功\r\n");
                                                break;
                                            case 1001:
                                                stringBuilder06.Append("验证失败 ESAM序列号错误\r\n");
                                                break;
                                            case 1002:
                                                stringBuilder06.Append("验证失败 报文2错误\r\n");
                                                break;
                                        }
                                        if (MS_ClosePort() != 0)
                                        {
                                            stringBuilder06.Append("关闭读卡器端口失败!");
                                        }
                                    }
                                    else
                                    {
                                        stringBuilder06.Append("打开读卡器端口失败!");
                                    }
                                }
                                else if (CommInfo.GlbData.ESAMNet == 1)
                                {
                                    // The stored session State is sent along with the check; when
                                    // nothing has been stored, the empty string is replaced by
                                    // "00".
                                    string tState = CommBaseFunc.GlbDBAccess.m_acs.GetParaSetData("", "", "15", "12", "State");
                                    if (tState == "")
                                        tState = "00";
                                    int result = Terminal_Formal_SessionRecoveryVerify(tState, esamSerial, message2);

                                    // Any nonzero result from the network check is reported the
                                    // same way, as a message-2 failure.
                                    if (result != 0)
                                        stringBuilder06.Append("验证失败 报文2\r\n");
                                    else
                                        stringBuilder06.Append("验证成功\r\n");
                                }
                            }
                            break;
                        case 13: //会话协商确认应答
                            stringBuilder06.Append("会话协商应答 ++++++++\r\n");
                            // F13 layout is a 16-byte R3 random followed by a 4-byte MAC, 20 bytes
                            // in all. They are joined into one 40-character hex string for
                            // verification.
                            string sR3_c = ByteArrayToHexString(pData, iPos, 16, true);
                            iPos += 16;
                            stringBuilder06.Append("随机数R3:" + sR3_c + "\r\n");
                            string sMAC_c = ByteArrayToHexString(pData, iPos, 4, true);
                            iPos += 4;
                            string temp = sR3_c + sMAC_c;

                            // Same ESAMNet selection as the F12 resume. 0 uses the local reader
                            // port, 1 uses the network call, and any other value decodes the
                            // fields without verifying them.
                            if (CommInfo.GlbData.ESAMNet == 0)
                            {
                                if (MS_OpenPort() == 0)
                                {
                                    stringBuilder06.Append("\r\n报文" + temp + "\r\n");
                                    // In the local path the joined message is also echoed into the
                                    // output before it is checked. The result code 1001 gets its
                                    // own message and any other nonzero code is a generic failure.
                                    iVerifyResult = SessionConsultVerify(temp);

                                    if (iVerifyResult == 0)
                                    {
                                        stringBuilder06.Append("验证成功\r\n");
                                    }
                                    else if (iVerifyResult == 1001)
                                    {
                                        stringBuilder06.Append("验证失败 报文4错误\r\n");
                                    }
                                    else
                                    {
                                        stringBuilder06.Append("验证失败\r\n");
                                    }
                                    if (MS_ClosePort() != 0)
                                        stringBuilder06.Append("关闭读卡器端口失败!");
                                }
                                else
                                {
                                    stringBuilder06.Append("打开读卡器端口失败!");
                                }
                            }
                            else if (CommInfo.GlbData.ESAMNet == 1)
                            {
                                // The network path treats any nonzero result as a failure of
                                // message 4.
                                int result = Terminal_Formal_SessionConsultVerify(temp);

                                if (result != 0)
                                    stringBuilder06.Append("验证失败 报文4\r\n");
                                else
                                    stringBuilder06.Append("验证成功\r\n");
                            }
                            break;
                        case 15:  //终端证书更新请求
                            stringBuilder06.Append("终端证书更新 ++++++++\r\n");
                            // F15 layout is a 16-byte certificate serial and a 64-byte terminal
                            // public key, 80 bytes in all. Both are stored under sub-key "15" as
                            // CRL and Key.
                            string Crl = ByteArrayToHexString(pData, iPos, 16, true);
                            iPos += 16;
                            stringBuilder06.Append("证书序列号:" + Crl + "\r\n");
                            string KeyAll = ByteArrayToHexString(pData, iPos, 64, true);
                            iPos += 64;
                            stringBuilder06.Append("终端公钥:" + KeyAll + "\r\n");

                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "15", "CRL", Crl);
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "15", "Key", KeyAll);
                            break;
                        case 17: //内部认证
                            stringBuilder06.Append("内部认证 ++++++++\r\n");
                            // F17 reads a 16-byte encrypted R4 and a 16-byte R5, and stores them
                            // under sub-key "17" as ER4 and R5.
                            string er4 = ByteArrayToHexString(pData, iPos, 16, true);
                            iPos += 16;
                            stringBuilder06.Append("随机数R4密文:" + er4 + "\r\n");
                            string R5 = ByteArrayToHexString(pData, iPos, 16, true);
                            iPos += 16;
                            stringBuilder06.Append("随机数R5:" + R5 + "\r\n");

                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "17", "ER4", er4);
                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "17", "R5", R5);

                            break;
                        case 18: //外部认证
                            stringBuilder06.Append("外部认证 ++++++++\r\n");
                            // F18 reads one 16-byte R6 and stores it under sub-key "18".
                            string R6 = ByteArrayToHexString(pData, iPos, 16, true);
                            iPos += 16;
                            stringBuilder06.Append("随机数R6:" + R6 + "\r\n");

                            CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "18", "R6", R6);

                            break;
                    }
                    // An Fn not listed under "06" still returns the header and footer, and iIndex
                    // comes back unchanged because no bytes were read.
                    iIndex = iPos;
                    stringBuilder06.Append("++++++++++++++++++++++++++++++++++++\r\n");
                    return stringBuilder06.ToString();
                case "00":
                    // For the "00" confirm/deny frame, F1 and F2 carry no data in this decoding
                    // and leave the cursor where it was.
                    returnStr = "确认/否认数据帧：  ";
                    //确认
                    if (iFn == 1)
                    {
                        returnStr += "  全部确认";
                    }
                    else if (iFn == 2)
                    {
                        returnStr += "  全部否认";
                    }
                    else if (iFn == 4)
                    {
                        // F4 reads the error-type byte at iPos. For type 03 the following 16 bytes
                        // use the same random/serial layout as "06" F7 (random at +1, serial at
                        // +9). An unrecognised type is reported but nothing is stored.
                        returnStr += "硬件安全认证错误应答 ";
                        switch (pData[iPos])
                        {
                            case 0x01:     //01:签名校验错误
                                returnStr += "---- 签名校验错误 \r\n";
                                break;
                            case 0x02:    //02：密文校验错误
                                returnStr += "---- 密文校验错误 \r\n";
                                break;
                            case 0x03:    //03：对称MAC验证失败
                                // A symmetric-MAC failure reply carries the current random and
                                // serial. Writing them over the shared "5" keys keeps the stored
                                // pair in step with the terminal.
                                string random = ByteArrayToHexString(pData, iPos + 1, 8, true);
                                string serial = ByteArrayToHexString(pData, iPos + 9, 8, true);
                                CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "random", random);
                                CommBaseFunc.GlbDBAccess.m_acs.UpdateParaSetData("", "", "15", "5", "serial", serial);
                                returnStr += string.Format("---- 对称MAC验证失败，当前终端随机数<{0}>、模块序列号<{1}>\r\n", random, serial);
                                break;
                            default:
                                returnStr += "---- 无法识别的错误类型 \r\n";
                                break;
                        }
                    }
                    else if (iFn == 3)
                    {
                        // F3 starts with one information-class byte, followed by 5-byte records: a
                        // 2-byte Pn field, a 2-byte Fn field and a 1-byte result code.
                        returnStr += "按数据单元标识确认和否认 \r\n";
                        string infoClass = GetStringFromByte(pData[iPos]);
                        iPos += 1;
                        // A record is read only while all 5 of its bytes end at or before the last
                        // two bytes of pData, so those two bytes are never read as a record. For
                        // example, with a length of 20 and records starting at 7, records at 7 and
                        // 12 are read and the loop stops at 17.
                        while (iPos + 5 <= pData.Length - 2)
                        {
                            // The Pn and Fn decoders return arrays, and only the first value of
                            // each is used to look up the item name.
                            int Pn = GetPnFromPnByte(pData[iPos], pData[iPos + 1])[0];
                            iPos += 2;
                            int Fn = GetFnFromFnByte(pData[iPos], pData[iPos + 1])[0];
                            iPos += 2;
                            // The display name comes from the database, keyed by the information
                            // class together with the decoded Fn and Pn.
                            string itemName = CommBaseFunc.GlbDBAccess.m_acs.GetDataMarkDiscription(infoClass, Fn, Pn);
                            int errorCode = pData[iPos];
                            iPos += 1;

                            // Result code 0x00 is shown as correct, 0xFE as the meter having no
                            // requested data and 0xFF as a wrong back-fill time range. Every other
                            // code is a generic error.
                            if (errorCode == 0x00)
                            {
                                returnStr += "    " + itemName + "    正确 \r\n";
                            }
                            else if (errorCode == 0xFE)
                            {
                                returnStr += "    " + itemName + "    电表无所请求的数据 \r\n";
                            }
                            else if (errorCode == 0xFF)
                            {
                                returnStr += "    " + itemName + "    补抄时间区间错误 \r\n";
                            }
                            else
                            {
                                returnStr += "    " + itemName + "    出错 \r\n";
                            }
                        }
                    }
                    else
                    {
                        returnStr += "备用，无效数据";
                    }
                    iIndex = iPos;
                    return returnStr;
                case "0F":
                    returnStr = "文件传输：  \r\n";
                    if (iFn == 1)
                    {
                        // The segment number is 4 bytes, lowest byte first. For example, the bytes
                        // 10 02 00 00 give 0x10 + 0x02*256 = 528.
                        returnStr = returnStr + "F1响应帧，收到当前段标识为" + (pData[iPos] + pData[iPos + 1] * 256 + pData[iPos + 2] * 65536 + pData[iPos + 3] * 16777216).ToString();
                        iPos = iPos + 4;
                    }
                    else
                    {
                        returnStr += "备用，无效帧";
                    }
                    iIndex = iPos;
                    return returnStr;
                case "02":
                    // The "02" link frames (login, logout, heartbeat) carry no data in this
                    // decoding, so the cursor is handed back unchanged.
                    returnStr = "链路接口检测帧：  \r\n";
                    if (iFn == 1)
                    {
                        returnStr += "登录帧";
                    }
                    else if (iFn == 2)
                    {
                        returnStr += "退出登录帧";
                    }
                    else if (iFn == 3)
                    {
                        returnStr += "心跳帧";
                    }
                    else
                    {
                        returnStr += "备用，无效帧";
                    }
                    iIndex = iPos;
                    return returnStr;
                case "0E":
                    // Only event-record Fn 1, 2 and 3 are handled. Any other Fn returns at once
                    // with iIndex set to -1.
                    if (iFn == 1)
                        returnStr = returnStr + "++++++++  F" + iFn.ToString() + ": 重要事件记录 ++++++++\r\n";
                    else if (iFn == 2)
                        returnStr = returnStr + "++++++++  F" + iFn.ToString() + ": 一般事件记录 ++++++++\r\n";
                    else if (iFn == 3)
                        returnStr = returnStr + "++++++++  F" + iFn.ToString() + ": 按事件代码ERC请求事件 ++++++++\r\n";
                    else
                    {
                        iIndex = -1;
                        return "无效事件记录帧！";
                    }

                    if (iFn == 1 || iFn == 2)
                    {
                        // F1 and F2 share the same header: four single-byte fields (EC1, EC2,
                        // start pointer Pm, end pointer Pn), each decoded as "BIN" before the
                        // event records.
                        returnStr += "当前重要事件计数器EC1： " + ExplainData(pData, strAFN, iFn, "", "BIN", iPos, 1) + "  \r\n\r\n";
                        iPos += 1;

                        returnStr += "当前一般事件计数器EC2： " + ExplainData(pData, strAFN, iFn, "", "BIN", iPos, 1) + "  \r\n\r\n";
                        iPos += 1;

                        returnStr += "本帧报文传送的事件记录起始指针Pm： " + ExplainData(pData, strAFN, iFn, "", "BIN", iPos, 1) + "  \r\n\r\n";
                        iPos += 1;

                        returnStr += "本帧报文传送的事件记录结束指针Pn： " + ExplainData(pData, strAFN, iFn, "", "BIN", iPos, 1) + "  \r\n\r\n";
                        iPos += 1;

                        // ExplainERCData reads one event record and moves iPos through the ref
                        // parameter. It can also leave -1 there, which the check after this block
                        // picks up.
                        returnStr += ExplainERCData(pData, ref iPos);
                    }

                    else if (iFn == 3)
                    {
                        // F3 gives an explicit event count in one byte. The count is parsed from
                        // the decoded text, and that many records are then read one after another.
                        string strCount = ExplainData(pData, strAFN, iFn, "", "BIN", iPos, 1);
                        returnStr += "本帧报文传送的事件数量： " + strCount + "  \r\n\r\n";
                        iPos += 1;

                        int iCount = int.Parse(strCount);
                        for (int j = 0; j < iCount; j++)
                            returnStr += ExplainERCData(pData, ref iPos);
                    }

                    // A -1 cursor from ExplainERCData ends the parse. The text gathered so far is
                    // still returned, without the closing line.
                    if (iPos == -1)
                    {
                        iIndex = -1;
                        return returnStr;
                    }


                    iIndex = iPos;
                    return returnStr + "++++++++++++++++++++++++++++++++++++\r\n";
                default:
                    break;

            }


            // Loads the parse rules for this strAFN and iFn: command rows joined to their parse
            // rows on CMDType, CMDInfoClass and CMDProtocol, limited to UseFlag=1. Any single
            // quote in strAFN is doubled before it is embedded. The SubItemID order is the order
            // in which fields are read from the frame, so rows must be numbered in wire order.
            string sqlStr = "select a.CMDName,b.* from GwCmd a,GwCmdParse b  where a.CMDType = b.CMDType and a.CMDInfoClass = b.CMDInfoClass and  a.CMDAFN = '" + (strAFN ?? "").Replace("'", "''") + "' and a.CMDInfoClass = " + iFn.ToString()
                + "  and b.UseFlag=1 and a.CMDProtocol=b.CMDProtocol order by b.SubItemID ";
            DataTable dt = CommBaseFunc.GlbDBAccess.m_acs.getTable(sqlStr);
            // A null table is reported as missing tables and an empty table as a missing rule;
            // both stop the parse with iIndex set to -1.
            if (dt == null)
            {
                iIndex = -1;
                return "数据库相关表不存在！";
            }
            if (dt.Rows.Count == 0)
            {
                iIndex = -1;
                return "相应的解析规则未制定，无法解析！";
            }

            // The title in the header comes from the CMDName of the first row; all rows share the
            // same command, so any row would give the same name.
            string itemOneName = dt.Rows[0]["CMDName"].ToString().Trim();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("++++++++  F" + iFn.ToString() + ":" + itemOneName + " ++++++++\r\n");

            // iByteCount holds the current row's byte count, checked once per row before the row's
            // rule is applied.
            int iByteCount = 0;  //单个字节串 数据长度 
            int iCycleCount = 1; //循环次数
            // For "0A" F73 the whole rule set is applied 16 times in a row, one pass per group,
            // and each pass is labelled with its group number.
            if (strAFN == "0A" && iFn == 73)  //负控单灯一类参数返回16组
                iCycleCount = 16;

            // Each cycle walks every rule row from the first. A repeating branch that sets iRow to
            // the last row ends that cycle early, because every remaining row has already been
            // read inside the branch.
            for (int iCycle = 0; iCycle < iCycleCount; iCycle++)
            {
                if (iCycleCount > 1)
                    stringBuilder.Append(string.Format("第{0}组:\r\n", iCycle + 1));
                for (int iRow = 0; iRow < dt.Rows.Count; iRow++)
                {
                    // Each row supplies the field's display name, its data format for ExplainData,
                    // its CalcMark rule, its unit and its byte count.
                    string subItemName = dt.Rows[iRow]["SubItemName"].ToString().Trim();
                    string dataFormat = dt.Rows[iRow]["DataFormat"].ToString().Trim();
                    string calcMark = dt.Rows[iRow]["CalcMark"].ToString().Trim();
                    string dataUnit = dt.Rows[iRow]["DataUnit"].ToString().Trim();
                    string strByteCount = dt.Rows[iRow]["ByteCount"].ToString().Trim();
                    String currItemData;
                    try
                    {
                        // A ByteCount value that is not an integer aborts the whole parse with
                        // iIndex set to -1, instead of reading an unknown number of bytes.
                        iByteCount = int.Parse(strByteCount);
                    }
                    catch
                    {
                        iIndex = -1;
                        return "相应的解析规则中字节数非法，请检查！";
                    }
                    // CalcMark chooses how the row is read. An empty or unlisted mark falls to the
                    // default case, which reads the row once. Several named cases only act for
                    // specific strAFN/Fn/name combinations; when none matches, they read nothing
                    // and print nothing for that row.
                    switch (calcMark)//数据规则
                    {
                        // Count-driven groups: the row holds a count N, and all rows after it form
                        // one group that is read N times in table order. The branch then moves
                        // iRow to the last row so the outer loop does not read those rows again.
                        case "配置数/组数":
                            //返回终端支持的电能表配置数量，目前或许只支持4个电能表的配置数
                            if (strAFN == "0A" && iFn == 10 && subItemName.IndexOf("本次电能表/交流采样装置配置数量") >= 0)
                            {
                                // For example, a count of 2 with three following rows of 2, 6 and
                                // 1 bytes reads 2 × 9 = 18 bytes after the count field.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次电能表/交流采样装置配置数量: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                // Forcing iRow to the last index makes the loop's increment end
                                // the row walk, since every later row has just been consumed
                                // inside the repeat.
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0A" && iFn == 105 && subItemName.IndexOf("配置的表数目") >= 0)
                            {
                                // "0A" F105: the number of configured meters drives the same
                                // group-repeat of every following row.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("配置的表数目: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            //返回终端支持的脉冲配置数量，目前或许只支持4个脉冲配置数
                            else if (strAFN == "0A" && iFn == 11 && subItemName.IndexOf("本次脉冲配置路数") >= 0)
                            {
                                // "0A" F11: the pulse configuration count repeats all following
                                // rows once per pulse channel.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次脉冲配置路数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0A" && iFn == 97 && subItemName.IndexOf("需要读取停电事件电能表个数") >= 0)
                            {
                                // "0A" F97: the meter count for power-outage event reading repeats
                                // all following rows once per meter.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("电能表个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            //返回终端支持的电压模拟量配置数量，目前或许只支持4个电压模拟量配置数
                            else if (strAFN == "0A" && iFn == 13 && subItemName.IndexOf("本次电压/电流模拟量配置路数") >= 0)
                            {
                                // "0A" F13: the voltage/current analog configuration count repeats
                                // all following rows once per channel.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次脉冲配置路数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            //返回终端支持的总加组配置数量，目前或许只支持4个总加组配置数
                            else if (strAFN == "0A" && iFn == 14 && subItemName.IndexOf("本次总加组配置数量") >= 0)
                            {
                                // "0A" F14 uses fixed row positions instead of walking the rows.
                                // For each group it reads row 1, then row 2 as a member count,
                                // then row 3 that many times. For example, group count 2 with
                                // member counts 3 and 1 reads row 3 four times in all.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次总加组配置数量: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    subItemName = dt.Rows[1]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[1]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[1]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[1]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[1]["ByteCount"].ToString().Trim();
                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                    iPos += int.Parse(strByteCount);

                                    subItemName = dt.Rows[2]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[2]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[2]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[2]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[2]["ByteCount"].ToString().Trim();
                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                    iPos += int.Parse(strByteCount);

                                    // The bound is parsed again on every pass, but currItemData is
                                    // not reassigned inside this loop (the member value goes into
                                    // sNum), so the count from row 2 stays fixed.
                                    for (int i = 0; i < int.Parse(currItemData); i++)
                                    {
                                        subItemName = dt.Rows[3]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[3]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[3]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[3]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[3]["ByteCount"].ToString().Trim();
                                        string sNum = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("第{3}个{0}:{1} {2}\r\n", subItemName, sNum, dataUnit, i + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            //返回终端支持的有功总电能能能量差动组配置数量，目前或许只支持4个总加组配置数
                            else if (strAFN == "0A" && iFn == 15 && subItemName.IndexOf("本次有功总电能量差动组配置数量") >= 0)
                            {
                                // "0A" F15: the differential group count repeats all following
                                // rows once per group.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次有功总电能量差动组配置数量: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            //F33返回终端支持的参数限值的参数块个数
                            else if (strAFN == "0A" && iFn == 33 && subItemName.IndexOf("本次设置的参数块个数") >= 0)
                            {
                                // "0A" F33: each parameter block walks the following rows. A row
                                // named for the allowed reading-period count holds a nested count,
                                // and every row after it is read that many times. Then the block's
                                // walk ends, because those rows have been consumed.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次设置的参数块个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        if (subItemName.IndexOf("允许抄表时段数") >= 0)
                                        {
                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                            stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                            iPos += int.Parse(strByteCount);
                                            for (int j = 0; j < int.Parse(currItemData); j++)
                                            {
                                                for (int k = i + 1; k < dt.Rows.Count; k++)
                                                {
                                                    subItemName = dt.Rows[k]["SubItemName"].ToString().Trim();
                                                    dataFormat = dt.Rows[k]["DataFormat"].ToString().Trim();
                                                    calcMark = dt.Rows[k]["CalcMark"].ToString().Trim();
                                                    dataUnit = dt.Rows[k]["DataUnit"].ToString().Trim();
                                                    strByteCount = dt.Rows[k]["ByteCount"].ToString().Trim();
                                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                                    stringBuilder.Append(string.Format("第{3}个{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j + 1));
                                                    iPos += int.Parse(strByteCount);
                                                }
                                            }
                                            // Ends the current block's row walk, since the period
                                            // rows after the nested count were read inside the
                                            // nested repeat.
                                            i = dt.Rows.Count - 1;
                                        }
                                        else
                                        {
                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                            stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                            iPos += int.Parse(strByteCount);
                                        }
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            //F34返回终端支持的停/上电事件的参数块个数
                            else if (strAFN == "0A" && iFn == 34 && subItemName.IndexOf("本次设置的参数块个数") >= 0)
                            {
                                // "0A" F34: the parameter block count repeats all following rows
                                // once per block.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次设置的参数块个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            //F35 返回终端支持的台区各个重点用户电能量的个数
                            else if (strAFN == "0A" && iFn == 35 && subItemName.IndexOf("台区集中抄表重点户个数") >= 0)
                            {
                                // "0A" F35: the key-user count repeats all following rows, and
                                // each line is numbered with the user index.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("台区集中抄表重点户个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("第{3}个{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, iK + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0A" && iFn == 37 && subItemName.IndexOf("级联/被级联标志及其对应的被级联/级联的终端个数") >= 0)
                            {
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                // The decoded value packs two fields: bit 14 is the cascade flag
                                // and the low 4 bits are the terminal count. For example, 0x4003
                                // (16387) gives flag 1 and 3 terminals. Only those two fields are
                                // used, and the low nibble alone drives the repeat.
                                int flag = int.Parse(currItemData) & 0x4000;
                                int nTermnalCount = int.Parse(currItemData) & 0x000F;
                                stringBuilder.Append(string.Format("级联/被级联标志: {0}\r\n", flag >> 14));
                                stringBuilder.Append(string.Format("对应的被级联/级联的终端个数: {0}\r\n", nTermnalCount));

                                iPos += iByteCount;

                                //停止循环表达式
                                for (int iK = 0; iK < nTermnalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();

                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("第{3}个{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, iK + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0A" && (iFn == 38 || iFn == 39) && subItemName.IndexOf("本次设置的组数") >= 0)
                            {
                                // "0A" F38 and F39: each set walks the following rows. At the row
                                // named for the information-class group count, that count repeats
                                // every row after it, and each line is numbered with its group.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次设置的组数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        if (subItemName.IndexOf("信息类组数") >= 0)
                                        {
                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                            stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                            iPos += int.Parse(strByteCount);
                                            int count = int.Parse(currItemData);
                                            for (int j = 0; j < count; j++)
                                            {
                                                for (int k = i + 1; k < dt.Rows.Count; k++)
                                                {
                                                    subItemName = dt.Rows[k]["SubItemName"].ToString().Trim();
                                                    dataFormat = dt.Rows[k]["DataFormat"].ToString().Trim();
                                                    calcMark = dt.Rows[k]["CalcMark"].ToString().Trim();
                                                    dataUnit = dt.Rows[k]["DataUnit"].ToString().Trim();
                                                    strByteCount = dt.Rows[k]["ByteCount"].ToString().Trim();

                                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                                    stringBuilder.Append(string.Format("第{3}组{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j + 1));
                                                    iPos += int.Parse(strByteCount);
                                                }
                                            }
                                            i = dt.Rows.Count - 1;
                                        }
                                        else
                                        {
                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                            stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                            iPos += int.Parse(strByteCount);
                                        }
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "09" && iFn == 4 && subItemName.IndexOf("支持的信息类组数") >= 0)
                            {
                                // "09" F4: the supported information-class group count repeats all
                                // following rows, and each line is numbered as a supported group.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("支持的信息类组数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("支持的第{3}组{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, iK + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "09" && iFn == 5 && subItemName.IndexOf("终端支持的控制配置") >= 0)
                            {
                                // "09" F5: the control-configuration value is used as a repeat
                                // count for all following rows, in the same way as F4.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("终端支持的控制配置: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("支持的第{3}组{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, iK + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }

                            else if (strAFN == "0C" && iFn == 11 && subItemName.IndexOf("本项数据块个数") >= 0)
                            {
                                // "0C" F11: the data-block count repeats all following rows once
                                // per block.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本项数据块个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0C" && iFn == 245 && subItemName.IndexOf("终端当前事件类型总数") >= 0)
                            {
                                // "0C" F245: the current event-type total repeats all following
                                // rows, and each line is numbered as event type N.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("终端当前事件类型总数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("终端当前第{3}类{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, iK + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if ((strAFN == "0C" || strAFN == "0D") && (iFn == 801 || iFn == 248) && subItemName.IndexOf("本次上传电表个数") >= 0)
                            {
                                // "0C"/"0D" F801 and F248: each uploaded meter walks the following
                                // rows. A rate-count row makes every row after it repeat once for
                                // the total and once per rate.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次上传电表个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        if (subItemName.IndexOf("费率数") >= 0)
                                        {
                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                            stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                            iPos += int.Parse(strByteCount);
                                            int feilv = int.Parse(currItemData);
                                            // The loop runs from 0 to the rate count inclusive, so
                                            // a count of 4 gives 5 passes: pass 0 is labelled as
                                            // the total and passes 1-4 as rates 1-4.
                                            for (int f = 0; f <= feilv; f++)
                                            {
                                                for (int j = i + 1; j < dt.Rows.Count; j++)
                                                {
                                                    subItemName = dt.Rows[j]["SubItemName"].ToString().Trim();
                                                    dataFormat = dt.Rows[j]["DataFormat"].ToString().Trim();
                                                    calcMark = dt.Rows[j]["CalcMark"].ToString().Trim();
                                                    dataUnit = dt.Rows[j]["DataUnit"].ToString().Trim();
                                                    strByteCount = dt.Rows[j]["ByteCount"].ToString().Trim();
                                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                                    if (f == 0)
                                                        stringBuilder.Append(string.Format("总-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                                    else
                                                        stringBuilder.Append(string.Format("费率{3}-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, f));
                                                    iPos += int.Parse(strByteCount);
                                                }
                                            }
                                            i = dt.Rows.Count - 1;
                                        }
                                        else
                                        {
                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                            stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                            iPos += int.Parse(strByteCount);
                                        }
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        case "谐波次数":
                            // "0C" F57: each following row is read once for each harmonic order
                            // from 2 up to the count. For example, a count of 19 reads 18 values
                            // per row, all of one row before the next. The order is inserted after
                            // the first two characters of the name, so names need at least two
                            // characters.
                            if (strAFN == "0C" && iFn == 57 && subItemName.IndexOf("谐波次数") >= 0)
                            {
                                //得到谐波次数并+1；
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("谐波次数: {0} {1}\r\n", currItemData, dataUnit));
                                iPos += iByteCount;

                                int cycleTimes = int.Parse(currItemData);
                                for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                {
                                    subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();

                                    for (int j = 2; j <= cycleTimes; j++)
                                    {
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        string subItemNametemp = subItemName.Insert(2, string.Format("{0}次", j));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemNametemp, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0C" && iFn == 58 && subItemName.IndexOf("谐波次数") >= 0)
                            {
                                // "0C" F58: orders run from 1 to the count, giving count values
                                // per row. Order 1 is labelled as the total and the rest by order
                                // number.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("谐波次数: {0} {1}\r\n", currItemData, dataUnit));
                                iPos += iByteCount;

                                int cycleTimes = int.Parse(currItemData);
                                for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                {
                                    subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();

                                    for (int j = 1; j <= cycleTimes; j++)
                                    {
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        string subItemNametemp = "";
                                        if (j == 1)
                                            subItemNametemp = subItemName.Insert(2, "总");
                                        else
                                            subItemNametemp = subItemName.Insert(2, string.Format("{0}次", j));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemNametemp, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0D" && iFn >= 121 && iFn <= 123 && subItemName.IndexOf("谐波次数") >= 0)
                            {
                                // "0D" F121-F123: same walk as F58, except that the first value is
                                // labelled as total distortion and the others as the Nth harmonic.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("谐波次数: {0} {1}\r\n", currItemData, dataUnit));
                                iPos += iByteCount;

                                int cycleTimes = int.Parse(currItemData);
                                for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                {
                                    subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();

                                    for (int j = 1; j <= cycleTimes; j++)
                                    {
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        string subItemNametemp = "";
                                        if (j == 1)
                                            subItemNametemp = subItemName.Insert(2, "总畸变");
                                        else
                                            subItemNametemp = subItemName.Insert(2, string.Format("{0}次谐波", j));
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemNametemp, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else if (strAFN == "0D" && iFn >= 124 && iFn <= 126 && subItemName.IndexOf("谐波次数") >= 0)
                            {
                                // "0D" F124-F126: any row whose name contains the distortion text
                                // is read once. Every other row is read for orders 2 up to the
                                // count.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("谐波次数: {0} {1}\r\n", currItemData, dataUnit));
                                iPos += iByteCount;

                                int cycleTimes = int.Parse(currItemData);
                                for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                {
                                    subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();

                                    // The last Contains test alone already covers the first two,
                                    // so a row is treated as distortion whenever its name holds
                                    // that text anywhere.
                                    if (subItemName.Contains("总畸变") || subItemName.Contains("奇次畸变") || subItemName.Contains("畸变"))
                                    {
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                                        iPos += int.Parse(strByteCount);
                                    }
                                    else
                                    {
                                        for (int j = 2; j <= cycleTimes; j++)
                                        {
                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                            string subItemNametemp = subItemName.Insert(2, string.Format("{0}次谐波", j));
                                            stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemNametemp, currItemData, dataUnit));
                                            iPos += int.Parse(strByteCount);
                                        }
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        // Rate type A: the count row is followed by a block of jStep rows, one row
                        // normally and two for "0D" F216. The block is read once per rate. Unlike
                        // the other repeat rules, the row walk then continues with the rows after
                        // the block.
                        case "费率数A型":  //表达式5
                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                            stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                            iPos += iByteCount;

                            int cycleCount = int.Parse(currItemData);
                            iRow = iRow + 1;

                            int jStep = 1;
                            if (strAFN == "0D" && iFn == 216)
                                jStep = 2;

                            for (int j = 0; j < cycleCount; j++)//循环次数
                            {
                                for (int m = iRow; m < iRow + jStep; m++)//要解析的数据单元，需要循环的显示名称
                                {
                                    subItemName = dt.Rows[m]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[m]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[m]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[m]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[m]["ByteCount"].ToString().Trim();

                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    stringBuilder.Append(string.Format("费率{3}-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j + 1));
                                    iPos += int.Parse(strByteCount);
                                }
                            }
                            // For example, a count row at index 3 with jStep 2 reads rows 4 and 5
                            // for each rate. iRow is then left at 5, so the loop goes on to row 6.
                            iRow = iRow + jStep - 1;
                            break;

                        // Rate type B: every row after the count is read count+1 times. Pass 0 is
                        // labelled as the total and passes 1..count as rates, so a count of 4
                        // reads the block 5 times.
                        case "费率数B型":  //表达式6
                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                            stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                            iPos += iByteCount;

                            int cycleTimes1 = int.Parse(currItemData);
                            iRow = iRow + 1;
                            for (int j = 0; j <= cycleTimes1; j++)//循环次数
                            {
                                for (int m = iRow; m < dt.Rows.Count; m++)//要解析的数据单元，需要循环的显示名称
                                {
                                    subItemName = dt.Rows[m]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[m]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[m]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[m]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[m]["ByteCount"].ToString().Trim();

                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    if (j == 0)
                                        stringBuilder.Append(string.Format("总-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                    else
                                        stringBuilder.Append(string.Format("费率{3}-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j));
                                    iPos += int.Parse(strByteCount);
                                }
                            }
                            iRow = dt.Rows.Count - 1;
                            break;

                        // Plain rate count: same layout and labelling as type B. The count gives
                        // count+1 passes over all remaining rows, and then the walk ends.
                        case "费率数"://表达式7
                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                            stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                            iPos += iByteCount;

                            int cycleTimes2 = int.Parse(currItemData);
                            iRow = iRow + 1;
                            for (int j = 0; j <= cycleTimes2; j++)//循环次数
                            {
                                for (int m = iRow; m < dt.Rows.Count; m++)//要解析的数据单元，需要循环的显示名称
                                {
                                    subItemName = dt.Rows[m]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[m]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[m]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[m]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[m]["ByteCount"].ToString().Trim();

                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    if (j == 0)
                                        stringBuilder.Append(string.Format("总-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                    else
                                        stringBuilder.Append(string.Format("费率{3}-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j));
                                    iPos += int.Parse(strByteCount);
                                }
                            }
                            iRow = dt.Rows.Count - 1;
                            break;

                        // Data-point count: all remaining rows are read exactly count times. The
                        // first pass carries the total label and later passes carry rate numbers.
                        case "数据点数":  //曲线点数         //表达式4
                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                            stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                            iPos += iByteCount;

                            int count1 = int.Parse(currItemData);
                            iRow = iRow + 1;
                            for (int j = 0; j < count1; j++)//循环次数
                            {
                                for (int m = iRow; m < dt.Rows.Count; m++)//要解析的数据单元，需要循环的显示名称
                                {
                                    subItemName = dt.Rows[m]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[m]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[m]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[m]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[m]["ByteCount"].ToString().Trim();

                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    if (j == 0)
                                        stringBuilder.Append(string.Format("总-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                    else
                                        stringBuilder.Append(string.Format("费率{3}-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j));
                                    iPos += int.Parse(strByteCount);
                                }
                            }
                            iRow = dt.Rows.Count - 1;
                            break;

                        // Parameter-block count: all remaining rows are read count times, labelled
                        // in the same total/rate style as the data-point rule.
                        case "参数块数": //参数块数 //表达式3
                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                            stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                            iPos += iByteCount;

                            int cycleTimes3 = int.Parse(currItemData);
                            iRow = iRow + 1;
                            for (int j = 0; j < cycleTimes3; j++)//循环次数
                            {
                                for (int m = iRow; m < dt.Rows.Count; m++)//要解析的数据单元，需要循环的显示名称
                                {
                                    subItemName = dt.Rows[m]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[m]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[m]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[m]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[m]["ByteCount"].ToString().Trim();

                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    if (j == 0)
                                        stringBuilder.Append(string.Format("总-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                    else
                                        stringBuilder.Append(string.Format("费率{3}-{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j));
                                    iPos += int.Parse(strByteCount);
                                }
                            }
                            iRow = dt.Rows.Count - 1;
                            break;

                        case "小时时标":  //每隔一小时6个冻结数据
                            // The hourly time mark is decoded only for "0C". For any other strAFN
                            // this row reads no bytes and prints nothing.
                            if (strAFN == "0C")
                            {
                                stringBuilder.Append(string.Format("{0}:\r\n", subItemName));

                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);

                                int startHour = int.Parse(currItemData);
                                // The low 6 bits hold the hour as two BCD digits and the high byte
                                // holds the freeze density. For example, the value 0x0114 (276)
                                // gives 276 % 64 = 20 = 0x14, hence hour 14, and 276 / 256 = 1,
                                // hence 15 minutes.
                                int iStartHour = (startHour % 64 / 16) * 10 + startHour % 64 % 16;

                                int iReadNum = 0;
                                // Density sets the number of readings in the hour: 15 min gives 4,
                                // 30 min 2, 60 min 1, 5 min 12 and 1 min 60. "No freeze" and any
                                // unlisted code give 0, so no readings are read.
                                switch (startHour / 256)
                                {
                                    case 0:
                                        stringBuilder.Append("冻结密度:不冻结\r\n");
                                        iReadNum = 0;
                                        break;
                                    case 1:
                                        stringBuilder.Append("冻结密度:15分\r\n");
                                        iReadNum = 4;
                                        break;
                                    case 2:
                                        stringBuilder.Append("冻结密度:30分\r\n");
                                        iReadNum = 2;
                                        break;
                                    case 3:
                                        stringBuilder.Append("冻结密度:60分\r\n");
                                        iReadNum = 1;
                                        break;
                                    case 0xFE:
                                        stringBuilder.Append("冻结密度:5分\r\n");
                                        iReadNum = 12;
                                        break;
                                    case 0xFF:
                                        stringBuilder.Append("冻结密度:1分\r\n");
                                        iReadNum = 60;
                                        break;
                                }
                                stringBuilder.Append(string.Format("上一整点的小时时间:{0}\r\n", iStartHour));

                                iPos += iByteCount;

                                // Each reading walks all following rows once, and each name is
                                // suffixed with the reading number.
                                for (int j = 0; j < iReadNum; j++)         //循环次数
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();

                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("{0}{3}:{1} {2}\r\n", subItemName, currItemData, dataUnit, j + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        case "数据变长":
                            //转发电表抄读
                            if (strAFN == "10" && iFn == 1 && subItemName.IndexOf("透明转发内容字节数") >= 0)
                            {
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));

                                iPos += iByteCount;

                                iRow = iRow + 1;
                                subItemName = dt.Rows[iRow]["SubItemName"].ToString().Trim();
                                dataFormat = dt.Rows[iRow]["DataFormat"].ToString().Trim();
                                calcMark = dt.Rows[iRow]["CalcMark"].ToString().Trim();
                                dataUnit = dt.Rows[iRow]["DataUnit"].ToString().Trim();
                                stringBuilder.Append(string.Format("{2}:{0} {1}\r\n", ByteArrayToHexStringX(pData, iPos, int.Parse(currItemData)), dataUnit, subItemName));

                                iPos += int.Parse(currItemData);
                            }
                            else if (strAFN == "10" && iFn == 9 && subItemName.IndexOf("转发直接抄读的数据内容字节数") >= 0)
                            {
                                // "10" F9: the length N covers a 2-byte field plus N-2 bytes of
                                // payload. For example, N = 10 reads 2 bytes and then 8 bytes,
                                // each shown against the next two rows in turn.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                                iPos += iByteCount;

                                iRow = iRow + 1;
                                subItemName = dt.Rows[iRow]["SubItemName"].ToString().Trim();
                                dataFormat = dt.Rows[iRow]["DataFormat"].ToString().Trim();
                                calcMark = dt.Rows[iRow]["CalcMark"].ToString().Trim();
                                dataUnit = dt.Rows[iRow]["DataUnit"].ToString().Trim();
                                stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", ByteArrayToHexString(pData, iPos, 2, true), dataUnit, subItemName));
                                iPos += 2;

                                iRow = iRow + 1;
                                subItemName = dt.Rows[iRow]["SubItemName"].ToString().Trim();
                                dataFormat = dt.Rows[iRow]["DataFormat"].ToString().Trim();
                                calcMark = dt.Rows[iRow]["CalcMark"].ToString().Trim();
                                dataUnit = dt.Rows[iRow]["DataUnit"].ToString().Trim();
                                stringBuilder.Append(string.Format("{2}:{0} {1}\r\n", ByteArrayToHexStringX(pData, iPos, int.Parse(currItemData) - 2), dataUnit, subItemName));

                                iPos += int.Parse(currItemData) - 2;
                            }
                            //一般数据变长显示
                            else
                            {
                                // General variable-length field: the length row gives N, and the
                                // following row is decoded by ExplainData over N bytes using that
                                // row's format.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));
                                iPos += iByteCount;

                                iRow = iRow + 1;
                                subItemName = dt.Rows[iRow]["SubItemName"].ToString().Trim();
                                dataFormat = dt.Rows[iRow]["DataFormat"].ToString().Trim();
                                calcMark = dt.Rows[iRow]["CalcMark"].ToString().Trim();
                                dataUnit = dt.Rows[iRow]["DataUnit"].ToString().Trim();
                                stringBuilder.Append(string.Format("{2}:{0} {1}\r\n", ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(currItemData)), dataUnit, subItemName));
                                iPos += int.Parse(currItemData);
                            }
                            break;

                        case "被转发的终端地址数":
                            //返回允许或禁止终端转发的标志，返回终端中支持的被转发的终端地址数
                            if (strAFN == "0A" && iFn == 2 && subItemName.IndexOf("被转发的终端地址数") >= 0)
                            {
                                // "0A" F2 packs everything into one byte: the top bit allows or
                                // forbids forwarding and the low 7 bits give the address count.
                                // For example, 0x83 means allowed with 3 addresses, so 6 more
                                // bytes are read. The row's own ByteCount is not used here.
                                stringBuilder.Append(string.Format("允许或禁止终端转发：{0}\r\n", (pData[iPos] / 128 == 0x00) ? "禁止" : " 允许"));

                                int iTotalCount = pData[iPos] % 128;
                                stringBuilder.Append(string.Format("被转发的终端地址数：{0}\r\n", iTotalCount));
                                iPos += 1;

                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    stringBuilder.Append(string.Format("被转发终端地址{0}:{1}\r\n", iK + 1, ByteArrayToHexString(pData, iPos, 2, true)));
                                    iPos += 2;
                                }
                            }
                            else if ((strAFN == "0C" || strAFN == "0D") && (iFn == 804 || iFn == 251 || iFn == 253 || iFn == 254) && subItemName.IndexOf("抄表数据表个数") >= 0)
                            {
                                // "0C"/"0D" F804, F251, F253 and F254: the table count repeats all
                                // following rows. These rows are shown through
                                // ByteArrayToHexString with false, not decoded through
                                // ExplainData.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("抄表数据表个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ByteArrayToHexString(pData, iPos, int.Parse(strByteCount), false);
                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        case "配置的载波从节点附属节点地址个数": //F32返回终端中支持的载波从节点附属节点地址个数
                            // "0A" F31: the count of attached node addresses repeats all following
                            // rows, and each line is numbered.
                            if (strAFN == "0A" && iFn == 31 && subItemName.IndexOf("本次设置的载波从节点附属节点地址个数") >= 0)
                            {
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("本次设置的载波从节点附属节点地址个数: {0} {1}\r\n", currItemData, dataUnit));

                                iPos += iByteCount;

                                //停止循环表达式
                                int iTotalCount = int.Parse(currItemData);
                                for (int iK = 0; iK < iTotalCount; iK++)
                                {
                                    for (int i = iRow + 1; i < dt.Rows.Count; i++)
                                    {
                                        subItemName = dt.Rows[i]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[i]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[i]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[i]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[i]["ByteCount"].ToString().Trim();
                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        stringBuilder.Append(string.Format("第{3}个{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, iK + 1));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        // Record count: every following row is read once per record. For 4-byte
                        // rows the first two bytes are also decoded as Pn values and the next two
                        // as Fn values, and all decoded values are listed after the item.
                        case "记录个数":    //轮询返回无功总补偿的曲线
                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                            stringBuilder.Append(string.Format("{0}: {1} {2}\r\n", subItemName, currItemData, dataUnit));

                            iPos += iByteCount;

                            int count2 = int.Parse(currItemData);
                            for (int j = 0; j < count2; j++)      //循环次数
                            {
                                for (int m = iRow + 1; m < dt.Rows.Count; m++)//要解析的数据单元
                                {
                                    subItemName = dt.Rows[m]["SubItemName"].ToString().Trim();
                                    dataFormat = dt.Rows[m]["DataFormat"].ToString().Trim();
                                    calcMark = dt.Rows[m]["CalcMark"].ToString().Trim();
                                    dataUnit = dt.Rows[m]["DataUnit"].ToString().Trim();
                                    strByteCount = dt.Rows[m]["ByteCount"].ToString().Trim();

                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                    // The printed value is decoded with an empty name rather than
                                    // the row's name.
                                    string strTypeFlag = ExplainData(pData, strAFN, iFn, "", dataFormat, iPos, int.Parse(strByteCount));
                                    String strPnFn = "";
                                    if (int.Parse(strByteCount) == 4)
                                    {
                                        int[] pn = GetPnFromPnByte(pData[iPos], pData[iPos + 1]);
                                        int[] fn = GetFnFromFnByte(pData[iPos + 2], pData[iPos + 3]);
                                        strPnFn = " Pn-";
                                        for (int n = 0; n < pn.Length; n++)
                                        {
                                            if (n == pn.Length - 1)
                                                strPnFn += pn[n].ToString();
                                            else
                                                strPnFn = strPnFn + pn[n].ToString() + "、";
                                        }

                                        strPnFn += "  Fn-";
                                        for (int n = 0; n < fn.Length; n++)
                                        {
                                            if (n == fn.Length - 1)
                                                strPnFn += fn[n].ToString();
                                            else
                                                strPnFn = strPnFn + fn[n].ToString() + "、";
                                        }
                                    }
                                    stringBuilder.Append(string.Format("第{3}个{0}:{1}--{4} {2}\r\n", subItemName, strTypeFlag, dataUnit, j + 1, strPnFn));
                                    iPos += int.Parse(strByteCount);
                                }
                            }
                            iRow = dt.Rows.Count - 1;
                            break;

                        case "用户大类个数为n":
                            //支持的用户大类配置
                            if (strAFN == "0C" && (iFn == 5 || iFn == 6) && subItemName.IndexOf("总加组有效标志位") >= 0)
                            {
                                // "0C" F5 and F6: one flag byte marks which of 8 groups follow,
                                // bit k-1 standing for group k. The cursor moves past the row's
                                // full ByteCount even though only that first byte is examined.
                                int iTempValue = pData[iPos];           //切换点
                                iPos = iPos + iByteCount;

                                int[] iCurrQvalue = new int[8];//存放标志位为1的用户号
                                int i = 0;
                                string Qvalue = "";
                                for (i = 1; i <= 8; i++)
                                {
                                    // For example, a flag of 0x05 selects groups 1 and 3. The rows
                                    // after the flag are then read once for each selected group,
                                    // in ascending group order.
                                    if ((iTempValue & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        iCurrQvalue[i - 1] = 1;
                                        Qvalue = Qvalue + i.ToString() + "、";
                                    }
                                }
                                // When no bit is set, no group data is read and a single "none
                                // valid" line is written.
                                if (Qvalue != "")
                                {
                                    Qvalue = Qvalue.Substring(0, Qvalue.Length - 1);
                                    stringBuilder.Append(string.Format("总加组有效标志：有相应第{0}组总加组有效\r\n\r\n", Qvalue));

                                    for (i = 1; i <= 8; i++)
                                    {
                                        if (iCurrQvalue[i - 1] != 0)
                                        {
                                            stringBuilder.Append(string.Format("第{0}组总加组 \r\n", i));

                                            for (int j = iRow + 1; j < dt.Rows.Count; j++)
                                            {
                                                subItemName = dt.Rows[j]["SubItemName"].ToString().Trim();
                                                dataFormat = dt.Rows[j]["DataFormat"].ToString().Trim();
                                                calcMark = dt.Rows[j]["CalcMark"].ToString().Trim();
                                                dataUnit = dt.Rows[j]["DataUnit"].ToString().Trim();
                                                strByteCount = dt.Rows[j]["ByteCount"].ToString().Trim();
                                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                                stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                                iPos += int.Parse(strByteCount);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    stringBuilder.Append("总加组有效标志位：无相应总加组有效\r\n\r\n");
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        case "用户大类n":
                            //支持的用户大类配置
                            if (strAFN == "09" && (iFn == 6 || iFn == 7) && subItemName.IndexOf("支持的用户大类号标志(flag)") >= 0)
                            {
                                // "09" F6 and F7: a 2-byte flag, lowest byte first, where bits
                                // 0-14 mark user classes 1-15. For example, the bytes 03 00 give
                                // 3, hence classes 1 and 2. Bit 15 is not examined.
                                int iTempValue = pData[iPos] + pData[iPos + 1] * 256;           //切换点
                                iPos = iPos + iByteCount;

                                int[] iCurrQvalue = new int[16];//存放标志位为1的用户号
                                int i = 0;
                                string Qvalue = "";
                                for (i = 1; i <= 15; i++)
                                {
                                    if ((iTempValue & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        iCurrQvalue[i - 1] = 1;
                                        Qvalue = Qvalue + i.ToString() + "、";
                                    }
                                }
                                if (Qvalue != "")
                                {
                                    Qvalue = Qvalue.Substring(0, Qvalue.Length - 1);
                                    if (iFn == 6)
                                        stringBuilder.Append(string.Format("支持的用户大类号标志：终端有第{0}号用户大类支持的1类数据配置\r\n\r\n", Qvalue));
                                    else
                                        stringBuilder.Append(string.Format("支持的用户大类号标志：终端有第{0}号用户大类支持的2类数据配置\r\n\r\n", Qvalue));

                                    for (i = 1; i <= 15; i++)
                                    {
                                        if (iCurrQvalue[i - 1] != 0)
                                        {
                                            stringBuilder.Append(string.Format("第{0}号用户大类: \r\n", i));

                                            for (int j = iRow + 1; j < dt.Rows.Count; j++)
                                            {
                                                subItemName = dt.Rows[j]["SubItemName"].ToString().Trim();
                                                dataFormat = dt.Rows[j]["DataFormat"].ToString().Trim();
                                                calcMark = dt.Rows[j]["CalcMark"].ToString().Trim();
                                                dataUnit = dt.Rows[j]["DataUnit"].ToString().Trim();
                                                strByteCount = dt.Rows[j]["ByteCount"].ToString().Trim();

                                                //最内测是信息类组数
                                                if (subItemName == "支持的信息类组数")
                                                {

                                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                                    stringBuilder.Append(string.Format("支持的信息类组数: {0} {1}\r\n", currItemData, dataUnit));
                                                    iPos += int.Parse(strByteCount);

                                                    int count = int.Parse(currItemData);

                                                    for (int jk = 0; jk < count; jk++)
                                                    {
                                                        for (int jj = j + 1; jj < dt.Rows.Count; jj++)
                                                        {
                                                            subItemName = dt.Rows[jj]["SubItemName"].ToString().Trim();
                                                            dataFormat = dt.Rows[jj]["DataFormat"].ToString().Trim();
                                                            calcMark = dt.Rows[jj]["CalcMark"].ToString().Trim();
                                                            dataUnit = dt.Rows[jj]["DataUnit"].ToString().Trim();
                                                            strByteCount = dt.Rows[jj]["ByteCount"].ToString().Trim();
                                                            currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));

                                                            stringBuilder.Append(string.Format("支持的第{3}组{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit, jk + 1));
                                                            iPos += int.Parse(strByteCount);
                                                        }
                                                    }
                                                    j = dt.Rows.Count - 1;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (iFn == 6)
                                        stringBuilder.Append("支持的用户大类号标志：终端未支持的1类数据配置\r\n\r\n");
                                    else
                                        stringBuilder.Append("支持的用户大类号标志：终端未支持的2类数据配置\r\n\r\n");
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        case "时段功控定值方案个数"://终端时段功率控制的定值、功率下浮控方案设置，F41，表达式13
                            if (strAFN == "0A" && iFn == 41 && subItemName.IndexOf("方案标志") >= 0)
                            {
                                // "0A" F41: one flag byte, where bits 0-2 mark plans 1-3. For
                                // example, 0x05 selects plans 1 and 3. Each selected plan is
                                // decoded in turn from the following bytes.
                                int iTempValue = pData[iPos];           //切换点
                                iPos = iPos + iByteCount;

                                //方案标志：long-unsigned  1～3  bit0=1表示终端抄表间隔第1套方案，bit1=1表示终端抄表间隔第2套方案,bit2=1表示终端抄表间隔第3套方案
                                int[] iCurrQvalue = new int[3];//存放标志位为1的用户号
                                int i = 0;
                                int iNum = 0;
                                string Qvalue = "";
                                for (i = 1; i <= 3; i++)
                                {
                                    if ((iTempValue & (int)Math.Pow(2, i - 1)) > 0)
                                    {
                                        iCurrQvalue[i - 1] = 1;
                                        Qvalue = Qvalue + i.ToString() + "、";
                                        iNum = 1;
                                    }
                                }
                                if (iNum == 1)
                                {
                                    Qvalue = Qvalue.Substring(0, Qvalue.Length - 1);
                                    stringBuilder.Append(string.Format("方案标志：终端有第{0}套功率定值方案\r\n\r\n", Qvalue));

                                    //方案集合：SEQUENCE OF方案（构造）  1～3  第1套方案：由方案标志定义
                                    for (i = 1; i <= 3; i++)
                                    {
                                        if (iCurrQvalue[i - 1] != 0)
                                        {
                                            stringBuilder.Append(string.Format("第{0}套定值方案: \r\n", i));

                                            //方案：<<时段设置>> 1    <<定值设置>> 1～N  由时段设置定义
                                            for (int j = iRow + 1; j < dt.Rows.Count; j++)
                                            {
                                                subItemName = dt.Rows[j]["SubItemName"].ToString().Trim();
                                                dataFormat = dt.Rows[j]["DataFormat"].ToString().Trim();
                                                calcMark = dt.Rows[j]["CalcMark"].ToString().Trim();
                                                dataUnit = dt.Rows[j]["DataUnit"].ToString().Trim();
                                                strByteCount = dt.Rows[j]["ByteCount"].ToString().Trim();

                                                //1.解析时段状态标志
                                                if (subItemName == "时段号")
                                                {
                                                    int[] iCurrSvalue = new int[8];//存放标志位为1的用户号
                                                    int iTempValue1 = pData[iPos];           //切换点
                                                    iPos = iPos + int.Parse(strByteCount);

                                                    Qvalue = "";
                                                    for (int k = 1; k <= 8; k++)
                                                    {
                                                        if ((iTempValue1 & (int)Math.Pow(2, k - 1)) > 0)
                                                        {
                                                            Qvalue = Qvalue + k.ToString() + "、";
                                                            iCurrSvalue[k - 1] = 1;
                                                        }
                                                    }
                                                    if (Qvalue != "")
                                                    {
                                                        Qvalue = Qvalue.Substring(0, Qvalue.Length - 1);
                                                        stringBuilder.Append(string.Format("终端有第{0}时段功率定值\r\n", Qvalue));

                                                        //2.解析第一时段的投入标志、明天，长延时，限值，时段控
                                                        for (int k = 1; k <= 8; k++)
                                                        {
                                                            if (iCurrSvalue[k - 1] != 0)
                                                            {
                                                                for (int l = j + 1; l < dt.Rows.Count; l++)
                                                                {
                                                                    subItemName = dt.Rows[l]["SubItemName"].ToString().Trim();
                                                                    dataFormat = dt.Rows[l]["DataFormat"].ToString().Trim();
                                                                    calcMark = dt.Rows[l]["CalcMark"].ToString().Trim();
                                                                    dataUnit = dt.Rows[l]["DataUnit"].ToString().Trim();
                                                                    strByteCount = dt.Rows[l]["ByteCount"].ToString().Trim();
                                                                    currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                                                    stringBuilder.Append(string.Format("第{0}时段{1}:{2} {3}\r\n", k, subItemName, currItemData, dataUnit));
                                                                    iPos += int.Parse(strByteCount);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A plan whose period flag is zero reads no period
                                                        // data, and the next selected plan starts right
                                                        // after the flag byte.
                                                        stringBuilder.Append(string.Format("该终端第{0}套定值方案未设所有时段的功率定值\r\n\r\n", i));
                                                    }

                                                }
                                                //由于该方案下的时段号为可选数据项（可选但不能为空），故方案标志位置1下还是需要进行后续数据项的访问
                                                //模式字为本循环的下一个循环，故progflag一直为1，无法完成循环，所以此处设置其为结束标志
                                                j = dt.Rows.Count - 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    stringBuilder.Append("方案标志：终端未设功率定值方案 \r\n\r\n");
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            break;

                        default:
                            //包含关键字“Td_d” 为日冻结类数据时标
                            if (strAFN == "0D" && iFn >= 113 && iFn <= 118 && subItemName.IndexOf("日冻结类数据时标Td_d") >= 0)
                            {
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("{2}: {0} {1}\r\n", currItemData, dataUnit, subItemName));

                                iPos += iByteCount;

                                iRow = iRow + 1;
                                for (int j = 2; j <= 20; j++)
                                {
                                    for (int m = iRow; m < dt.Rows.Count; m++)//要解析的数据单元，需要循环的显示名称
                                    {
                                        subItemName = dt.Rows[m]["SubItemName"].ToString().Trim();
                                        dataFormat = dt.Rows[m]["DataFormat"].ToString().Trim();
                                        calcMark = dt.Rows[m]["CalcMark"].ToString().Trim();
                                        dataUnit = dt.Rows[m]["DataUnit"].ToString().Trim();
                                        strByteCount = dt.Rows[m]["ByteCount"].ToString().Trim();

                                        currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, int.Parse(strByteCount));
                                        string subItemNametemp = "";
                                        if (j == 20)
                                            subItemNametemp = subItemName.Insert(2, "总畸变");
                                        else
                                            subItemNametemp = subItemName.Insert(2, string.Format("{0}次谐波", j));

                                        stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemNametemp, currItemData, dataUnit));
                                        iPos += int.Parse(strByteCount);
                                    }
                                }
                                iRow = dt.Rows.Count - 1;
                            }
                            else //通常的显示
                            {
                                // The common case reads iByteCount bytes as one field through
                                // ExplainData, using the row's format, and prints it as name,
                                // value and unit.
                                currItemData = ExplainData(pData, strAFN, iFn, subItemName, dataFormat, iPos, iByteCount);
                                stringBuilder.Append(string.Format("{0}:{1} {2}\r\n", subItemName, currItemData, dataUnit));
                                iPos += iByteCount;
                            }
                            break;
                    }
                }
            }
            // Hands the final cursor back. With multiple cycles (the 16 groups of "0A" F73) this
            // is the position after the last group.
            iIndex = iPos;
            stringBuilder.Append("++++++++++++++++++++++++++++++++++++\r\n");
            return stringBuilder.ToString();
        }
    }
}
