/*
 * Uploads the rows of a grid as accounting vouchers to a K3Cloud server through its Web API
 * client, and defines the grid's columns and the JSON payload classes. Export checks the
 * connection settings in MideVelParm, fills the inherited columnTypes table, logs in, and copies
 * the grid into a DataTable through GetDgvToTable. It then groups consecutive rows that share an
 * fnum into one Modelk voucher, and each row becomes an Fentityk line of that voucher. The
 * Rootobjectk tree is serialized with Json.NET and sent by BatchSave to the GL_VOUCHER form, and
 * MideVelErrorForm judges the response. The grid must carry the column names that CreateGridView
 * builds, because Export reads rows by those names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Kingdee.BOS.WebApi.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace midevel.GalreBex
{
    /// <summary>
    /// 金蝶K3cloud
    /// </summary>
    public class KingK3Cloud : MideVel_Class
    {
        public static string FinanceType = "金蝶K3Cloud*KingK3Cloud";

        /// <summary>
        /// Returns true only when login succeeds and MideVelErrorForm reports success. It returns
        /// false for incomplete settings, a failed login or a failed upload. Conversion errors in
        /// the row data throw and are not caught here.
        /// </summary>
        public override Boolean Export(DataGridView dgv)
        {
            bool rtn = false;

            // KeeHszj is not required, because a blank value falls back to KeeZp for the
            // accounting organisation below.
            if (string.IsNullOrWhiteSpace(MideVelParm.Keedate) ||
                string.IsNullOrWhiteSpace(MideVelParm.KeePort) ||
                string.IsNullOrWhiteSpace(MideVelParm.KeePwd) ||
                string.IsNullOrWhiteSpace(MideVelParm.KeeUrl) ||
                string.IsNullOrWhiteSpace(MideVelParm.KeeUser) ||
                string.IsNullOrWhiteSpace(MideVelParm.KeeZp)
                )
            {
                MessageBox.Show("[金蝶K3Cloud]设置信息不够完整,请点击[金蝶K3Cloud设置]查看！", "提示信息");
                return false;
            }
            // This fills the inherited columnTypes table with each column's name, type and size. The names
            // must stay the same as in CreateGridView and as the rw[...] lookups below, or
            // GetDgvToTable and the row reads will not line up.
            columnTypes = new[,] {
            			{"fdate", "DateTime",""},
            			{"ftransdate", "DateTime",""},
            			{"fperiod", "Decimal",""},
            			{"fgroup", "String","10"},
            			{"fnum", "Decimal",""},
            			{"fentryid", "Decimal",""},
            			{"fexp", "String","80"},
            			{"facctid", "String","40"},
            			{"fclsname1", "String","80"},
            			{"fobjid1", "String","80"},
            			{"fobjname1", "String","80"},
            			{"fclsname2", "String","80"},
            			{"fobjid2", "String","80"},
            			{"fobjname2", "String","80"},
            			{"fclsname3", "String","80"},
            			{"fobjid3", "String","80"},
            			{"fobjname3", "String","80"},
            			{"fclsname4", "String","80"},
            			{"fobjid4", "String","80"},
            			{"fobjname4", "String","80"},
            			{"fclsname5", "String","80"},
            			{"fobjid5", "String","80"},
            			{"fobjname5", "String","80"},
            			{"fclsname6", "String","80"},
            			{"fobjid6", "String","80"},
            			{"fobjname6", "String","80"},
            			{"fclsname7", "String","80"},
            			{"fobjid7", "String","80"},
            			{"fobjname7", "String","80"},
            			{"fclsname8", "String","80"},
            			{"fobjid8", "String","80"},
            			{"fobjname8", "String","80"},
            			{"fclsname9", "String","80"},
            			{"fobjid9", "String","80"},
            			{"fobjname9", "String","80"},
            			{"fclsname10", "String","80"},
            			{"fobjid10", "String","80"},
            			{"fobjname10", "String","80"},
            			{"fclsname11", "String","80"},
            			{"fobjid11", "String","80"},
            			{"fobjname11", "String","80"},
            			{"fclsname12", "String","80"},
            			{"fobjid12", "String","80"},
            			{"fobjname12", "String","80"},
            			{"fclsname13", "String","80"},
            			{"fobjid13", "String","80"},
            			{"fobjname13", "String","80"},
            			{"fclsname14", "String","80"},
            			{"fobjid14", "String","80"},
            			{"fobjname14", "String","80"},
            			{"fclsname15", "String","80"},
            			{"fobjid15", "String","80"},
            			{"fobjname15", "String","80"},
            			{"ftransid", "String","80"},
            			{"fcyid", "String","80"},
            			{"fexchrate", "Decimal",""},
            			{"fdc", "String","1"},
            			{"ffcyamt", "Decimal",""},
            			{"fqty", "Decimal",""},
            			{"fprice", "Decimal",""},
            			{"fdebit", "Decimal",""},
            			{"fcredit", "Decimal",""},
            			{"fsettlcode", "String","80"},
            			{"fsettleno", "String","40"},
            			{"fprepare", "String","80"},
            			{"fpay", "String","80"},
            			{"fcash", "String","80"},
            			{"fposter", "String","80"},
            			{"fchecker", "String","80"},
            			{"fattchment", "Decimal",""},
            			{"fposted", "Decimal",""},
            			{"fmodule", "String","10"},
            			{"fdeleted", "Decimal",""},
            			{"fserialno", "Int32",""},
            			{"funitname", "String","80"},
            			{"freference", "String","80"},
            			{"fcashflow", "Int32",""},
            			{"fhandler", "String","5"},
            			{"fexrttype", "String","10"}
            			};
            // The login takes KeePort through Convert.ToInt32, so a non-numeric value throws
            // FormatException before anything is uploaded. Only a LoginResultType of 1 counts as
            // success.
            K3CloudApiClient client = new K3CloudApiClient(MideVelParm.KeeUrl);
            int result = JObject.Parse(client.ValidateLogin(MideVelParm.Keedate, MideVelParm.KeeUser, MideVelParm.KeePwd, Convert.ToInt32(MideVelParm.KeePort)))["LoginResultType"].Value<int>();
            if (result == 1)
            {
                // These flags are strings, so they serialize as JSON strings such as "True" rather
                // than JSON booleans.
                Rootobjectk rootObject = new Rootobjectk();
                rootObject.IsDeleteEntry = "True";
                rootObject.IsEntryBatchFill = "True";
                rootObject.NeedUpDateFields = null;
                rootObject.NeedReturnFields = null;
                rootObject.SubSystemId = "";
                rootObject.IsVerifyBaseDataField = "false";
                rootObject.Model = new List<Modelk>();
                // fnum and lastfnum track which voucher the current row belongs to. The
                // placeholder onemodel is replaced at the first row, because lastfnum starts empty
                // and differs from any non-empty fnum.
                String fnum = "";
                String lastfnum = "";
                Modelk onemodel = new Modelk();

                int countx = 0;
                var dt = GetDgvToTable(dgv);

                // Grouping follows adjacent rows only, so rows must already be ordered by voucher.
                // For the fnum sequence 1,1,2,3,3, row 0 opens voucher 1. Row 2 pushes voucher 1
                // and opens voucher 2 (countx=1). Row 3 pushes voucher 2 and opens voucher 3
                // (countx=2). The last row pushes voucher 3. The same fnum appearing again after
                // another number would start a separate voucher.
                foreach (DataRow rw in dt.Rows)
                {
                    fnum = rw["fnum"].ToString();
                    //凭证不同时
                    if (fnum != lastfnum)
                    {
                        lastfnum = fnum;
                        //凭证序号大于第一个
                        if (dt.Rows.IndexOf(rw) != 0)
                        {
                            countx++;
                            rootObject.Model.Add(onemodel);
                        }
                        onemodel = new Modelk();
                        onemodel.FVOUCHERID = "0";
                        onemodel.FAccountBookID = new Faccountbookidk();
                        onemodel.FAccountBookID.FNumber = MideVelParm.KeeZp;
                        onemodel.FACCBOOKORGID = new FACCBOOKORGIDk();
                        // A blank KeeHszj uses the account book number KeeZp as the organisation
                        // number too.
                        if (string.IsNullOrWhiteSpace(MideVelParm.KeeHszj))
                        {
                            onemodel.FACCBOOKORGID.FNumber = MideVelParm.KeeZp;
                        }
                        else
                        {
                            onemodel.FACCBOOKORGID.FNumber =
                                    MideVelParm.KeeHszj;
                        }
                        // "Fdate" still finds the fdate column, because a DataTable column-name
                        // lookup falls back to a case-insensitive match.
                        onemodel.FDate = rw["Fdate"].ToString().Trim();
                        onemodel.FVOUCHERGROUPID = new FVOUCHERGROUPIDk();
                        // The ini file is resolved against the current working directory and is
                        // reopened for each voucher. Its app_env section maps the fgroup text to a
                        // group number. A missing or empty entry keeps the fgroup text itself.
                        MideVelIniFile initfile = new MideVelIniFile(Environment.CurrentDirectory + "\\MideVel.ini");
                        string groups = initfile.ReadString("app_env", rw["fgroup"].ToString().Trim(), "");
                        if (groups == "")
                        {
                            groups = rw["fgroup"].ToString().Trim();
                        }
                        onemodel.FVOUCHERGROUPID.FNumber = groups;
                        // The voucher number is the raw fnum text, trimmed.
                        onemodel.FVOUCHERGROUPNO = rw["fnum"].ToString().Trim();
                        onemodel.FISADJUSTVOUCHER = false;
                        onemodel.FDocumentStatus = "Z";
                        onemodel.FCancleRecheck = false;
                        onemodel.FCashierRecheck = false;
                        onemodel.FIsSplit = 0;
                        onemodel.FBASECURRENCYID = new FBASECURRENCYIDk();
                        onemodel.FBASECURRENCYID.FNumber = "PRE001";
                        // The year is taken from the first four characters of fdate's text, so
                        // that text must start with a four-digit year. Text shorter than four
                        // characters throws ArgumentOutOfRangeException.
                        onemodel.FYEAR = Km_ConverHelper.StrToInt(rw["fdate"].ToString().Trim().Substring(0, 4));
                        onemodel.FIsQty = false;
                        onemodel.FModifierId = new Fmodifieridk();
                        onemodel.FModifierId.FUserID = "";
                        onemodel.FPERIOD = Km_ConverHelper.StrToInt(rw["fperiod"].ToString().Trim());
                        onemodel.FEntity = new List<Fentityk>();
                    }
                    // Each row becomes one entry line of the voucher opened most recently.
                    Fentityk fentity = new Fentityk();
                    fentity.FEXPLANATION = rw["fexp"].ToString().Trim();
                    fentity.FACCOUNTID = new FACCOUNTIDk();
                    fentity.FACCOUNTID.FNumber = rw["facctid"].ToString().Trim();
                    fentity.FCURRENCYID = new FCURRENCYIDk();
                    // Currency, rate type and a rate of 1.0 are fixed for every line, so the
                    // fcyid, fexchrate and ffcyamt grid columns are not read.
                    fentity.FCURRENCYID.FNumber = "PRE001";
                    fentity.FEXCHANGERATETYPE = new FEXCHANGERATETYPEk();
                    fentity.FEXCHANGERATETYPE.FNumber = "HLTX01_SYS";
                    fentity.FEXCHANGERATE = Convert.ToSingle("1.0");
                    fentity.FUnitId = new Funitidk();
                    fentity.FUnitId.FNumber = "";
                    fentity.FPrice = 0;
                    fentity.FQty = 0;
                    fentity.FISMULTICOLLECT = true;
                    fentity.FOldEntryId = 0;
                    // The check is exact and case-sensitive on the untrimmed text. "D" is a debit,
                    // while any other value, including "d" or " D", takes the credit branch.
                    if (rw["fdc"].ToString() == "D")
                    {
                        // The amount is converted to decimal, so cents are kept. A blank or
                        // non-numeric cell throws an exception and stops the whole export.
                        fentity.FAMOUNTFOR = Convert.ToDecimal(rw["fdebit"].ToString());
                        fentity.FDEBIT = Convert.ToDecimal(rw["fdebit"].ToString());
                        fentity.FCREDIT = 0;
                    }
                    else
                    {
                        // On a credit line FAMOUNTFOR mirrors fcredit, just as it mirrors fdebit
                        // on a debit line.
                        fentity.FAMOUNTFOR = Convert.ToDecimal(rw["fcredit"].ToString());
                        fentity.FCREDIT = Convert.ToDecimal(rw["fcredit"].ToString());
                        fentity.FDEBIT = 0;
                    }
                    fentity.FDetailID = new Fdetailidk();
                    if (rw["fobjid4"] == null) { rw["fobjid4"] = ""; }
                    if (rw["fobjid5"] == null) { rw["fobjid5"] = ""; }
                    if (rw["fobjid6"] == null) { rw["fobjid6"] = ""; }
                    if (rw["fobjid11"] == null) { rw["fobjid11"] = ""; }
                    if (rw["fobjid12"] == null) { rw["fobjid12"] = ""; }
                    if (rw["fobjid13"] == null) { rw["fobjid13"] = ""; }

                    // All eleven detail objects are created on every line, even those given an
                    // empty number, so each one serializes as an object rather than null.
                    fentity.FDetailID.FDETAILID__FFLEX4 = new FDETAILID__FFLEX4k();
                    fentity.FDetailID.FDETAILID__FFLEX5 = new FDETAILID__FFLEX5k();
                    fentity.FDetailID.FDETAILID__FFLEX6 = new FDETAILID__FFLEX6k();
                    fentity.FDetailID.FDETAILID__FFLEX7 = new FDETAILID__FFLEX7k();
                    fentity.FDetailID.FDETAILID__FFLEX8 = new FDETAILID__FFLEX8k();
                    fentity.FDetailID.FDETAILID__FFLEX9 = new FDETAILID__FFLEX9k();
                    fentity.FDetailID.FDETAILID__FFLEX10 = new FDETAILID__FFLEX10k();
                    fentity.FDetailID.FDETAILID__FFLEX11 = new FDETAILID__FFLEX11k();
                    fentity.FDetailID.FDETAILID__FF100002 = new FDETAILID__FF100002k();
                    fentity.FDetailID.FDETAILID__FF100003 = new FDETAILID__FF100003k();
                    fentity.FDetailID.FDETAILID__FF100004 = new FDETAILID__FF100004k();

                    // Mapping of grid columns: fobjid4 to fobjid6 fill FLEX4 to FLEX6, fobjid11
                    // fills FLEX11, and fobjid12 to fobjid14 fill FF100002 to FF100004. FLEX7 to
                    // FLEX10 are always sent empty.
                    fentity.FDetailID.FDETAILID__FFLEX4.FNUMBER = rw["fobjid4"].ToString().Trim();

                    fentity.FDetailID.FDETAILID__FFLEX5.FNUMBER = rw["fobjid5"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FFLEX6.FNUMBER = rw["fobjid6"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FFLEX7.FSTAFFNUMBER = "";
                    fentity.FDetailID.FDETAILID__FFLEX8.FNUMBER = "";
                    fentity.FDetailID.FDETAILID__FFLEX9.FNUMBER = "";
                    fentity.FDetailID.FDETAILID__FFLEX10.FNUMBER = "";
                    fentity.FDetailID.FDETAILID__FFLEX11.FNUMBER = rw["fobjid11"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FF100002.FNUMBER = rw["fobjid12"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FF100003.FNumber = rw["fobjid13"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FF100004.FNUMBER = rw["fobjid14"].ToString().Trim();

                    onemodel.FEntity.Add(fentity);
                    // The final voucher is never closed by a later fnum change, so the last row
                    // pushes it here. In the 1,1,2,3,3 example this adds voucher 3.
                    if (dt.Rows.IndexOf(rw) == (dt.Rows.Count - 1))
                    {
                        rootObject.Model.Add(onemodel);
                    }
                }
                // Each push on an fnum change adds one to countx, and the last row adds one more
                // voucher. The plus one makes BatchCount equal the number of vouchers, which is
                // 2+1=3 in the example.
                rootObject.BatchCount = countx + 1;
                // Json.NET writes every public property, so properties Export never sets go out as
                // null or as their default values.
                string p = JsonConvert.SerializeObject(rootObject);

                if (string.IsNullOrWhiteSpace(p))
                {
                    // Only the log write depends on msgnoshow. The message box is shown either
                    // way.
                    if (!msgnoshow)
                    {
                        MideVelLog.WriteLog("转换json格式异常");
                    }
                    MessageBox.Show("转换json格式异常", "提示信息");
                    return false;
                }
                // The full JSON payload, including every voucher line, is written to the log.
                MideVelLog.WriteLog("凭证日期[" + MideVelParm.VoucherDate + "]凭证字符串：" + p);
                // BatchSave posts all vouchers in one call to the GL_VOUCHER form and returns the
                // server's response text.
                string saveResult = client.BatchSave("GL_VOUCHER", p);
                MideVelLog.WriteLog("上传凭证响应结果：" + saveResult);

                // Whether the upload succeeded is decided by MideVelErrorForm from the response.
                // Its dialog is shown only on failure and is disposed in both cases.
                MideVelErrorForm fr = new MideVelErrorForm(saveResult, p);
                rtn = fr.Sucess;
                if (!rtn)
                {
                    fr.ShowDialog();
                }
                else if (!msgnoshow)
                {
                    MessageBox.Show("上传[金蝶云]服务器成功！", "提示信息");
                }
                fr.Dispose();

            }
            else
            {
                // The failure path leaves rtn false, and nothing is sent to the server.
                if (!msgnoshow)
                {
                    MideVelLog.WriteLog("登录失败");
                }
                MessageBox.Show("登录失败", "提示信息");
            }
            return rtn;

        }

        /// <summary>
        /// This builds the grid columns in the same order as the columnTypes table in Export. It always
        /// returns false.
        /// </summary>
        public override Boolean CreateGridView(ref DataGridView dgv)
        {

            String[] colname ={
		                    "fdate",
		                    "ftransdate",
		                    "fperiod",
		                    "fgroup",
		                    "fnum",
		                    "fentryid",
		                    "fexp",
		                    "facctid",
		                    "fclsname1",
		                    "fobjid1",
		                    "fobjname1",
		                    "fclsname2",
		                    "fobjid2",
		                    "fobjname2",
		                    "fclsname3",
		                    "fobjid3",
		                    "fobjname3",
		                    "fclsname4",
		                    "fobjid4",
		                    "fobjname4",
		                    "fclsname5",
		                    "fobjid5",
		                    "fobjname5",
		                    "fclsname6",
		                    "fobjid6",
		                    "fobjname6",
		                    "fclsname7",
		                    "fobjid7",
		                    "fobjname7",
		                    "fclsname8",
		                    "fobjid8",
		                    "fobjname8",
		                    "fclsname9",
		                    "fobjid9",
		                    "fobjname9",
		                    "fclsname10",
		                    "fobjid10",
		                    "fobjname10",
		                    "fclsname11",
		                    "fobjid11",
		                    "fobjname11",
		                    "fclsname12",
		                    "fobjid12",
		                    "fobjname12",
		                    "fclsname13",
		                    "fobjid13",
		                    "fobjname13",
		                    "fclsname14",
		                    "fobjid14",
		                    "fobjname14",
		                    "fclsname15",
		                    "fobjid15",
		                    "fobjname15",
		                    "ftransid",
		                    "fcyid",
		                    "fexchrate",
		                    "fdc",
		                    "ffcyamt",
		                    "fqty",
		                    "fprice",
		                    "fdebit",
		                    "fcredit",
		                    "fsettlcode",
		                    "fsettleno",
		                    "fprepare",
		                    "fpay",
		                    "fcash",
		                    "fposter",
		                    "fchecker",
		                    "fattchment",
		                    "fposted",
		                    "fmodule",
		                    "fdeleted",
		                    "fserialno",
		                    "funitname",
		                    "freference",
		                    "fcashflow",
		                    "fhandler",
		                    "fexrttype"
		                };
            // Columns are added in the array order above, and the method's return value does not
            // reflect whether this step succeeded.
            CreateDGVColumn(ref dgv, colname);
            return false;
        }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class Rootobjectk
    {
        /// <summary>
        /// Export never sets Creator, so it serializes as null.
        /// </summary>
        public string Creator { get; set; }
        public object[] NeedUpDateFields { get; set; }
        public object[] NeedReturnFields { get; set; }
        public string IsDeleteEntry { get; set; }
        public string SubSystemId { get; set; }
        public string IsVerifyBaseDataField { get; set; }
        public string IsEntryBatchFill { get; set; }
        /// <summary>
        /// Holds one Modelk per voucher, in the order of the grid rows.
        /// </summary>
        public List<Modelk> Model { get; set; }
        /// <summary>
        /// Set by Export to the number of vouchers in Model.
        /// </summary>
        public int BatchCount { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class Modelk
    {
        /// <summary>
        /// Export sets "0" on every new voucher.
        /// </summary>
        public string FVOUCHERID { get; set; }
        public Faccountbookidk FAccountBookID { get; set; }
        public string FDate { get; set; }
        public FVOUCHERGROUPIDk FVOUCHERGROUPID { get; set; }
        public string FVOUCHERGROUPNO { get; set; }
        /// <summary>
        /// Export does not set this, so it is sent as false. FAuditDate, FCreateDate, FModifyDate
        /// and FADJPRD likewise go out as null, and FPRINTTIMES goes out as 0.
        /// </summary>
        public bool FISFOREIGNCUR { get; set; }
        public FBASECURRENCYIDk FBASECURRENCYID { get; set; }
        public bool FCancleRecheck { get; set; }
        public bool FCashierRecheck { get; set; }
        public int FIsSplit { get; set; }
        public FACCBOOKORGIDk FACCBOOKORGID { get; set; }
        public bool FISADJUSTVOUCHER { get; set; }
        public string FAuditDate { get; set; }
        public int FYEAR { get; set; }
        public string FCreateDate { get; set; }
        public string FDocumentStatus { get; set; }
        public int FPERIOD { get; set; }
        public bool FIsQty { get; set; }
        public Fmodifieridk FModifierId { get; set; }
        public string FModifyDate { get; set; }
        public int FPRINTTIMES { get; set; }
        public string FADJPRD { get; set; }
        /// <summary>
        /// Created when a voucher opens, and each of its rows adds one Fentityk to this list.
        /// </summary>
        public List<Fentityk> FEntity { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class Faccountbookidk
    {
        public string FNumber { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class FVOUCHERGROUPIDk
    {
        public string FNumber { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class FBASECURRENCYIDk
    {
        public string FNumber { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class FACCBOOKORGIDk
    {
        public string FNumber { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class Fmodifieridk
    {
        public string FUserID { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class Fentityk
    {
        /// <summary>
        /// Never set by Export, so it is sent as null.
        /// </summary>
        public object FEntryID { get; set; }
        /// <summary>
        /// The property is typed object, but Export stores the trimmed fexp text in it.
        /// </summary>
        public object FEXPLANATION { get; set; }
        public FACCOUNTIDk FACCOUNTID { get; set; }
        public Fdetailidk FDetailID { get; set; }
        public FCURRENCYIDk FCURRENCYID { get; set; }
        public FEXCHANGERATETYPEk FEXCHANGERATETYPE { get; set; }
        /// <summary>
        /// A float, so the rate is carried as a single-precision value.
        /// </summary>
        public float FEXCHANGERATE { get; set; }
        public Funitidk FUnitId { get; set; }
        public float FPrice { get; set; }
        public float FQty { get; set; }
        /// <summary>
        /// Decimal amounts keep cents exactly. This holds the same value as whichever of FDEBIT or
        /// FCREDIT is non-zero.
        /// </summary>
        public decimal FAMOUNTFOR { get; set; }
        public decimal FDEBIT { get; set; }
        public decimal FCREDIT { get; set; }
        public bool FISMULTICOLLECT { get; set; }
        public int FOldEntryId { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class FACCOUNTIDk
    {
        public string FNumber { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class Fdetailidk
    {
        /// <summary>
        /// Each property holds one object with a single string, which becomes a nested JSON object
        /// keyed by the property name.
        /// </summary>
        public FDETAILID__FFLEX10k FDETAILID__FFLEX10 { get; set; }
        public FDETAILID__FFLEX4k FDETAILID__FFLEX4 { get; set; }
        public FDETAILID__FFLEX9k FDETAILID__FFLEX9 { get; set; }
        public FDETAILID__FFLEX5k FDETAILID__FFLEX5 { get; set; }
        public FDETAILID__FFLEX6k FDETAILID__FFLEX6 { get; set; }
        public FDETAILID__FFLEX11k FDETAILID__FFLEX11 { get; set; }
        public FDETAILID__FFLEX7k FDETAILID__FFLEX7 { get; set; }
        public FDETAILID__FF100002k FDETAILID__FF100002 { get; set; }
        public FDETAILID__FFLEX8k FDETAILID__FFLEX8 { get; set; }
        public FDETAILID__FF100003k FDETAILID__FF100003 { get; set; }
        public FDETAILID__FF100004k FDETAILID__FF100004 { get; set; }
    }
    /// <summary>
    /// A wrapper that nests the FNUMBER key under FDETAILID__FFLEX10, and the classes below follow
    /// the same pattern.
    /// </summary>
    public class FDETAILID__FFLEX10k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FFLEX4k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FFLEX9k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FFLEX5k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FFLEX6k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FFLEX11k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FFLEX7k
    {
        /// <summary>
        /// Unlike the other detail wrappers, this one serializes its value under the key
        /// FSTAFFNUMBER.
        /// </summary>
        public string FSTAFFNUMBER { get; set; }
    }
    public class FDETAILID__FF100002k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FFLEX8k
    {
        public string FNUMBER { get; set; }
    }
    public class FDETAILID__FF100003k
    {
        /// <summary>
        /// This property is spelled FNumber, not FNUMBER, and that spelling becomes the JSON key.
        /// Renaming it changes what the server receives.
        /// </summary>
        public string FNumber { get; set; }
    }
    public class FDETAILID__FF100004k
    {
        public string FNUMBER { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class FCURRENCYIDk
    {
        /// <summary>
        /// Export always sets this to PRE001.
        /// </summary>
        public string FNumber { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class FEXCHANGERATETYPEk
    {
        /// <summary>
        /// Export always sets this to HLTX01_SYS.
        /// </summary>
        public string FNumber { get; set; }
    }
    /// <summary>
    /// K3cloud类。
    /// </summary>
    public class Funitidk
    {
        /// <summary>
        /// Export always sends an empty unit number.
        /// </summary>
        public string FNumber { get; set; }
    }
}
