/*
 * Lets the user pick a folder, scans it recursively, works out for each file and directory a name
 * with its combining accent marks removed, lists the planned renames, and on request performs
 * them. Form1_Load starts a worker thread that fills _listOfFilesAndDirectories and then builds
 * the parallel _listOfOldPaths/_listOfNewPaths pair. A second worker, started by the rename
 * button, walks that pair backwards and renames each entry. Both workers send text to the UI only
 * through Invoke, and they share a running-thread counter and two closing flags with
 * Form1_FormClosing so the form waits for them before it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using Microsoft.Win32;
using System.Runtime.InteropServices;   // for scrollbar - p/invoke - Win32 API
using System.Threading;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Set by Form1_FormClosing; both worker loops check it at the top of each iteration and
        /// stop early once it is true.
        /// </summary>
        static bool appisclosing = false;

        // http://msdn.microsoft.com/en-us/library/1c9txz50.aspx
        // http://msdn.microsoft.com/en-us/library/system.threading.volatile.unsafe.aspx
        // http://msdn2.microsoft.com/en-us/library/system.threading.volatile.aspx
        static volatile int threadrunning = 0;
        /// <summary>
        /// Guards increments and decrements of threadrunning, which counts live worker threads so
        /// that Form1_FormClosing knows whether it must wait.
        /// </summary>
        static object threadrunninglock = new object();
        /// <summary>
        /// Set by a worker that has seen appisclosing and returned, so the closing wait can end
        /// before threadrunning has dropped back to zero.
        /// </summary>
        static volatile bool appcanbeclosed = false;

        #region // for scrollbar - p/invoke - Win32 API

        /// <summary>
        /// Used here only to send a scroll message to the output text box.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// WM_VSCROLL sent with SB_BOTTOM as wParam asks the control to scroll to its last line.
        /// </summary>
        const int WM_VSCROLL = 0x115;
        const int SB_BOTTOM = 7;

        /// <summary>
        /// Reads tb.Handle, so it must run on the UI thread; every call here is made inside an
        /// Invoke delegate.
        /// </summary>
        public static void ScrollToBottom(TextBox tb)
        {
            SendMessage(tb.Handle, WM_VSCROLL, (IntPtr)SB_BOTTOM, IntPtr.Zero);
        }

        #endregion // for scrollbar - p/invoke - Win32 API

        /// <summary>
        /// Full paths from the scan, with the chosen root inserted at index 0; cleared once the
        /// rename plan has been built.
        /// </summary>
        private List<string> _listOfFilesAndDirectories = new List<string>();
        /// <summary>
        /// Paired by index with _listOfNewPaths: entry i here is renamed to entry i there. Only
        /// paths whose name actually changes are stored.
        /// </summary>
        private List<string> _listOfOldPaths = new List<string>();
        private List<string> _listOfNewPaths = new List<string>();

        #region CUSTOM FUNCTIONS:

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs before the form is first shown: it asks for a folder, ends the process if none is
        /// chosen or it does not exist, and otherwise starts the scan worker.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            textBox1.Text = "Getting files and directories ...";
            buttonRenameFiles.Text = "Getting files and directories ...";
            buttonRenameFiles.Enabled = false;
            ExitWithoutChangesButton.Enabled = true;

            DialogResult result = folderBrowserDialog1.ShowDialog();
            string directoryToRd = String.Empty;
            if (result == DialogResult.OK)
            {
                directoryToRd = folderBrowserDialog1.SelectedPath;
            }
            else
            {
                MessageBox.Show("Selected directory not exists.");
                Environment.Exit(0);
                return;
            }
            if (!Directory.Exists(directoryToRd))
            {
                MessageBox.Show("Selected directory not exists: " + Environment.NewLine + directoryToRd);
                Environment.Exit(0);
                return;
            }

            // A plain Thread is a foreground thread, so closing is coordinated through the flags
            // and counter rather than by the runtime stopping it.
            Thread t = new Thread(
                delegate()
                {
                    try
                    {
                        Thread.CurrentThread.Name = "Thread getting files";

                        //////////////////////////////// THREAD INCREMENT ///////////////////////////////
                        lock (threadrunninglock)
                        {
                            // Counted before any work starts, so a close requested during the scan
                            // waits for it.
                            threadrunning++;
                        }
                        //////////////////////////////// THREAD INCREMENT ///////////////////////////////

                        try
                        {
                            _listOfFilesAndDirectories.AddRange(GetListOfFilesInDir(directoryToRd));
                            // Inserted after the recursive scan, so the root is the first entry
                            // checked. A drive root has no Parent and is skipped later.
                            _listOfFilesAndDirectories.Insert(0, directoryToRd); // root must be added like the first
                            // Still on the worker thread; that method marshals its text box and
                            // button updates through Invoke.
                            AddFilesToFileToRemoveDiacriticsListBox();
                        }
                        finally
                        {
                            //////////////////////////////// THREAD DECREMENT ///////////////////////////////
                            lock (threadrunninglock)
                            {
                                // In finally, so the counter drops even when the scan throws; the
                                // outer catch then reports the error.
                                threadrunning--;
                            }
                            //////////////////////////////// THREAD DECREMENT ///////////////////////////////
                        }
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show("Catched exception in thread: '" + System.Threading.Thread.CurrentThread.Name + "' , exception: '" + exc.Message + "', in: '" + this.Name + "'");
                    }
                }
                );
            t.Start();
        }

        /// <summary>
        /// For each path only the last segment is cleaned and joined to the unchanged parent, so
        /// new paths still contain the old parent names. Example: C:\Čaj\Šum.txt becomes
        /// C:\Čaj\Sum.txt, and C:\Čaj becomes C:\Caj. This only works because RenameFilesInList
        /// renames the deepest entries first.
        /// </summary>
        private void AddFilesToFileToRemoveDiacriticsListBox()
        {
            // Let's add the files to listbox:
            {
                StringBuilder stringbuilder = new StringBuilder();
                string tmptext = ""; // variable to only update text box sometimes
                for (int index = 0; index < _listOfFilesAndDirectories.Count; index++)
                {
                    // Returns without any UI update, since the form is waiting in FormClosing.
                    if (appisclosing)
                    {
                        appcanbeclosed = true;
                        return;
                    }

                    DirectoryInfo dirinfo = new DirectoryInfo(_listOfFilesAndDirectories[index]);
                    // Parent is null for a volume root such as C:\, which cannot be renamed.
                    if (dirinfo.Parent == null)
                    {
                        continue;
                    }
                    string diacriticsFreeName = System.IO.Path.Combine(dirinfo.Parent.FullName, RemoveDiacritics(dirinfo.Name));
                    // Names that are already free of marks come out identical and are skipped. The
                    // comparison ignores case.
                    if (String.Compare(_listOfFilesAndDirectories[index], diacriticsFreeName, true) != 0)
                    {
                        _listOfOldPaths.Add(_listOfFilesAndDirectories[index]);
                        _listOfNewPaths.Add(diacriticsFreeName);

                        stringbuilder.AppendLine("Original path:");
                        stringbuilder.AppendLine(_listOfFilesAndDirectories[index]);
                        stringbuilder.AppendLine("Will be changed to:");
                        stringbuilder.AppendLine(diacriticsFreeName);
                        stringbuilder.AppendLine("------------------------------------");

                        // Output is flushed only when a changed entry falls on an index that is a
                        // multiple of 5000 (for example index 10000); everything else builds up
                        // until the final flush below.
                        if (index % 5000 == 0)
                        {
                            // update the listbox only sometimes (not so often, because it would be slow):
                            tmptext = stringbuilder.ToString();
                            stringbuilder.Length = 0; // clear content
                            // Invoke blocks the worker until the UI thread has run the delegate,
                            // so tmptext cannot be overwritten before it is appended.
                            this.Invoke((MethodInvoker)delegate()          //http://stackoverflow.com/questions/457182/adding-items-to-the-listbox-in-c-sharp-through-threads
                            {
                                textBox1.AppendText(tmptext);
                                ScrollToBottom(textBox1);
                            });

                        }
                    }
                }
                _listOfFilesAndDirectories.Clear(); // no more needed
                tmptext = stringbuilder.ToString();
                stringbuilder.Length = 0; // clear content
                // Final flush. It also decides the button state on the UI thread, after the whole
                // plan has been built.
                this.Invoke((MethodInvoker)delegate()        //http://stackoverflow.com/questions/457182/adding-items-to-the-listbox-in-c-sharp-through-threads
                {
                    textBox1.AppendText(tmptext);

                    if (_listOfOldPaths.Count == 0)
                    {
                        // Nothing has changed and we already know it! Or okay:
                        textBox1.AppendText("Files or directories names will not be changed, because no files with diacritics were found.");
                        buttonRenameFiles.Text = "Nothing to change";
                        buttonRenameFiles.Enabled = false;
                    }
                    else
                    {
                        textBox1.AppendText("Getting of files and directories is finished. Now choose if rename or not.");
                        buttonRenameFiles.Text = "Rename files and directories";
                        buttonRenameFiles.Enabled = true;
                    }
                    ScrollToBottom(textBox1);
                });
            }
        }

        /// <summary>
        /// Works in reverse over the plan. A failed rename is logged with its exception and the
        /// loop goes on with the next entry.
        /// </summary>
        private void RenameFilesInList()
        {
            // Let's rename files in list:
            {
                if (_listOfOldPaths.Count == 0)
                {
                    // return in list is zero count, no need to do anything
                    return;
                }

                StringBuilder stringbuilder = new StringBuilder();
                string rtmptext = ""; // variable to only update text box sometimes
                bool threwexception = false;
                // Entries are listed parent before child, so walking backwards renames children
                // while their old parent path still exists. In the example, Šum.txt is renamed
                // before C:\Čaj.
                for (int index = _listOfOldPaths.Count - 1; index >= 0; index--)
                {
                    if (appisclosing)
                    {
                        appcanbeclosed = true;
                        return;
                    }

                    DirectoryInfo dirinfo = new DirectoryInfo(_listOfOldPaths[index]);
                    string oldPath  = _listOfOldPaths[index];
                    string newPath = _listOfNewPaths[index];
                    // Per-entry flag choosing which log text to write; threwexception keeps the
                    // overall result.
                    bool exceptionCaughtWhileRenaming = false;
                    try
                    {
                        dirinfo.MoveTo(_listOfNewPaths[index]);
                    }
                    catch (System.Exception exc)
                    {
                        exceptionCaughtWhileRenaming = true;
                        threwexception = true;

                        stringbuilder.AppendLine("Original path:");
                        stringbuilder.AppendLine(oldPath);
                        stringbuilder.AppendLine("Unnable to rename to the new path:");
                        stringbuilder.AppendLine(newPath);
                        stringbuilder.AppendLine("Exception:");
                        stringbuilder.AppendLine(exc.ToString());
                        stringbuilder.AppendLine("------------------------------------");
                    }
                    if (!exceptionCaughtWhileRenaming)
                    {
                        stringbuilder.AppendLine("Original path:");
                        stringbuilder.AppendLine(oldPath);
                        stringbuilder.AppendLine("Was changed to:");
                        stringbuilder.AppendLine(newPath);
                        stringbuilder.AppendLine("------------------------------------");
                    }

                    // The loop ends at index 0, which passes this test, so a run that is not
                    // interrupted flushes the builder on its last pass.
                    if (index % 1000 == 0)
                    {
                        // update the listbox only sometimes (not so often, because it would be slow):
                        rtmptext = stringbuilder.ToString();
                        stringbuilder.Length = 0; // clear content
                        this.Invoke((MethodInvoker)delegate()          //http://stackoverflow.com/questions/457182/adding-items-to-the-listbox-in-c-sharp-through-threads
                        {
                            textBox1.AppendText(rtmptext);
                            ScrollToBottom(textBox1);
                        });
                    }
                }

                rtmptext = stringbuilder.ToString();
                stringbuilder.Length = 0; // clear content
                // A single failed rename is enough to change the final status shown in the box and
                // on the button.
                string renamestatus = "Renaming finished without problems!";
                if (threwexception)
                {
                    renamestatus = "At least one rename error appeared!";
                }
                this.Invoke((MethodInvoker)delegate()        //http://stackoverflow.com/questions/457182/adding-items-to-the-listbox-in-c-sharp-through-threads
                {
                    textBox1.AppendText(rtmptext);
                    textBox1.AppendText(renamestatus);
                    textBox1.AppendText("------------------------------------");

                    buttonRenameFiles.Text = renamestatus;
                    // Only the exit button comes back; the rename button stays disabled from the
                    // click handler and now shows the status.
                    ExitWithoutChangesButton.Enabled = true;

                    ScrollToBottom(textBox1);
                });
                _listOfOldPaths.Clear();
                _listOfNewPaths.Clear();
            }
        }

        /// <summary>
        /// Returns all files and directories in any directory.
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <returns></returns>
        private List<string> GetListOfFilesInDir(string sourceDir)
        {
            // Returns the files of sourceDir first, then each subdirectory followed directly by
            // its own contents, so a directory always comes before anything beneath it. Example:
            // root R with file a and folder D holding b gives R\a, R\D, R\D\b. Any exception on
            // sourceDir itself goes to the caller.
            List<string> listOfFilesAndDirs = new List<string>();
            string[] listoffiles = Directory.GetFiles(sourceDir);
            foreach (string file in listoffiles)
            {
                listOfFilesAndDirs.Add(file);
            }
            string[] listofdirs = Directory.GetDirectories(sourceDir);
            {
                List<string> listofsubdirs = new List<string>();
                foreach (string dir in listofdirs)
                {
                    FileAttributes fileattributes = File.GetAttributes(dir);
                    // Reparse points such as junctions and symbolic links are left out entirely,
                    // so linked trees are not walked or renamed twice and link loops cannot
                    // recurse.
                    if ((fileattributes & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
                    {
                        listofsubdirs.Add(dir);

                        try
                        {
                            listofsubdirs.AddRange(GetListOfFilesInDir(dir));
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // A directory that cannot be read is listed, but its contents are
                            // skipped, so the rest of the tree is still scanned.
                        }
                    }
                }
                if (listofsubdirs.Count > 0)
                {
                    listOfFilesAndDirs.AddRange(listofsubdirs);
                }
                return listOfFilesAndDirs;
            }
        }

        /// <summary>
        /// RemoveDiacritics("tělíčko ÚŘAD") return "telicko URAD"
        /// 
        ///  This function simply uses a method offered in .NET Framework,
        ///  which is locatedin System.Globalization.CharUnicodeInfo class - GetUnicodeCategory()
        /// </summary>
        public string RemoveDiacritics(string stIn)
        {
            // FormD splits precomposed letters into a base letter plus combining marks, for
            // example é into e and an acute mark. The marks are dropped and FormC recombines what
            // remains. Letters without a canonical decomposition, such as ł or ø, pass through
            // unchanged.
            string stFormD = stIn.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int ich = 0; ich < stFormD.Length; ich++)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
                if (uc != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append((stFormD[ich]));

                }
            }

            return (sb.ToString().Normalize(NormalizationForm.FormC));
        }

        #endregion CUSTOM FUNCTIONS:

        #region GUI EVENTS:

        /// <summary>
        /// Exit without making changes
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Rename files and directories
        /// </summary>
        private void buttonRenameFiles_Click(object sender, EventArgs e)
        {
            // Both buttons are disabled while renaming, so the plan cannot be started twice or
            // abandoned halfway by the exit button.
            buttonRenameFiles.Enabled = false;
            ExitWithoutChangesButton.Enabled = false;
            buttonRenameFiles.Text = "Removing diacritics ...";
            ExitWithoutChangesButton.Text = "Exit";
            textBox1.Text = "Removing diacritics ...";

            // Same counter and exception pattern as the scan worker in Form1_Load.
            Thread t = new Thread(
                delegate()
                {
                    try
                    {
                        Thread.CurrentThread.Name = "Thread rename files";

                        //////////////////////////////// THREAD INCREMENT ///////////////////////////////
                        lock (threadrunninglock)
                        {
                            threadrunning++;
                        }
                        //////////////////////////////// THREAD INCREMENT ///////////////////////////////

                        try
                        {
                            RenameFilesInList();
                        }
                        finally
                        {
                            //////////////////////////////// THREAD DECREMENT ///////////////////////////////
                            lock (threadrunninglock)
                            {
                                threadrunning--;
                            }
                            //////////////////////////////// THREAD DECREMENT ///////////////////////////////
                        }
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show("Catched exception in thread: '" + System.Threading.Thread.CurrentThread.Name + "' , exception: '" + exc.Message + "', in: '" + this.Name + "'");
                    }
                }
                );
            t.Start();
        }

        /// <summary>
        /// Blocks the close until a worker has acknowledged appisclosing or none is running.
        /// DoEvents keeps messages flowing so that a worker blocked in Invoke can finish; without
        /// it the UI and the worker would wait on each other.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            appisclosing = true;

            while (!appcanbeclosed && threadrunning > 0)
            {
                Thread.Sleep(1);
                System.Windows.Forms.Application.DoEvents();
            }
        }
        #endregion // GUI EVENTS

        #region CLASS MEMBER DECLARATIONS

        private FolderBrowserDialog folderBrowserDialog1;
        private Button ExitWithoutChangesButton;
        private Button buttonRenameFiles;
        private TextBox textBox1;

        #endregion CLASS MEMBER DECLARATIONS

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.ExitWithoutChangesButton = new System.Windows.Forms.Button();
            this.buttonRenameFiles = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // ExitWithoutChangesButton
            // 
            this.ExitWithoutChangesButton.Enabled = false;
            this.ExitWithoutChangesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.ExitWithoutChangesButton.Location = new System.Drawing.Point(482, 429);
            this.ExitWithoutChangesButton.Name = "ExitWithoutChangesButton";
            this.ExitWithoutChangesButton.Size = new System.Drawing.Size(400, 96);
            this.ExitWithoutChangesButton.TabIndex = 1;
            this.ExitWithoutChangesButton.Text = "Exit without making changes";
            this.ExitWithoutChangesButton.UseVisualStyleBackColor = true;
            this.ExitWithoutChangesButton.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonRenameFiles
            // 
            this.buttonRenameFiles.Enabled = false;
            this.buttonRenameFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonRenameFiles.Location = new System.Drawing.Point(12, 429);
            this.buttonRenameFiles.Name = "buttonRenameFiles";
            this.buttonRenameFiles.Size = new System.Drawing.Size(400, 96);
            this.buttonRenameFiles.TabIndex = 2;
            this.buttonRenameFiles.Text = "Rename files";
            this.buttonRenameFiles.UseVisualStyleBackColor = true;
            this.buttonRenameFiles.Click += new System.EventHandler(this.buttonRenameFiles_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 12);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(870, 399);
            this.textBox1.TabIndex = 3;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(894, 537);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.buttonRenameFiles);
            this.Controls.Add(this.ExitWithoutChangesButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form1";
            this.Text = "Diacritics Remover (will remove diacritics from file/directory names)       Versio" +
                "n 2.1    January 2011    by John Doe    www.author.example";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
