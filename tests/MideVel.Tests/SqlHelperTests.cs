/*
 * Checks Km_SqlHelper's direct statements against the StandIn server, its JSON request and reply
 * forms, and MideVelUrlSet's refusal of a bad address. Local sets the static connection settings
 * before each direct statement.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using midevel;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>The database helper's statements and the web path's request and reply forms.</summary>
    public class SqlHelperTests
    {
        /// <summary>
        /// The settings are static, so switching the server name between statements needs only
        /// another call. ib_conn is set false along with them.
        /// </summary>
        static void Local(string server, string port)
        {
            MideVelParm.VsersionSet = "PRO"; MideVelParm.SeverNameSet = server; MideVelParm.PortSet = port; MideVelParm.DatabaseSet = "midevel";
            Km_SqlHelper.ib_conn = false;
        }

        [Fact]
        public void Statements_take_their_parameters_and_a_missing_server_answers_false()
        {
            using (var sql = new StandIn())
            {
                Local("127.0.0.1", sql.Port.ToString());
                // An empty string is returned on success. The read-back then shows the @name
                // parameter was bound.
                Assert.Equal("", Km_SqlHelper.SqlUpdate("update Finance_t_Subject set subject_name = @name where subject_id = '1001'", new SqlParameter("@name", "现金")));
                Assert.Equal("现金", sql.Query("select subject_name from Finance_t_Subject where subject_id = '1001'").Rows[0][0]);
                // With an empty server name, UpdateData must return false instead of throwing.
                Local("", sql.Port.ToString());
                Assert.False(Km_SqlHelper.UpdateData("update Finance_t_Subject set subject_name = 'x'"));
            }
        }

        [Fact]
        public void Web_requests_type_id_as_a_number_keep_an_unquoted_last_value_and_replies_keep_a_hash()
        {
            // For 现金, 2 and 5 the type list must be string, long, long. Values are sent as
            // strings, including 5, which ends the statement unquoted before ';'.
            string json = Km_SqlHelper.GetSqlToJson("update Finance_t_Subject set subject_name = '现金', subject_level = 2 where id = 5;");
            Assert.Contains("[[\"string\",\"long\",\"long\"]]", json);
            Assert.Contains("[[[\"现金\",\"2\",", json);

            MideVelParm.VsersionSet = "BLD";
            Assert.Contains("[[]]", Km_SqlHelper.SqlToJson("select", "select subject_name from Finance_t_Subject where subject_id = @p_sheetid", "1001", "string"));

            // JsonToDataTable is private static and is called through reflection. The '#' inside
            // the value must survive.
            var reply = (DataTable)typeof(Km_SqlHelper).GetMethod("JsonToDataTable", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "[{\"fexp\":\"单号#12\",\"facctid\":\"1001\"}]" });
            Assert.Equal("单号#12", reply.Rows[0]["fexp"]);
        }

        /// <summary>
        /// The address ends in myindex.html, not /index, and exactly one message box must appear.
        /// </summary>
        [Fact]
        public void Address_without_slash_index_is_refused_with_the_program_message()
        {
            var form = new MideVelUrlSet();
            var msgs = Ui.Run(() =>
            {
                form.Show();
                Ui.Field<TextBox>(form, "txt_url").Text = "http://127.0.0.1:18080/myindex.html";
                Ui.Click(Ui.Field<Button>(form, "button1"));
            });
            Assert.Equal(new[] { "请确认地址是否正确！" }, msgs);
            form.Dispose();
        }
    }
}
