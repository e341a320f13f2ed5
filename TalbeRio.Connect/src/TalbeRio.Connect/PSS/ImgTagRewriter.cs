/*
 * Finds every img element that has a src attribute and sets src to the ResolvedFilePath of a
 * DownloadedFileInfo built from the old value. It returns those infos in match order.
 */
using System.Collections.Generic;
using HtmlAgilityPack;

namespace TalbeRio.Connect.Pss
{
    class ImgTagRewriter : IFileTagRewriter
    {
        public IEnumerable<DownloadedFileInfo> RewriteLinks(HtmlDocument document)
        {
            List<DownloadedFileInfo> resolvedLinks = new List<DownloadedFileInfo>();

            var imageNodes = document.DocumentNode.SelectNodes("//img[@src]");
            // SelectNodes returns null rather than an empty collection when nothing matches, so a
            // page without images yields an empty list.
            if (imageNodes != null)
            {
                foreach (var imageNode in imageNodes)
                {
                    var fileInfo = new DownloadedFileInfo(imageNode.Attributes["src"].Value);
                    imageNode.Attributes["src"].Value = fileInfo.ResolvedFilePath;
                    resolvedLinks.Add(fileInfo);
                }
            }

            return resolvedLinks;
        }
    }
}
