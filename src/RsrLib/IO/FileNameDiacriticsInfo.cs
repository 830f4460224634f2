using System.Globalization;
using System.IO;
using System.Text;

namespace RsrLib.IO
{
    public class FileNameDiacriticsInfo
    {
        /// <summary>
        /// Set by GetFileOrDirectoryPathStringWithoutDiacritics: true when the last name changed.
        /// </summary>
        public bool FileNameStringOriginalyHadDiacritics { get; private set; }

        /// <summary>
        /// Removes the diacritics from the last name of the path only; the parent part stays as it
        /// is on disk, because parents are renamed after their children.
        /// </summary>
        public string GetFileOrDirectoryPathStringWithoutDiacritics(string path)
        {
            string name = Path.GetFileName(path);
            string nameWithoutDiacritics = RemoveDiacritics(name);
            FileNameStringOriginalyHadDiacritics = nameWithoutDiacritics != name;
            if (FileNameStringOriginalyHadDiacritics == false)
            {
                return path;
            }
            return Path.Combine(Path.GetDirectoryName(path), nameWithoutDiacritics);
        }

        /// <summary>
        /// RemoveDiacritics("tělíčko ÚŘAD") return "telicko URAD"; letters with no decomposition,
        /// such as "ø" or "ł", stay as they are.
        /// </summary>
        private static string RemoveDiacritics(string stIn)
        {
            string stFormD = stIn.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int ich = 0; ich < stFormD.Length; ich++)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(stFormD[ich]);
                }
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
