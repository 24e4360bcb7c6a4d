/*
 * Entry point that runs FormMain on a single-threaded apartment thread, as Windows Forms requires.
 */
using System;
using System.Windows.Forms;

namespace CpkTest
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FormMain());
        }
    }
}
