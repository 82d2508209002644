/*
 * Starts the application by running the main form on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace Prop128ShowBuilder
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
