/*
 * Sends the voucher lines held in a DataGridView to a Kingdee cloud server as general-ledger
 * vouchers through the K3CloudApiClient Web API client, and defines the grid columns and the JSON
 * object graph for that upload. Export checks the stored connection settings and logs in. It then
 * groups consecutive grid rows that share an fnum into one Model voucher, whose Fentity list holds
 * one entry per row, serializes the Rootobject with Json.NET and sends it in a single BatchSave
 * call. The reply text goes to MideVelErrorForm, whose Sucess flag becomes Export's result.
 * CreateGridView builds grid columns with the same names and order as the columnTypes layout that
 * Export assigns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Kingdee.BOS.WebApi.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace midevel.GalreBex
{
    #region 类说明
    /***************************************************************
    *类名：KingDee_XingKong
    *命名空间：midevel.GalreBex
    *功能：金蝶云星空模块
    *时间:2021/11/13 10:00:00
    ****************************************************************/
    #endregion
    public class KingDee_XingKong : MideVel_Class
    {
        /// <summary>
        /// Holds a caption and the class name, separated by '*'.
        /// </summary>
        public static string FinanceType = "金蝶云星空*KingDee_XingKong";

        /// <summary>
        /// Returns false when the settings are incomplete, the login fails, serialization yields a
        /// blank string or the server reply is judged unsuccessful. It returns true only when
        /// MideVelErrorForm reports success. The grid is read once, through GetDgvToTable, after
        /// columnTypes has been set.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            bool ret = false;
            // All six connection settings must be non-blank. KeeUrl builds the client; Keedate,
            // KeeUser and KeePwd go to ValidateLogin, with KeePort converted to an int; KeeZp
            // becomes each voucher's account book number.
            if (string.IsNullOrWhiteSpace(MideVelParm.Keedate) || string.IsNullOrWhiteSpace(MideVelParm.KeePort)
                 || string.IsNullOrWhiteSpace(MideVelParm.KeePwd) || string.IsNullOrWhiteSpace(MideVelParm.KeeUrl)
                  || string.IsNullOrWhiteSpace(MideVelParm.KeeUser) || string.IsNullOrWhiteSpace(MideVelParm.KeeZp))
            {
                MessageBox.Show("[金蝶云星空]设置信息不够完整,请点击[金蝶云星空设置]查看！", "提示信息");
                return ret;
            }
            // The column layout for this export is stored in the shared columnTypes field, so it has to be
            // set before anything that reads columnTypes runs.
            columnTypes = new string[,] {  { "fdate", "DateTime", "" }, 
                { "ftransdate", "DateTime", "" },   
                { "fperiod", "Decimal", "" },   
                { "fgroup", "String", "10" },       
                { "fnum", "Decimal", "" },  
                { "fentryid", "Decimal", "" },  
                { "fexp", "String", "80" },
                { "facctid", "String", "40" },
                { "fclsname1", "String", "80" },
                { "fobjid1", "String", "80" },
                { "fobjname1", "String", "80" },
                { "fclsname2", "String", "80" },
                { "fobjid2", "String", "80" },
                { "fobjname2", "String", "80" },
                 { "fclsname3", "String", "80" },
                { "fobjid3", "String", "80" },
                { "fobjname3", "String", "80" },
                 { "fclsname4", "String", "80" },
                { "fobjid4", "String", "80" },
                { "fobjname4", "String", "80" },
                 { "fclsname5", "String", "80" },
                { "fobjid5", "String", "80" },
                { "fobjname5", "String", "80" },
                 { "fclsname6", "String", "80" },
                { "fobjid6", "String", "80" },
                { "fobjname6", "String", "80" },
                 { "fclsname7", "String", "80" },
                { "fobjid7", "String", "80" },
                { "fobjname7", "String", "80" },
                 { "fclsname8", "String", "80" },
                { "fobjid8", "String", "80" },
                { "fobjname8", "String", "80" },
                 { "fclsname9", "String", "80" },
                { "fobjid9", "String", "80" },
                { "fobjname9", "String", "80" },
                 { "fclsname10", "String", "80" },
                { "fobjid10", "String", "80" },
                { "fobjname10", "String", "80" },
                { "fclsname11", "String", "80" },
                { "fobjid11", "String", "80" },
                { "fobjname11", "String", "80" },
                {"fclsname12", "String", "80" },
                { "fobjid12", "String", "80" },
                { "fobjname12", "String", "80" },
                 { "fclsname13", "String", "80" },
                { "fobjid13", "String", "80" },
                { "fobjname13", "String", "80" },
                { "fclsname14", "String", "80" },
                { "fobjid14", "String", "80" },
                { "fobjname14", "String", "80" },
                 { "fclsname15", "String", "80" },
                { "fobjid15", "String", "80" },
                { "fobjname15", "String", "80" },
                { "ftransid", "String", "80" },
                { "fcyid", "String", "80" },
                { "fexchrate", "Decimal", "" },
                { "fdc", "String", "1" },
                { "ffcyamt", "Decimal", "" },
                { "fqty", "Decimal", "" },
                { "fprice", "Decimal", "" },
                { "fdebit", "Decimal", "" }, 
                { "fcredit", "Decimal", "" },
                { "fsettlcode", "String", "80" },
                 { "fsettleno", "String", "40" },
                { "fprepare", "String", "80" },
                { "fpay", "String", "80" },
                { "fcash", "String", "80" },
                { "fposter", "String", "80" },
                { "fchecker", "String", "80" },
                { "fattchment", "Decimal", "" }, 
                { "fposted", "Decimal", "" }, 
                { "fmodule", "String", "10" }, 
                { "fdeleted", "Decimal", "" }, 
                { "fserialno", "Int32", "" }, 
                 { "funitname", "String", "80" },
                { "freference", "String", "80" },
                 { "fcashflow", "Int32", "" }, 
                 { "fhandler", "String", "5" }, 
                { "fexrttype", "String", "10" }}; 

            K3CloudApiClient client = new K3CloudApiClient(MideVelParm.KeeUrl);
            // ValidateLogin returns JSON text, and only a LoginResultType of 1 counts as a
            // successful login; any other value falls through to the failure branch.
            // Convert.ToInt32 throws if KeePort is not an integer string, which the blank check
            // above does not rule out.
            if (JObject.Parse(client.ValidateLogin(MideVelParm.Keedate, MideVelParm.KeeUser, MideVelParm.KeePwd, Convert.ToInt32(MideVelParm.KeePort)))["LoginResultType"].Value<int>() == 1)
            {
                string projectType01Voucher = "";
                string projectType02Voucher = "";
                string projectType03Voucher = "";
                string projectType04Voucher = "";
                //获取醒目在服务器配置的辅助核算项类型
                DataTable projectTypeList = MideVelDao.GetProjectTypeList(ref projectType01Voucher);
                // Each type id is looked up separately and the first matching row's
                // protype_voucher, trimmed, is used. When the table has no row for an id, the
                // variable keeps its prior value. Of the four names, projectType03Voucher is the
                // one compared against the fclsname columns further down.
                DataRow[] projectTypeRow = projectTypeList.Select("ProType_id = '01'");//01-客户
                if (projectTypeRow.Length > 0)
                {
                    projectType01Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
                }
                projectTypeRow = projectTypeList.Select("ProType_id = '02'");//供应商
                if (projectTypeRow.Length > 0)
                {
                    projectType02Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
                }
                projectTypeRow = projectTypeList.Select("ProType_id = '03'");//职员
                if (projectTypeRow.Length > 0)
                {
                    projectType03Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
                }
                projectTypeRow = projectTypeList.Select("ProType_id = '04'");//部门
                if (projectTypeRow.Length > 0)
                {
                    projectType04Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
                }

                // The request flags are strings, not booleans, so they serialize as JSON strings
                // such as "true".
                Rootobject rootObject = new Rootobject();

                rootObject.NumberSearch = "true";
                rootObject.ValidateFlag = "true";
                rootObject.IsDeleteEntry = "true";
                rootObject.IsEntryBatchFill = "true";
                rootObject.NeedUpDateFields = null;
                rootObject.NeedReturnFields = null;
                rootObject.SubSystemId = "";
                rootObject.InterationFlags = "";
                rootObject.IsAutoSubmitAndAudit = "false";
                rootObject.Model = new List<Model>();
                // pingzhenghao holds the current row's fnum and pingZhenghaotemp holds the fnum of
                // the voucher being built. The model created here is a placeholder, replaced when
                // the first row's fnum differs from the empty string.
                string pingzhenghao = "";
                string pingZhenghaotemp = "";
                Model model = new Model();
                // batchCount counts the vouchers added when a new fnum starts. The final voucher
                // is added on the last row, which is why BatchCount is later set to batchCount +
                // 1.
                int batchCount = 0;
                DataTable dt = GetDgvToTable(dgv);
                // Rows are grouped only while adjacent. For fnum values 1, 1, 2: row 0 opens
                // voucher 1 and adds nothing because it is row 0, row 1 joins it, and row 2 adds
                // voucher 1 to Model (batchCount 1) and opens voucher 2, which the last-row check
                // then adds, so BatchCount is 2. The sequence 1, 2, 1 yields three vouchers, two
                // of them numbered 1.
                foreach (DataRow dtrow in dt.Rows)
                {
                    pingzhenghao = dtrow["fnum"].ToString().Trim();
                    if (pingzhenghao != pingZhenghaotemp)
                    {
                        pingZhenghaotemp = pingzhenghao;
                        // The index check keeps the placeholder created before the loop out of
                        // Model when the first row opens the first voucher.
                        if (dt.Rows.IndexOf(dtrow) != 0)
                        {
                            batchCount = batchCount + 1;
                            rootObject.Model.Add(model);
                        }
                        // Header fields come from the first row of each fnum group; later rows in
                        // the group only contribute entries, so differing fdate, fgroup or fperiod
                        // values on them are not used.
                        model = new Model();
                        model.FVOUCHERID = 0;
                        model.FAccountBookID = new Faccountbookid();
                        model.FAccountBookID.FNumber = MideVelParm.KeeZp;
                        // DataTable column names are matched case-insensitively, so "Fdate" reads
                        // the fdate column.
                        model.FDate = dtrow["Fdate"].ToString().Trim();
                        model.FVOUCHERGROUPID = new FVOUCHERGROUPID();
                        model.FVOUCHERGROUPID.FNumber = dtrow["fgroup"].ToString().Trim();
                        model.FVOUCHERGROUPNO = dtrow["fnum"].ToString().Trim();
                        model.FISADJUSTVOUCHER = "false";
                        model.FDocumentStatus = "Z";
                        // The year is the first four characters of the date text; for example
                        // "2021/11/13 0:00:00" gives "2021". Text shorter than four characters
                        // makes Substring throw ArgumentOutOfRangeException, which Export does not
                        // catch.
                        model.FYEAR = dtrow["fdate"].ToString().Trim().Substring(0, 4);
                        model.FSourceBillKey = new Fsourcebillkey();
                        // Every voucher carries this same fixed source bill key.
                        model.FSourceBillKey.FNumber = "78050206-2fa6-40e3-b7c8-bd608146fa38";
                        model.FPERIOD = dtrow["fperiod"].ToString().Trim(); ;
                        model.FEntity = new List<Fentity>();
                    }
                    // Currency, exchange rate type and a rate parsed from "1.0" are fixed for
                    // every entry. Only the explanation, account number, amounts and auxiliary
                    // codes come from the row.
                    Fentity fentity = new Fentity();
                    fentity.FEXPLANATION = dtrow["fexp"].ToString().Trim();
                    fentity.FACCOUNTID = new FACCOUNTID();
                    fentity.FACCOUNTID.FNumber = dtrow["facctid"].ToString().Trim();
                    fentity.FCURRENCYID = new FCURRENCYID();
                    fentity.FCURRENCYID.FNumber = "PRE001";
                    fentity.FEXCHANGERATETYPE = new FEXCHANGERATETYPE();
                    fentity.FEXCHANGERATETYPE.FNumber = "HLTX01_SYS";
                    fentity.FEXCHANGERATE = Km_ConverHelper.StrToDecimal("1.0");
                    // fdc is compared exactly to "D" without trimming, so any other value,
                    // including "d" or " D", takes the credit branch. Debit lines fill FDEBIT and
                    // leave FCREDIT at 0 and FSettleTypeID null. Credit lines fill FCREDIT and
                    // also get the fixed settlement type; for example, fcredit 250 gives
                    // FAMOUNTFOR 250, FCREDIT 250 and FDEBIT 0.
                    if (dtrow["fdc"].ToString() == "D")
                    {
                        fentity.FAMOUNTFOR = Km_ConverHelper.StrToDecimal(dtrow["fdebit"].ToString());
                        fentity.FDEBIT = Km_ConverHelper.StrToDecimal(dtrow["fdebit"].ToString());
                    }
                    else
                    {
                        fentity.FAMOUNTFOR = Km_ConverHelper.StrToDecimal(dtrow["fcredit"].ToString());
                        fentity.FCREDIT = Km_ConverHelper.StrToDecimal(dtrow["fcredit"].ToString());
                        fentity.FSettleTypeID = new Fsettletypeid();
                        fentity.FSettleTypeID.FNumber = "JSFS01_SYS";
                    }
                    fentity.FDetailID = new Fdetailid();
                    if (dtrow["fobjid4"] == null)
                    {
                        dtrow["fobjid4"] = "";
                    }
                    if (dtrow["fobjid5"] == null)
                    {
                        dtrow["fobjid5"] = "";
                    }
                    if (dtrow["fobjid6"] == null)
                    {
                        dtrow["fobjid6"] = "";
                    }
                    if (dtrow["fobjid11"] == null)
                    {
                        dtrow["fobjid11"] = "";
                    }
                    if (dtrow["fobjid12"] == null)
                    {
                        dtrow["fobjid12"] = "";
                    }
                    if (dtrow["fobjid13"] == null)
                    {
                        dtrow["fobjid13"] = "";
                    }
                    // All eleven detail objects are created for every entry, so each serializes as
                    // an object with FNumber. Flex slots 7 to 10 are always sent with empty
                    // numbers, while slots 4, 5, 6, 11, 12 and 13 copy the fobjid column of the
                    // same number.
                    fentity.FDetailID.FDETAILID__FFLEX4 = new FDETAILID__FFLEX4();
                    fentity.FDetailID.FDETAILID__FFLEX5 = new FDETAILID__FFLEX5();
                    fentity.FDetailID.FDETAILID__FFLEX6 = new FDETAILID__FFLEX6();
                    fentity.FDetailID.FDETAILID__FFLEX7 = new FDETAILID__FFLEX7();
                    fentity.FDetailID.FDETAILID__FFLEX8 = new FDETAILID__FFLEX8();
                    fentity.FDetailID.FDETAILID__FFLEX9 = new FDETAILID__FFLEX9();
                    fentity.FDetailID.FDETAILID__FFLEX10 = new FDETAILID__FFLEX10();
                    fentity.FDetailID.FDETAILID__FFLEX11 = new FDETAILID__FFLEX11();
                    fentity.FDetailID.FDETAILID__FFLEX12 = new FDETAILID__FFLEX12();
                    fentity.FDetailID.FDETAILID__FFLEX13 = new FDETAILID__FFLEX13();
                    fentity.FDetailID.FDETAILID__FF100004 = new FDETAILID__FF100004();
                    fentity.FDetailID.FDETAILID__FFLEX4.FNumber = dtrow["fobjid4"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FFLEX5.FNumber = dtrow["fobjid5"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FFLEX6.FNumber = dtrow["fobjid6"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FFLEX7.FNumber = "";
                    fentity.FDetailID.FDETAILID__FFLEX8.FNumber = "";
                    fentity.FDetailID.FDETAILID__FFLEX9.FNumber = "";
                    fentity.FDetailID.FDETAILID__FFLEX10.FNumber = "";
                    fentity.FDetailID.FDETAILID__FFLEX11.FNumber = dtrow["fobjid11"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FFLEX12.FNumber = dtrow["fobjid12"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FFLEX13.FNumber = dtrow["fobjid13"].ToString().Trim();
                    fentity.FDetailID.FDETAILID__FF100004.FNumber = "";
                    // Scans all fifteen fclsname columns for the type name read for id 03, and a
                    // later match overwrites an earlier one; with matches in fclsname2 and
                    // fclsname7 the entry takes fobjid7. With no match, FF100004 keeps the empty
                    // string. If projectType03Voucher is empty, any blank fclsname column counts
                    // as a match.
                    for (int i = 1; i <= 15; i++)
                    {
                        if (dtrow["fclsname" + i.ToString()].ToString().Trim() == projectType03Voucher)
                        {
                            fentity.FDetailID.FDETAILID__FF100004.FNumber = dtrow["fobjid" + i.ToString()].ToString().Trim();
                        }
                    }
                    model.FEntity.Add(fentity);
                    // The last row closes the final voucher here, since no later row with a new
                    // fnum exists to add it.
                    if (dt.Rows.IndexOf(dtrow) == dt.Rows.Count - 1)
                    {
                        rootObject.Model.Add(model);
                    }
                }
                // With no grid rows, Model stays empty and BatchCount is still 1.
                rootObject.BatchCount = batchCount + 1;
                // Json.NET writes every public property, null ones included, with the property
                // names as keys, so the class property names below are the JSON field names the
                // server receives.
                string json = JsonConvert.SerializeObject(rootObject);
                if (string.IsNullOrWhiteSpace(json))
                {
                    // The log entry is skipped when msgnoshow is true, but the message box is
                    // shown either way.
                    if (!msgnoshow)
                        MideVelLog.WriteLog("转换json格式异常");
                    MessageBox.Show("转换json格式异常", "提示信息");
                    return ret;
                }

                MideVelLog.WriteLog("凭证日期[" + MideVelParm.VoucherDate + "]凭证字符串：" + json);

                // BatchSave posts all vouchers from the grid to the GL_VOUCHER form in one
                // request. The raw reply is logged before it is interpreted.
                string result = client.BatchSave("GL_VOUCHER", json);
                MideVelLog.WriteLog("上传凭证响应结果：" + result);
                // MideVelErrorForm is built from both the reply and the sent JSON and decides
                // success. It is shown modally only on failure and is disposed in both cases.
                MideVelErrorForm errform = new MideVelErrorForm(result, json);
                ret = errform.Sucess;
                if (!ret)
                {
                    errform.ShowDialog();
                }
                else
                {
                    if (!msgnoshow)
                        MessageBox.Show("上传[金蝶云]服务器成功！", "提示信息");
                }
                errform.Dispose();
            }
            else
            {
                // A failed login writes the log only when msgnoshow is false, always shows the
                // message box, and leaves ret false.
                if (!msgnoshow)
                    MideVelLog.WriteLog("登录失败");
                MessageBox.Show("登录失败", "提示信息");
            }
            return ret;
        }

        /// <summary>
        /// Always returns false after adding the columns through CreateDGVColumn.
        /// </summary>
        public override bool CreateGridView(ref DataGridView dgv)
        {
            string[] arr = new string[] { "fdate", "ftransdate", "fperiod", "fgroup", 
                "fnum", "fentryid", "fexp", "facctid", "fclsname1", "fobjid1", "fobjname1", 
                "fclsname2", "fobjid2", "fobjname2", "fclsname3", "fobjid3", "fobjname3", "fclsname4", "fobjid4",
                "fobjname4", "fclsname5", "fobjid5", "fobjname5", "fclsname6", "fobjid6", "fobjname6", "fclsname7", 
                "fobjid7", "fobjname7", "fclsname8", "fobjid8", "fobjname8", "fclsname9", "fobjid9", "fobjname9", 
                "fclsname10", "fobjid10", "fobjname10", "fclsname11", "fobjid11", "fobjname11", 
                "fclsname12", "fobjid12", "fobjname12", "fclsname13", "fobjid13", "fobjname13", "fclsname14", "fobjid14",
                "fobjname14", "fclsname15", "fobjid15", "fobjname15", "ftransid", "fcyid", "fexchrate", "fdc", 
                "ffcyamt", "fqty", "fprice", "fdebit", "fcredit", "fsettlcode", "fsettleno", 
                "fprepare", "fpay", "fcash", "fposter", "fchecker", "fattchment", "fposted", 
                "fmodule", "fdeleted", "fserialno", "funitname", "freference", "fcashflow", "fhandler", "fexrttype" };
            CreateDGVColumn(ref dgv, arr);
            return false;
        }
    }

    #region 凭证信息对象类1
    /// <summary>
    /// Top-level body of the batch save request. Model holds one entry per voucher, and Export
    /// fills BatchCount after the rows are grouped.
    /// </summary>
    public class Rootobject
    {
        public string NumberSearch { set; get; }
        public string ValidateFlag { set; get; }
        public string IsDeleteEntry { set; get; }
        public string IsEntryBatchFill { set; get; }
        public object[] NeedUpDateFields { set; get; }//Json格式："NeedUpDateFields": null
        public object[] NeedReturnFields { set; get; }//Json格式："NeedReturnFields": null
        public string SubSystemId { set; get; }
        public string InterationFlags { set; get; }
        public string IsAutoSubmitAndAudit { set; get; }
        public List<Model> Model { set; get; }
        public int BatchCount { set; get; }

    }

    /// <summary>
    /// One voucher. The header fields are filled from the first row of its fnum group, and FEntity
    /// holds one Fentity per grid row in that group; Export sends FVOUCHERID as 0 for each voucher.
    /// </summary>
    public class Model
    {
        public int FVOUCHERID { set; get; }
        public Faccountbookid FAccountBookID { set; get; }
        public string FDate { set; get; }
        public FVOUCHERGROUPID FVOUCHERGROUPID { set; get; }
        public string FYEAR { set; get; }
        public string FPERIOD { set; get; }
        public string FDocumentStatus { set; get; }
        public string FISADJUSTVOUCHER { set; get; }
        public Fsourcebillkey FSourceBillKey { set; get; }
        public string FVOUCHERGROUPNO { set; get; }
        public List<Fentity> FEntity { set; get; }
        public object FBASECURRENCYID { set; get; }//Json格式 "FBASECURRENCYID": null
        public object FACCBOOKORGID { set; get; }//Json格式 "FACCBOOKORGID": null
        public object FISCASHFLOW { set; get; }//Json格式 "FISCASHFLOW": null

    }

    /// <summary>
    /// This class and the other single-property classes wrap a code so it serializes as an object
    /// with one FNumber key.
    /// </summary>
    public class Faccountbookid
    {
        public string FNumber { set; get; }
    }

    public class FVOUCHERGROUPID
    {
        public string FNumber { set; get; }
    }

    public class Fsourcebillkey
    {
        public string FNumber { set; get; }
    }

    /// <summary>
    /// One voucher line built from a single grid row; the decimal amounts serialize as JSON
    /// numbers.
    /// </summary>
    public class Fentity
    {
        public string FEXPLANATION { set; get; }
        public FACCOUNTID FACCOUNTID { set; get; }
        public Fdetailid FDetailID { set; get; }
        public FCURRENCYID FCURRENCYID { set; get; }
        public FEXCHANGERATETYPE FEXCHANGERATETYPE { set; get; }
        public decimal FEXCHANGERATE { set; get; }
        public decimal FAMOUNTFOR { set; get; }
        public decimal FDEBIT { set; get; }
        public decimal FCREDIT { set; get; }
        public Fsettletypeid FSettleTypeID { set; get; }
    }

    public class FACCOUNTID
    {
        public string FNumber { set; get; }
    }

    /// <summary>
    /// Groups an entry's auxiliary-accounting codes. Each property name becomes the JSON key for
    /// that slot, e.g. FDETAILID__FFLEX4.
    /// </summary>
    public class Fdetailid
    {
        public FDETAILID__FFLEX4 FDETAILID__FFLEX4 { set; get; }
        public FDETAILID__FFLEX5 FDETAILID__FFLEX5 { set; get; }
        public FDETAILID__FFLEX6 FDETAILID__FFLEX6 { set; get; }
        public FDETAILID__FFLEX7 FDETAILID__FFLEX7 { set; get; }
        public FDETAILID__FFLEX8 FDETAILID__FFLEX8 { set; get; }
        public FDETAILID__FFLEX9 FDETAILID__FFLEX9 { set; get; }
        public FDETAILID__FFLEX10 FDETAILID__FFLEX10 { set; get; }
        public FDETAILID__FFLEX11 FDETAILID__FFLEX11 { set; get; }
        public FDETAILID__FFLEX12 FDETAILID__FFLEX12 { set; get; }
        public FDETAILID__FFLEX13 FDETAILID__FFLEX13 { set; get; }
        public FDETAILID__FF100004 FDETAILID__FF100004 { set; get; }
    }

    public class FDETAILID__FFLEX4
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX5
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX6
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX7
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX8
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX9
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX10
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX11
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX12
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FFLEX13
    {
        public string FNumber { set; get; }
    }

    public class FDETAILID__FF100004
    {
        public string FNumber { set; get; }
    }

    public class FCURRENCYID
    {
        public string FNumber { set; get; }
    }

    public class FEXCHANGERATETYPE
    {
        public string FNumber { set; get; }
    }

    public class Fsettletypeid
    {
        public string FNumber { set; get; }
    }
    #endregion
}
