/*
 * Feeds CSV and XML result exports through the open-results button and checks plate names, Ct
 * values, results rows and the overall comment; other tests set names and Ct values directly
 * through analyse to probe the control and sample rules, duplicate wells, column hiding that
 * survives a restart and the drawn print page. analyse and resultRows reduce the table to strings
 * so whole verdict lists compare in one assertion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SolvoVel.Tests
{
    public class ResultsTests
    {
        /// <summary>
        /// One row per well and dye; NaN stands for no Cq, and A03 lists FAM before HEX so the
        /// order of rows must not matter.
        /// </summary>
        private const string csvExport =
            "Well,Fluor,Target,Content,Sample,Cq\n" +
            "A01,HEX,JAK2,Pos Ctrl,,20.00\n" +
            "A01,FAM,JAK2,Pos Ctrl,,19.00\n" +
            "A02,HEX,JAK2,Neg Ctrl,,NaN\n" +
            "A02,FAM,JAK2,Neg Ctrl,,NaN\n" +
            "A03,FAM,JAK2,Unkn,Образец 1,28.00\n" +
            "A03,HEX,JAK2,Unkn,Образец 1,22.00\n" +
            "A04,HEX,JAK2,Unkn,Образец 2,22.00\n" +
            "A04,FAM,JAK2,Unkn,Образец 2,NaN\n" +
            "B01,HEX,JAK2,Unkn,Образец 3,30.00\n" +
            "B01,FAM,JAK2,Unkn,Образец 3,NaN\n";

        /// <summary>
        /// x is the column and y the row, so x="4" y="1" is A04 and x="1" y="2" is B01; a missing
        /// channel means no Ct.
        /// </summary>
        private const string xmlExport =
            "<experiment><plate><wells>" +
            "<well x=\"1\" y=\"1\" name=\"К+\"><channel name=\"Fam\"><ct value=\"19.0\"/></channel><channel name=\"Hex\"><ct value=\"20.0\"/></channel></well>" +
            "<well x=\"2\" y=\"1\" name=\"К-\"></well>" +
            "<well x=\"3\" y=\"1\" name=\"Образец 1\"><channel name=\"Hex\"><ct value=\"22.0\"/></channel><channel name=\"Fam\"><ct value=\"28.0\"/></channel></well>" +
            "<well x=\"4\" y=\"1\" name=\"Образец 2\"><channel name=\"Hex\"><ct value=\"22.0\"/></channel></well>" +
            "<well x=\"1\" y=\"2\" name=\"Образец 3\"><channel name=\"Hex\"><ct value=\"30.0\"/></channel></well>" +
            "</wells></plate></experiment>";

        private static void openResults(Form1 form, string extension, string export)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            File.WriteAllText(path, export, Encoding.Default);
            // Queued before the click so the timer finds the file dialog once its modal loop
            // starts.
            ProgramRun.chooseFile(path);
            ProgramRun.find<Button>(form, "openResults_Button").PerformClick();
        }

        private static string[] resultRows(Form1 form)
        {
            // Each row's cells are joined with ';', mirroring how fillResultsTable splits its
            // lines; a null cell joins as empty.
            return ProgramRun.find<DataGridView>(form, "resultsGrid").Rows.Cast<DataGridViewRow>()
                .Select(r => string.Join(";", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();
        }

        /// <summary>Names the wells (id, name, hex, fam) as an opened export would, runs Анализ, returns "name: verdict" rows.</summary>
        private static string[] analyse(Form1 form, params object[][] wells)
        {
            // Names are blanked but all keys kept; the keys are copied first so the dictionary is
            // not changed while being enumerated.
            foreach (string wellId in Program.plateLayout.Keys.ToList())
                Program.plateLayout[wellId] = "";
            Program.plateWells = new Dictionary<string, Well>();
            foreach (object[] well in wells)
            {
                Program.plateLayout[(string)well[0]] = (string)well[1];
                Program.plateWells[(string)well[0]] = new Well((string)well[0]) { hex = Convert.ToSingle(well[2]), fam = Convert.ToSingle(well[3]) };
            }
            ProgramRun.find<Button>(form, "analysis_Button").PerformClick();
            // Field 0 is the name and field 5 the verdict: "ПКО;19.0;20.0;-1.0;10.8;Прошел;"
            // becomes "ПКО: Прошел".
            return resultRows(form).Select(r => r.Split(';')[0] + ": " + r.Split(';')[5]).ToArray();
        }

        private static string generalComment(Form1 form)
        {
            return ProgramRun.find<Label>(form, "generalComment_Label").Text;
        }

        private static readonly object[] PCO = { "A01", "ПКО", 20, 19 };
        private static readonly object[] OKO = { "A02", "ОКО", 0, 0 };

        [Theory]
        [InlineData(".csv", csvExport)]
        [InlineData(".xml", xmlExport)]
        public void exportFillsThePlate(string extension, string export)
        {
            ProgramRun.run(form =>
            {
                openResults(form, extension, export);
                Assert.Equal(new[] { "ПКО", "ОКО", "Образец 1", "Образец 2", "Образец 3", "" }, ProgramRun.plateNames(form, "A01", "A02", "A03", "A04", "B01", "H12"));
                // A04's FAM Cq is NaN in the CSV and missing in the XML, and both become 0, the
                // no-Ct value.
                Assert.Equal(new[] { 22F, 28F, 0F }, new[] { Program.plateWells["A03"].hex, Program.plateWells["A03"].fam, Program.plateWells["A04"].fam });
            });
        }

        [Fact]
        public void analysisOfAnExportRatesControlsAndSamples()
        {
            ProgramRun.run(form =>
            {
                openResults(form, ".csv", csvExport);
                ProgramRun.find<Button>(form, "analysis_Button").PerformClick();
                // Delta is FAM minus HEX (ПКО 19 − 20 = −1.0, Образец 1 28 − 22 = 6.0) and is a
                // dash without a FAM Ct; 6.0 is under the 10.8 cut-off and rates positive, Образец
                // 2 has HEX 22 but no FAM and is negative, and Образец 3's HEX 30 is past the
                // limit of 24 (ПКО HEX 20 + 4).
                Assert.Equal(new[]
                {
                    "ПКО;19.0;20.0;-1.0;10.8;Прошел;",
                    "ОКО;0.0;0.0;-;-;Прошел;",
                    "Образец 1;28.0;22.0;6.0;10.8;Положительный;",
                    "Образец 2;0.0;22.0;-;10.8;Отрицательный;Не содержит мутацию V617F в гене JAK2 или концентрация мутантного аллеля менее предела обнаружения",
                    "Образец 3;0.0;30.0; -  ;10.8;Концентрация ДНК не достаточна для анализа;Необходимо повторить выделение ДНК",
                }, resultRows(form));
                Assert.Equal("Данные пригодны.", generalComment(form));
            });
        }

        [Fact]
        public void controlChecksDecideWhetherTheDataAreUsable()
        {
            // Ct values are HEX then FAM. Two ПКО wells with HEX 20 and 22 average 21, so a sample
            // with HEX 24.5 and no FAM stays within 21 + 4 = 25 and rates negative; in the last
            // case the second ПКО has FAM 21, over 20, and fails the control.
            ProgramRun.run(form =>
            {
                // ПКО: FAM later than 20 fails it.
                Assert.Equal(new[] { "ПКО: Не прошел", "ОКО: Прошел" }, analyse(form, new object[] { "A01", "ПКО", 20, 21 }, OKO));
                Assert.Equal("Данные не пригодны!", generalComment(form));
                // ОКО: a signal within 6 cycles of the ПКО fails it, a later one passes.
                Assert.Equal(new[] { "ПКО: Прошел", "ОКО: Не прошел" }, analyse(form, PCO, new object[] { "A02", "ОКО", 25, 0 }));
                // ОКО HEX 25 fails and 27 passes: only 27 is more than 6 cycles past both ПКО Ct
                // values (20 and 19).
                Assert.Equal("Данные не пригодны!", generalComment(form));
                Assert.Equal(new[] { "ПКО: Прошел", "ОКО: Прошел" }, analyse(form, PCO, new object[] { "A02", "ОКО", 27, 0 }));
                Assert.Equal("Данные пригодны.", generalComment(form));
                // Missing controls: without a ПКО the HEX limit for samples is 4.
                Assert.Equal(new[] { "ПКО: Не найден", "ОКО: Не найден", "Образец: Концентрация ДНК не достаточна для анализа" }, analyse(form, new object[] { "A03", "Образец", 22, 28 }));
                // A sample with HEX 22 exceeds the limit of 4 that applies without a ПКО, and the
                // missing controls make the data unusable.
                Assert.Equal("Данные не пригодны!", generalComment(form));
                // Two ПКО wells: the HEX limit for samples is 4 cycles past their mean (21 here).
                Assert.Equal(new[] { "ПКО: Прошел", "ОКО: Прошел", "Образец: Отрицательный" },
                    analyse(form, PCO, new object[] { "A03", "ПКО", 22, 19 }, OKO, new object[] { "A04", "Образец", 24.5, 0 }));
                // Two ПКО wells: the second failing fails the control.
                Assert.Equal(new[] { "ПКО: Не прошел", "ОКО: Прошел" }, analyse(form, PCO, new object[] { "A03", "ПКО", 20, 21 }, OKO));
            });
        }

        [Fact]
        public void duplicatesThatAgreeKeepTheVerdictAndOthersAreDoubtful()
        {
            ProgramRun.run(form =>
            {
                // One result row per distinct name: B01/B02 both have delta 6, B03 has delta 13
                // over the cut-off and B04 no FAM, C01's HEX 30 is past the limit and C02 has
                // none; any mixed pair is doubtful in either order.
                Assert.Equal(new[]
                {
                    "ПКО: Прошел", "ОКО: Прошел",
                    "Оба положительные: Положительный",
                    "Оба отрицательные: Отрицательный",
                    "Оба без ДНК: Концентрация ДНК не достаточна для анализа",
                    "Положительный и отрицательный: Сомнительный",
                    "Отрицательный и положительный: Сомнительный",
                    "Положительный и без ДНК: Сомнительный",
                }, analyse(form, PCO, OKO,
                    new object[] { "B01", "Оба положительные", 22, 28 }, new object[] { "B02", "Оба положительные", 21, 27 },
                    new object[] { "B03", "Оба отрицательные", 20, 33 }, new object[] { "B04", "Оба отрицательные", 21, 0 },
                    new object[] { "C01", "Оба без ДНК", 30, 0 }, new object[] { "C02", "Оба без ДНК", 0, 0 },
                    new object[] { "D01", "Положительный и отрицательный", 22, 28 }, new object[] { "D02", "Положительный и отрицательный", 22, 0 },
                    new object[] { "E01", "Отрицательный и положительный", 22, 0 }, new object[] { "E02", "Отрицательный и положительный", 22, 28 },
                    new object[] { "F01", "Положительный и без ДНК", 22, 28 }, new object[] { "F02", "Положительный и без ДНК", 30, 0 }));
            });
        }

        [Fact]
        public void unCheckedColumnIsHiddenAlsoAfterARestart()
        {
            Func<Form1, bool> hexShown = form => ProgramRun.find<DataGridView>(form, "resultsGrid").Columns["ctHEX_Column"].Visible;
            Action<Form1, bool> setHex = (form, check) =>
            {
                // The handler is queued before the click, since the settings form is shown
                // modally.
                ProgramRun.onDialog<resultsTableSettingsForm>(settings =>
                {
                    ProgramRun.find<CheckBox>(settings, "ctHEX_CheckBox").Checked = check;
                    // After button1 is pressed ProgramRun closes the form, ShowDialog returns and
                    // Form1 rereads the visibility.
                    ProgramRun.find<Button>(settings, "button1").PerformClick();
                });
                ProgramRun.find<Button>(form, "tableSettings_Button").PerformClick();
            };
            ProgramRun.run(form =>
            {
                setHex(form, false);
                Assert.False(hexShown(form));
                Assert.True(ProgramRun.find<DataGridView>(form, "resultsGrid").Columns["ctFAM_Column"].Visible);
            });
            // A second program start reads the saved settings, so HEX must stay hidden from the
            // start and after the results table is refilled.
            ProgramRun.run(form =>
            {
                analyse(form, PCO, OKO);
                Assert.False(hexShown(form));
                setHex(form, true);
                Assert.True(hexShown(form));
            });
        }

        [Fact]
        public void printPreviewPageDrawsThePlateWithItsNames()
        {
            Func<Form1, Bitmap> printedPage = form =>
            {
                // 1100 × 850 pixels at 100 dpi, with the 1000 × 750 margin area at (50, 50) passed
                // below.
                Bitmap page = new Bitmap(1100, 850);
                page.SetResolution(100, 100);
                ProgramRun.onDialog<PrintPreviewDialog>(preview =>
                {
                    using (Graphics graphics = Graphics.FromImage(page))
                    {
                        graphics.Clear(Color.White);
                        // No printer here: the page is drawn as the preview would draw it.
                        typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(preview.Document,
                            new object[] { new PrintPageEventArgs(graphics, new Rectangle(50, 50, 1000, 750), new Rectangle(0, 0, 1100, 850), null) });
                    }
                });
                // Blocks in the preview's modal loop, during which the queued handler draws the
                // page and ProgramRun closes the preview.
                ProgramRun.find<Button>(form, "print_Button").PerformClick();
                return page;
            };
            // Counts the pixels in area whose red channel is below 128, i.e. dark ink on the white
            // page.
            Func<Bitmap, Rectangle, int> inkIn = (page, area) =>
                Enumerable.Range(area.Left, area.Width).Sum(x => Enumerable.Range(area.Top, area.Height).Count(y => page.GetPixel(x, y).R < 128));
            ProgramRun.run(form =>
            {
                Bitmap empty = printedPage(form);
                Program.plateLayout["B03"] = "Образец 1";
                Bitmap named = printedPage(form);
                // The table fills the margins: a half-width column of row letters, then 12 columns 80 wide; a header row, then 8 rows 83 high.
                Rectangle b03 = new Rectangle(50 + 40 + 2 * 80 + 5, 50 + 2 * 750 / 9 + 5, 70, 73);
                // B03 is table row 2, column 3: its cell starts at x = 50 + 40 + 2 × 80 = 250 and
                // y = 50 + 2 × 750 / 9 = 216 with integer division, and the rectangle is inset 5
                // pixels so cell borders do not count.
                Assert.Equal(0, inkIn(empty, b03));
                Assert.True(inkIn(named, b03) > 0);
                Assert.True(inkIn(empty, new Rectangle(50, 50, 1000, 750)) > 0);
            });
        }
    }
}
