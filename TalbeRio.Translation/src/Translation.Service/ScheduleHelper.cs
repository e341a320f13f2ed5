/*
 * Builds one XML string for a translation job out of per-page groups of job items.
 * GenerateXmlForOneItem checks each group's language mapping through ScheduledJob and makes a
 * document from the group's first item. It stores a checksum on items still waiting to send, and
 * keeps the processed page's XML apart from every other page's XML. At the end it folds each other
 * page into the processed page's XML with MergeXml. A failure on one page is logged and the loop
 * moves on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using TalbeRio.Connect.Model;
using Encoding = System.Text.Encoding;


namespace TalbeRio.Translation.Service
{
    public class ScheduleHelper
    {
        #region Published

        /// <summary>
        /// Appends every pages/page element of xml2 under the pages root of xml1. For example,
        /// merging "&lt;pages&gt;&lt;page id="1"/&gt;&lt;/pages&gt;" with "&lt;pages&gt;&lt;page
        /// id="2"/&gt;&lt;/pages&gt;" gives one pages element holding both pages in that order. If
        /// either input fails to parse, or xml1 has no pages element, Load or AppendChild throws.
        /// </summary>
        public static string MergeXml(string xml1, string xml2)
        {
            var bytes1 = Encoding.UTF8.GetBytes(xml1);
            var bytes2 = Encoding.UTF8.GetBytes(xml2);
            var ms1 = new MemoryStream(bytes1);
            var ms2 = new MemoryStream(bytes2);
            var doc1 = new XmlDocument();
            // With no resolver, Load fetches no external DTDs or entities.
            doc1.XmlResolver = null;
            doc1.Load(ms1);
            var doc2 = new XmlDocument();
            doc2.XmlResolver = null;
            doc2.Load(ms2);

            var list = doc2.SelectNodes("pages/page");
            foreach (XmlNode n in list)
            {
                // A node owned by doc2 cannot be appended to doc1 directly; a deep ImportNode
                // copies it and its subtree into doc1.
                var target = doc1.ImportNode(n, true);

                var nodeToAppend = doc1.SelectSingleNode("pages");
                nodeToAppend.AppendChild(target);
            }

            using (var sw = new StringWriter())
            {
                using (var tx = XmlWriter.Create(sw))
                {
                    doc1.WriteTo(tx);
                    // Flushing first makes sure all written content has reached the StringWriter
                    // before it is read.
                    tx.Flush();
                    return sw.GetStringBuilder().ToString();
                }
            }
        }
        public static string GenerateXmlForOneItem(TalbeRioJob project, Project pdProject, IContentRepository rep, IContentVersionRepository icvr, string pdSourceLanguage, List<LangMap> langMapping,
        bool anythingToSend, Dictionary<string, List<TalbeRioJobItem>> groupedItems, string processedItemPageLink, ScheduledJob scheduledJob)
        {
            var returnXml = string.Empty;
            // The keys come from groupedItems, so they are unique and Add never meets a duplicate.
            var mergedLinkedItems = new Dictionary<string, string>();
            foreach (var page in groupedItems.Keys)
            {
                // Passed by ref, so the mapping check and HandleEmptyDocument can update it.
                int count = 0; // count how many successfully send for this language
                var items = groupedItems[page];
                List<string> errorMsgs = new List<string>();
                if (items.Count == 0)
                    continue;

                // Only the first item drives document generation; the full list is used for the
                // mapping check and the checksums.
                TalbeRioJobItem item = items[0];
                try
                {
                    ScheduledJob.CancelWhenInvalidLanguageMapping(project, pdProject, pdSourceLanguage, langMapping, ref anythingToSend, ref count, items, errorMsgs);

                    // Generate document
                    if (errorMsgs.Count > 0)
                    {
                        var document = Manager.generateProjectItemDocument(project, item, true);
                        if (document == null)
                        {
                            // HandleEmptyDocument returns the updated count, and this page then
                            // adds no XML.
                            count = scheduledJob.HandleEmptyDocument(project, rep, icvr, count, items, errorMsgs, item);

                            continue;
                        }
                        // Pages for which getPDLanguages yields no languages are skipped.
                        if (Manager.getPDLanguages(errorMsgs, true).ToArray().Length == 0)
                            continue;

                        var bytes = document.ToArray();
                        var xml = Encoding.UTF8.GetString(bytes);
                        #region calculate MD5 checksum
                        var encryptedsource = GeneralMethods.encryptString(xml);
                        Manager.log((int)Logger.Level.Debug, "Setting md5 " + encryptedsource + " for source " + xml, "GenerateXmlForOneItem");
                        #endregion
                        var newXml = xml;

                        if (page == processedItemPageLink)
                        {
                            // Because page equals processedItemPageLink here, the third argument
                            // is false, unlike the earlier call, which passed true.
                            document = Manager.generateProjectItemDocument(project, item, page != processedItemPageLink);
                            bytes = document.ToArray();
                            newXml = Encoding.UTF8.GetString(bytes);
                        }

                        // Persist MD5 checksum
                        foreach (var jobitem in items)
                        {
                            // Only items still in WaitingToSend get the checksum.
                            if (jobitem.status == (int)TranslationStatus.WaitingToSend)
                            {
                                Manager.SetSourceMD52(jobitem, encryptedsource);
                            }
                        }

                        if (page != processedItemPageLink)
                        {
                            mergedLinkedItems.Add(page, newXml);
                        }
                        else
                        {
                            returnXml = newXml;
                        }
                    }
                }
                catch (Exception ee)
                {
                    // The exception is logged at Fatal level and the next page is still processed.
                    // XML already stored for earlier pages is kept.
                    Manager.log((int)Logger.Level.Fatal, "Exception generate document for sending " + item.pageName + " (" + item.guid + ")", "doSend()", ee);
                }
            }


            // Linked pages are merged in dictionary enumeration order. By this point returnXml
            // must be XML with a pages root for MergeXml to succeed.
            foreach (var kp in mergedLinkedItems)
            {
                var page = mergedLinkedItems[kp.Key];
                returnXml = MergeXml(returnXml, page);
            }
            return returnXml;
        }
        
        #endregion Published
    }
}
