/*
 * Finds file and directory paths with diacritics in their names under a chosen folder and renames
 * them, using two background threads that log to a TextBox. The constructor stores the folder and
 * log box, subscribes the callback and at once starts the scan. The scan fills ListOfOldPaths,
 * sets the rename flag only when it stored paths and saw no errors, and then raises
 * GettingOfFilesReadyEvent. RenameFiles requires that flag, clears it, renames the stored paths in
 * order and empties the list. Both threads register in a shared static counter and poll
 * ApplicationLifetime.Status.AppIsClosing, so a closing form can wait for them.
 */
using System.Windows.Forms;
using RsrLib.Threading;

namespace Logic
{
    public class FileNameDiacriticRemover
    {
        /// <summary>
        /// Handlers receive the remover itself so they can read CanStartRenaming. The event is
        /// raised on the scan thread, not the UI thread.
        /// </summary>
        public delegate void GettingOfFilesReadyEventHandler(FileNameDiacriticRemover sender);


        /// <summary>
        /// last trhead is waiting for last value, number of running thread
        /// </summary>
        private static object ThreadRunningLock = new object();
        /// <summary>
        /// Counts worker threads of all instances that are between their increment and their
        /// finally-block decrement; Form1's closing loop polls it through ThreadRunningCount. Every
        /// access goes through ThreadRunningLock, so concurrent increments and decrements do not
        /// lose updates.
        /// </summary>
        private static volatile int _threadRunningCount = 0;

        public static int ThreadRunningCount
        {
            get
            {
                lock (ThreadRunningLock)
                {
                    return _threadRunningCount;
                }
            }
        }

        private static void ThreadRunningCountIncreaseByOne()
        {
            lock (ThreadRunningLock)
            {
                _threadRunningCount = _threadRunningCount + 1;
            }
        }

        private static void ThreadRunningCountDecreaseByOne()
        {
            lock (ThreadRunningLock)
            {
                _threadRunningCount = _threadRunningCount - 1;
            }
        }


        public event GettingOfFilesReadyEventHandler GettingOfFilesReadyEvent;

        /// <summary>
        /// True only after a scan stored at least one path with no errors. RenameFiles clears it
        /// before starting its thread, so at most one rename pass runs per instance.
        /// </summary>
        public bool CanStartRenaming
        {
            get { return _canStartRenaming; }
        }

        private void CanStartRenamingEnable()
        {
            _canStartRenaming = true;
        }

        private void CanStartRenamingDisable()
        {
            _canStartRenaming = false;
        }

        /// <summary>
        /// Holds the paths whose names had diacritics, in scan order, which is also the rename
        /// order. The scan thread fills it before setting the flag, and the rename thread clears it
        /// when done.
        /// </summary>
        private System.Collections.Generic.List<string> ListOfOldPaths = new System.Collections.Generic.List<string>();

        // associated with CanStartRenaming
        private volatile bool _canStartRenaming = false;
        private TextBox _logOutputTextBox;
        private string _directoryToRd;


        /// <summary>
        /// The callback is subscribed before the scan thread starts, so it cannot miss the
        /// end-of-scan event.
        /// </summary>
        public FileNameDiacriticRemover(string directoryToRd, TextBox logOutputTextBox, GettingOfFilesReadyEventHandler gettingOfFilesReadyEvent)
        {
            _logOutputTextBox = logOutputTextBox;
            _directoryToRd = directoryToRd;
            this.GettingOfFilesReadyEvent += gettingOfFilesReadyEvent;

            OnlyShowFilesWithoutRenaming();
        }


        private void OnlyShowFilesWithoutRenaming()
        {
            var getFilesThread = new System.Threading.Thread(() =>
            {
                try
                {
                    System.Threading.Thread.CurrentThread.Name = "Thread getting files";
                    // The count goes up on entry; the matching decrement sits in the finally block
                    // below, so early returns and exceptions still release it.
                    ThreadRunningCountIncreaseByOne();


                    try
                    {
                        // Any error, including an empty or diacritic-free folder, changes the
                        // final summary line and keeps renaming disabled.
                        int errorCount = 0;

                        System.Text.StringBuilder logOutput = new System.Text.StringBuilder();

                        try
                        {
                            if (System.IO.Directory.Exists(this._directoryToRd) == false)
                            {
                                errorCount = errorCount + 1;
                                var tmpstr = "Directory doesn`t exists: " + System.Environment.NewLine + this._directoryToRd;
                                logOutput.AppendLine(tmpstr);
                                logOutput.AppendLine("------------------------------------");
                                // MessageBox.Show blocks this worker until it is dismissed. The
                                // return still runs the finally block, which logs the error count
                                // and raises the ready event.
                                MessageBox.Show(tmpstr);
                                return;
                            }

                            System.Collections.Generic.List<string> listOfFilesAndDirInThisDirectory = new System.Collections.Generic.List<string>();
                            RsrLib.IO.Read read = new RsrLib.IO.Read();
                            try
                            {
                                listOfFilesAndDirInThisDirectory.AddRange(read.GetListOfFilesAndDirectoriesInDirectory(this._directoryToRd));
                            }
                            catch (System.Exception e)
                            {
                                errorCount = errorCount + 1;
                                var tmpstr = "Error: unnable to get list of files from folder: " +
                                             System.Environment.NewLine + this._directoryToRd +
                                             System.Environment.NewLine + "Exception:" + e.ToString();
                                logOutput.AppendLine(tmpstr);
                                logOutput.AppendLine("------------------------------------");
                                MessageBox.Show(tmpstr);
                                return;
                            }


                            if (listOfFilesAndDirInThisDirectory.Count == 0)
                            {
                                errorCount = errorCount + 1;
                                var tmpstr = "Directory appears to be empty: " + System.Environment.NewLine +
                                             this._directoryToRd;
                                logOutput.AppendLine(tmpstr);
                                logOutput.AppendLine("------------------------------------");
                                MessageBox.Show(tmpstr);
                                return;
                            }
                            // The root is placed at index 0 and the loop walks down from the last
                            // index, so the root is checked last, stored last and renamed after
                            // every entry below it. Renaming it first would change the prefix of
                            // every stored child path. For 3 listed entries plus the root, i runs
                            // 3, 2, 1, 0.
                            listOfFilesAndDirInThisDirectory.Insert(0, this._directoryToRd);

                            for (int i = listOfFilesAndDirInThisDirectory.Count - 1; i >= 0; i--)
                            {
                                // Checked before each entry. Setting AppCanBeClosed lets Form1's
                                // closing loop end; the finally block still logs, may enable
                                // renaming and raises the event.
                                if (ApplicationLifetime.Status.AppIsClosing == true)
                                {
                                    ApplicationLifetime.Status.AppCanBeClosed = true;
                                    return;
                                }

                                try
                                {
                                    // Creates a new info object for each path and reads its
                                    // FileNameStringOriginalyHadDiacritics for that path only.
                                    // Paths without diacritics are neither stored nor logged.
                                    RsrLib.IO.FileNameDiacriticsInfo fDi = new RsrLib.IO.FileNameDiacriticsInfo();
                                    string newPath = fDi.GetFileOrDirectoryPathStringWithoutDiacritics(listOfFilesAndDirInThisDirectory[i]);

                                    if (fDi.FileNameStringOriginalyHadDiacritics == true)
                                    {
                                        this.ListOfOldPaths.Add(listOfFilesAndDirInThisDirectory[i]);

                                        logOutput.AppendLine("Original path:");
                                        logOutput.AppendLine(listOfFilesAndDirInThisDirectory[i]);
                                        logOutput.AppendLine("Will be changed to:");
                                        logOutput.AppendLine(newPath);
                                        logOutput.AppendLine("------------------------------------");

                                        // Flushes only when an entry with diacritics sits at an
                                        // index divisible by 10. For example, with i running from
                                        // 24 down to 0, flushes can happen at 20, 10 and 0; any
                                        // text not flushed goes out in the finally block.
                                        if (i % 10 == 0)
                                        {
                                            // The text is copied to a local before the builder is
                                            // cleared, so the delegate appends only this batch.
                                            string tmptext1 = logOutput.ToString();
                                            logOutput.Clear();
                                            MethodInvoker inv = delegate
                                            {
                                                _logOutputTextBox.AppendText(tmptext1);
                                            };
                                            _logOutputTextBox.SyncInvoke(inv);
                                        }
                                    }

                                }
                                catch (System.Exception e)
                                {
                                    // A failure on one path is logged and the loop continues, but
                                    // that single error still blocks renaming of every found path.
                                    errorCount = errorCount + 1;
                                    logOutput.AppendLine("Error: unnable to process path:");
                                    logOutput.AppendLine(listOfFilesAndDirInThisDirectory[i]);
                                    logOutput.AppendLine("Exception:");
                                    logOutput.AppendLine(e.ToString());
                                    logOutput.AppendLine("------------------------------------");
                                }

                            }

                            // Reaching this point with nothing stored counts as an error. For
                            // example, a folder of 5 plain-named entries ends with "Count of
                            // errors: 1", and the rename button stays disabled.
                            if (ListOfOldPaths.Count == 0)
                            {
                                errorCount = errorCount + 1;
                                var tmpstr = "In directory seems to be no files with diacritics: " + System.Environment.NewLine +
                                             this._directoryToRd;
                                logOutput.AppendLine(tmpstr);
                                logOutput.AppendLine("------------------------------------");
                                MessageBox.Show(tmpstr);
                                return;
                            }
                        }
                        finally
                        {
                            // Runs after every early return too. Exactly one of the two summary
                            // lines is added, because errorCount is either zero or positive.
                            if (errorCount == 0)
                            {
                                logOutput.AppendLine("");
                                logOutput.AppendLine("Count of found files with diacritics: " + ListOfOldPaths.Count);
                            }
                            if (errorCount > 0)
                            {
                                logOutput.AppendLine("");
                                logOutput.AppendLine("Errors(s) appeared! Count of errors: " + errorCount);
                            }

                            string tmptext2 = logOutput.ToString();
                            MethodInvoker inv = delegate
                            {
                                _logOutputTextBox.AppendText(tmptext2);
                            };
                            _logOutputTextBox.SyncInvoke(inv);


                            // Renaming is allowed only with found paths and no errors. For
                            // example, 40 found paths plus one failed path leave it disabled.
                            if (ListOfOldPaths.Count > 0 & errorCount == 0)
                            {
                                this.CanStartRenamingEnable();
                            }

                            // Raised on this worker thread whatever the outcome, so handlers must
                            // check CanStartRenaming and marshal UI work themselves.
                            if (this.GettingOfFilesReadyEvent != null)
                            {
                                this.GettingOfFilesReadyEvent(this);
                            }


                        }
                    }
                    finally
                    {
                        ThreadRunningCountDecreaseByOne();
                    }
                }
                catch (System.Exception e)
                {
                    // Catches anything the body or its finally blocks throw. An unhandled
                    // exception on this non-UI thread would end the process, because
                    // Application.ThreadException covers only the UI thread.
                    MessageBox.Show("Catched exception in thread: '" + System.Threading.Thread.CurrentThread.Name + "' , exception: '" + e.Message);
                }
            });
            getFilesThread.Start();
        }


        public void RenameFiles()
        {
            // Checked on the caller's thread. Clearing the flag right away makes any later call
            // fail here, even before the worker has started.
            if (this.CanStartRenaming == false)
            {
                MessageBox.Show("Can`t start renaming, it was not allowed.");
                return;
            }

            this.CanStartRenamingDisable();

            var removeDiacriticsThread = new System.Threading.Thread(() =>
            {
                try
                {
                    System.Threading.Thread.CurrentThread.Name = "Thread rename files";
                    ThreadRunningCountIncreaseByOne();


                    try
                    {
                        // An empty list returns without any log output; the outer finally block
                        // still releases the count.
                        if (ListOfOldPaths.Count == 0)
                        {
                            MessageBox.Show("Can`t start renaming, list is empty.");
                            return;
                        }

                        System.Text.StringBuilder logOutput = new System.Text.StringBuilder();

                        int renameErrorCount = 0;

                        try
                        {
                            for (int i = 0; i < ListOfOldPaths.Count; i++)
                            {
                                // Checked before each rename, so closing stops between renames and
                                // never in the middle of one. For example, with 30 paths and
                                // closing seen at i = 12, 12 paths are renamed and 18 are counted
                                // as errors.
                                if (ApplicationLifetime.Status.AppIsClosing == true)
                                {
                                    // The paths not renamed yet count as errors, so the log does
                                    // not report success.
                                    renameErrorCount = renameErrorCount + ListOfOldPaths.Count - i;
                                    // This lets Form1's closing loop end while this thread is
                                    // still counted; the finally block below still clears the list
                                    // and logs the error total.
                                    ApplicationLifetime.Status.AppCanBeClosed = true;
                                    return;
                                }

                                // Creates a new remover for each path; its NewPath, ErrorText and
                                // RenameWasSuccessful values are read right after the call for
                                // that path.
                                RsrLib.IO.FileNameDiacriticsRemover fDr = new RsrLib.IO.FileNameDiacriticsRemover();
                                fDr.RemoveDiacriticsFromFileOrDirectoryName(ListOfOldPaths[i]);

                                string oldPath, newPath, errorText;
                                oldPath = ListOfOldPaths[i];
                                newPath = fDr.NewPath;
                                errorText = fDr.ErrorText;

                                if (fDr.RenameWasSuccessful == true)
                                {
                                    logOutput.AppendLine("Original path:");
                                    logOutput.AppendLine(oldPath);
                                    logOutput.AppendLine("Was changed to:");
                                    logOutput.AppendLine(newPath);
                                    logOutput.AppendLine("------------------------------------");
                                }
                                else
                                {
                                    renameErrorCount = renameErrorCount + 1;
                                    logOutput.AppendLine("Original path:");
                                    logOutput.AppendLine(oldPath);
                                    logOutput.AppendLine("Unnable to rename to the new path:");
                                    logOutput.AppendLine(newPath);
                                    logOutput.AppendLine("Exception text:");
                                    logOutput.AppendLine(errorText);
                                    logOutput.AppendLine("------------------------------------");
                                }

                                // Flushes at i = 0, 10, 20 and so on, whether or not the rename
                                // succeeded, so the first result appears at once and later ones in
                                // batches of ten. The remainder goes out in the finally block.
                                if (i % 10 == 0)
                                {
                                    string rtmptext1 = logOutput.ToString();
                                    logOutput.Clear();
                                    MethodInvoker inv = delegate
                                    {
                                        _logOutputTextBox.AppendText(rtmptext1);
                                    };
                                    _logOutputTextBox.SyncInvoke(inv);
                                }


                            }
                        }
                        finally
                        {
                            // The list is cleared even after a cancelled pass. Together with the
                            // cleared flag, this means renaming again needs a new instance and
                            // therefore a new scan.
                            ListOfOldPaths.Clear();

                            string rtmptext2;
                            rtmptext2 = "Renaming finished without problems!";
                            // Any failed or skipped path replaces the success message with the
                            // error total.
                            if (renameErrorCount > 0)
                            {
                                rtmptext2 = "Rename error(s) appeared! Count of errors: " + renameErrorCount;
                            }

                            logOutput.AppendLine("");
                            logOutput.AppendLine(rtmptext2);

                            string rtmptext3 = logOutput.ToString();
                            MethodInvoker inv = delegate
                            {
                                _logOutputTextBox.AppendText(rtmptext3);
                            };
                            _logOutputTextBox.SyncInvoke(inv);
                        }
                    }
                    finally
                    {
                        ThreadRunningCountDecreaseByOne();
                    }
                }
                catch (System.Exception e)
                {
                    // Same guard as in the scan thread, labelled with this thread's name.
                    MessageBox.Show("Catched exception in thread: '" + System.Threading.Thread.CurrentThread.Name + "' , exception: '" + e.Message);
                }
            });
            removeDiacriticsThread.Start();
        }
    }
}
