/*
 * Contract for rewriting links in an HtmlAgilityPack document and returning downloaded-file
 * details.
 */
using HtmlAgilityPack;
using System.Collections.Generic;

namespace TalbeRio.Connect.Pss {
    internal interface IFileTagRewriter {
        IEnumerable<DownloadedFileInfo> RewriteLinks(HtmlDocument document);
    }
}
