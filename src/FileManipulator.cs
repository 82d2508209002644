/*
 * Saves and reloads a show list held as ListView items, and exports it as a folder of files for a
 * prop board. SaveShow first writes a builder file of seven subitem texts per row. It then
 * recreates a folder named after that file, copies each audio file under a numbered name, and
 * converts each sequence through the shared VixenXMLParser. Last, it writes ShowData.PRP with the
 * start and end times, the row count and one entry per row. OpenShowFile reads the builder file
 * back, expecting the same header and seven lines per row. Bytes2MegaBytes formats a byte count as
 * megabytes with two truncated decimals.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Prop128ShowBuilder
{
    class FileManipulator
    {
        #region Vixen File Parser
        /// <summary>
        /// One parser instance serves both SaveShow and SaveVixenFile.
        /// </summary>
        private VixenXMLParser vixenParser = new VixenXMLParser();
        #endregion

        #region Save Show
        public void SaveShow(ListView.ListViewItemCollection lvicToBeSaved, string destinationFile, DateTime showStartTime, DateTime showEndTime)
        {
            // Pause rows are counted too, so this number covers every row, including rows that
            // produce no audio or sequence file.
            int audioOrSequenceFiles = lvicToBeSaved.Count;

            // save the show builder file
            // Create the file. 
            using (StreamWriter sw = File.CreateText(destinationFile))
            {
                sw.WriteLine("Valid Prop 128 Show Builder File");
                // The header and this count are what OpenShowFile checks and reads back before it
                // reads the rows.
                sw.WriteLine(audioOrSequenceFiles.ToString());
                
                ListViewItem.ListViewSubItemCollection ls;
                foreach(ListViewItem lvi in lvicToBeSaved)
                {
                    ls = lvi.SubItems;
                    // Each row is stored as exactly seven lines, matching the seven lines per row
                    // that OpenShowFile reads.
                    for (int i = 0; i < 7; i++)
                    {
                        sw.WriteLine(ls[i].Text);
                    }
                }

                sw.Close();
            }



            // save the Prop 128 Show file
            ListViewItem.ListViewSubItemCollection lsc;
            string directoryForShowFiles = Path.GetDirectoryName(destinationFile);
            string showFilesFolder = Path.GetFileNameWithoutExtension(destinationFile);
            // The export folder sits beside the builder file and takes its name, e.g.
            // C:\Shows\Xmas.txt gives C:\Shows\Xmas.
            directoryForShowFiles = directoryForShowFiles + "\\" + showFilesFolder;
            if (Directory.Exists(directoryForShowFiles))
            {
                // Removing any earlier export keeps File.Copy from failing on names that already
                // exist, since it does not overwrite by default.
                Directory.Delete(directoryForShowFiles, true);
            }
            Directory.CreateDirectory(directoryForShowFiles);


            int counter = 1;
            string audioFileName;
            string sequenceFileName;
            string destAudioFile;
            string destSeqFile;
            using (StreamWriter sw = File.CreateText(directoryForShowFiles + "\\ShowData.PRP"))
            {
                // write the show start time
                if (showStartTime.Hour < 10)
                {
                    // Hours and minutes are padded to two digits by writing "0" first on the same
                    // line, e.g. 9 becomes "09".
                    sw.Write("0");
                }
                sw.WriteLine(showStartTime.Hour.ToString());

                if (showStartTime.Minute < 10)
                {
                    sw.Write("0");
                }
                sw.WriteLine(showStartTime.Minute.ToString());

                // write the show stop time
                if (showEndTime.Hour < 10)
                {
                    sw.Write("0");
                }
                sw.WriteLine(showEndTime.Hour.ToString());

                if (showEndTime.Minute < 10)
                {
                    sw.Write("0");
                }
                sw.WriteLine(showEndTime.Minute.ToString());

                // write how many audio files to play
                if (audioOrSequenceFiles < 10)
                {
                    // The row count is padded to three digits: 7 passes both checks and becomes
                    // "007", 42 becomes "042", and 100 or more is written as is.
                    sw.Write("0");
                }
                if (audioOrSequenceFiles < 100)
                {
                    sw.Write("0");
                }
                sw.WriteLine(audioOrSequenceFiles.ToString());


                foreach (ListViewItem lvi in lvicToBeSaved)
                {
                    lsc = lvi.SubItems;

                    // Rows whose first subitem reads "Pause" produce no files; other rows take the
                    // audio path from subitem 3 and the sequence path from subitem 1.
                    if (lsc[0].Text != "Pause")
                    {
                        audioFileName = "AudNum";
                        sequenceFileName = "SeqNum";

                        // Only non-pause rows advance the counter, so the third song becomes
                        // AudNum03 plus the source audio extension, and SeqNum03.PRP.
                        if (counter < 10)
                        {
                            audioFileName = audioFileName + "0";
                            sequenceFileName = sequenceFileName + "0";
                        }
                        audioFileName = audioFileName + counter.ToString() + Path.GetExtension(lsc[3].Text);
                        sequenceFileName = sequenceFileName + counter.ToString() + ".PRP";

                        destAudioFile = directoryForShowFiles + "\\" + audioFileName;
                        destSeqFile = directoryForShowFiles + "\\" + sequenceFileName;

                        // copy the audio file to the dest folder with the new name
       
                        File.Copy(lsc[3].Text, destAudioFile);

                        // Parse the vixen xml into the ASCII format for the prop board


                        vixenParser.ReformatAndSaveVixenFile(lsc[1].Text, destSeqFile);


                        // Write the names to the show data file
                        sw.WriteLine(sequenceFileName);
                        sw.WriteLine(audioFileName);

                        counter++;
                    }
                    else
                    {
                        // A pause entry is a fixed name line followed by the seconds padded to
                        // four digits, e.g. "45" becomes "0045".
                        sw.WriteLine("PauseSec.PRP");

                        // Subitem 4 must parse as an integer, or int.Parse throws partway through
                        // the export.
                        int pauseSeconds = int.Parse(lsc[4].Text);
                        if (pauseSeconds < 1000)
                        {
                            sw.Write("0");
                        }
                        if (pauseSeconds < 100)
                        {
                            sw.Write("0");
                        }
                        if (pauseSeconds < 10)
                        {
                            sw.Write("0");
                        }
                        sw.WriteLine(lsc[4].Text);
                    }

                }

                sw.Close();
            }
        }
        #endregion

        #region Open Show File
        /// <summary>
        /// Returns the Items of a new ListView; if the header does not match, it shows a message
        /// and returns an empty collection.
        /// </summary>
        public ListView.ListViewItemCollection OpenShowFile(string fileName)
        {
            ListView showList = new ListView();
            string[] rowTexts = new string[7];
            // Open the file to read from. 
            using (StreamReader sr = File.OpenText(fileName))
            {
                string firstLine = sr.ReadLine();
                if (firstLine != "Valid Prop 128 Show Builder File")
                {
                    MessageBox.Show("Unable to open " + fileName + "\r" +
                        "\rThis is not a valid Prop 128 Show File", "Prop 128 Show Builder Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    return showList.Items;
                }

                // This count line must parse as an integer; it sets how many seven-line rows are
                // read.
                int loopCount = int.Parse(sr.ReadLine());

                for (int i = 0; i < loopCount; i++)
                {
                    for (int j = 0; j < 7; j++)
                    {
                        rowTexts[j] = sr.ReadLine();
                    }

                    ListViewItem lvi = new ListViewItem(rowTexts);
                    showList.Items.Add(lvi);
                }

                sr.Close();
            }

            return showList.Items;
        }
        #endregion

        /// <summary>
        /// Converts a single sequence file with the same parser that the export uses.
        /// </summary>
        public void SaveVixenFile(string sourceFile, string destinationFile)
        {
            vixenParser.ReformatAndSaveVixenFile(sourceFile, destinationFile);
        }

        public string Bytes2MegaBytes(long length)
        {
            string strFinalSize = "";

            // if less than a megabyte, calculate size out to the hundreds
            if (length < 1048576)
            {
                length = length * 100;
                long mbFile = length / (1024 * 1024);
                strFinalSize = "0.";

                // A single-digit result gets a leading zero, e.g. 5 becomes "0.05 MB", and 10000
                // bytes gives 0, written as "0.00 MB".
                if (mbFile < 10)
                {
                    strFinalSize = strFinalSize + "0" + mbFile.ToString() + " MB";
                }
                else
                {
                    strFinalSize = strFinalSize + mbFile.ToString() + " MB";
                }
            }
            else
            {
                // Whole megabytes come first, then the remainder times 100 gives the decimals:
                // 1572864 bytes gives 1 and a remainder of 524288, written as "1.50 MB".
                long mbFile = length / (1024 * 1024);
                length = length - (mbFile * (1024 * 1024));
                strFinalSize = mbFile.ToString() + ".";
                length = length * 100;
                mbFile = length / (1024 * 1024);

                if (mbFile < 10)
                {
                    strFinalSize = strFinalSize + "0" + mbFile.ToString() + " MB";
                }
                else
                {
                    strFinalSize = strFinalSize + mbFile.ToString() + " MB";
                }
            }

            return strFinalSize;
        }
    }
}
