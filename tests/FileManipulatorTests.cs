/*
 * xUnit tests run FileManipulator against real files in a fresh temporary folder. A small sequence
 * is written as XML with its channel values in a Base64 block, and a sample show of one sequence
 * row and one pause row is saved from a ListView built the way the form builds its rows. The tests
 * check the builder file, the board folder created beside it under the show file's name, reading
 * the rows back, standalone conversion, and size formatting.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Prop128ShowBuilder
{
    public class FileManipulatorTests
    {
        private readonly FileManipulator fileManipulator = new FileManipulator();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random folder and
        /// saved files never collide.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        // Two channels, three periods of 50 ms: channel 1 is FF 80 00, channel 2 is 00 0A FF.
        private string WriteSequence()
        {
            string sequenceFile = Path.Combine(folder, "song.vix");
            File.WriteAllText(sequenceFile, "<?xml version=\"1.0\"?><Program><EventPeriodInMilliseconds>50</EventPeriodInMilliseconds>" +
                "<Channels><Channel>One</Channel><Channel>Two</Channel></Channels><EventValues>" +
                Convert.ToBase64String(new byte[] { 0xFF, 0x80, 0x00, 0x00, 0x0A, 0xFF }) + "</EventValues></Program>");
            return sequenceFile;
        }

        /// <summary>
        /// Expected board lines: the period padded to four digits, the channel count padded to
        /// three, then one line per period with each channel's value in hex, channel 1 first; the
        /// third line, 800A, is channel 1's 80 followed by channel 2's 0A.
        /// </summary>
        private static readonly string[] ConvertedSequence = { "0050", "002", "FF00", "800A", "00FF" };

        private string[][] SaveSampleShow(string showFile)
        {
            string audioFile = Path.Combine(folder, "song.wav");
            File.WriteAllText(audioFile, "audio bytes");
            // Cells follow the form's column order; the size texts are stored as plain text and
            // are not checked against the real file sizes.
            string[][] rows =
            {
                new[] { "song", WriteSequence(), "0.00 MB", audioFile, "", "0.00 MB", "0.00 MB" },
                new[] { "Pause", "", "", "", "25", "", "" },
            };
            ListView list = new ListView();
            foreach (string[] row in rows)
            {
                list.Items.Add(new ListViewItem(row));
            }
            // Only hours and minutes reach the board folder, giving 18, 05, 22 and 30.
            fileManipulator.SaveShow(list.Items, showFile, new DateTime(2026, 12, 1, 18, 5, 0), new DateTime(2026, 12, 1, 22, 30, 0));
            return rows;
        }

        [Fact]
        public void SaveShowWritesBuilderFileAndBoardFolder()
        {
            string showFolder = Path.Combine(folder, "show");
            // a file left from an earlier save is replaced
            Directory.CreateDirectory(showFolder);
            File.WriteAllText(Path.Combine(showFolder, "AudNum01.wav"), "old");

            string[][] rows = SaveSampleShow(Path.Combine(folder, "show.shw"));

            // The builder file is a header line, the row count, then all seven cells of each row,
            // one per line, so empty cells become blank lines.
            Assert.Equal(new[] { "Valid Prop 128 Show Builder File", "2" }.Concat(rows.SelectMany(row => row)),
                File.ReadAllLines(Path.Combine(folder, "show.shw")));
            // ShowData.PRP holds the start and end hour and minute, the row count padded to three
            // digits, then for each row either numbered sequence and audio file names or
            // PauseSec.PRP followed by the seconds padded to four digits.
            Assert.Equal(new[] { "18", "05", "22", "30", "002", "SeqNum01.PRP", "AudNum01.wav", "PauseSec.PRP", "0025" },
                File.ReadAllLines(Path.Combine(showFolder, "ShowData.PRP")));
            Assert.Equal("audio bytes", File.ReadAllText(Path.Combine(showFolder, "AudNum01.wav")));
            Assert.Equal(ConvertedSequence, File.ReadAllLines(Path.Combine(showFolder, "SeqNum01.PRP")));
        }

        [Fact]
        public void OpenShowFileReadsBackTheSavedRows()
        {
            string showFile = Path.Combine(folder, "show.shw");
            string[][] rows = SaveSampleShow(showFile);

            ListView.ListViewItemCollection items = fileManipulator.OpenShowFile(showFile);

            Assert.Equal(rows.Length, items.Count);
            for (int i = 0; i < rows.Length; i++)
            {
                // Seven is the number of cells in every row.
                for (int j = 0; j < 7; j++)
                {
                    Assert.Equal(rows[i][j], items[i].SubItems[j].Text);
                }
            }
        }

        [Fact]
        public void SaveVixenFileWritesBoardFormat()
        {
            string boardFile = Path.Combine(folder, "song.PRP");

            fileManipulator.SaveVixenFile(WriteSequence(), boardFile);

            Assert.Equal(ConvertedSequence, File.ReadAllLines(boardFile));
        }

        /// <summary>
        /// Results are truncated, not rounded: 10000 bytes is about 0.0095 MB yet gives 0.00, and
        /// 1058962 bytes is about 1.0099 MB and gives 1.00.
        /// </summary>
        [Theory]
        [InlineData(10000, "0.00 MB")]
        [InlineData(104858, "0.10 MB")]
        [InlineData(1058962, "1.00 MB")]
        [InlineData(1572864, "1.50 MB")]
        public void Bytes2MegaBytesTruncatesToHundredths(long length, string expected)
        {
            Assert.Equal(expected, fileManipulator.Bytes2MegaBytes(length));
        }
    }
}
