/*
 * Checks that the started form shows an empty plate grid with rows A–H and columns 1–12, a
 * 96-entry plate layout, and a results grid with seven fixed headers and no rows.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SolvoVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void startShowsEmptyPlateAndResultsTable()
        {
            ProgramRun.run(form =>
            {
                DataGridView plate = ProgramRun.find<DataGridView>(form, "plateGrid");
                DataGridView results = ProgramRun.find<DataGridView>(form, "resultsGrid");
                // Joining the row headers must give exactly "ABCDEFGH", so the grid has eight rows
                // in this order.
                Assert.Equal("ABCDEFGH", string.Concat(plate.Rows.Cast<DataGridViewRow>().Select(r => r.HeaderCell.Value)));
                Assert.Equal(Enumerable.Range(1, 12).Select(i => i.ToString()), plate.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                // A null cell value counts as empty through the ?? fallback.
                Assert.All(plate.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()), c => Assert.Equal("", c.Value ?? ""));
                // 96 is 8 rows times 12 columns.
                Assert.Equal(96, Program.plateLayout.Count);
                Assert.Equal(new[] { "Образец", "Ct FAM", "Ct HEX", "Дельта", "Точка отсечения", "Результат", "Комментарий" },
                    results.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Equal(0, results.Rows.Count);
            });
        }
    }
}
