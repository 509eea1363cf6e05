/*
 * Starts the updater: sets up visual styles, prepares the temp folder through ParProg.OdczytStart,
 * then runs dlgUpdate with the command-line arguments.
 */
using System;
using System.Windows.Forms;


namespace W10
{
    static class Program
    {
        /// <summary>
        /// Punkt wejścia głównego dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ParProg.OdczytStart();
            Application.Run(new dlgUpdate(args));

        }
    }
}
