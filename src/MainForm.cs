/*
 * Lets the user build a show as an ordered list of rows, each either a sequence with its audio
 * file or a pause, together with a start and end time. Menu handlers collect paths through file
 * dialogs, fill the list's seven columns, and hand the rows and times to the shared
 * FileManipulator to save, or replace the rows with those read from a saved file. A separate
 * command converts one sequence file to board format without touching the list. The row order in
 * the list is the show order that gets saved.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Prop128ShowBuilder
{
    class MainForm : Form
    {
        /// <summary>
        /// A single instance serves every handler: it formats sizes and does all file reading and
        /// writing.
        /// </summary>
        private FileManipulator fileManipulator = new FileManipulator();
        private ListView showList = new ListView();
        private DateTimePicker showStart = new DateTimePicker();
        private DateTimePicker showEnd = new DateTimePicker();
        private NumericUpDown pauseSeconds = new NumericUpDown();

        public MainForm()
        {
            Text = "Prop 128 Show Builder";
            Width = 760;

            showList.View = View.Details;
            showList.FullRowSelect = true;
            showList.Dock = DockStyle.Fill;
            // These seven titles fix the cell order every row must follow; AddSequence, AddPause
            // and the saved file all depend on cells sitting at these positions.
            foreach (string column in new string[] { "Name", "Sequence File", "Sequence Size", "Audio File", "Pause (sec)", "Audio Size", "Total Size" })
            {
                showList.Columns.Add(column, 100);
            }

            // Only the time of day is shown and edited; the date part of each Value stays whatever
            // the picker started with.
            showStart.Format = showEnd.Format = DateTimePickerFormat.Time;
            showStart.ShowUpDown = showEnd.ShowUpDown = true;
            // Keeps a pause to at most four digits, the width the board folder uses for it (25
            // seconds is written as 0025).
            pauseSeconds.Maximum = 9999;

            FlowLayoutPanel settings = new FlowLayoutPanel();
            settings.Dock = DockStyle.Top;
            settings.AutoSize = true;
            settings.Controls.AddRange(new Control[] { new Label { Text = "Show start", AutoSize = true }, showStart,
                new Label { Text = "Show end", AutoSize = true }, showEnd, new Label { Text = "Pause (sec)", AutoSize = true }, pauseSeconds });

            MenuStrip menu = new MenuStrip();
            menu.Items.Add(new ToolStripMenuItem("File", null,
                new ToolStripMenuItem("Open Show...", null, OpenShow),
                new ToolStripMenuItem("Save Show...", null, SaveShow),
                new ToolStripMenuItem("Convert Vixen File...", null, ConvertVixenFile)));
            menu.Items.Add(new ToolStripMenuItem("Show", null,
                new ToolStripMenuItem("Add Sequence...", null, AddSequence),
                new ToolStripMenuItem("Add Pause", null, AddPause)));

            // docked in reverse order: the list fills what the menu and settings leave
            Controls.AddRange(new Control[] { showList, settings, menu });
            MainMenuStrip = menu;
        }

        #region Menu Handlers
        private void AddSequence(object sender, EventArgs e)
        {
            string sequenceFile = AskForFile(new OpenFileDialog(), "Vixen sequence (*.vix)|*.vix");
            // The audio dialog opens only after a sequence was chosen, so a null audioFile covers
            // cancelling either dialog.
            string audioFile = sequenceFile == null ? null : AskForFile(new OpenFileDialog(), "Audio (*.wav;*.mp3)|*.wav;*.mp3");
            if (audioFile == null)
            {
                return;
            }

            long sequenceSize = new FileInfo(sequenceFile).Length;
            long audioSize = new FileInfo(audioFile).Length;
            // The total is formatted from the summed byte counts instead of by adding two
            // formatted strings, so truncation happens once; sequence rows leave the pause cell
            // empty.
            showList.Items.Add(new ListViewItem(new string[] { Path.GetFileNameWithoutExtension(sequenceFile), sequenceFile,
                fileManipulator.Bytes2MegaBytes(sequenceSize), audioFile, "", fileManipulator.Bytes2MegaBytes(audioSize),
                fileManipulator.Bytes2MegaBytes(sequenceSize + audioSize) }));
        }

        private void AddPause(object sender, EventArgs e)
        {
            // The seconds are read when the row is added, so later edits to the box don't change
            // existing rows; every other cell is empty so the row still has seven cells.
            showList.Items.Add(new ListViewItem(new string[] { "Pause", "", "", "", pauseSeconds.Value.ToString(), "", "" }));
        }

        private void SaveShow(object sender, EventArgs e)
        {
            string showFile = AskForFile(new SaveFileDialog(), "Show builder file (*.shw)|*.shw");
            if (showFile != null)
            {
                fileManipulator.SaveShow(showList.Items, showFile, showStart.Value, showEnd.Value);
            }
        }

        private void OpenShow(object sender, EventArgs e)
        {
            string showFile = AskForFile(new OpenFileDialog(), "Show builder file (*.shw)|*.shw");
            if (showFile == null)
            {
                return;
            }

            // The current rows are cleared only after the file has been read, so a read that
            // throws leaves the list as it was.
            ListView.ListViewItemCollection rows = fileManipulator.OpenShowFile(showFile);
            showList.Items.Clear();
            // the returned items belong to another ListView; under Mono a clone draws its
            // subitems in the wrong place, so each item is moved instead
            while (rows.Count > 0)
            {
                ListViewItem lvi = rows[0];
                // An item can't belong to two ListViews at once, so it is detached from the
                // returned collection before it is added here.
                rows.RemoveAt(0);
                showList.Items.Add(lvi);
            }
        }

        private void ConvertVixenFile(object sender, EventArgs e)
        {
            string sequenceFile = AskForFile(new OpenFileDialog(), "Vixen sequence (*.vix)|*.vix");
            // The board file is asked for only once a sequence was picked; cancelling either
            // dialog skips the conversion.
            string boardFile = sequenceFile == null ? null : AskForFile(new SaveFileDialog(), "Prop 128 sequence (*.PRP)|*.PRP");
            if (boardFile != null)
            {
                fileManipulator.SaveVixenFile(sequenceFile, boardFile);
            }
        }
        #endregion

        /// <summary>
        /// Returns the chosen path, or null when the dialog is cancelled, which every caller treats
        /// as a signal to stop.
        /// </summary>
        private static string AskForFile(FileDialog dialog, string filter)
        {
            dialog.Filter = filter;
            return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
        }
    }
}
