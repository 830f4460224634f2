namespace RsrLib.IO
{
    public class FileNameDiacriticsRemover
    {
        public string NewPath { get; private set; }
        public bool RenameWasSuccessful { get; private set; }
        /// <summary>
        /// The exception's text when the rename failed.
        /// </summary>
        public string ErrorText { get; private set; }

        /// <summary>
        /// Renames the file or directory to its name without diacritics. It does not throw: a
        /// failure is told by RenameWasSuccessful and ErrorText.
        /// </summary>
        public void RemoveDiacriticsFromFileOrDirectoryName(string path)
        {
            try
            {
                NewPath = new FileNameDiacriticsInfo().GetFileOrDirectoryPathStringWithoutDiacritics(path);
                // DirectoryInfo.MoveTo moves a file as well as a directory.
                new System.IO.DirectoryInfo(path).MoveTo(NewPath);
                RenameWasSuccessful = true;
            }
            catch (System.Exception e)
            {
                RenameWasSuccessful = false;
                ErrorText = e.Message;
            }
        }
    }
}
