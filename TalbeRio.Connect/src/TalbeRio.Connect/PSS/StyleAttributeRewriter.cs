/*
 * Scans every element's style attribute for a url(...) reference and swaps the path inside it for
 * the ResolvedFilePath of a DownloadedFileInfo. It returns one info per element that had such a
 * reference.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace TalbeRio.Connect.Pss
{
    class StyleAttributeRewriter : IFileTagRewriter
    {
        public IEnumerable<DownloadedFileInfo> RewriteLinks(HtmlDocument document)
        {
            List<DownloadedFileInfo> resolvedLinks = new List<DownloadedFileInfo>();
            var stylesheetNodes = document.DocumentNode.SelectNodes("//*[@style]");
            if (stylesheetNodes != null)
            {
                foreach (var styleNode in stylesheetNodes)
                {
                    var styleValue = styleNode.Attributes["style"].Value;
                    if (styleValue.IndexOf("url(") >= 0)
                    {
                        // Only the first url( is handled. The +4 skips the four characters of
                        // 'url(', so for 'background:url(a.png)' the path runs from index 15 up to
                        // the next ')' and gives 'a.png'.
                        var startIndex = styleValue.IndexOf("url(") + 4;
                        var endIndex = styleValue.IndexOf(')', startIndex);

                        var filePath = styleValue.Substring(startIndex, endIndex - startIndex);
                        var fileInfo = new DownloadedFileInfo(filePath);
                        // Replace changes every occurrence of the extracted text in the attribute,
                        // not only the one inside url().
                        styleNode.Attributes["style"].Value = styleValue.Replace(filePath, fileInfo.ResolvedFilePath);
                        resolvedLinks.Add(fileInfo);
                    }
                }
            }

            return resolvedLinks;
        }
    }
}
