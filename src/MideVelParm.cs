/*
 * Holds process-wide settings as static auto-properties with no initial values. Every string
 * starts as null, NextVoucherNum and FNum start at 0, and the two bools start false until
 * something assigns them. MideVelKeeForm reads and writes the Kee properties and saves them to
 * MideVel.ini. MideVelLog reads FileDir and sets it to the current directory when it is empty.
 */
namespace midevel
{
	public class MideVelParm
	{
		public static string VsersionSet { get; set; }

		public static string DatabaseSet { get; set; }

		public static string SeverNameSet { get; set; }

		public static string PortSet { get; set; }

		public static string FilePath { get; set; }

		public static string FileType { get; set; }

		public static string FileName { get; set; }

		public static string OneVoucherNum { get; set; }

		public static long NextVoucherNum { get; set; }

		/// <summary>
		/// MideVelKeeForm compares this to one exact string to pick which login client it calls.
		/// </summary>
		public static string InterfaceType { get; set; }

		public static string GroupBySubject { get; set; }

		public static string TaxRate { get; set; }

		public static string WordFlag { get; set; }

		public static string InterfaceFileType { get; set; }

		public static string AutoTran { get; set; }

		public static string Halde { get; set; }

		public static int FNum { get; set; }

		public static string VoucherDate { get; set; }

		public static string gs_ac_u8_id { get; set; }

		public static string SheetType { get; set; }

		public static bool SettingChanged { get; set; }

		public static string SubBranch { get; set; }

		public static string SubBranchName { get; set; }

		public static string Opertype { get; set; }

		public static string acexport_u8 { get; set; }

		public static string gs_opername { get; set; }

		public static bool DatabaseChanged { get; set; }

		public static string MainParm { get; set; }

		public static string KeeUrl { get; set; }

		/// <summary>
		/// Filled from the box the form labels as data center ID and sent as the first login
		/// argument.
		/// </summary>
		public static string Keedate { get; set; }

		/// <summary>
		/// Kept as text; MideVelKeeForm converts it with Convert.ToInt32 only when logging in, so a
		/// non-numeric port fails at that point.
		/// </summary>
		public static string KeePort { get; set; }

		public static string KeeUser { get; set; }

		/// <summary>
		/// Holds the password as plain text in memory; only the copy written to MideVel.ini is
		/// encrypted.
		/// </summary>
		public static string KeePwd { get; set; }

		public static string KeeZp { get; set; }

		public static string KeeHszj { get; set; }

		public static string XLSUrl { get; set; }

		public static string XLSCustNo { get; set; }

		public static string ShopAdminId { get; set; }

		/// <summary>
		/// MideVelLog replaces an empty value with the current directory and keeps the result here;
		/// a null value is not replaced.
		/// </summary>
		public static string FileDir { get; set; }

		public static string PostUrl { get; set; }

		public static string BSBaseIni { get; set; }

		public static string Database_Yongy { get; set; }

		public static string SeverName_Yongy { get; set; }

		public static string Port_Yongy { get; set; }

		public static string Uid_Yongy { get; set; }

		public static string PassWord_Yongy { get; set; }

		public static string Conect_Yongy { get; set; }

		public static string YongyAppkey { get; set; }

		public static string YongyAppsecret { get; set; }

		public static string YongyUrl { get; set; }

		public static string YongyName { get; set; }

		public static string YongyPwd { get; set; }

		public static string YongyAccNum { get; set; }

		public static string YongyKeyPath { get; set; }

		public static string YongyOrgId { get; set; }

		public static string YongyZp { get; set; }

		public static string YongyDate { get; set; }

		public static string AutoTimerTran { get; set; }

		public static string AutoTimer { get; set; }

		public static string AutoDay { get; set; }

		public static string DisplayAmt { get; set; }
	}
}
