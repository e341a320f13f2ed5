/*
 * Parses translation documents and xhtml fragment markup, and supplies an MD5 hex digest for
 * comparing text and CSV field quoting. GetAllPages turns a whole document into TranslationXmlItem
 * objects with TranslatableProperty entries, and GetXhtmlFragments splits one property value into
 * indexed fragments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// Reads the documents that Manager.generateDocument writes:
    /// &lt;pages&gt;&lt;page itemid=".." type=".."&gt;&lt;property name=".." StringLength=".."&gt;&lt;![CDATA[value]]&gt;&lt;/property&gt;..&lt;/page&gt;..&lt;/pages&gt;
    /// </summary>
    public class GeneralMethods
    {
        /// <summary>
        /// The lazy (.*?) stops at the first &lt;/fragment&gt;, and Singleline lets markup span
        /// lines; index must be the first attribute and digits only.
        /// </summary>
        private static readonly Regex xhtmlFragmentRegex = new Regex(
            "<xhtmlfragment\\s+index=\"(\\d+)\"\\s*>\\s*<fragment>(.*?)</fragment>\\s*</xhtmlfragment>",
            RegexOptions.Singleline | RegexOptions.Compiled);

        /// <summary>
        /// MD5 checksum (hex) of a text.
        /// </summary>
        public static string encryptString(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null hashes like empty text, and the 16 hash bytes become 32 lowercase hex
                // digits.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The pages of a (translated) document, each with its properties.
        /// </summary>
        public static List<TranslationXmlItem> GetAllPages(byte[] xml)
        {
            List<TranslationXmlItem> pages = new List<TranslationXmlItem>();
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs that the document refers to are not
            // fetched.
            doc.XmlResolver = null;
            using (MemoryStream ms = new MemoryStream(xml))
            {
                doc.Load(ms);
            }
            // The path is relative to the document node, so only a root element named pages is
            // read and any other root yields an empty list; malformed XML throws from Load above.
            foreach (XmlElement pageNode in doc.SelectNodes("pages/page"))
            {
                TranslationXmlItem page = new TranslationXmlItem();
                page.pageLink = pageNode.GetAttribute("itemid");
                // A missing type means Page, and a missing itemid gives an empty string.
                page.pageType = pageNode.HasAttribute("type") ? pageNode.GetAttribute("type") : "Page";
                foreach (XmlElement propertyNode in pageNode.SelectNodes("property"))
                {
                    string value;
                    XmlElement root = propertyNode["root"];
                    if (root != null)
                    {
                        // String replacement renames only bare tags: <notname>x</notname> becomes
                        // <name>x</name>, but a notname tag with attributes stays as it is.
                        value = root.InnerXml.Replace("<notname>", "<name>").Replace("</notname>", "</name>");
                    }
                    else
                    {
                        value = propertyNode.InnerText;
                    }
                    // StringLength stays null when absent, so an absent attribute can be told
                    // apart from an empty one.
                    page.Properties.Add(new TranslatableProperty(propertyNode.GetAttribute("name"), value,
                        propertyNode.HasAttribute("StringLength") ? propertyNode.GetAttribute("StringLength") : null));
                }
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>
        /// The fragments of an xhtml property value:
        /// &lt;xhtmlfragment index="n"&gt;&lt;fragment&gt;markup&lt;/fragment&gt;&lt;/xhtmlfragment&gt;...
        /// </summary>
        public static List<XhtmlFragment> GetXhtmlFragments(string value)
        {
            List<XhtmlFragment> fragments = new List<XhtmlFragment>();
            if (string.IsNullOrEmpty(value))
            {
                return fragments;
            }
            foreach (Match m in xhtmlFragmentRegex.Matches(value))
            {
                // Fragments keep document order, not index order; their markup is returned raw,
                // and an index beyond int range throws.
                fragments.Add(new XhtmlFragment(Int32.Parse(m.Groups[1].Value), m.Groups[2].Value));
            }
            return fragments;
        }

        /// <summary>
        /// A value as one field of a CSV line: quoted, with its quotes doubled, where it holds a comma, quote or line break.
        /// </summary>
        public static string CsvField(string value)
        {
            // Example: ab stays ab, a,b becomes "a,b", and a"b becomes "a""b"; a null value
            // throws.
            if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
