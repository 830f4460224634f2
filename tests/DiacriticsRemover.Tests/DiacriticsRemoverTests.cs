using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The programs keep their closing state in static fields, and the forms share one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiacriticsRemover.Tests
{
    public static class Gui
    {
        /// <summary>
        /// A temporary folder holding "složka ÚŘAD/tělíčko.txt", "čaj.txt" and "plain.txt".
        /// </summary>
        public static string MakeFolder()
        {
            // A fresh folder per test keeps the tests from seeing each other's files.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "složka ÚŘAD"));
            File.WriteAllText(Path.Combine(dir, "složka ÚŘAD", "tělíčko.txt"), "");
            File.WriteAllText(Path.Combine(dir, "čaj.txt"), "");
            // Only plain.txt has content, so its text shows that it was left untouched.
            File.WriteAllText(Path.Combine(dir, "plain.txt"), "plain");
            return dir;
        }

        /// <summary>
        /// Runs the messages of this thread, where the workers' invokes land, until done.
        /// </summary>
        public static void PumpUntil(Func<bool> done)
        {
            // The deadline turns a hang into a failed assertion instead of a stuck test run.
            DateTime deadline = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < deadline)
            {
                // While this thread is not processing messages, a worker's Invoke waits for it.
                Application.DoEvents();
                Thread.Sleep(1);
            }
            Assert.True(done());
        }
    }

    public class DiacriticsRemoverApplicationTests
    {
        private static Logic.FileNameDiacriticRemover Scan(string dir, TextBox log)
        {
            // Reading Handle creates the window on this thread; without it InvokeRequired is false
            // and the workers would touch the text box from their own threads.
            IntPtr handle = log.Handle;
            bool ready = false;
            var remover = new Logic.FileNameDiacriticRemover(dir, log, sender => ready = true);
            Gui.PumpUntil(() => ready);
            return remover;
        }

        private static void Rename(Logic.FileNameDiacriticRemover remover, TextBox log)
        {
            remover.RenameFiles();
            // Either closing message ends the wait; each test then checks which one appeared.
            Gui.PumpUntil(() => log.Text.Contains("Renaming finished") || log.Text.Contains("Rename error(s)"));
        }

        [Fact]
        public void TitleShowsAssemblyNameAndVersion()
        {
            string title = new DiacriticsRemoverApplication.Form1().Text;
            Assert.StartsWith("DiacriticsRemoverApplication (will remove diacritics from file/directory names)", title);
            Assert.Contains("Version 2.2.0.0", title);
        }

        [Fact]
        public void ScanListsNamesWithDiacriticsAndRenameRenamesThemDeepestFirst()
        {
            string dir = Gui.MakeFolder();
            var log = new TextBox();
            var remover = Scan(dir, log);

            Assert.Contains(Path.Combine(dir, "složka ÚŘAD", "tělíčko.txt") + Environment.NewLine + "Will be changed to:" +
                            Environment.NewLine + Path.Combine(dir, "složka ÚŘAD", "telicko.txt"), log.Text);
            Assert.Contains(Path.Combine(dir, "slozka URAD"), log.Text);
            Assert.Contains(Path.Combine(dir, "caj.txt"), log.Text);
            // Three: the folder, the file inside it and čaj.txt; plain.txt is not counted.
            Assert.Contains("Count of found files with diacritics: 3", log.Text);
            Assert.True(remover.CanStartRenaming);

            Rename(remover, log);

            Assert.Contains("Renaming finished without problems!", log.Text);
            Assert.True(File.Exists(Path.Combine(dir, "slozka URAD", "telicko.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "caj.txt")));
            Assert.Equal("plain", File.ReadAllText(Path.Combine(dir, "plain.txt")));
            // Three entries means the renamed entries replaced the originals instead of being
            // added beside them.
            Assert.Equal(3, Directory.GetFileSystemEntries(dir).Length);
        }

        [Fact]
        public void RenameToATakenNameIsCountedAndTheOthersAreStillRenamed()
        {
            string dir = Gui.MakeFolder();
            // Occupying caj.txt makes the rename of čaj.txt fail, while the other two must still
            // go through.
            File.WriteAllText(Path.Combine(dir, "caj.txt"), "taken");
            var log = new TextBox();
            var remover = Scan(dir, log);

            Rename(remover, log);

            Assert.Contains("Unnable to rename to the new path:" + Environment.NewLine + Path.Combine(dir, "caj.txt"), log.Text);
            Assert.Contains("Rename error(s) appeared! Count of errors: 1", log.Text);
            // The entry whose rename failed keeps its old name.
            Assert.True(File.Exists(Path.Combine(dir, "čaj.txt")));
            Assert.Equal("taken", File.ReadAllText(Path.Combine(dir, "caj.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "slozka URAD", "telicko.txt")));
        }

        [Fact]
        public void ScanStopsAndLetsTheFormCloseWhenTheAppIsClosing()
        {
            string dir = Gui.MakeFolder();
            // These flags are static and shared with the app, so the finally resets them for the
            // tests that follow.
            ApplicationLifetime.Status.AppIsClosing = true;
            try
            {
                var remover = Scan(dir, new TextBox());

                // The scan stopped early and allowed the form to close, and nothing is offered for
                // renaming.
                Assert.True(ApplicationLifetime.Status.AppCanBeClosed);
                Assert.False(remover.CanStartRenaming);
            }
            finally
            {
                ApplicationLifetime.Status.AppIsClosing = false;
                ApplicationLifetime.Status.AppCanBeClosed = false;
            }
        }

        [Fact]
        public void OnlyTheLastNameLosesItsDiacritics()
        {
            var info = new RsrLib.IO.FileNameDiacriticsInfo();
            string parent = Path.Combine("ÚŘAD", "složka");

            Assert.Equal(Path.Combine(parent, "telicko URAD"), info.GetFileOrDirectoryPathStringWithoutDiacritics(Path.Combine(parent, "tělíčko ÚŘAD")));
            Assert.True(info.FileNameStringOriginalyHadDiacritics);

            Assert.Equal(Path.Combine(parent, "plain"), info.GetFileOrDirectoryPathStringWithoutDiacritics(Path.Combine(parent, "plain")));
            Assert.False(info.FileNameStringOriginalyHadDiacritics);

            // ø and ł have no decomposition, so the name stays as it is and the flag is false.
            Assert.Equal(Path.Combine(parent, "øł"), info.GetFileOrDirectoryPathStringWithoutDiacritics(Path.Combine(parent, "øł")));
            Assert.False(info.FileNameStringOriginalyHadDiacritics);
        }
    }

    public class WindowsFormsApplication1Tests
    {
        /// <summary>
        /// These calls need a Unix libc.
        /// </summary>
        [DllImport("libc")]
        private static extern int chmod(string path, uint mode);

        // Per thread: the listing below then reads as an ordinary user, even when the tests run as root.
        [DllImport("libc")]
        private static extern int setfsuid(int fsuid);

        [Fact]
        public void ScanListsNamesWithDiacriticsAndRenameButtonRenamesThem()
        {
            string dir = Gui.MakeFolder();
            string unreadable = Path.Combine(dir, "zamčeno");
            Directory.CreateDirectory(unreadable);
            // Mode 0 removes every permission, so an ordinary user cannot list the directory.
            chmod(unreadable, 0);
            var form = new WindowsFormsApplication1.Form1();
            IntPtr handle = form.Handle;
            Type type = typeof(WindowsFormsApplication1.Form1);
            // Private members are reached by reflection, so renaming them breaks this test only at
            // run time.
            Func<string, object> field = name => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Func<string, object[], object> call = (name, args) => type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
            var textBox = (TextBox)field("textBox1");

            // As the Load worker does it.
            var list = (List<string>)field("_listOfFilesAndDirectories");
            // setfsuid returns the previous value, which the finally restores.
            int fsuid = setfsuid(65534);
            try
            {
                list.AddRange((List<string>)call("GetListOfFilesInDir", new object[] { dir }));
            }
            finally
            {
                setfsuid(fsuid);
            }
            list.Insert(0, dir);
            call("AddFilesToFileToRemoveDiacriticsListBox", null);

            Assert.Contains(Path.Combine(dir, "složka ÚŘAD") + Environment.NewLine + "Will be changed to:" +
                            Environment.NewLine + Path.Combine(dir, "slozka URAD"), textBox.Text);
            // The child is shown with its new name under the still-old parent, because only the
            // last name changes.
            Assert.Contains(Path.Combine(dir, "složka ÚŘAD", "telicko.txt"), textBox.Text);
            // Names without diacritics are left out of the listing.
            Assert.DoesNotContain("plain.txt", textBox.Text);
            Assert.EndsWith("Now choose if rename or not.", textBox.Text);

            call("buttonRenameFiles_Click", new object[] { null, EventArgs.Empty });
            Gui.PumpUntil(() => textBox.Text.Contains("Renaming finished without problems!"));

            Assert.True(File.Exists(Path.Combine(dir, "slozka URAD", "telicko.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "caj.txt")));
            // The directory could not be listed, but it is still renamed itself.
            Assert.True(Directory.Exists(Path.Combine(dir, "zamceno")));
            Assert.Equal("plain", File.ReadAllText(Path.Combine(dir, "plain.txt")));
            // Four: the three entries from MakeFolder plus zamceno.
            Assert.Equal(4, Directory.GetFileSystemEntries(dir).Length);
        }
    }
}
