/*
 * Drives the renaming flow from the main window. On load it asks for a folder and passes it, the
 * log TextBox and a ready callback to FileNameDiacriticRemover, which starts scanning on a
 * background thread. When the scan allows renaming, the callback enables the rename button;
 * clicking it hides both buttons and starts the rename pass. Closing raises the shared closing
 * flag and pumps messages until the worker threads stop or report that closing may proceed.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Logic;
using RsrLib.Threading;

namespace DiacriticsRemoverApplication
{
    public partial class Form1 : Form
    {

        public FileNameDiacriticRemover _fileNameDiacriticRemover;

        public Form1()
        {
            InitializeComponent();

            this.Text = ApplicationLifetime.Status.GetApplicationNameAndVersion();
        }


        public void UnhandledThreadExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            HandleUnhandledException(e.Exception);
        }

        public void HandleUnhandledException(Exception e)
        {
            // No is the default button, so pressing Enter ends the application; Application.Exit
            // still runs Form1_FormClosing.
            if (MessageBox.Show("An unexpected error has occurred. Continue?", "Error", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                Application.Exit();
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            PrepareForRemoveDiacritics();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            ApplicationLifetime.Status.AppIsClosing = true;

            // Waits while a worker is counted and none has set AppCanBeClosed; with no worker
            // running the wait is skipped.
            while (!ApplicationLifetime.Status.AppCanBeClosed & FileNameDiacriticRemover.ThreadRunningCount > 0)
            {
                Thread.Sleep(1);
                // DoEvents keeps the message loop turning, so UI work that the workers pass to
                // this thread can still run.
                Application.DoEvents();
            }
        }
        private void ExitWithoutChangesButton_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        private void ExitButton_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        private void RenameFilesButton_Click(object sender, EventArgs e)
        {
            RenameFilesInList();
        }

        public void PrepareForRemoveDiacritics()
        {

            // Any result other than OK ends the application, since the form has no folder to work
            // on.
            DialogResult dialogResult = WorkingFolderBrowserDialog.ShowDialog();

            string directoryToRdString = "";

            if (dialogResult == DialogResult.OK)
            {
                directoryToRdString = WorkingFolderBrowserDialog.SelectedPath;
            }
            else
            {
                MessageBox.Show("Selected directory doesn`t exists.");
                Environment.Exit(0);
                return;
            }

            _fileNameDiacriticRemover =
                new FileNameDiacriticRemover(directoryToRdString, MainTextBox,
                    GettingOfFilesReadyEvent);
        }

        private void GettingOfFilesReadyEvent(FileNameDiacriticRemover sender)
        {
            // This is called on the scan thread, so the UI update goes through SyncInvoke. The
            // button stays disabled when the scan found nothing or had errors.
            MethodInvoker inv = delegate
                {
                    if (sender.CanStartRenaming == true)
                    {
                        MainTextBox.AppendText(Environment.NewLine +
                                              "Getting of files and directories is finished. " +
                                              "Now choose if rename or not.");
                        RenameFilesButton.Enabled = true;
                    }
                };
            this.SyncInvoke(inv);
        }



        private void RenameFilesInList()
        {
            if (_fileNameDiacriticRemover.CanStartRenaming == true)
            {
                // Both buttons are hidden so renaming cannot start twice, and the exit button,
                // which calls Environment.Exit, cannot end the process mid-rename.
                RenameFilesButton.Enabled = false;
                RenameFilesButton.Visible = false;
                ExitWithoutChangesButton.Enabled = false;
                ExitWithoutChangesButton.Visible = false;
                MainTextBox.AppendText(Environment.NewLine);
                MainTextBox.AppendText(Environment.NewLine +
                                      "----------------------------------------------");
                MainTextBox.AppendText(Environment.NewLine);
                MainTextBox.AppendText(Environment.NewLine + "Removing diacritics ...");
                MainTextBox.AppendText(Environment.NewLine);
                _fileNameDiacriticRemover.RenameFiles();
            }
        }
    }
}
