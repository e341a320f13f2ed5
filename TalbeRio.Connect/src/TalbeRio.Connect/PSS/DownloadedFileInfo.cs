/*
 * Turns a referenced URL into a relative path under files/ for the snapshot zip, built from a hash
 * of the URL and its sanitized file name.
 */
using System;
using System.IO;

namespace TalbeRio.Connect.Pss
{
    internal class DownloadedFileInfo
    {
        public DownloadedFileInfo(string url)
        {
            // Surrounding whitespace is trimmed first, then any single or double quotes at either
            // end are removed.
            Url = url.Trim().Trim('\'', '"');
            // Query and fragment are cut off before the last path segment is taken, so
            // img/a.png?v=2 gives a.png.
            string name = Path.GetFileName(Url.Split('?', '#')[0]);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            // The hash is taken of the cleaned URL, so equal URLs map to the same path, which lets
            // CreateZip skip repeats.
            ResolvedFilePath = "files/" + ((uint)Url.GetHashCode()).ToString("x8") + "_" + name;
        }

        public string Url { get; }

        public string ResolvedFilePath { get; }
    }
}
