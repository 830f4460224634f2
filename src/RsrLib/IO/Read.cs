using System.Collections.Generic;
using System.IO;

namespace RsrLib.IO
{
    public class Read
    {
        /// <summary>
        /// Returns every file and directory below the directory, recursively, without the directory
        /// itself. Each directory comes before its own contents.
        /// </summary>
        public List<string> GetListOfFilesAndDirectoriesInDirectory(string directory)
        {
            List<string> listOfFilesAndDirs = new List<string>();
            listOfFilesAndDirs.AddRange(Directory.GetFiles(directory));
            foreach (string dir in Directory.GetDirectories(directory))
            {
                listOfFilesAndDirs.Add(dir);
                listOfFilesAndDirs.AddRange(GetListOfFilesAndDirectoriesInDirectory(dir));
            }
            return listOfFilesAndDirs;
        }
    }
}
