/*
 * Declares two form delegate types that each take one int, plus a plain class of settable
 * properties with no logic.
 */
using System.Windows.Forms;

namespace midevel
{
    public partial class MideVelForm : Form
    {

        private delegate void SetPos(int ipos);

        /// <summary>
        /// Same signature as SetPos, but C# treats it as a distinct delegate type, so the two are
        /// not interchangeable.
        /// </summary>
        private delegate void SetPos2(int ipos);

    }
    internal class SXNX
	{
		public int code { get; set; }
        public string message { get; set; }
        public string channelId { get; set; }
        public string merchantNo { get; set; }
        public string encryptData { get; set; }
        public string signData { get; set; }
        public string data { get; set; }
    }
}
