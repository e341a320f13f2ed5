/*
 * Sets the src of every script element that has one to the ResolvedFilePath of a
 * DownloadedFileInfo built from the old value. It returns the infos in match order.
 */
using System.Collections.Generic;
using HtmlAgilityPack;

namespace TalbeRio.Connect.Pss
{
    class ScriptTagRewriter : IFileTagRewriter
    {
        public IEnumerable<DownloadedFileInfo> RewriteLinks(HtmlDocument document)
        {
            List<DownloadedFileInfo> resolvedLinks = new List<DownloadedFileInfo>();

            var scriptNodes = document.DocumentNode.SelectNodes("//script[@src]");
            if (scriptNodes != null)
            {
                foreach (var scriptNode in scriptNodes)
                {
                    // Inline scripts have no src and are skipped by the XPath, so only external
                    // scripts produce an entry.
                    var fileInfo = new DownloadedFileInfo(scriptNode.Attributes["src"].Value);
                    scriptNode.Attributes["src"].Value = fileInfo.ResolvedFilePath;
                    resolvedLinks.Add(fileInfo);
                }
            }

            return resolvedLinks;
        }
    }
}
