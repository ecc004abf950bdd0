using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SolvoVel.Tests
{
    public class LayoutTests
    {
        private static DataGridViewCell cellOf(DataGridView plate, string wellId)
        {
            return plate[int.Parse(wellId.Substring(1)) - 1, "ABCDEFGH".IndexOf(wellId[0])];
        }

        private static void select(DataGridView plate, params string[] wellIds)
        {
            plate.ClearSelection();
            foreach (string wellId in wellIds)
                cellOf(plate, wellId).Selected = true;
        }

        private static string cell(DataGridView plate, string wellId)
        {
            return Convert.ToString(cellOf(plate, wellId).Value);
        }

        private static void name(Form1 form, string sampleName, params string[] wellIds)
        {
            select(ProgramRun.find<DataGridView>(form, "plateGrid"), wellIds);
            ProgramRun.find<TextBox>(form, "sampleName_TextBox").Text = sampleName;
            ProgramRun.find<Button>(form, "setSource_Button").PerformClick();
        }

        [Fact]
        public void markedWellsShowTheNameAndClearedOnesAreEmpty()
        {
            ProgramRun.run(form =>
            {
                DataGridView plate = ProgramRun.find<DataGridView>(form, "plateGrid");
                name(form, "Образец 1", "A01", "A02", "B03");
                select(plate, "A02");
                ProgramRun.find<Button>(form, "clear_Button").PerformClick();
                Assert.Equal(new[] { "Образец 1", "", "Образец 1" }, new[] { "A01", "A02", "B03" }.Select(w => cell(plate, w)));
                Assert.Equal("Образец 1", Program.plateLayout["B03"]);
                Assert.Equal("", Program.plateLayout["A02"]);
            });
        }

        [Fact]
        public void renameGivesEveryWellOfTheCurrentCellsNameTheNewName()
        {
            ProgramRun.run(form =>
            {
                DataGridView plate = ProgramRun.find<DataGridView>(form, "plateGrid");
                name(form, "Образец 1", "A01", "H12");
                name(form, "ПКО", "C05");
                plate.CurrentCell = plate[11, 7];
                ProgramRun.find<TextBox>(form, "sampleName_TextBox").Text = "Образец 2";
                ProgramRun.find<Button>(form, "rename_Button").PerformClick();
                Assert.Equal(new[] { "Образец 2", "Образец 2", "ПКО" }, new[] { "A01", "H12", "C05" }.Select(w => cell(plate, w)));
            });
        }

        [Fact]
        public void savedTemplateLoadsBackAfterARestart()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            ProgramRun.run(form =>
            {
                name(form, "Образец 1", "A01", "D07");
                name(form, "ПКО", "H12");
                ProgramRun.chooseFile(path);
                ProgramRun.find<Button>(form, "saveLayout_Button").PerformClick();
            });
            ProgramRun.run(form =>
            {
                DataGridView plate = ProgramRun.find<DataGridView>(form, "plateGrid");
                ProgramRun.chooseFile(path);
                ProgramRun.find<Button>(form, "loadLayout_Button").PerformClick();
                Assert.Equal(new[] { "Образец 1", "Образец 1", "ПКО", "" }, new[] { "A01", "D07", "H12", "B01" }.Select(w => cell(plate, w)));
                Assert.Equal(96, Program.plateLayout.Count);
            });
        }

        [Fact]
        public void brokenTemplateShowsTheLoadMessage()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllText(path, "A01,ПКО\nA02\n");
            string message = null;
            ProgramRun.run(form =>
            {
                ProgramRun.chooseFile(path);
                ProgramRun.onDialog<Form>(box => message = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                ProgramRun.find<Button>(form, "loadLayout_Button").PerformClick();
            });
            Assert.StartsWith("Не удалось загрузить шаблон " + Path.GetFileNameWithoutExtension(path), message);
        }
    }
}
