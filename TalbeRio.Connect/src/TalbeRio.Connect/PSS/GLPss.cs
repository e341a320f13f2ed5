/*
 * Builds a preview snapshot of a web page as a zip in the temp folder. CreateZip downloads and
 * parses the page, then passes the parsed document to each rewriter in turn and collects the files
 * they report. It writes the page as index.html and fetches each reported file into the entry
 * named by its resolved path. Repeated paths are written once. A file that fails to resolve or
 * download is left out without failing the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using HtmlAgilityPack;

namespace TalbeRio.Connect.Pss
{
    /// <summary>Page snapshot: the page and the files it references, zipped for a preview.</summary>
    public static class GLPss
    {
        /// <summary>
        /// Rewriters run in this order on the same document, and the files they report are appended
        /// in this order.
        /// </summary>
        private static readonly IFileTagRewriter[] rewriters = { new ImgTagRewriter(), new ScriptTagRewriter(), new LinkTagRewriter(), new StyleAttributeRewriter() };
        /// <summary>
        /// One getter serves both the page and every referenced file.
        /// </summary>
        private static readonly IStreamGetter getter = new WebStreamGetter();

        /// <returns>path of a zip holding index.html and the files it references</returns>
        public static string CreateZip(string pageUrl)
        {
            HtmlDocument document = new HtmlDocument();
            using (Stream page = getter.GetAsStream(pageUrl))
            {
                // Passing true lets the parser detect the encoding from a byte order mark; the
                // page stream is closed as soon as parsing ends.
                document.Load(page, true);
            }
            List<DownloadedFileInfo> files = new List<DownloadedFileInfo>();
            foreach (IFileTagRewriter rewriter in rewriters)
            {
                files.AddRange(rewriter.RewriteLinks(document));
            }

            // A fresh GUID in the name keeps separate calls from writing to the same zip; the file
            // is left for the caller to handle.
            string zipPath = Path.Combine(Path.GetTempPath(), "pss_" + Guid.NewGuid().ToString("N") + ".zip");
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using (Stream entry = zip.CreateEntry("index.html").Open())
                {
                    // Writes with the encoding found for the page, or UTF-8 when none was found.
                    document.Save(entry, document.Encoding ?? System.Text.Encoding.UTF8);
                }
                HashSet<string> added = new HashSet<string>();
                foreach (DownloadedFileInfo file in files)
                {
                    // Add returns false for a path already seen, so a file referenced several
                    // times is fetched at most once.
                    if (!added.Add(file.ResolvedFilePath))
                    {
                        continue;
                    }
                    try
                    {
                        // Relative references resolve against the page URL, so css/site.css on a
                        // page in folder a becomes a/css/site.css.
                        Uri fileUri = new Uri(new Uri(pageUrl), file.Url);
                        // A local file reference is skipped unless the page itself was loaded from
                        // a local file.
                        if (fileUri.IsFile && !new Uri(pageUrl).IsFile)
                        {
                            continue;
                        }
                        // The zip entry is created only after the download returns a stream, so a
                        // failed fetch adds no entry.
                        using (Stream source = getter.GetAsStream(fileUri.AbsoluteUri))
                        using (Stream entry = zip.CreateEntry(file.ResolvedFilePath).Open())
                        {
                            source.CopyTo(entry);
                        }
                    }
                    catch (Exception)
                    {
                        // a file that cannot be fetched stays out of the snapshot; the page keeps its rewritten link
                    }
                }
            }
            // The zip is already closed here, so the returned path points to a complete archive.
            return zipPath;
        }
    }
}
