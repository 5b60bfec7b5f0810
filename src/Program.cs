/*
 * Runs the Wizard form as the application's main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace DataBaseExtractWizard
{
    static class Program
    {
        /// <summary> 
        /// メイン エントリ ポイント。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must be called before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Wizard());
        }
    }
}
