/*
 * Wraps an OLE DB connection to a Jet database file and runs lookups and updates against it. The
 * bSuccess flag records whether the connection is believed open, and each query or command method
 * calls ConnectServer first when the flag is false. Non-query commands close the connection and
 * clear the flag when they finish, so every write reopens it, while getTable and
 * getTableWithParams leave it open until CloseServer is called. The lookup and update methods put
 * strings that pass IsNumeric straight into the SQL and send text values as positional "?"
 * parameters through CreateCommand. Failures are caught and reported as false, null or an empty
 * string.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;


namespace CommBaseFunc
{
    // GWManage.mdb数据库访问类
    public class GWDataAccess
    {
        private OleDbConnection m_conn;
        /// <summary>
        /// Set to true only by a successful Open, and cleared by CloseServer and at the end of
        /// every ExecSQL or ExecSQLWithParams call.
        /// </summary>
        private Boolean bSuccess = false;

        // 构造函数
        public GWDataAccess()
        {
            bSuccess = false;
            // Taken from the working directory at construction time, so the file is looked up
            // relative to wherever the process was started.
            string path = System.Environment.CurrentDirectory + "\\GWManage.mdb";
            string connectionString = 
                "Provider = Microsoft.Jet.OLEDB.4.0; Data Source = " + path;
            // Only creates the connection object; nothing is opened until ConnectServer runs.
            m_conn = new OleDbConnection(connectionString);
        }


        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public Boolean CloseServer()
        {
            // With the flag false there is nothing to close, so success is reported without
            // touching the connection.
            if (bSuccess == false)
            {
                return true;
            }
            try
            {
                m_conn.Close();
                bSuccess = false;
                return true;
            }
            catch
            {
                // If Close throws, the flag stays true.
                return false;
            }
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        public Boolean ConnectServer()
        {
            try
            {
                // Callers call this only when the flag is false, because Open on a connection that
                // is already open throws, and that would set the flag to false while the
                // connection stayed open.
                m_conn.Open();
                bSuccess = true;
            }
            catch
            {
                bSuccess = false;
            }

            return bSuccess;
        }


        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        public Boolean ExecSQL(string strSQL)
        {
            if (bSuccess == false)
            {
                if (ConnectServer() == false)
                {
                    return false;
                }
            }

            OleDbCommand comd = new OleDbCommand(strSQL, m_conn);
            try
            {
                comd.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }
            finally
            {
                comd = null;
                // The finally block runs even after the catch returns false, so the connection is
                // closed after every statement whether or not it succeeded.
                m_conn.Close();
                bSuccess = false;
            }

            return true;

        }

        // 执行带参数的SQL语句
        private Boolean ExecSQLWithParams(string strSQL, params string[] values)
        {
            if (bSuccess == false)
            {
                if (ConnectServer() == false)
                {
                    return false;
                }
            }

            OleDbCommand comd = CreateCommand(strSQL, values);
            try
            {
                comd.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }
            finally
            {
                comd = null;
                m_conn.Close();
                bSuccess = false;
            }

            return true;
        }

        // 创建带参数的命令
        private OleDbCommand CreateCommand(string strSQL, string[] values)
        {
            OleDbCommand comd = new OleDbCommand(strSQL, m_conn);
            foreach (string value in values)
            {
                // OLE DB matches parameters by position, not by name, so values must come in the
                // same order as the "?" marks; a null value is sent as an empty string.
                comd.Parameters.AddWithValue("?", value ?? "");
            }
            return comd;
        }

        // 检查是否为数字
        private static bool IsNumeric(params string[] values)
        {
            foreach (string value in values)
            {
                double d;
                // Parses with invariant culture and float style, so "12", "-3" and "1.5e2" pass
                // but "1,5" and "" fail; one failure rejects the whole set.
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return false;
                }
            }
            // With no values at all the check passes.
            return true;
        }

        // 获取数据标识的标示
        public string GetDataMarkDiscription(string strAFN, int Fn, int Pn)
        {
            string strSQL = "";
            string strRet = "";

            // Fn is an int and is placed in the text directly; only strAFN is sent as a parameter.
            strSQL = "select * from  GWCmd Where " + 
                        " CMDAFN=? and CmdInfoClass=" + Fn.ToString();

            DataTable dt = getTableWithParams(strSQL, strAFN);
            if (dt == null || dt.Rows.Count == 0)
                return "";

            // Only the first matching row is used.
            if (dt.Rows[0][0] == DBNull.Value)
            {
                return "";
            }

            string strName = dt.Rows[0]["CMDName"].ToString().Trim();
            string strPointType = dt.Rows[0]["CMDPointType"].ToString().Trim();
              

            strRet = strRet + strName + "   ";
            // The match is case-sensitive. With name "A" and point type "t", Pn 5 gives "A   t 5";
            // a point type containing "p0" gives "A   p0" with no number.
            if (!strPointType.Contains("p0"))
            {
                strRet = strRet + strPointType + " " + Pn.ToString();
            }
            else
            {
                strRet = strRet + strPointType;
            }
            return strRet;
        }

        public string GetParaSetData(string strPlanID, string strInfoID,string strCMDType,string strFn,string strShortName)
        {
            string strSQL = "";
            DataTable dt;
            // An empty plan ID reads from GWCmdMakeUp; any other value reads from GWParaSetPlan,
            // filtered by plan and info IDs as well. strInfoID is checked only in that second
            // branch.
            if (strPlanID == "")
            {
                if (!IsNumeric(strCMDType, strFn))
                    return "";

                strSQL = "select DataValue from  GWCmdMakeUp" +
                    "  where CMDType=" + strCMDType +
                  " and CmdInfoClass=" + strFn +
                  " and ShortName = ?";
                                  
            }
            else
            {
                if (!IsNumeric(strPlanID, strInfoID, strCMDType, strFn))
                    return "";

                strSQL = "select DataValue from  GWParaSetPlan" +
                    "  where PlanID = " + strPlanID + " and InfoID = " + strInfoID
                   + " and CMDType=" + strCMDType +
                  " and CmdInfoClass=" + strFn +
                  " and ShortName = ?";              

            }


            dt = getTableWithParams(strSQL, strShortName);
            if (dt == null || dt.Rows.Count == 0)
                return "";

            // Only the DataValue in the first row is returned, trimmed.
            if (dt.Rows[0][0] == DBNull.Value)
            {
                return "";
            }
            else
                return dt.Rows[0][0].ToString().Trim();
        }

        // 获取表格
        public DataTable getTable(string strSQL)
        {
            if (bSuccess == false)
            {
                if (ConnectServer() == false)
                {
                    return null;
                }
            }

            OleDbDataAdapter dpt = null;
            DataTable dt = null;
            try
            {
                dpt = new OleDbDataAdapter(strSQL, m_conn);
                dt = new DataTable();
                dpt.Fill(dt);
                // The connection was already open before Fill, so it stays open and the flag stays
                // true after the query.
                dpt.Dispose();
            }
            catch
            {
                return null;
            }
            return dt;
        } // end getTable 

        // 获取带参数查询的表格
        public DataTable getTableWithParams(string strSQL, params string[] values)
        {
            if (bSuccess == false)
            {
                if (ConnectServer() == false)
                {
                    return null;
                }
            }

            OleDbDataAdapter dpt = null;
            DataTable dt = null;
            try
            {
                // Values are bound in order, one for each "?" in strSQL.
                dpt = new OleDbDataAdapter(CreateCommand(strSQL, values));
                dt = new DataTable();
                dpt.Fill(dt);
                dpt.Dispose();
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public Boolean UpdateParaSetData(string strPlanID, string strInfoID,
            string strCMDType, string strFn, string strShortName, string strValue)
        {
            string strSQL = "";
            if (strPlanID == "")
            {
                if (!IsNumeric(strCMDType, strFn))
                    return false;

                    strSQL = "update GWCmdMakeUp set DataValue = ?"
                    + " where CMDType=" + strCMDType
                  + " and CmdInfoClass=" + strFn
                  + " and ShortName = ?";

            }
            else
            {
                if (!IsNumeric(strPlanID, strInfoID, strCMDType, strFn))
                    return false;

                  strSQL = "update GWParaSetPlan set DataValue = ?"
                + " where PlanID = " + strPlanID + " and InfoID = " + strInfoID
               + " and CMDType=" + strCMDType +
              " and CmdInfoClass=" + strFn +
              " and ShortName = ?";
                
            }
            // The order matters: strValue fills the SET "?" and strShortName fills the WHERE "?".
            // The result is true even if no row matched, because the affected-row count is not
            // checked.
            return ExecSQLWithParams(strSQL, strValue, strShortName);


        }
    }
}
