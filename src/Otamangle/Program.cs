/*
 * Shows the main form and runs its message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace Otamangle
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded COM apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
