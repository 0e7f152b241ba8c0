/*
 * Starts the settings window on a single-threaded apartment thread, with visual styles turned on.
 */
using System;
using System.Windows.Forms;

namespace Office12LegacyUISwitch
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new SwitchForm());
        }
    }
}
