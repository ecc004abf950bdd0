/*
 * Builds a dictionary of wells keyed by well id from a plate export. It picks the parser by the
 * exact, case-sensitive file extension, so any extension other than ".csv" or ".xml" returns an
 * empty dictionary. The CSV path skips lines until it finds a header naming the needed columns,
 * takes column positions and the delimiter from that header, then merges the rows for each well,
 * one per dye, into a single Well holding FAM and HEX values. The XML path reads one node per
 * well, turns 1-based grid attributes into ids such as "B05", and takes the Fam and Hex channel
 * values. Both paths replace control labels with "ПКО" and "ОКО".
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SolvoVel
{
    class CSVReader
    {
        public Dictionary<string, Well> readFile(string filePath)
        {
            Dictionary<string, Well> wells = new Dictionary<string, Well>();
            // для сsv
            if (Path.GetExtension(filePath) == ".csv")
            {
                using (StreamReader rd = new StreamReader(filePath, System.Text.Encoding.Default))
                {
                    Console.WriteLine("Reading file...");
                    // The index fields start at 0, so a column the header lacks is read from the
                    // first column. Content is not among the names the header check requires.
                    bool columnsDidSet = false;
                    int wellIndex = 0;
                    int fluorIndex = 0;
                    int contentIndex = 0;
                    int cqIndex = 0;
                    int sampleIndex = 0;
                    int targetIndex = 0;
                    char delimiter = ';';
                    Console.WriteLine("Файл в формате csv");
                    while (!rd.EndOfStream)
                    {
                        string line = rd.ReadLine();
                        if (!columnsDidSet)
                        {
                            if (line.Contains("Well") && line.Contains("Fluor") && line.Contains("Target") && line.Contains("Sample") && line.Contains("Cq"))
                            {
                                // The delimiter is the character right after the first "Well" in
                                // the header. For "Well;Fluor;Target", IndexOf gives 0, plus 4 is
                                // 4, which is ';', so comma- or tab-separated exports are handled
                                // the same way.
                                int delimiterIndex = line.IndexOf("Well") + 4;
                                delimiter = line.ElementAt(delimiterIndex);
                                string[] splitLine = line.Split(delimiter);
                                for (int i = 0; i < splitLine.Length; i++)
                                {
                                    // Header cells are matched exactly, so a cell with surrounding
                                    // spaces or quotes is not recognised and its index stays 0.
                                    switch (splitLine[i])
                                    {
                                        case "Well":
                                            wellIndex = i;
                                            break;
                                        case "Fluor":
                                            fluorIndex = i;
                                            break;
                                        case "Target":
                                            targetIndex = i;
                                            break;
                                        case "Content":
                                            contentIndex = i;
                                            break;
                                        case "Sample":
                                            sampleIndex = i;
                                            break;
                                        case "Cq":
                                            cqIndex = i;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                columnsDidSet = true;
                                Console.WriteLine("Did set columns: well - " + wellIndex + ", fluor - " + fluorIndex + ", target - " + targetIndex + ", content - " + contentIndex + ", sample - " + sampleIndex + ", Cq - " + cqIndex);
                            }
                        }
                        else
                        {
                            // Each line after the header is one dye reading for one well, and
                            // several lines share a well id.
                            string[] splitLine = line.Split(delimiter);
                            // The first row for a well fixes its content. Later rows for the same
                            // id only set fam or hex.
                            if (!wells.Keys.Contains(splitLine[wellIndex]))
                            {
                                Well well = new Well(splitLine[wellIndex]);
                                // An empty Sample cell falls back to the Content column, where
                                // control wording is shortened. "Pos Ctrl" becomes "ПКО", "Neg
                                // Ctrl" or "NTC" becomes "ОКО", and anything else is copied as is.
                                if (splitLine[sampleIndex] == "")
                                {
                                    if (splitLine[contentIndex].Contains("Pos Ctrl"))
                                        well.content = "ПКО";
                                    else if (splitLine[contentIndex].Contains("Neg Ctrl") || splitLine[contentIndex].Contains("NTC"))
                                        well.content = "ОКО";
                                    else
                                        well.content = splitLine[contentIndex];
                                }
                                else
                                    well.content = splitLine[sampleIndex];
                                // A Cq given as the localized not-a-number text or as "NaN" is
                                // stored as 0, so 0 marks a dye without a Cq. Rows for dyes other
                                // than FAM and HEX change nothing.
                                if (splitLine[cqIndex] != "не\u00A0число" & splitLine[cqIndex] != "NaN")
                                {
                                    if (splitLine[fluorIndex] == "HEX")
                                    {
                                        // This uses the current culture, so whether "23,45" or
                                        // "23.45" parses depends on the machine's settings. The
                                        // XML branch uses the invariant culture instead.
                                        well.hex = float.Parse(splitLine[cqIndex]);
                                    }
                                    else if (splitLine[fluorIndex] == "FAM")
                                    {
                                        well.fam = float.Parse(splitLine[cqIndex]);
                                    }
                                }
                                else
                                {
                                    if (splitLine[fluorIndex] == "HEX")
                                        well.hex = 0;
                                    else if (splitLine[fluorIndex] == "FAM")
                                        well.fam = 0;
                                }

                                wells.Add(well.wellId, well);
                            }
                            else
                            {
                                Well well = wells[splitLine[wellIndex]];
                                // The same Cq rules are applied to an existing well, so a repeated
                                // FAM or HEX row overwrites the earlier value.
                                if (splitLine[cqIndex] != "не\u00A0число" & splitLine[cqIndex] != "NaN")
                                {
                                    if (splitLine[fluorIndex] == "FAM")
                                    {
                                        well.fam = float.Parse(splitLine[cqIndex]);
                                    }
                                    else if (splitLine[fluorIndex] == "HEX")
                                    {
                                        well.hex = float.Parse(splitLine[cqIndex]);
                                    }
                                }
                                else
                                {
                                    if (splitLine[fluorIndex] == "FAM")
                                        well.fam = 0;
                                    else if (splitLine[fluorIndex] == "HEX")
                                        well.hex = 0;
                                }
                            }

                        }
                    }
                }
            }
            else if (Path.GetExtension(filePath) == ".xml")
            {
                //То: xml
                Console.WriteLine("Файл в формате xml");
                Well new_well;
                // These are the row letters and zero-padded column numbers of an 8 by 12, 96-well
                // grid.
                List<string> alf = new List<string>() { "A", "B", "C", "D", "E", "F", "G", "H" };
                List<string> num = new List<string>() { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12" };
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(filePath);
                // Wells are taken from the children of the last child of the root's last child, so
                // the document must place them exactly there.
                XmlNodeList nodes = xmldoc.DocumentElement.LastChild.LastChild.ChildNodes;
                foreach (XmlNode node in nodes)
                {
                    // The y and x attributes are 1-based. For example, y="2" and x="5" give "B"
                    // and "05", so the id is "B05", and values outside 1–8 or 1–12 throw.
                    string the_alf_coordinate = alf[int.Parse(node.Attributes["y"].Value) - 1];
                    string the_num_coordinate = num[int.Parse(node.Attributes["x"].Value) - 1];
                    new_well = new Well(the_alf_coordinate + the_num_coordinate);
                    // Two spellings of each control name are accepted, and both map to the same
                    // short label.
                    if (node.Attributes["name"].Value == "К+" | node.Attributes["name"].Value == "K+") new_well.content = "ПКО";
                    else if (node.Attributes["name"].Value == "К-" | node.Attributes["name"].Value == "K-") new_well.content = "ОКО";
                    else new_well.content = node.Attributes["name"].Value;
                    // Only child elements named "channel" are read, and each value comes from the
                    // "value" attribute of the channel's first child. A dye with no channel keeps
                    // whatever the Well constructor leaves.
                    foreach (XmlNode channel in node.ChildNodes)
                    {
                        if (channel.Name == "channel")
                        {
                            if (channel.Attributes["name"].Value == "Fam")
                                new_well.fam = float.Parse(channel.FirstChild.Attributes["value"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            else if (channel.Attributes["name"].Value == "Hex")
                                new_well.hex = float.Parse(channel.FirstChild.Attributes["value"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

                        }
                    }
                    // Add throws if two nodes map to the same grid position, unlike the CSV
                    // branch, which merges rows for a repeated id.
                    wells.Add(new_well.wellId, new_well);

                }
                foreach (Well well in wells.Values)
                {
                    // Only the XML branch prints the parsed wells.
                    well.printMe();
                }
            }
            return wells;
        }
    }
}
