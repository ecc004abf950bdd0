/*
 * Holds the program's shared state in static fields and starts it: Main builds an empty 96-well
 * layout and opens the main form, and the form then calls the public methods. The layout maps well
 * ids to sample names. setSourceForCells, renameSource and setBlankCells edit it, it is saved and
 * loaded as "well,name" lines, and setPlatePath fills it from a plate file while keeping each
 * well's readings in plateWells. processPlates needs both of these: it groups readings by sample
 * name, checks the controls named ПКО and ОКО against QChex, QCfam and TO, classifies every other
 * sample, and passes ';'-separated rows to the form. Main must create mainForm before setPlatePath
 * or processPlates runs, because both call back into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace SolvoVel
{
    static class Program
    {
        /// <summary>
        /// Assigned in Main; setPlatePath and processPlates write their output back through it.
        /// </summary>
        static private Form1 mainForm;
        static private CSVReader myCSVReader = new CSVReader();
        /// <summary>
        /// Well id to sample name; an empty string marks an unassigned well, which processPlates
        /// skips. Main fills it with the keys A01 to H12, but loadPlatesLayout replaces the key set
        /// with whatever the file holds.
        /// </summary>
        static public Dictionary<string, string> plateLayout = new Dictionary<string, string>();
        static public string platePath = "";
        /// <summary>
        /// One ';'-separated row per control or sample, cleared and rebuilt on each processPlates
        /// call.
        /// </summary>
        static private List<string> results = new List<string>();
        /// <summary>
        /// Readings per well from the last file passed to setPlatePath; processPlates looks up
        /// every named well here.
        /// </summary>
        static public Dictionary<string, Well> plateWells = new Dictionary<string, Well>();
        /// <summary>
        /// Upper limit for the positive control's hex value; a value of 0 or above this limit fails
        /// that channel.
        /// </summary>
        static public float QChex = 24;
        /// <summary>
        /// The same limit for the positive control's fam value.
        /// </summary>
        static public float QCfam = 20;
        /// <summary>
        /// Largest fam minus hex difference that still counts as passing for the positive control
        /// and as positive for a sample; it is also written into each result row.
        /// </summary>
        static public float TO = 10.8F;

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
         
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // On first run, seeds six "true" entries and saves them, so later reads of this
            // setting find a non-null collection.
            if (Properties.Settings.Default.resultsTableSettings == null)
            {
                var resultsTableSettings = new System.Collections.Specialized.StringCollection();
                resultsTableSettings.Add("true");
                resultsTableSettings.Add("true");
                resultsTableSettings.Add("true");
                resultsTableSettings.Add("true");
                resultsTableSettings.Add("true");
                resultsTableSettings.Add("true");
                Properties.Settings.Default.resultsTableSettings = resultsTableSettings;
                Properties.Settings.Default.Save();
            }
            mainForm = new Form1();
            // Builds the 96 well ids row by row with two-digit column numbers, e.g. row "B" with i
            // = 7 gives "B07" and with i = 11 gives "B11".
            string[] rows = new string[8] { "A", "B", "C", "D", "E", "F", "G", "H" };
            Dictionary<string, string> tempDict = new Dictionary<string, string>();
            foreach (string row in rows)
            {
                for (int i = 1; i < 13; i++)
                {
                    if (i < 10)
                        tempDict[row + "0" + Convert.ToString(i)] = "";
                    else
                        tempDict[row + Convert.ToString(i)] = "";
                }
            }
            plateLayout = tempDict;
            Application.Run(mainForm);
        }

        public static void loadPlatesLayout(string filePath)
        {
            // The layout is cleared before reading. If the file fails (missing file, a line
            // without a comma, a repeated well id), the entries read before the failure stay and
            // all other wells are gone.
            plateLayout.Clear();
            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    while (!sr.EndOfStream)
                    {
                        string csvLine = sr.ReadLine();
                        // Only the first two comma-separated fields are used; the line "A01,x,y"
                        // stores "x" for A01.
                        string[] csvArr = csvLine.Split(',');
                        plateLayout.Add(csvArr[0], csvArr[1]);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Не удалось загрузить шаблон " + Path.GetFileNameWithoutExtension(filePath) + ". " + e.Message);
            }
        }
        public static void savePlateLayoutToPath(string filePath)
        {

            // Writes one "well,name" line per layout entry, the format loadPlatesLayout reads
            // back; unlike loading, file errors here are not caught.
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                foreach (var well in plateLayout.Keys)
                {
                    sw.WriteLine(well + "," + plateLayout[well]);
                }
            }
        }

        

        /// <summary>
        /// Assigns the name to each listed well, adding ids not yet in the layout, and returns the
        /// new values for the caller. A repeated id in cellIds makes the Add below throw after the
        /// layout has already changed.
        /// </summary>
        public static Dictionary<string, string> setSourceForCells(string sourceName, List<string> cellIds)
        {
            Dictionary<string, string> dictOfChanges = new Dictionary<string, string>();
            foreach (var x in cellIds)
            {
                plateLayout[x] = sourceName;
                dictOfChanges.Add(x, plateLayout[x]);
            }
            return dictOfChanges;
        }
        /// <summary>
        /// Replaces the name in every well that holds oldName and returns only the wells that
        /// changed; if oldName is found nowhere, the result is an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> renameSource(string oldName, string newName)
        {
            Dictionary<string, string> dictOfChanges = new Dictionary<string, string>();
            // Walks by position with ElementAt instead of a foreach, so the value writes happen
            // outside an active enumerator over the dictionary.
            for (int i = 0; i < plateLayout.Keys.Count(); i++)
            {
                var key = plateLayout.ElementAt(i).Key;
                if (plateLayout[key] == oldName)
                {
                    plateLayout[key] = newName;
                    dictOfChanges.Add(key, plateLayout[key]);
                }
                    

            }
            return dictOfChanges;
        }
        /// <summary>
        /// Works like setSourceForCells with an empty name, which processPlates treats as
        /// unassigned; repeated ids also throw at the Add.
        /// </summary>
        public static Dictionary<string, string> setBlankCells( List<string> cellIds)
        {
            Dictionary<string, string> dictOfChanges = new Dictionary<string, string>();
            foreach (var x in cellIds)
            {
                plateLayout[x] = "";
                dictOfChanges.Add(x, plateLayout[x]);
            }
            return dictOfChanges;

        }

        public static void setPlatePath(string filePath)
        {
            platePath = filePath;
            // Replaces the previous readings entirely with those from the new file.
            plateWells = myCSVReader.readFile(platePath);
            // Only layout keys are visited: wells that are in the file but not in the layout are
            // ignored, and layout wells missing from the file are cleared.
            for (int i = 0; i < plateLayout.Count; i++)
            {
                var wellKey = plateLayout.ElementAt(i).Key;
                if (plateWells.ContainsKey(wellKey))
                {
                    Well x = plateWells[wellKey];
                    // When the well's content holds a comma, the part after the first comma wins:
                    // "x,y" stores "y", and "x" alone stores "x".
                    string[] content = x.content.Split(',');
                    plateLayout[wellKey] = content[0]; 
                    if (content.Length > 1)
                        plateLayout[wellKey] = content[1];
                }
                else
                {
                    plateLayout[wellKey] = "";
                }
            }
            mainForm.updateCellsData(plateLayout);
        }

        /// <summary>
        /// Formats readings as fam then hex, as two ';'-separated fields; with a second replicate,
        /// each field joins both values with " | ". Example: [22.3, 25.1] gives "25.1;22.3", and
        /// [22.3, 25.1, 22.8, 26.0] gives "25.1 | 26.0;22.3 | 22.8". Only the first four values are
        /// read, and the decimal separator follows the current culture.
        /// </summary>
        private static string dataInResults(List<float> dataList)
        {
            string dataText = string.Format("{0:0.0}", dataList[1]);
            if (dataList.Count > 2)
            {
                dataText += " | " + string.Format("{0:0.0}", dataList[3]) + ";" + string.Format("{0:0.0}", dataList[0]) + " | " + string.Format("{0:0.0}", dataList[2]);
            }
            else
            {
                dataText += ";" + string.Format("{0:0.0}", dataList[0]);
            }
            return dataText;

        }

        /// <summary>
        /// Returns fam minus hex per replicate and skips any replicate with a 0 value, so the list
        /// holds 0, 1 or 2 entries. Example: [20, 28, 0, 0] gives [8]; if only the second replicate
        /// is complete, its difference ends up alone at index 0.
        /// </summary>
        private static List<float> calcDelta(List<float> dataList)
        {
            List<float> deltaList  = new List<float>();
            if (dataList[0] != 0 && dataList[1] != 0)
            {
                deltaList.Add(dataList[1] - dataList[0]);
            }
            if (dataList.Count > 2)
            {
                if (dataList[2] != 0 && dataList[3] != 0)
                {
                    deltaList.Add(dataList[3] - dataList[2]);
                }
            }
            return deltaList;

        }

        /// <summary>
        /// Builds the result rows in a fixed order: the positive control first, then the negative
        /// control, then each remaining sample. The positive control's valid values become the
        /// reference levels PCO_HEX and PCO_FAM, which the later checks use.
        /// </summary>
        public static void processPlates()
        {
            results.Clear();
            string generalComment = "";
            Dictionary<string, List<float>> plateData = new Dictionary<string, List<float>> { };

            string samplesResult = "";
            bool passedOKO = false;
            bool passedPCO = false;
            bool PCO_hex = false;
            bool PCO_fam = false;
            float PCO_HEX = 0;
            float PCO_FAM = 0;

            plateData.Clear();
            // Groups readings by sample name: the first well of a name starts its list with hex
            // and fam, and each further well appends another pair, so indexes 0 and 1 are the
            // first replicate and 2 and 3 the second. Every named well must exist in plateWells,
            // or the lookup throws.
            foreach (var x in plateLayout.Keys)
            {
                string sampleName = plateLayout[x];
                if (sampleName != "")
                {
                    Well sampleWell = plateWells[x];
                    if (!plateData.ContainsKey(sampleName))
                    {
                        plateData.Add(sampleName, new List<float>() { sampleWell.hex, sampleWell.fam });
                    }
                    else
                    {
                        plateData[sampleName].Add(sampleWell.hex);
                        plateData[sampleName].Add(sampleWell.fam);
                    }

                }
            }

            // результаты ПКО
            PCO_hex = false;
            PCO_fam = false;
            passedPCO = false;
            samplesResult = "ПКО;";
            if (plateData.ContainsKey("ПКО"))
            {
                samplesResult += dataInResults(plateData["ПКО"]) + ";";
                var deltaList = calcDelta(plateData["ПКО"]);
                // The difference field holds nothing, one value, or both values joined by " | ",
                // following what calcDelta returned.
                if (deltaList.Count == 0)
                    samplesResult += ";";
                else if (deltaList.Count == 1)
                    samplesResult += string.Format("{0:0.0}", deltaList[0]) + ";";
                else
                    samplesResult += string.Format("{0:0.0}", deltaList[0]) + " | " + string.Format("{0:0.0}", deltaList[1]) + ";";
                samplesResult += TO.ToString() + ";";
                 // The first replicate passes only if both values are nonzero, hex ≤ QChex, fam ≤
                 // QCfam and fam − hex ≤ TO; e.g. hex 18.0 and fam 19.5 differ by 1.5 and pass.
                 // Each valid value is also kept in PCO_HEX or PCO_FAM.
                 if (plateData["ПКО"][0] != 0.0 && plateData["ПКО"][0] <= QChex)
                {
                    PCO_hex = true;
                    PCO_HEX = plateData["ПКО"][0];
                }
                if (plateData["ПКО"][1] != 0.0 && plateData["ПКО"][1] <= QCfam)
                {
                    PCO_fam = true;
                    PCO_FAM = plateData["ПКО"][1];
                }
                if (PCO_hex && PCO_fam && plateData["ПКО"][1] - plateData["ПКО"][0] <= TO)
                    passedPCO = true;
                // The second replicate can only clear passedPCO, never set it, so both replicates
                // must pass.
                if (plateData["ПКО"].Count() > 2)
                {
                    PCO_hex = false;
                    PCO_fam = false;
                    if (plateData["ПКО"][2] != 0.0 && plateData["ПКО"][2] <= QChex)
                    {
                        PCO_hex = true;
                        // PCO_HEX still holds the first replicate's Ct when it was valid, 0 otherwise. With
                        // two valid replicates, the reference Ct is the mean of the two, e.g. 20.0 and
                        // 21.0 give 20.5; with only one, it is that replicate's value.
                        PCO_HEX = PCO_HEX != 0 ? (PCO_HEX + plateData["ПКО"][2]) / 2.0F : plateData["ПКО"][2];
                    }
                    if (plateData["ПКО"][3] != 0.0 && plateData["ПКО"][3] <= QCfam)
                    {
                        PCO_fam = true;
                        PCO_FAM = PCO_FAM != 0 ? (PCO_FAM + plateData["ПКО"][3]) / 2.0F : plateData["ПКО"][3];
                    }
                    if (!(PCO_hex && PCO_fam && plateData["ПКО"][3] - plateData["ПКО"][2] <= TO))
                        passedPCO = false;
                }

                if (passedPCO)
                    samplesResult += "Прошел;";
                else
                    samplesResult += "Не прошел;Возможны ошибки постановки ПЦР, наличие ингибиторов, деградация ПЦР смеси и/или деградация ПКО";
                // Removed so the sample loop below does not classify the control as a sample.
                plateData.Remove("ПКО");
            }
            else
                samplesResult += "-;-;-;-;Не найден;";
            if (samplesResult != "")
                results.Add(samplesResult);
            // результаты ОКО
            samplesResult = "ОКО;";
            passedOKO = false;
            if (plateData.ContainsKey("ОКО"))
            {
                // The negative control has no difference or TO value, so dashes fill those two
                // fields.
                samplesResult += dataInResults(plateData["ОКО"]) + ";-;-;";
                // The negative control passes when each of its values is 0 or more than 6 above
                // the matching reference, for both channels and, if present, both replicates; e.g.
                // with PCO_HEX 20.5, a hex of 26.0 fails and 27.0 passes.
                if (plateData["ОКО"][0] == 0.0 || plateData["ОКО"][0] > PCO_HEX + 6)
                {
                    if (plateData["ОКО"][1] == 0.0 || plateData["ОКО"][1] > PCO_FAM + 6)
                    {
                        if (plateData["ОКО"].Count() > 2)
                        {
                            if (plateData["ОКО"][2] == 0.0 || plateData["ОКО"][2] > PCO_HEX + 6)
                            {
                                if (plateData["ОКО"][3] == 0.0 || plateData["ОКО"][3] > PCO_FAM + 6)
                                {
                                    passedOKO = true;
                                }
                            }
                        }
                        else
                        {
                            passedOKO = true;
                        }
                    }
                }
                if (passedOKO)
                    samplesResult += "Прошел;";
                else
                    samplesResult += "Не прошел;Возможна контаминация";
                plateData.Remove("ОКО");
            }
            else
            {
                samplesResult += "-;-;-;-;Не найден;";
            }
            if (samplesResult != "")
                results.Add(samplesResult);

            // результаты образцов
            if (passedPCO && passedOKO)
                generalComment += "Данные пригодны.";
            else
                generalComment = "Данные не пригодны!";
            // The verdict depends only on both controls passing; the samples are still classified
            // and listed when it fails.
            Console.WriteLine(generalComment);

            List<string> samplesGroup = new List<string>();

            samplesGroup.Clear();
            // Only real samples remain here, since both controls were removed above.
            foreach (var x in plateData.Keys)
            {
                samplesGroup.Clear();

                samplesGroup.Add(x);
                samplesGroup.Add(dataInResults(plateData[x]));
                string generalConclusion;
                // A first replicate is usable when hex is nonzero and either hex ≤ PCO_HEX + 4 or
                // fam is nonzero and not above hex. With PCO_HEX 20: hex 23 and fam 30 differ by 7
                // ≤ TO, so positive; hex 26 and fam 25 pass the second test with a difference of
                // −1, also positive; hex 26 with fam 0 means insufficient DNA.
                if (plateData[x][0] != 0 && (plateData[x][0] <= PCO_HEX + 4 | (plateData[x][1] != 0 && plateData[x][1] <= plateData[x][0])))
                {
                    // A fam of 0 means no fam signal, so the replicate is negative without a
                    // difference.
                    if (plateData[x][1] == 0)
                    {
                        samplesGroup.Add("-");
                        generalConclusion = "Отрицательный;Не содержит мутацию V617F в гене JAK2 или концентрация мутантного аллеля менее предела обнаружения";
                    }
                    else
                    {
                        float dataDelta = plateData[x][1] - plateData[x][0];
                        samplesGroup.Add(string.Format("{0:0.0}", dataDelta));

                        if (dataDelta <= TO)
                            generalConclusion = "Положительный;";
                        else
                            generalConclusion = "Отрицательный;Не содержит мутацию V617F в гене JAK2 или концентрация мутантного аллеля менее предела обнаружения";
                    }

                }
                else
                {
                    samplesGroup.Add(" -  ");
                    generalConclusion = "Концентрация ДНК не достаточна для анализа;Необходимо повторить выделение ДНК";
                }

                // The second replicate gets the same test and appends its difference to the
                // difference field. Its result then replaces the single-replicate conclusion with
                // a combined one, chosen by the first replicate's category (the text before ';').
                // Two matching results keep that result, positive with negative gives doubtful,
                // insufficient with usable gives doubtful, and two insufficient stay insufficient.
                // A name in three or more wells uses only its first two.
                if (plateData[x].Count() > 2)                                                                       // если идут дубли
                {
                    if (plateData[x][2] != 0 && (plateData[x][2] <= PCO_HEX + 4 | (plateData[x][3] != 0 && plateData[x][3] <= plateData[x][2])))
                    {
                        if (plateData[x][3] == 0)
                        {
                            samplesGroup[samplesGroup.Count - 1] += " | - ";
                            samplesGroup.Add(string.Format("{0:0.0}", TO));

                            // Every conclusion set above starts with one of these three categories
                            // and contains a ';', so one case always matches.
                            switch (generalConclusion.Substring(0, generalConclusion.IndexOf(";")))
                            {
                                case "Отрицательный":
                                    samplesGroup.Add("Отрицательный;Не содержит мутацию V617F в гене JAK2 или концентрация мутантного аллеля менее предела обнаружения");
                                    break;
                                case "Положительный":
                                    samplesGroup.Add("Сомнительный;Один из дублей положительный, а другой отрицательный");
                                    break;
                                case "Концентрация ДНК не достаточна для анализа":
                                    samplesGroup.Add("Сомнительный;В одном из дублей концентрация ДНК не достаточна для анализа");
                                    break;
                            }

                        }
                        else
                        {
                            float dataDelta = plateData[x][3] - plateData[x][2];
                            samplesGroup[samplesGroup.Count - 1] += " | " + string.Format("{0:0.0}", dataDelta);
                            samplesGroup.Add(string.Format("{0:0.0}", TO));

                            if (dataDelta <= TO)
                            {
                                switch (generalConclusion.Substring(0, generalConclusion.IndexOf(";")))
                                {
                                    case "Положительный":
                                        samplesGroup.Add("Положительный;");
                                        break;
                                    case "Отрицательный":
                                        samplesGroup.Add("Сомнительный;Один из дублей положительный, а другой отрицательный");
                                        break;
                                    case "Концентрация ДНК не достаточна для анализа":
                                        samplesGroup.Add("Сомнительный;В одном из дублей концентрация ДНК не достаточна для анализа");
                                        break;
                                }
                            }
                            else
                            {
                                switch (generalConclusion.Substring(0, generalConclusion.IndexOf(";")))
                                {
                                    case "Отрицательный":
                                        samplesGroup.Add("Отрицательный;Не содержит мутацию V617F в гене JAK2 или концентрация мутантного аллеля менее предела обнаружения");
                                        break;
                                    case "Положительный":
                                        samplesGroup.Add("Сомнительный;Один из дублей положительный, а другой отрицательный");
                                        break;
                                    case "Концентрация ДНК не достаточна для анализа":
                                        samplesGroup.Add("Сомнительный;В одном из дублей концентрация ДНК не достаточна для анализа");
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The second replicate is unusable, so only two insufficient replicates
                        // keep the insufficient verdict; any other first result becomes doubtful.
                        samplesGroup[samplesGroup.Count - 1] += " |   - ";
                        samplesGroup.Add(string.Format("{0:0.0}", TO));

                        switch (generalConclusion.Substring(0, generalConclusion.IndexOf(";")))
                        {
                            case "Концентрация ДНК не достаточна для анализа":
                                samplesGroup.Add("Концентрация ДНК не достаточна для анализа;Необходимо повторить выделение ДНК");
                                break;
                            default:
                                samplesGroup.Add("Сомнительный; В одном из дублей концентрация ДНК не достаточна для анализа");
                                break;
                        }
                    }
                    // The added conclusion carries its own ';', so the row has the fields name,
                    // fam, hex, differences, TO, conclusion and comment.
                    results.Add(String.Join(";", samplesGroup));

                }
                else                                                                                                 // если только одна мера на образец
                {
                    // A single well gives the same field layout, with the first replicate's
                    // conclusion appended directly.
                    samplesGroup.Add(string.Format("{0:0.0}", TO));
                    results.Add(String.Join(";", samplesGroup) + ";" + generalConclusion);
                }

            }

            foreach (string str in results)
                Console.WriteLine(str);

            // The form receives the overall verdict together with every row, both controls
            // included.
            mainForm.fillResultsTable(generalComment, results);




        }

        /// <summary>
        /// Sends the current layout, including unassigned wells, to LayoutPrinter.
        /// </summary>
        public static void printPlatesLayout()
        {
            LayoutPrinter myLayoutPrinter = new LayoutPrinter();
            myLayoutPrinter.printLayout(plateLayout);
        }
    }

}
