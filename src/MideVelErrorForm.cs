/*
 * Reads a JSON upload response: Sucess comes from Result.ResponseStatus.IsSuccess, and each Errors
 * entry becomes one line in the top text box, with the sent request JSON shown below it. If the
 * response fails to parse, or lacks Result or ResponseStatus, Sucess is false and the raw response
 * is shown instead.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace midevel
{
    /// <summary>
    /// 金蝶云上传结果：Sucess 取自 Result.ResponseStatus.IsSuccess；失败时显示错误与上传的凭证
    /// </summary>
    public class MideVelErrorForm : Form
    {
        private TextBox txt_error;
        private TextBox txt_request;

        public bool Sucess { get; private set; }

        public MideVelErrorForm(string response, string requestJson)
        {
            StringBuilder errors = new StringBuilder();
            try
            {
                JToken status = JObject.Parse(response)["Result"]["ResponseStatus"];
                Sucess = status.Value<bool>("IsSuccess");
                // A missing Errors array gives no lines; an entry with DIndex 2, FieldName F1 and
                // Message M prints "[2] F1：M".
                foreach (JToken err in status["Errors"] ?? new JArray())
                    errors.AppendLine("[" + err["DIndex"] + "] " + err["FieldName"] + "：" + err["Message"]);
            }
            catch (Exception)
            {
                Sucess = false;
                errors.AppendLine(response);
            }

            Text = "上传凭证失败";
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterParent;
            txt_error = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Top, Height = 160, Text = errors.ToString() };
            txt_request = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = requestJson };
            // The Fill box is added before the Top box so that docking gives the error box its
            // 160-pixel strip and the request box the rest.
            Controls.Add(txt_request);
            Controls.Add(txt_error);
        }
    }
}
