/*
 * Drives the real main window through ProgramRun, selecting plate cells, typing names and pressing
 * buttons, then checks the grid text and Program.plateLayout; the save-and-load test uses two
 * runs, so the second sees names only through the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SolvoVel.Tests
{
    public class LayoutTests
    {
        private static void select(Form1 form, params string[] wellIds)
        {
            // Cleared first so cells selected by an earlier step do not join the next button
            // press.
            ProgramRun.find<DataGridView>(form, "plateGrid").ClearSelection();
            foreach (string wellId in wellIds)
                ProgramRun.plateCell(form, wellId).Selected = true;
        }

        private static void name(Form1 form, string sampleName, params string[] wellIds)
        {
            // Selection and name are set before the click because the handler reads both at click
            // time.
            select(form, wellIds);
            ProgramRun.find<TextBox>(form, "sampleName_TextBox").Text = sampleName;
            ProgramRun.find<Button>(form, "setSource_Button").PerformClick();
        }

        [Fact]
        public void markedWellsShowTheNameAndClearedOnesAreEmpty()
        {
            ProgramRun.run(form =>
            {
                name(form, "Образец 1", "A01", "A02", "B03");
                select(form, "A02");
                ProgramRun.find<Button>(form, "clear_Button").PerformClick();
                Assert.Equal(new[] { "Образец 1", "", "Образец 1" }, ProgramRun.plateNames(form, "A01", "A02", "B03"));
                Assert.Equal("Образец 1", Program.plateLayout["B03"]);
                Assert.Equal("", Program.plateLayout["A02"]);
            });
        }

        [Fact]
        public void renameGivesEveryWellOfTheCurrentCellsNameTheNewName()
        {
            ProgramRun.run(form =>
            {
                name(form, "Образец 1", "A01", "H12");
                name(form, "ПКО", "C05");
                DataGridViewCell current = ProgramRun.plateCell(form, "H12");
                // H12 holds "Образец 1", so renaming changes A01 and H12 and leaves C05 alone.
                current.DataGridView.CurrentCell = current;
                ProgramRun.find<TextBox>(form, "sampleName_TextBox").Text = "Образец 2";
                ProgramRun.find<Button>(form, "rename_Button").PerformClick();
                Assert.Equal(new[] { "Образец 2", "Образец 2", "ПКО" }, ProgramRun.plateNames(form, "A01", "H12", "C05"));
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
                // Queued before the click: the file dialog's modal loop keeps PerformClick from
                // returning until it closes.
                ProgramRun.chooseFile(path);
                ProgramRun.find<Button>(form, "saveLayout_Button").PerformClick();
            });
            ProgramRun.run(form =>
            {
                ProgramRun.chooseFile(path);
                ProgramRun.find<Button>(form, "loadLayout_Button").PerformClick();
                Assert.Equal(new[] { "Образец 1", "Образец 1", "ПКО", "" }, ProgramRun.plateNames(form, "A01", "D07", "H12", "B01"));
                // 96 = 8 × 12: every well gets an entry, unnamed ones such as B01 as "".
                Assert.Equal(96, Program.plateLayout.Count);
            });
        }

        [Fact]
        public void brokenTemplateShowsTheLoadMessage()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            // The second line has no name field.
            File.WriteAllText(path, "A01,ПКО\nA02\n");
            string message = null;
            ProgramRun.run(form =>
            {
                ProgramRun.chooseFile(path);
                // The message box's text is read from its non-public msgbox_text field before
                // ProgramRun closes it.
                ProgramRun.onDialog<Form>(box => message = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                ProgramRun.find<Button>(form, "loadLayout_Button").PerformClick();
            });
            // Checked after run returns, since message is only set inside the timer callback.
            Assert.StartsWith("Не удалось загрузить шаблон " + Path.GetFileNameWithoutExtension(path), message);
        }
    }
}
