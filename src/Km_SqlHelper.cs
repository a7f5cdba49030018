/*
 * Wraps two ways of running SQL: direct ADO.NET calls against SQL Server, and an HTTP gateway that
 * runs SQL sent as JSON. Most direct helpers open a fresh connection through Connect, which reads
 * its settings from MideVelParm. Connect_Other reaches a second database, and ConnectLong keeps
 * one shared connection for repeated queries. The gateway helpers read SQL templates from the
 * BSBaseIni INI file and turn them into a payload with SqlToJson or GetSqlToJson, where values
 * become '?' with parallel name, value and type arrays. They POST it to PostUrl plus "/doOFSql",
 * and JsonToDataTable turns replies into tables. Data methods report failures through the shared
 * static errormsg rather than by throwing.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;

namespace midevel
{
    public static class Km_SqlHelper
    {
        /// <summary>
        /// Shared connection opened by ConnectLong and reused by SqlQuery_long across calls. It
        /// stays open until a query passes type "delconnet".
        /// </summary>
        public static SqlConnection conlong;

        /// <summary>
        /// Last-error text shared by the data methods. Each one sets it to "" on success and to a
        /// prefixed exception or configuration message on failure, so a caller must read it right
        /// after the call it cares about, before another helper overwrites it.
        /// </summary>
        public static string errormsg = "";

        /// <summary>
        /// True once ConnectLong has opened conlong. While it is set, ConnectLong returns early
        /// without checking conlong's actual state; SqlQuery_long clears it when it closes the
        /// connection.
        /// </summary>
        public static bool ib_conn = false;

        //测试数据连接
        public static string ConnectTest(string severname, string port, string database)
        {
            // Tries the given server, port and database with a 3-second timeout, opening and
            // immediately closing the connection. The return value is also stored in errormsg: ""
            // when the open succeeded, the prefixed exception message otherwise. Server and port
            // are joined as "server,port", the SQL Server form for an explicit TCP port.
            string BSConnectionString = " server=" + severname + "," + port + "; uid=YOUR_TEST_USER;pwd=YOUR_TEST_PASSWORD;database=" + database + ";Connection Timeout=3";
            SqlConnection scon = new SqlConnection();
            try
            {
                scon.ConnectionString = BSConnectionString;
                scon.Open();
                scon.Close();
                errormsg = "";
            }
            catch (Exception e)
            {
                errormsg = "连接数据异常" + e.Message;
            }
            return errormsg;
        }


        public static SqlConnection Connect()
        {

            // A blank server or database setting (trailing spaces ignored) returns null and leaves
            // errormsg unchanged.
            if (MideVelParm.SeverNameSet.TrimEnd() == "" || MideVelParm.DatabaseSet.TrimEnd() == "")
            {
                return null;
            }
            
            // The connection has a 5-second timeout. When Open fails, the unopened SqlConnection
            // is still returned with errormsg set, so a caller must check State or errormsg rather
            // than the return value alone.
            string BSConnectionString = " server=" + MideVelParm.SeverNameSet + "," + MideVelParm.PortSet + "; uid=YOUR_DB_USER;pwd=YOUR_DB_PASSWORD;database=" + MideVelParm.DatabaseSet + ";Connection Timeout=5";
            SqlConnection scon = new SqlConnection();
            try
            {
                scon.ConnectionString = BSConnectionString;
                scon.Open();
                errormsg = "";
            }
            catch (Exception e)
            {
                errormsg = "查询数据异常" + e.Message;
            }
            return scon;
        }


        public static DataTable QueryData(string sqlStr, params SqlParameter[] parameter)
        {
            // Returns the first result table, or null when nothing was filled. A null connection
            // from Connect makes Fill throw; that is caught here, so the method returns null with
            // errormsg set. The parameters are attached to this command, so the same SqlParameter
            // instances cannot be in another command's collection at the same time.
            DataSet ds = new DataSet();
            try
            {

                using (SqlConnection scon = Km_SqlHelper.Connect())
                {

                    SqlCommand scom = new SqlCommand(sqlStr, scon);
                    SqlDataAdapter sdap = new SqlDataAdapter();
                    scom.Parameters.AddRange(parameter);
                    sdap.SelectCommand = scom;
                    sdap.Fill(ds);
                    scon.Close();
                    errormsg = "";
                }
            }
            catch (Exception e)
            {
                errormsg = "查询数据异常" + e.Message;
            }
            if (ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            else
            {
                return null;
            }

        }


        public static bool UpdateData(string sqlStr, params SqlParameter[] parameter)
        {
            bool isOK;
            // Runs one statement in its own transaction and returns true only when at least one
            // row was affected. A zero-row result is still committed and returns false. On an
            // exception the transaction is rolled back if it was started. If Connect returned
            // null, BeginTransaction throws, the catch records it, and the null guard in finally
            // skips Close.
            SqlTransaction transaction = null;
            using (SqlConnection sqlConn = Km_SqlHelper.Connect())
            {
                try
                {
                    transaction = sqlConn.BeginTransaction();

                    SqlCommand sqlCmd = new SqlCommand(sqlStr, sqlConn);
                    sqlCmd.Transaction = transaction;
                    sqlCmd.Parameters.AddRange(parameter);
                    if (sqlCmd.ExecuteNonQuery() > 0)
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }
                    transaction.Commit();
                    errormsg = "";
                }
                catch (Exception e)
                {
                    isOK = false;
                    errormsg = "更新数据异常" + e.Message;
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                }
                finally
                {
                    if (sqlConn != null) sqlConn.Close();
                }
            }
            return isOK;
        }


        public static bool deleteData(string sqlStr, params SqlParameter[] parameter)
        {
            // Same row-count rule as UpdateData, but with no explicit transaction, so the
            // statement runs in autocommit mode. Returns false on zero rows or on any exception.
            bool isOK;
            try
            {
                using (SqlConnection sqlConn = Km_SqlHelper.Connect())
                {
                    SqlCommand sqlCmd = new SqlCommand(sqlStr, sqlConn);
                    sqlCmd.Parameters.AddRange(parameter);
                    if (sqlCmd.ExecuteNonQuery() > 0)
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }
                    sqlConn.Close();
                    errormsg = "";
                }
            }
            catch (Exception e)
            {
                isOK = false;
                errormsg = "删除数据异常" + e.Message;

            }
            return isOK;

        }


        public static bool AddData(string sqlStr)
        {
            // Executes the text with no parameters, so any values must already be written into
            // sqlStr. True means at least one row was affected.
            bool isOK;
            try
            {
                using (SqlConnection sqlConn = Km_SqlHelper.Connect())
                {
                    SqlCommand sqlCmd = new SqlCommand(sqlStr, sqlConn);

                    if (sqlCmd.ExecuteNonQuery() > 0)
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }
                    sqlConn.Close();
                    errormsg = "";
                }
            }
            catch (Exception e)
            {
                isOK = false;
                errormsg = "添加数据异常" + e.Message;

            }
            return isOK;

        }

        public static string SqlUpdate(string sqlStr, params SqlParameter[] parameter)
        {
            // Returns errormsg instead of a bool: "" once the statement has run, whatever its row
            // count, or the prefixed exception message.
            try
            {
                using (SqlConnection scon = Km_SqlHelper.Connect())
                {
                    SqlCommand scom = new SqlCommand(sqlStr, scon);
                    scom.Parameters.AddRange(parameter);
                    scom.ExecuteNonQuery();
                    scon.Close();
                    errormsg = "";
                }
            }
            catch (Exception e)
            {
                errormsg = "查询数据异常" + e.Message;
            }
            return errormsg;
        }


        public static DataSet DataSet_QueryData(string sqlStr, params SqlParameter[] parameter)
        {
            // Same as QueryData but returns the whole DataSet, so a batch with several SELECTs
            // yields one table per result set. Returns null when no table was filled.
            DataSet ds = new DataSet();
            try
            {

                using (SqlConnection scon = Km_SqlHelper.Connect())
                {

                    SqlCommand scom = new SqlCommand(sqlStr, scon);
                    SqlDataAdapter sdap = new SqlDataAdapter();
                    scom.Parameters.AddRange(parameter);
                    sdap.SelectCommand = scom;
                    sdap.Fill(ds);
                    scon.Close();
                    errormsg = "";
                }
            }
            catch (Exception e)
            {
                errormsg = "查询数据异常" + e.Message;
            }
            if (ds.Tables.Count > 0)
            {
                return ds;
            }
            else
            {
                return null;
            }
        }

        public static int BaseCheckData(string num)
        {
            // Reads the SQL stored under "Check_"+num in section sql_env of BSBaseIni, sends it to
            // /doOFSql as a "check" payload and returns the reply's "count" field. Returns -1 when
            // the key is missing or any step throws, and BaseInsertData relies on that -1. Callers
            // pass num zero-padded, e.g. "01".
            string sql_api = "";
            string strJson = "";
            string sql = "";
            int iRetRecorder = 0; 

            MideVelIniFile getParam = new MideVelIniFile(MideVelParm.BSBaseIni);

            sql = getParam.ReadString(@"sql_env", "Check_" + num, "");
            if (sql.Length <= 0)
            {
                errormsg = "检查数据[Check_" + num + "]异常,请检查文件是否完整！";                   
                return -1;
            }
            sql_api = MideVelParm.PostUrl + "/doOFSql";

            strJson = SqlToJson("check", sql,"","");
            

            try
            {
                RequestHelper xHttp = new RequestHelper();
                string sHttpRet = xHttp.SendDataByPost(sql_api, strJson, "Post", "application/json", "application/json");
                
                MideVelLog.WriteLog("检查数据[Check_" + num + "]返回:" + sHttpRet.ToString(), "",null);

                // The reply can arrive as a JSON string wrapping an array, so escapes and the
                // quotes around the brackets are removed, then an outer pair of brackets is
                // stripped to leave one object. Example: "[{\"count\":2}]" becomes [{"count":2}],
                // then {"count":2}, and 2 is returned. An empty reply throws at the
                // first-character test and ends in the catch with -1.
                sHttpRet = sHttpRet.Replace("\\", "");
                sHttpRet = sHttpRet.Replace("\"[", "[");  //替换[sql obj]
                sHttpRet = sHttpRet.Replace("]\"", "]");

                if (sHttpRet.Substring(0, 1) == "[")   //替换[sql obj] 首位为[
                {
                    sHttpRet = sHttpRet.Substring(1, sHttpRet.Length - 2);
                }
                // A literal "null" reply returns 0 and leaves errormsg as it was.
                if (sHttpRet.ToString() != "" && sHttpRet.ToString() != "null")  //[] 一定有，所以排除null判断
                {
                    iRetRecorder = Convert.ToInt32(JObject.Parse(sHttpRet)["count"].ToString());
                    errormsg = "";
                }

                return iRetRecorder;


            }
            catch (Exception e)
            {
                errormsg = "检查数据[Check_" + num + "]返回异常:" + e.Message;
                MideVelLog.WriteLog("检查数据[Check_" + num + "]返回异常:" + e.Message, "", null);
                return -1;
            }
        }


        public static string BaseInsertData()
        {
            string sql_api = "";
            string strJson = "";
            string sql = "";
            long iCount = 0;
            long k = 0;
            long iRetRecorder = 0;


            // Runs numbered inserts Add_01 up to the Add_Count value from the same INI section,
            // each preceded by its matching Check_ query. A missing key or a failed request stops
            // the loop and returns that message. Otherwise the result is whatever errormsg holds
            // after the last item, which can be a Check failure from BaseCheckData even though the
            // loop went on.
            MideVelIniFile getParam = new MideVelIniFile(MideVelParm.BSBaseIni);

            // A non-numeric Add_Count makes Convert.ToInt64 throw here, outside any try block, so
            // it reaches the caller.
            iCount = Convert.ToInt64(getParam.ReadString(@"sql_env", "Add_Count", "0"));
            if (iCount <= 0)
            {
                errormsg = "读取数据[Add_Count]异常,请检查文件是否完整！";
                return errormsg;
            }
            sql_api = MideVelParm.PostUrl + "/doOFSql";
            for (k = 1; k <= iCount; k++)
            {
                // k.ToString("00") pads to at least two digits: k=1 reads Add_01 and checks
                // Check_01, and k=100 gives Add_100.
                sql = getParam.ReadString(@"sql_env", "Add_" + k.ToString("00"), "");
                if (sql.Length <= 0)
                {
                    errormsg = "添加数据[Add_" + k.ToString("00") + "]异常,请检查文件是否完整！";
                    return errormsg;
                    
                }
                iRetRecorder = BaseCheckData(k.ToString("00"));
                // The insert runs only when the check returned 0 or 1, or a negative other than
                // -1. A failed check (-1), or two or more rows, skips this key and moves on to the
                // next.
                if (iRetRecorder <= 1 && iRetRecorder != -1)
                {
                    strJson = SqlToJson("insert", sql,"","");
                    try{
                        RequestHelper xHttp = new RequestHelper();
                        // The reply is only logged and does not change the result; only an
                        // exception aborts the loop.
                        string sHttpRet = xHttp.SendDataByPost(sql_api, strJson, "Post", "application/json", "application/json");
                        MideVelLog.WriteLog("添加数据[Add_"+k + "]返回:" + sHttpRet.ToString(), "",null);
                        errormsg = "";                        
                    }
                    catch (Exception e)
                    {
                        errormsg = "插入数据异常" + e.Message;

                        return errormsg;
                    }

                }

                

            }
            return errormsg;
        }

        public static string BaseUpdateData(string SqlStr)
        {
            string sql_api = "";
            string strJson = "";
            string sql = "";

            // Sends the ';'-terminated statements in SqlStr to /doOFSql in batches of up to three,
            // each converted by GetSqlToJson. Returns "" once every batch has been accepted, or
            // the first failure message, in which case later batches are not sent.
            sql_api = MideVelParm.PostUrl + "/doOFSql";

            if (SqlStr.Length <= 0)
            {
                errormsg = "没有要更新的数据！";
                return errormsg;
            }

            // The number of ';' characters decides how many statements are read, and text after
            // the last ';' is ignored. With 7 semicolons, batches go out at m=3, 6 and 7.
            int count = System.Text.RegularExpressions.Regex.Matches(SqlStr, ";").Count;

            for (var m = 1; m <= count; m++)
            {
                // Each statement is the m-th ';'-separated piece with its terminator restored,
                // appended to the pending batch text.
                sql = sql + SQL_Xsubs(SqlStr, ';', m) + ";";
                if (sql.Length > 0)
                {
                    if (m % 3 == 0|| m == count)
                    {
                        // GetSqlToJson runs outside the try block, so a statement it cannot parse
                        // throws to the caller instead of setting errormsg.
                        strJson = GetSqlToJson(sql);
                        MideVelLog.WriteLog("BaseUpdateData sql语法:" + strJson.ToString(), "",null);
                        try
                        {
                            RequestHelper xHttp = new RequestHelper();
                            string sHttpRet = xHttp.SendDataByPost(sql_api, strJson, "Post", "application/json", "application/json");
                            sHttpRet= sHttpRet.ToString().Replace("\\", "");
                            MideVelLog.WriteLog("BaseUpdateData 返回:" + sHttpRet.ToString(), "",null);
                            // A reply counts as failed when it is empty or contains the server's
                            // failure text anywhere after its first character.
                            if (sHttpRet.ToString().Length <= 0 || sHttpRet.ToString().IndexOf("操作失败，系统异常") > 0)
                            {
                                errormsg = "保存数据失败:" + sHttpRet.ToString();
                                sql = ""; 
                                return errormsg;
                            }
                            sql = "";
                        }
                        catch (Exception e)
                        {
                            sql = "";
                            errormsg = "保存数据异常" + e.Message;

                            return errormsg;
                        }
                    }                    
                    
                }
            }
            errormsg = "";
            
            return errormsg;
        }


        public static DataTable BaseQueryData(string p_sheetid, string p_sheetno)
        {
            string sql_api = "";
            string strJson = "";
            string sql = "";
            string datatype = "";

            long iCount = 0;

            DataTable dt = null;

            // p_sheetno selects the query. It must parse as a whole number no greater than
            // Base_Count; non-numeric input throws before any try block. It is used unpadded, so
            // "3" reads Base_3 and Datatype_3. Datatype_N holds comma-separated result types,
            // paired by position with the selected columns.
            MideVelIniFile getParam = new MideVelIniFile(MideVelParm.BSBaseIni);
            iCount = Convert.ToInt64(getParam.ReadString(@"sql_env", "Base_Count", "0"));
            if (iCount <= 0 || Convert.ToInt64(p_sheetno) > iCount)
            {
                errormsg = "读取数据[Base_Count]异常,请检查文件是否完整！";
                return null;
            }

            sql = getParam.ReadString(@"sql_env", "Base_" + p_sheetno, "");  //范例：Select flow_id As id,case When flag = 1 then apply_date when flag = 3 then close_date End As ddate,Avg(remain_qty) As id  from t_balance_vchs where close_date <= @p_enddate and (flag = 1 Or flag = 3) and yyyymm = @p_yyyymm and stock_id=@p_stock_id group by flow_id,apply_date,close_date,flag; 
            datatype = getParam.ReadString(@"sql_env", "Datatype_" + p_sheetno, "");
            if (sql.Length <= 0)
            {
                errormsg = "查询数据[Base_]" + p_sheetno + "异常,请检查文件是否完整！";
                return null;
            }
            
            sql_api = MideVelParm.PostUrl + "/doOFSql";

            // p_sheetid is lowercased to match the lowercased SQL and becomes the value bound to
            // @p_sheetid.
            strJson = SqlToJson("select", sql, p_sheetid.ToLower(),datatype);
            try
            {
                RequestHelper xHttp = new RequestHelper();
                MideVelLog.WriteLog("查询数据[Base_" + p_sheetno + "] 传入json:" + strJson.ToString(), "",null);
                string sHttpRet = xHttp.SendDataByPost(sql_api, strJson, "Post", "application/json", "application/json");
                sHttpRet = sHttpRet.ToString().Replace("\\", "");
                MideVelLog.WriteLog("查询数据[Base_"+ p_sheetno+"] 返回:" + sHttpRet.ToString(), "",null);
                
                
                // An empty or "null" reply returns null with errormsg cleared. Otherwise every
                // "null" substring, including any inside values, is removed, so JsonToDataTable
                // stores an empty string for null fields.
                if (sHttpRet.ToString() != ""&& sHttpRet.ToString()!="null")  //[] 一定有，所以排除null判断
                {
                    sHttpRet = sHttpRet.ToString().Replace("null", "");
                    dt= JsonToDataTable(sHttpRet.ToString());
                }
                errormsg = "";
                return dt;

            }




            catch (Exception e)
            {
                dt = null;
                errormsg = "查询数据异常" + e.Message;                
                MideVelLog.WriteLog("查询数据[Base_" + p_sheetno + "] 返回:" + errormsg, "",null);
                return dt;
            }
        }
        
         /*将SQL语句转换为JSON格式字符串*/
        public static string SqlToJson(string type, string sqlStr,string p_sheetid,string datatype)
        {
            // Builds the /doOFSql request: the SQL with values replaced by '?', parallel arrays of
            // parameter names, values and types, and, for selects, result column names and types.
            // The SQL is lowercased first, so names and literals copied from it are lowercase;
            // values added afterwards (XLSCustNo, p_sheetid) keep their case. Any type other than
            // check, insert or select yields empty arrays.
            string sql = "";
            string sqlchg = "";
            string insqlitem = "";
            string outdataitem = "";
            string sqlitem = "";
            string sqlitem1 = "";
            string bdataitem = "";
            string backDataTypes = "";
            string backParames = "";
            string dataTypes = "";
            string inParamesName = "";
            string inParamesValue = "";


            sqlStr = sqlStr.ToLower();
            if (type == "check")
            {
                // In the XLS version the literal 'kmkmkm' becomes a placeholder bound to XLSCustNo
                // under the name cust_id. Otherwise the SQL is sent unchanged with no parameters.
                if (MideVelParm.VsersionSet == "XLS")
                {
                    sql = "[\"" + sqlStr.Replace("'kmkmkm'", "?") + "\"]";
                    dataTypes = "[\"string\"]";
                    inParamesName = "[\"cust_id\"]";
                    inParamesValue = "[[\"" + MideVelParm.XLSCustNo + "\"]]";
                    
                }
                else
                {
                    sql = "[\"" + sqlStr + "\"]";
                }
                
            }
            else if (type == "insert")
            {   
                // The column list lies between the first '(' and the first ')'. Example: insert
                // into t(a,b,c) values('1','2','3'),('4','5','6'); gives names ["a","b","c"] and
                // three "string" types. It also gives values [["1","2","3"],["4","5","6"]] and the
                // SQL insert into t(a,b,c) values (?,?,?), (?,?,?);
                sqlStr = sqlStr.Replace("kmkmkm", MideVelParm.XLSCustNo);
                sqlitem = sqlStr.Substring(sqlStr.IndexOf("(")+1, sqlStr.IndexOf(")") - sqlStr.IndexOf("(")-1 ) ; //截取insert into(a,b,c)及char的个数

                int count = System.Text.RegularExpressions.Regex.Matches(sqlitem, ",").Count + 1;

                for (int i = 0; i < count; i++)
                {
                    insqlitem = insqlitem + "?,";
                    dataTypes = dataTypes + "\"string\",";

                }

                insqlitem = insqlitem.Substring(0, insqlitem.Length - 1);
                insqlitem = " (" + insqlitem + ")";
                dataTypes =  '['+ dataTypes.Substring(0, dataTypes.Length - 1)+']';
                inParamesName = "[\"" + sqlitem.Replace(",", "\",\"") + "\"]";


                // Values run from after "values" to the first ';'. Spaces are removed throughout,
                // including inside quoted values, and parentheses and single quotes become JSON
                // brackets and double quotes.
                sqlchg = sqlStr.Substring(sqlStr.IndexOf("values") + 6, sqlStr.IndexOf(";")- (sqlStr.IndexOf("values") + 6));
                sqlchg = sqlchg.Replace(" ","");
                sqlchg = sqlchg.Replace("(", "[");
                sqlchg = sqlchg.Replace(")", "]");
                sqlchg =  sqlchg.Replace("'", "\"");
                inParamesValue = "["+ sqlchg+"]";

                // One placeholder group is emitted per row, counted as the number of "],"
                // separators plus one.
                int counts = System.Text.RegularExpressions.Regex.Matches(sqlchg, "],").Count + 1;

                for (int i = 0; i < counts; i++)
                {
                    sqlitem1 = sqlitem1 + insqlitem + ",";
                }

                sqlitem1 = sqlitem1.Substring(0, sqlitem1.Length - 1);

                sql = "[\"" + sqlStr.Substring(0,sqlStr.IndexOf("values") + 6)  + sqlitem1 + ";\"]";
            }
            else if (type == "select")
            {
                // Result column names are the text between the 6-character "select" and "from",
                // with spaces removed and split at commas; select a, b from t gives ["a","b"].
                sqlchg = sqlStr.Substring(6, sqlStr.IndexOf("from") - 6); //截取字符串从select * * from之间的分割出来作为返回参数backParames
                sqlchg = sqlchg.Replace(" ", "");
                backParames = "[\"" +  sqlchg.Replace(",", "\",\"") + "\"]";

                backDataTypes = "[\"" +  datatype.Replace(",", "\",\"") + "\"]";

                // One "string" type per '@', plus one more when a 'stock' literal is present,
                // matching the extra branch_type parameter that literal becomes.
                if (sqlStr.Contains("@"))
                {
                    int count = System.Text.RegularExpressions.Regex.Matches(sqlStr, "@").Count;
                    if (sqlStr.Contains("'stock'"))
                    {
                        dataTypes = dataTypes + "\"string\",";
                    }
                    for (int i = 0; i < count; i++)
                    {
                        dataTypes = dataTypes + "\"string\",";

                    }

                    dataTypes = "["+dataTypes.Substring(0, dataTypes.Length - 1) + "]";
                    // The parameter text starts 6 characters after "where", which skips "where "
                    // itself.
                    sqlchg = sqlStr.Substring(sqlStr.IndexOf("where") + 6, sqlStr.Length - (sqlStr.IndexOf("where") + 6)); //截取参数名

                    if (sqlchg.Contains("'stock'")) {
                        bdataitem = bdataitem + "\"branch_type\",";
                        if (sqlchg.Contains("@p_sheetid"))
                        {
                            sqlchg = sqlchg.Substring(sqlchg.IndexOf("and") + 3, sqlchg.Length - (sqlchg.IndexOf("and") + 3));
                        }
                    }
                    for (int i = 0; i < count; i++)
                    {
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            // In the XLS version each pass names one parameter. While @p_sheetid
                            // still appears before @cust_id, the column before "like" or "=" is
                            // taken and the text is cut at its next "and"; later passes then add
                            // cust_id. Example: where bill_no like @p_sheetid and cust_id=@cust_id
                            // gives ["bill_no","cust_id"] once spaces are removed.
                            if (sqlchg.Contains("@p_sheetid") && sqlchg.IndexOf("@p_sheetid") < sqlchg.IndexOf("@cust_id"))
                            {
                                if (sqlchg.IndexOf("like") > 0) {
                                    bdataitem = bdataitem + "\"" + sqlchg.Substring(0, sqlchg.IndexOf("like")) + "\",";
                                }
                                else
                                {
                                    bdataitem = bdataitem + "\"" + sqlchg.Substring(0, sqlchg.IndexOf("=")) + "\",";
                                }

                                sqlchg = sqlchg.Substring(sqlchg.IndexOf("and"), sqlchg.Length - sqlchg.IndexOf("and")); //截取参数名
                            }
                            else
                            {
                                bdataitem = bdataitem + "\"cust_id\",";
                                
                            }
                        }
                        else {
                            if (sqlchg.Contains("@p_sheetid") && sqlchg.IndexOf("like") > 0)
                            {
                                bdataitem = bdataitem + "\"" + sqlchg.Substring(0, sqlchg.IndexOf("like")) + "\",";

                            }
                        }


                    }
                    // With no names collected, the list falls back to [[]], the same form used for
                    // a query without '@'.
                    inParamesName = bdataitem == "" ? "[[]]" : "[" + bdataitem.Substring(0, bdataitem.Length - 1)+ "]";
                    inParamesName = inParamesName.Replace(" ", "");

                }
                else
                {
                    inParamesName = "[[]]";
                }

                // Values are built in placeholder order: "stock" for the literal, then p_sheetid
                // when it is non-empty and @p_sheetid occurs after position 0, then XLSCustNo in
                // the XLS version. All spaces are then stripped from the list.
                if (sqlStr.Contains("'stock'"))
                {
                    outdataitem = outdataitem + "\"stock\",";
                }
                if (MideVelParm.VsersionSet == "XLS")
                {
                    if (p_sheetid != ""&& sqlStr.IndexOf("@p_sheetid") > 0)
                    {
                        outdataitem = outdataitem + "\"" + p_sheetid + "\",\""+ MideVelParm.XLSCustNo + "\"";
                    }
                    else
                    {
                        outdataitem = outdataitem + "\"" + MideVelParm.XLSCustNo + "\"";
                    }
                }
                else
                {
                    if (p_sheetid != ""&& sqlStr.IndexOf("@p_sheetid") > 0)
                    {
                        outdataitem = outdataitem + "\"" + p_sheetid + "\"";
                    }
                }
                outdataitem = "[[" + outdataitem + "]]";
                inParamesValue = outdataitem.Replace(" ","");
                // Placeholders replace @p_sheetid, @cust_id and the exact text ='stock'; a 'stock'
                // comparison written with spaces around '=' is left as it is.
                sql = sqlStr.Replace("@p_sheetid", "?");
                sql = sql.Replace("@cust_id", "?");
                sql = sql.Replace("='stock'", "=?");

                sql = "[\"" + sql + "\"]";

            }

            // Each part gets one more pair of brackets here, so the insert example's names are
            // sent as [["a","b","c"]].
            return "{" +
                "\"backDataTypes\": [" + backDataTypes + "]," +
                "\"backParames\": [" + backParames + "]," +
                "\"dataTypes\": [" + dataTypes + "]," +
                "\"inParamesName\": [" + inParamesName + "]," +
                "\"inParamesValue\": [" + inParamesValue + "]," +
                 "\"sqlStr\":[" + sql + "] " +
                "}";
        }

        /// <summary>
        /// Converts a batch of ';'-terminated UPDATE, INSERT and DELETE statements into one
        /// /doOFSql payload. For each recognised statement it appends a parameterised statement to
        /// sqlList and one entry each to the name, value and type lists, in the same order; other
        /// statements are skipped. At least one statement must be recognised, or the final
        /// trailing-comma trims call Substring with length -1 and throw.
        /// </summary>
        public static string GetSqlToJson(string strSql)
        {
            string a = "";
            int i = 1;

            string whereNames = "";
            string setTypes = "";
            string statement = "";
            string whereTypes = "";
            string setNames = "";
            string setClause = "";
            string whereClause = "";
            string whereValues = "";
            string setValues = "";
            string backDataTypes = "";
            string clause = "";
            string marks = "";
            string insertTypes = "";
            string backParames = "";
            string inParamesName = "";
            string inParamesValue = "";
            string dataTypes = "";
            string sqlList = "";
            int j = 1;


            string temp1 = "";
            string originalSql = "";
            string temp3 = "";


            originalSql = strSql;

            // originalSql keeps the caller's casing; everything else works on the lowercased copy.
            strSql = strSql.ToLower();
            a = SQL_Xsubs(strSql, ';', i).Trim() + ";";

            // The loop stops at the first empty piece, which in a well-formed batch is the text
            // after the final ';'.
            while (a != ";")
            {
                // Update branch. Example: update t set name='a', memo='b' where id=5 and code='x';
                // gives names [name,memo,id,code], values [["a","b","5","x"]] and types
                // [string,string,long,string]. The statement becomes update t set name=?, memo=?
                // where id=? and code=?;
                if (a.IndexOf("set") > 0 && a.Contains("update"))
                {
                    whereNames = "";
                    setTypes = "";
                    statement = "";
                    whereTypes = "";

                    setNames = "";
                    setClause = "";
                    whereValues = "";

                    setValues = "";
                    backDataTypes = "";
                    insertTypes = "";

                    backParames = "";
                    marks = "";

                    temp1 = "";
                    setClause = a.Substring(a.IndexOf("set") + 3, a.IndexOf("where") - (a.IndexOf("set") + 3)).Trim();

                    while (setClause.IndexOf(",") > 0)
                    {
                        // Columns named id, flow_id, sequence or subject_level are typed long and
                        // all others string; the surrounding slashes make the test match whole
                        // names only.
                        if ("/id/flow_id/sequence/subject_level/".IndexOf("/" + setClause.Substring(0, setClause.IndexOf("=")).Trim() + "/") >= 0)
                        {
                            setTypes = setTypes + "\"long\",";
                        }
                        else
                        {
                            setTypes = setTypes + "\"string\",";
                        }

                        temp1 = setClause.Substring(0, setClause.IndexOf("=")).Trim();

                        temp3 = setClause.Substring(setClause.IndexOf("=") + 1, setClause.IndexOf(",") - (setClause.IndexOf("=") + 1)).Trim().Replace("'", "").Trim();

                        // Because the working copy is lowercased, a project_id value is taken
                        // again from originalSql with its original casing. This matches only when
                        // written exactly as project_id = 'value', with one space on each side of
                        // '='.
                        if (originalSql.ToLower().Contains("project_id = '" + temp3 + "'"))
                        {
                            temp3 = originalSql.Substring(originalSql.ToLower().IndexOf("project_id = '" + temp3 + "'"), ("project_id = '" + temp3 + "'").Length);
                            temp3 = temp3.Substring(temp3.IndexOf("=") + 1, temp3.Length - (temp3.IndexOf("=") + 1)).Trim().Replace("'", "").Trim();
                        }

                        setNames = setNames + "\"" + temp1 + "\",";
                        setValues = setValues + "\"" + temp3 + "\",";
                        setClause = setClause.Substring(setClause.IndexOf(",") + 1, setClause.Length - (setClause.IndexOf(",") + 1)).Trim();
                    }

                    if ("/id/flow_id/sequence/subject_level/".IndexOf("/" + setClause.Substring(0, setClause.IndexOf("=")).Trim() + "/") >= 0)
                    {
                        setTypes = setTypes + "\"long\"";
                    }
                    else
                    {
                        setTypes = setTypes + "\"string\"";
                    }

                    setNames = setNames + "\"" + setClause.Substring(0, setClause.IndexOf("=")).Trim() + "\"";
                    setValues = setValues + "\"" + setClause.Substring(setClause.IndexOf("=") + 1).Trim().Replace("'", "").Trim() + "\"";


                    // The WHERE text runs to just before the trailing ';'. Conditions are split at
                    // each "and", and each value has its single quotes removed.
                    whereClause = a.Substring(a.IndexOf("where") + 5, a.Length - (a.IndexOf("where") + 5) - 1).Trim();
                    clause = whereClause;

                    while (whereClause.IndexOf("and") > 0)
                    {
                        if ("/id/flow_id/sequence/subject_level/".IndexOf("/" + whereClause.Substring(0, whereClause.IndexOf("=")).Trim() + "/") >= 0)
                        {
                            whereTypes = whereTypes + "\"long\",";
                        }
                        else
                        {
                            whereTypes = whereTypes + "\"string\",";

                        }

                        whereNames = whereNames + "\"" + whereClause.Substring(0, whereClause.IndexOf("=")).Trim() + "\",";
                        whereValues = whereValues + "\"" + whereClause.Substring(whereClause.IndexOf("=") + 1, whereClause.IndexOf("and") - (whereClause.IndexOf("=") + 1)).Trim().Replace("'", "") + "\",";

                        whereClause = whereClause.Substring(whereClause.IndexOf("and") + 3, whereClause.Length - (whereClause.IndexOf("and") + 3)).Trim();
                    }

                    if ("/id/flow_id/sequence/subject_level/".Contains("/" + (whereClause.Substring(0, whereClause.IndexOf("=")).Trim() + "/")))
                    {
                        whereTypes = whereTypes + "\"long\"";
                    }
                    else
                    {
                        whereTypes = whereTypes + "\"string\"";
                    }

                    whereNames = whereNames + "\"" + whereClause.Substring(0, whereClause.IndexOf("=")) + "\"";

                    // The last condition's value depends on the first condition's column. For
                    // flow_id it is the text after '=' when there is one condition, or else the
                    // quoted value, and that first condition is rewritten to flow_id=?. A last
                    // condition on id takes the text after '=' and is rewritten to id=?. Anything
                    // else takes the text inside the first pair of quotes.
                    if ("/flow_id/".Contains("/" + clause.Substring(0, clause.IndexOf("=")).Trim() + "/"))
                    {
                        if (clause.IndexOf("and") <= 0)
                        {
                            whereValues = whereValues + "\"" + SQL_Xsubs(clause, '=', 2) + "\"";
                        }
                        else
                        {
                            whereValues = whereValues + "\"" + SQL_Xsubs(whereClause, '\'', 2) + "\"";
                            whereClause = clause.Substring(0,clause.IndexOf("and") - 1);
                        }
                        a = a.Replace(whereClause, "flow_id=?");
                    }
                    else if ("/id/".Contains("/" + SQL_Xsubs(whereClause, '=', 1).Trim() + "/"))
                    {

                        whereValues = whereValues + "\"" + SQL_Xsubs(whereClause, '=', 2) + "\"";
                        a = a.Replace(whereClause, "id=?");
                    }
                    else
                    {
                        whereValues = whereValues + "\"" + SQL_Xsubs(whereClause, '\'', 2) + "\"";
                    }

                    inParamesName = inParamesName + "[" + setNames + "," + whereNames + "],";
                    inParamesValue = inParamesValue + "[[" + setValues + "," + whereValues + "]],";
                    dataTypes = dataTypes + "[" + setTypes + "," + whereTypes + "],";

                    statement = a;
                    temp1 = statement;

                    // Conditions on id that are followed by "and" become id=?, then each quoted
                    // literal becomes '?'. temp1 is cut at the current literal so each pass
                    // reaches the next one; a literal that appears twice is replaced everywhere in
                    // one pass.
                    while (temp1.IndexOf(" id") > 0 && temp1.IndexOf("and") > 0 && temp1.Length > 1)
                    {
                        temp1 = temp1.Substring(temp1.IndexOf(" id"), temp1.Length - temp1.IndexOf(" id"));

                        setValues = temp1.Substring(0, temp1.IndexOf("and")).Trim();
                        statement = statement.Replace(setValues, setValues.Substring(0, setValues.IndexOf("=") + 1) + "?");
                        temp1 = temp1.Substring(temp1.IndexOf("and") + 3, temp1.Length - (temp1.IndexOf("and") + 3));
                    }

                    temp1 = statement;

                    while (temp1.IndexOf("'") > 0 && temp1.Length > 1)
                    {
                        temp1 = temp1.Substring(temp1.IndexOf("'"), temp1.Length - temp1.IndexOf("'"));
                        setValues = "'" + SQL_Xsubs(temp1, '\'', 2) + "'";
                        statement = statement.Replace(setValues, "?");
                        temp1 = temp1.Replace(setValues, "?");
                    }

                    sqlList = sqlList + "[\"" + statement + "\"],";
                }
                else if (a.IndexOf("values") > 0 && a.Contains("values"))
                {
                    // Insert branch, one row per statement: values are everything between the
                    // first '(' after "values" and the last ')', with quotes turned to double
                    // quotes. Example: insert into t(a,b) values('1','2'); gives names [a,b],
                    // values [["1","2"]] and insert into t(a,b) values (?,?);
                    whereNames = "";
                    setTypes = "";
                    statement = "";
                    whereTypes = "";

                    setNames = "";
                    setClause = "";

                    whereValues = "";

                    setValues = "";
                    backDataTypes = "";
                    insertTypes = "";

                    backParames = "";
                    marks = "";

                    clause = a.Substring(a.IndexOf("(") + 1, a.IndexOf(")") - a.IndexOf("(") - 1); //截取insert into(a,b,c)及char的个数
                    int count = System.Text.RegularExpressions.Regex.Matches(clause, ",").Count + 1;

                    for (j = 0; j < count; j++)
                    {
                        marks = marks + "?,";
                        insertTypes = insertTypes + "\"string\",";

                    }

                    marks = marks.Substring(0, marks.Length - 1);
                    marks = " (" + marks + ")";
                    insertTypes = insertTypes.Substring(0, insertTypes.Length - 1);
                    inParamesName = inParamesName + "[\"" + clause.Replace(",", "\",\"") + "\"],";


                    statement = a.Substring(a.IndexOf("values") + 6, a.IndexOf(";") - (a.IndexOf("values") + 6));
                    statement = statement.Substring(statement.IndexOf("(") + 1, statement.Length - (statement.IndexOf("(") + 1));
                    statement = statement.Substring(0, statement.LastIndexOf(")"));
                    statement = statement.Replace("'", "\"");

                    inParamesValue = inParamesValue + "[[" + statement + "]],";
                    sqlList = sqlList + "[\"" + a.Substring(0, a.IndexOf("values") + 6) + marks + ";\"],";
                    dataTypes = dataTypes + "[" + insertTypes + "],";
                }
                else if (a.IndexOf("delete") == 0 && a.Contains("delete"))
                {
                    // Delete branch: conditions are parsed as in the update branch, but the last
                    // condition's value is always the text inside its first pair of single quotes,
                    // so that condition must compare with a quoted literal.
                    whereNames = "";
                    setTypes = "";
                    statement = "";
                    whereTypes = "";

                    setNames = "";
                    setClause = "";
                    whereValues = "";

                    setValues = "";
                    backDataTypes = "";
                    insertTypes = "";
                    
                    backParames = "";
                    marks = "";

                    whereClause = a.Substring(a.IndexOf("where") + 5, a.Length - (a.IndexOf("where") + 5) - 1).Trim();
                    

                    while (whereClause.IndexOf("and") > 0)
                    {
                        if ("/id/flow_id/sequence/subject_level/".Contains("/" + whereClause.Substring(0, whereClause.IndexOf("=")).Trim() + "/"))
                        {
                            whereTypes = whereTypes + "\"long\",";
                        }
                        else
                        {
                            whereTypes = whereTypes + "\"string\",";

                        }

                        whereNames = whereNames + "\"" + whereClause.Substring(0, whereClause.IndexOf("=")).Trim() + "\",";
                        whereValues = whereValues + "\"" + whereClause.Substring(whereClause.IndexOf("=") + 1, whereClause.IndexOf("and") - (whereClause.IndexOf("=") + 1)).Trim().Replace("'", "") + "\",";

                        whereClause = whereClause.Substring(whereClause.IndexOf("and") + 3, whereClause.Length - (whereClause.IndexOf("and") + 3)).Trim();
                    }


                    //last one name
                    if ("/id/flow_id/sequence/subject_level/".IndexOf("/" + whereClause.Substring(0, whereClause.IndexOf("=")) + "/") >= 0)
                    {
                        whereTypes = whereTypes + "\"long\"";
                    }
                    else
                    {
                        whereTypes = whereTypes + "\"string\"";
                    }

                    whereNames = whereNames + "\"" + whereClause.Substring(0, whereClause.IndexOf("=")) + "\"";


                    whereValues = whereValues + "\"" + SQL_Xsubs(whereClause, '\'', 2) + "\"";

                    inParamesName = inParamesName + "[" + whereNames + "],";
                    inParamesValue = inParamesValue + "[[" + whereValues + "]],";
                    dataTypes = dataTypes + "[" + whereTypes + "],";

                    statement = a;
                    temp1 = statement;

                    while (temp1.IndexOf(" id") > 0 && temp1.IndexOf("and") > 0 && temp1.Length > 1)
                    {
                        temp1 = temp1.Substring(temp1.IndexOf("id"), temp1.Length - temp1.IndexOf("id"));

                        setValues = temp1.Substring(0, temp1.IndexOf("and")).Trim();
                        statement = statement.Replace(setValues, setValues.Substring(0, setValues.IndexOf("=") + 1) + "?");
                        temp1 = temp1.Substring(temp1.IndexOf("and") + 3, temp1.Length - (temp1.IndexOf("and") + 3));
                    }

                    temp1 = statement;

                    while (temp1.IndexOf("'") > 0 && temp1.Length > 1)
                    {
                        temp1 = temp1.Substring(temp1.IndexOf("'"), temp1.Length - temp1.IndexOf("'"));
                        setValues = "'" + SQL_Xsubs(temp1, '\'', 2) + "'";
                        statement = statement.Replace(setValues, "?");
                        temp1 = temp1.Replace(setValues, "?");
                    }

                    sqlList = sqlList + "[\"" + statement + "\"],";

                }

                // SQL_Xsubs returns "" past the last piece, which makes a equal ";" and ends the
                // loop.
                i = i + 1;
                a = SQL_Xsubs(strSql, ';', i) + ";";
            }


            // Each list ends with a comma from its last append, removed here. backDataTypes and
            // backParames stay empty because this payload asks for no result columns.
            inParamesName = inParamesName.Substring(0, inParamesName.Length - 1);
            dataTypes = dataTypes.Substring(0, dataTypes.Length - 1);
            inParamesValue = inParamesValue.Substring(0, inParamesValue.Length - 1);
            sqlList = sqlList.Substring(0, sqlList.Length - 1);

            return "{" +
                "\"backDataTypes\": [" + backDataTypes + "]," +
                "\"backParames\": [" + backParames + "]," +
                "\"dataTypes\": [" + dataTypes + "]," +
                "\"inParamesName\": [" + inParamesName + "]," +
                "\"inParamesValue\": [" + inParamesValue + "]," +
                 "\"sqlStr\":[" + sqlList + "] " +
                "}";
        }


        /// <summary>
        /// 与接口交互
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="branch_no"></param>
        /// <param name="sheet_type"></param>
        /// <param name="sheet_no"></param>
        /// <param name="begin_date"></param>
        /// <param name="end_date"></param>
        /// <returns></returns>
        public static DataTable DetailQueryData(string mode, string branch_no, string sheet_type, string sheet_no, string begin_date, string end_date)
        {
            // Fetches detail rows with a GET to /getinterfacedata, passing the filters in the
            // query string; a "%" filter means all and is sent empty. The XLS version adds
            // shopAdminId. Returns null on an empty reply (errormsg untouched), on the server's
            // failure text, or on an exception; otherwise it returns the rows parsed by
            // JsonToDataTable.
            string sql_api;
            DataTable dt=null;

            if (branch_no == "%")
            {
                branch_no = "";
            }
            if (sheet_type == "%")
            {
                sheet_type = "";
            }
            if (sheet_no == "%")
            {
                sheet_no = "";
            }

            sql_api = MideVelParm.PostUrl + "/getinterfacedata?branchNo="
                + branch_no + "&endDate=" + end_date + "&memo=&mode=" + mode + "&sheetNo=" + sheet_no + "&sheetType="
                + sheet_type + "&startDate=" + begin_date;

            if (MideVelParm.VsersionSet == "XLS")
            {
                sql_api = sql_api + "&shopAdminId=" + MideVelParm.ShopAdminId;
            }
            try
            {
                RequestHelper xHttp = new RequestHelper();
                MideVelLog.WriteLog("明细数据["+mode+"] 请求:" + sql_api.ToString(), "", null);
                string sHttpRet = xHttp.SendDataByPost(sql_api, "", "GET", "application/json; charset=UTF-8", "application/json; charset=UTF-8");
                sHttpRet = sHttpRet.ToString().Replace("\\", "");
                MideVelLog.WriteLog("明细数据["+mode+"] 返回:" + sHttpRet.ToString(), "",null);
                
                if (sHttpRet.ToString() != "")
                {
                    if (sHttpRet.ToString().IndexOf("操作失败，系统异常") > 0)
                    {
                        errormsg = "查询数据返回失败: 操作失败，系统异常!";                        
                        dt= null;
                    }
                    else
                    {
                        // Every "null" substring is removed so null fields load as empty strings;
                        // a value that contains the text "null" loses it too.
                        sHttpRet = sHttpRet.ToString().Replace("null", "");
                        errormsg = "";
                        dt= JsonToDataTable(sHttpRet.ToString());
                    }
                }

            }




            catch (Exception e)
            {
                errormsg = "查询数据异常：" + e.Message;
                dt= null;
            }

            return dt;
        }

        /// <summary>
        /// Returns the n-th piece (1-based) of s split at c, or "" when n is past the last piece.
        /// Example: ("a;b;", ';', 2) gives "b", and n=3 gives the empty piece after the final ';'.
        /// n must be at least 1, since 0 indexes -1 and throws.
        /// </summary>
        public static string SQL_Xsubs(string s, char c, int n) //字符串截取方法
        {
            string[] strArray = s.Split(c);
            if (n > strArray.Length)
                return "";
            else
                return strArray[n - 1];
        }


        //导出Excel时使用
        public static DataTable GetDataTable(DataTable dt, string[] arrcol)
        {
            // Adds one string column per name to the given table and returns the same instance; a
            // name already present throws DuplicateNameException.
            for (int i = 0; i < arrcol.Length; i++)
            {
                dt.Columns.Add(arrcol[i]);
            }
            return dt;
        }


        /// <summary>
        /// 将json字符串转换为DataTable
        /// </summary>
        /// <param name="strJson">json字符串</param>
        /// <returns>返回DataTable</returns>
        private static DataTable JsonToDataTable(string strJson)
        {

            // Parses a JSON array of objects by text substitution rather than with a JSON parser.
            // `,"` becomes ￥" to mark field boundaries and `":` becomes "# to mark the key/value
            // split. Example: [{"a":"1","b":"x"}] becomes [{"a"#"1"￥"b"#"x"}], giving columns a
            // and b and one row 1, x.
            strJson = strJson.Replace(",\"", "￥\"").Replace("\":", "\"#").ToString(); //将json中的每一行和key-value的冒号进行分割，获取到每一行记录
            var strName = "t_detail";
            DataTable tb = null;
            // The pattern takes the text between each '{' and the next '}', one match per flat
            // object; with no match the method returns null.
            Regex rg = new Regex("(?<={)[^}]+(?=})");
            MatchCollection mc = rg.Matches(strJson);
            for (int i = 0; i < mc.Count; i++)
            {
                string strRow = mc[i].Value;
                string[] strRows = strRow.Split('￥');

                //创建表
                if (tb == null)
                {
                    // The first object alone defines the columns, in its key order. Values are
                    // assigned by position, so no later object may have more fields than the
                    // first.
                    tb = new DataTable();
                    tb.TableName = strName;

                    foreach (string str in strRows)
                    {
                        DataColumn dc = new DataColumn();
                        string[] strCell = str.Split('#');

                        
                        // Key names arrive quoted, so the first and last characters are dropped.
                        if (strCell[0].Substring(0, 1) == "\"") ////处理最开始的引号
                        {
                            int a = strCell[0].Length;
                            dc.ColumnName = strCell[0].Substring(1, a - 2);
                        }
                        else
                        {
                            dc.ColumnName = strCell[0];
                        }
                      

                        tb.Columns.Add(dc);
                    }
                    tb.AcceptChanges();
                }

                //增加内容
                DataRow dr = tb.NewRow();
                for (int r = 0; r < strRows.Length; r++)
                {
                    // Each value is the text after the first '#', trimmed, with full-width commas
                    // and colons turned into ASCII and all double quotes removed; every column
                    // holds strings.
                    dr[r] = strRows[r].Split(new char[] { '#' }, 2)[1].Trim().Replace("，", ",").Replace("：", ":").Replace("\"", "");  //处理每一行的末尾和特殊符号
                }
                tb.Rows.Add(dr);
                tb.AcceptChanges();
            }

            return tb;
        }


        /// <summary>
        /// 数据库2,可以互相操作连接
        /// </summary>
        public static SqlConnection Connect_Other(string severname, string database, string port, string uid, string password)
        {

            // Opens a connection with caller-supplied credentials and the same 5-second timeout.
            // Like Connect, it returns null for a blank server or database, and otherwise returns
            // the connection even if Open failed, with errormsg set.
            if (severname.TrimEnd() == "" || database.TrimEnd() == "")
            {
                return null;
            }
            string BSConnectionString = " server=" + severname + "," + port + "; uid=" + uid + ";pwd=" + password + ";database=" + database + ";Connection Timeout=5";
            SqlConnection scon = new SqlConnection();
            try
            {
                scon.ConnectionString = BSConnectionString;
                scon.Open();
                errormsg = "";
            }
            catch (Exception e)
            {
                errormsg = "查询数据异常" + e.Message;
            }
            return scon;
        }

        public static bool UpdateData_Other(string sqlStr, params SqlParameter[] parameter)
        {
            bool isOK;
            SqlTransaction transaction = null;
            // Targets the second database configured by the _Yongy settings. Unlike UpdateData it
            // checks the connection first. A null result sets its own message; an unopened one
            // returns false with Connect_Other's open error still in errormsg.
            SqlConnection other = Km_SqlHelper.Connect_Other(MideVelParm.SeverName_Yongy, MideVelParm.Database_Yongy, MideVelParm.Port_Yongy, MideVelParm.Uid_Yongy, MideVelParm.PassWord_Yongy);
            // 没有打开的连接时不再执行，返回连接的错误
            if (other == null || other.State != ConnectionState.Open)
            {
                if (other == null) errormsg = "用友数据库连接设置不完整（服务器、数据库）！";
                return false;
            }
            using (SqlConnection sqlConn = other)
            {
                try
                {
                    transaction = sqlConn.BeginTransaction();

                    SqlCommand sqlCmd = new SqlCommand(sqlStr, sqlConn);
                    sqlCmd.Transaction = transaction;
                    sqlCmd.Parameters.AddRange(parameter);
                    if (sqlCmd.ExecuteNonQuery() > 0)
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }
                    transaction.Commit();
                    errormsg = "";
                }
                catch (Exception e)
                {
                    isOK = false;
                    errormsg = "更新数据异常" + e.Message;
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                }
                finally
                {
                    sqlConn.Close();
                }
            }
            return isOK;
        }

        //创建数据库长连接
        public static bool ConnectLong()
        {
            // Opens the shared conlong with the same settings and timeout as Connect, unless
            // ib_conn says it is already open. A failed open leaves ib_conn false, so the next
            // call tries again.
            if (ib_conn)
            {
                return true;
            }
            string BSConnectionString = " server=" + MideVelParm.SeverNameSet + "," + MideVelParm.PortSet + "; uid=YOUR_DB_USER;pwd=YOUR_DB_PASSWORD;database=" + MideVelParm.DatabaseSet + ";Connection Timeout=5";
            // A new SqlConnection replaces conlong on every attempt to open it.
            conlong = new SqlConnection();
            try
            {
                conlong.ConnectionString = BSConnectionString;
                conlong.Open();
                errormsg = "";
                ib_conn = true;
            }
            catch (Exception e)
            {
                errormsg = "创建长连接数据异常" + e.Message;
                ib_conn = false;
            }
            return ib_conn;
        }


        public static DataTable SqlQuery_long(string type, string sqlStr, params SqlParameter[] parameter)
        {
            // Runs a query on the shared connection, opening it on first use, and returns the
            // first result table or null. Passing type "delconnet" closes the connection after
            // this query and clears ib_conn, so the next call reopens it. Any other type leaves it
            // open for reuse, including when Fill throws.
            DataSet ds = new DataSet();
            try
            {
                if (ConnectLong())
                {
                    SqlCommand scom = new SqlCommand(sqlStr, conlong);
                    SqlDataAdapter sdap = new SqlDataAdapter();
                    scom.Parameters.AddRange(parameter);
                    sdap.SelectCommand = scom;
                    sdap.Fill(ds);
                    if (type == "delconnet")
                    {
                        conlong.Close();
                        ib_conn = false;
                    }
                    errormsg = "";
                }
                else
                {
                    errormsg = "数据库未连接";
                }
                  
            }
            catch (Exception e)
            {
                errormsg = "查询数据异常" + e.Message;
            }
            if (ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            else
            {
                return null;
            }
        }

    }
}
