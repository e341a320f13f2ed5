/*
 * Points stylesheet link elements, both rel 'stylesheet' and rel 'stylesheet/less', at resolved
 * paths. RewriteLinks runs one query per rel value and passes the matches to collectItems.
 * collectItems rewrites each node in place, appends a rewritten copy beside it and gathers one
 * DownloadedFileInfo per original node.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;

namespace TalbeRio.Connect.Pss
{
    class LinkTagRewriter : IFileTagRewriter
    {
        public IEnumerable<DownloadedFileInfo> RewriteLinks(HtmlDocument document)
        {
            List<DownloadedFileInfo> ret = new List<DownloadedFileInfo>();
            var stylesheetNodes = document.DocumentNode.SelectNodes("//link[@href and @rel='stylesheet']");
            ret.AddRange(collectItems(stylesheetNodes));

            // The XPath compares rel exactly, so values such as 'Stylesheet' or 'stylesheet
            // alternate' match neither query.
            stylesheetNodes = document.DocumentNode.SelectNodes("//link[@href and @rel='stylesheet/less']");
            ret.AddRange(collectItems(stylesheetNodes));
            return ret;
        }

        private List<DownloadedFileInfo> collectItems(HtmlNodeCollection linkTags)
        {
            List<DownloadedFileInfo> resolvedLinks = new List<DownloadedFileInfo>();

            if (linkTags != null)
            {
                foreach (var linkNode in linkTags)
                {
                    // The deep clone is taken before href changes, but its href is overwritten
                    // below anyway. For less links its rel becomes plain 'stylesheet'.
                    var copy = linkNode.CloneNode(true);
                    if (copy.Attributes["rel"].Value.Equals("stylesheet/less"))
                    {
                        copy.Attributes["rel"].Value = "stylesheet";
                    }
                    var fileInfo = new DownloadedFileInfo(linkNode.Attributes["href"].Value);
                    linkNode.Attributes["href"].Value = fileInfo.ResolvedFilePath;
                    copy.Attributes["href"].Value = fileInfo.ResolvedFilePath;
                    // The copy becomes the last child of the same parent, so each matched link
                    // leaves two nodes with the resolved href. Only the original's info is
                    // returned.
                    linkNode.ParentNode.AppendChild(copy);

                    resolvedLinks.Add(fileInfo);
                }
            }
            return resolvedLinks;

        }
    }
}
