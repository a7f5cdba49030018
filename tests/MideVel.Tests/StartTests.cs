/*
 * Starts the window with AppHost.Ini("1"). The start must report 查询数据异常, yet still choose
 * KingK3_v10x and build the export grid and table.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using midevel;
using midevel.GalreBex;
using Xunit;

namespace MideVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_without_a_database_shows_the_message_and_builds_the_exporter_columns()
        {
            using (var app = new AppHost(AppHost.Ini("1")))
            {
                var msgs = app.Start();
                Assert.Contains(msgs, m => m.Contains("查询数据异常"));
                Assert.IsType<KingK3_v10x>(MideVel_Factory.finance);
                var dt = app.Get<DataTable>("dt_export");
                var grid = app.Get<DataGridView>("dgv_export");
                Assert.Equal("flow_no", grid.Columns[0].Name);
                // The table's columns must match the grid's in the same order, plus one trailing
                // numorder column of type int.
                Assert.Equal(grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).Concat(new[] { "numorder" }),
                             dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(typeof(int), dt.Columns["numorder"].DataType);
                Assert.True(grid.Columns.Contains("fcashflow"));
                Assert.Equal("127.0.0.1", MideVelParm.SeverNameSet);
            }
        }
    }
}
