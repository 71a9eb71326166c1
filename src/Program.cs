/*
 * Starts MainForm's message loop on a single-threaded apartment thread, which COM and
 * drag-and-drop need.
 */
using System;
using System.Windows.Forms;

namespace Notices
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
