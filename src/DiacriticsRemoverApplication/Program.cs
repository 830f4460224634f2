using System;
using System.Windows.Forms;

namespace DiacriticsRemoverApplication
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // These two calls must come before the first form is created, which is why they
            // precede new Form1().
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var mainForm = new Form1();

            // Add event handlers to handle the exceptions thrown by the thread.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(mainForm.UnhandledThreadExceptionHandler);
            // Form1_Load opens the folder dialog and starts the scan, so the background scan
            // begins as soon as Run shows the form.
            Application.Run(mainForm);
        }
    }
}
