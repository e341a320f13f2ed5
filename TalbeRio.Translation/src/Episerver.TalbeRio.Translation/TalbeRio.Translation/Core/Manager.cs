/*
 * Builds the XML translation document for a page, block or catalog item, and writes translated
 * values back into content, for this part of the Manager class. generateDocument writes a
 * pages/page element with URL attributes and then one property element per translatable value.
 * Unless a preview run is in progress, it also asks CreatePreviewUrl to zip and upload the page
 * through GetGCExchange. On import, importInnerProperty sends each name of the form prop@... to
 * list, link-collection, xhtml-fragment or handler code. It collects results in two caller-owned
 * dictionaries keyed by property name, so every call for one page must share them. joinFragments
 * and isXhtmlStructureMatch set how xhtml fragments are numbered, and saveContent retries saves
 * with a numbered URL segment.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.DataAbstraction;
using EPiServer.Logging;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using EPiServer.Web.Routing;
using TalbeRio.Connect;
using TalbeRio.Connect.Config;
using TalbeRio.Connect.Model;
using TalbeRio.Connect.RestClient;
using TalbeRio.Connect.RestClient.Request;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.PropertyHandlers;
using BuildInProperty = TalbeRio.Translation.PropertyHandlers.BuildInProperty;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Xml;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {

        /// <summary>
        /// Checks that two instances of xhtml containt the same type fragments in the same order
        /// </summary>
        /// <param name="copyFromXhtml"></param>
        /// <param name="origxhtml"></param>
        /// <param name="xhtmlIndexes"></param>
        /// <returns></returns>
        private static bool isXhtmlStructureMatch(PropertyXhtmlString copyFromXhtml, PropertyXhtmlString origxhtml, List<int> xhtmlIndexes)
        {
            // i counts only the copy-from fragments that matter, which are content fragments and
            // non-blank text. j counts the original's fragments the same way, so whitespace-only
            // fragments are ignored on both sides when positions are compared.
            var i = 0;
            foreach (var sameFragment in copyFromXhtml.XhtmlString.Fragments)
            {
                if (sameFragment is EPiServer.Core.Html.StringParsing.ContentFragment || !string.IsNullOrWhiteSpace(sameFragment.InternalFormat))
                {
                    var j = 0;
                    foreach (var origFragment in origxhtml.XhtmlString.Fragments)
                    {
                        if (origFragment is EPiServer.Core.Html.StringParsing.ContentFragment || !string.IsNullOrWhiteSpace(origFragment.InternalFormat))
                        {
                            // A requested index that lands on a content fragment fails the match,
                            // because a translated string cannot replace embedded content. This
                            // test sits inside the inner loop, so it runs only when the original
                            // has at least one counted fragment.
                            if (sameFragment is EPiServer.Core.Html.StringParsing.ContentFragment && xhtmlIndexes.Contains(i)) {
                                log(1, "xhtml fragment at index " + sameFragment + " is ContentFragment but expected string", "isXhtmlStructureMatch");
                                return false;
                            }
                            // Only the original fragment at the same counted position is compared.
                            // If the original has fewer counted fragments, the inner loop ends
                            // without a comparison and the copy-from fragment passes. Example:
                            // copy-from [text, content, text] against original [text, text] fails
                            // at position 1 with a type mismatch.
                            if (j == i)
                            {
                                if (sameFragment.GetType().Equals(origFragment.GetType()))
                                {
                                    break;
                                }
                                else
                                {
                                    log(1, "xhtml type mismatch at index " + j, "isXhtmlStructureMatch");
                                    return false;
                                }
                            }
                            j++;
                        }
                    }
                    i++;
                }
            }
            // The requested indexes are checked last against the joined numbering that the
            // translation document uses, not against the counted positions above. Example: joined
            // fragments [text, content, text] give a count of 3, so index 3 or higher fails.
            int joinedCount = joinFragments(copyFromXhtml.XhtmlString).Count;
            if (xhtmlIndexes.Any(x => x >= joinedCount))
            {
                log(1, "xhtml fragment index is beyond the number of fragments", "isXhtmlStructureMatch");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The xhtml as the translation document numbers it: each content fragment alone, the text between them joined.
        /// </summary>
        private static List<string> joinFragments(XhtmlString xhtml)
        {
            // Consecutive non-content fragments build up in partString and become one entry just
            // before the next content fragment, so text split by the parser keeps a single index.
            // Example: [text "<p>", text "Hi", content C, text "</p>"] gives ["<p>Hi", C, "</p>"].
            List<string> fragments = new List<string>();
            StringBuilder partString = new StringBuilder("");
            Boolean isPartTagSet = false;
            foreach (var awfragment in xhtml.Fragments)
            {
                if (awfragment is EPiServer.Core.Html.StringParsing.ContentFragment)
                {
                    // isPartTagSet means some text has been collected since the last content
                    // fragment. Text before a content fragment gets its own entry here even when
                    // it is only whitespace.
                    if (isPartTagSet)
                    {
                        fragments.Add(partString.ToString());
                        isPartTagSet = false;
                    }
                    fragments.Add(awfragment.InternalFormat);
                    partString = new StringBuilder("");
                }
                else
                {
                    partString.Append(awfragment.InternalFormat);
                    isPartTagSet = true;
                }
            }
            // Trailing text is kept only when it is not blank, unlike text before a content
            // fragment, which is kept even when blank.
            if (!string.IsNullOrWhiteSpace(partString.ToString()))
            {
                fragments.Add(partString.ToString());
            }
            return fragments;
        }
        /// <summary>
        /// Makes a deep copy by serializing to JSON with Newtonsoft and reading it back as the
        /// object's runtime type, so only what the serializer round-trips survives. A null input
        /// returns null.
        /// </summary>
        public static object CloneObject(object myObject)
        {
            try
            {
                if (myObject == null)
                {
                    return null;
                }
                return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(myObject), myObject.GetType());
            }
            catch (Exception ex)
            {
                // On failure the same instance is returned, not a copy, so a caller that changes
                // the result also changes the original object.
                log(1, "Cannot clone " + myObject.GetType(), "CloneObject()", ex);
                return myObject;
            }
        }

        /// <summary>
        /// Applies one translated value to the content being imported. The part of the name before
        /// the first '@' picks the property on originalPage. The property's kind then picks a
        /// branch: object or string lists, link collections, xhtml fragments, or handler-backed and
        /// other properties. List, link and handler results are kept in ilistValues and xhtml
        /// fragment lists in ilistJoin, both keyed by property name.
        /// </summary>
        private static void importInnerProperty(TranslatableProperty translatable, IContent originalPage, ContentData newPage, IContent copyFrom, string xhtmlCopyStr, Dictionary<string, Object> ilistValues, Dictionary<string, Object> ilistJoin)
        {
            // The rest of the name, after the property name, addresses a position inside the
            // property. A name with no '@' makes IndexOf return -1 and Substring throw.
            var propName = translatable.name.Substring(0, translatable.name.IndexOf("@"));
            // First branch: list-valued properties other than content reference lists and link
            // collections, that is, lists of strings or of objects such as block items.
            if (originalPage.Property[propName] != null && originalPage.Property[propName].Value is IList && !(originalPage.Property[propName].Value is IList<ContentReference>) && !(originalPage.Property[propName].Value is LinkItemCollection))
            {
                var spl = translatable.name.Split(new char[] { '@' });
                // The first translated value for a property seeds its entry in ilistValues, and
                // later calls for the same property reuse it. Every value of one page must
                // therefore go through the same dictionary.
                if (!ilistValues.ContainsKey(propName))
                {
                    // A two-part name such as Tags@0 marks a plain string list, which is rebuilt
                    // from scratch. Deeper names edit a JSON copy of the list currently on
                    // newPage, or an empty list when there is none.
                    if (spl.Length == 2)
                    {
                        ilistValues.Add(propName, new List<string>());
                    }
                    else if (newPage.Property[propName].Value != null)
                    {
                        ilistValues.Add(propName, CloneObject(newPage.Property[propName].Value) as IList);
                    }
                    else
                    {
                        ilistValues.Add(propName, new List<object>());
                    }
                }
                // For plain string lists the index in the name is not used. Values are appended in
                // the order the calls arrive, so Tags@0 must come before Tags@1.
                if (spl.Length == 2)
                {
                    ((List<string>)ilistValues[propName]).Add(translatable.value);
                }
                else
                {
                    // Deeper names address item spl[1] and its property spl[2]: Items@2@Heading
                    // sets the Heading of the third item. An item index past the end matches
                    // nothing, and the value is dropped.
                    IList values = ilistValues[propName] as IList;
                    foreach (object value in values)
                    {
                        if (values.IndexOf(value) == int.Parse(spl[1]))
                        {
                            if (spl.Length == 2)
                            {
                                values[values.IndexOf(value)] = translatable.value;
                            }
                            else
                            {
                                // Properties are matched by exact, case-sensitive name. A matching
                                // property that cannot be written is logged and skipped.
                                foreach (PropertyInfo pInfo in value.GetType().GetProperties())
                                {
                                    if (pInfo.Name.Equals(spl[2]))
                                    {
                                        if (pInfo.CanWrite)
                                        {
                                            object subValue = pInfo.GetValue(value);
                                            // The type of the item's property picks how the
                                            // translation is applied. Xhtml is rebuilt from the
                                            // string. Link collections and string lists use spl[3]
                                            // as an index. Other lists go one level deeper, and
                                            // other complex objects get their own property spl[3]
                                            // set.
                                            if (pInfo.PropertyType.Equals(typeof(XhtmlString)))
                                            {
                                                XhtmlString newXhtml = new XhtmlString(translatable.value);
                                                pInfo.SetValue(value, newXhtml);
                                            }
                                            else if (pInfo.PropertyType.Equals(typeof(LinkItemCollection)))
                                            {
                                                // In Items@0@Links@1@text, the link at index 1 gets
                                                // its Text; any other ending sets its Title instead.
                                                LinkItemCollection linkCollection = pInfo.GetValue(value) as LinkItemCollection;
                                                foreach (LinkItem innerLinkItem in linkCollection)
                                                {
                                                    if (linkCollection.IndexOf(innerLinkItem) == int.Parse(spl[3]))
                                                    {
                                                        if (translatable.name.ToLower().EndsWith("@text"))
                                                        {
                                                            linkCollection[linkCollection.IndexOf(innerLinkItem)].Text = translatable.value;
                                                        }
                                                        else
                                                        {
                                                            linkCollection[linkCollection.IndexOf(innerLinkItem)].Title = translatable.value;
                                                        }
                                                    }
                                                }

                                                pInfo.SetValue(value, linkCollection);
                                            }
                                            else if (pInfo.PropertyType.Equals(typeof(IList<string>)))
                                            {
                                                // The string list is copied into a new List<string>
                                                // before one element is replaced, and the new list
                                                // is set back onto the item.
                                                var propList = subValue as IList<string>;
                                                var newList = new List<string>();
                                                newList.AddRange(propList);
                                                foreach (string item in propList)
                                                {
                                                    if (propList.IndexOf(item) == int.Parse(spl[3]))
                                                    {
                                                        newList[propList.IndexOf(item)] = translatable.value;
                                                    }
                                                }
                                                pInfo.SetValue(value, newList);
                                            }
                                            else if (subValue is IList)
                                            {
                                                // Nested lists of objects: Items@0@Cards@2@Body sets
                                                // Body on the third card of the first item, and
                                                // Items@0@Cards@2@Tags@1 replaces that card's second
                                                // tag. Any other property type receives the string
                                                // as it is.
                                                IList subValues = subValue as IList;
                                                foreach (object subVal in subValues)
                                                {
                                                    if (subValues.IndexOf(subVal) == int.Parse(spl[3]))
                                                    {
                                                        foreach (PropertyInfo pInfoSub in subVal.GetType().GetProperties())
                                                        {
                                                            if (pInfoSub.Name.Equals(spl[4]))
                                                            {
                                                                if (pInfoSub.PropertyType.Equals(typeof(XhtmlString)))
                                                                {
                                                                    XhtmlString newXhtml = new XhtmlString(translatable.value);
                                                                    pInfoSub.SetValue(subVal, newXhtml);
                                                                }
                                                                else if (pInfoSub.PropertyType.Equals(typeof(IList<string>)))
                                                                {
                                                                    var propList = pInfoSub.GetValue(subVal) as IList<string>;
                                                                    var newList = new List<string>();
                                                                    newList.AddRange(propList);
                                                                    foreach (string item in propList)
                                                                    {
                                                                        if (propList.IndexOf(item) == int.Parse(spl[5]))
                                                                        {
                                                                            newList[propList.IndexOf(item)] = translatable.value;
                                                                        }
                                                                    }
                                                                    pInfoSub.SetValue(subVal, newList);
                                                                }
                                                                else
                                                                {
                                                                    // third level of nesting not supported
                                                                    pInfoSub.SetValue(subVal, translatable.value);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                pInfo.SetValue(value, subValues);
                                            }
                                            else if (spl.Length > 3 && !pInfo.PropertyType.Name.ToLower().StartsWith("string") && !pInfo.PropertyType.Name.ToLower().StartsWith("bool") && !pInfo.PropertyType.Name.ToLower().StartsWith("int") && !pInfo.PropertyType.Name.ToLower().StartsWith("long") && !pInfo.PropertyType.Name.ToLower().Equals("contentreference") && !pInfo.PropertyType.Name.ToLower().StartsWith("string") && !pInfo.PropertyType.Name.ToLower().StartsWith("contentarea"))
                                            {
                                                // deep copy
                                                foreach (PropertyInfo subPInfo in subValue.GetType().GetProperties())
                                                {
                                                    // This handles a complex value whose type name is
                                                    // not string, bool, int, long, ContentReference or
                                                    // ContentArea. For example, Items@0@Image@AltText
                                                    // sets AltText on the object held in Image. The
                                                    // object is changed in place and then set back onto
                                                    // the item.
                                                    if (subPInfo.Name.Equals(spl[3]))
                                                    {
                                                        subPInfo.SetValue(subValue, translatable.value);
                                                        pInfo.SetValue(value, subValue);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Simple properties such as strings take the
                                                // translated text directly, as with Items@0@Heading.
                                                pInfo.SetValue(value, translatable.value);
                                            }
                                        }
                                        else
                                        {
                                            log(1, "Not writable. Skipping", "ImportPage()");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
             else if (originalPage.Property[propName] != null && originalPage.Property[propName].Value is LinkItemCollection)
            {
                // Second branch: link collections, named like Links@1@text or Links@1@title. The
                // branch works on a JSON copy of the collection on originalPage, not newPage. A
                // third segment other than text or title changes nothing.
                var spl = translatable.name.Split(new char[] { '@' });
                if (!ilistValues.ContainsKey(propName))
                {
                    if (originalPage.Property[propName].Value != null)
                    {
                        ilistValues.Add(propName, CloneObject(originalPage.Property[propName].Value) as LinkItemCollection);
                    }
                    else
                    {
                        ilistValues.Add(propName, new LinkItemCollection());
                    }
                }
                var linkCollection = ilistValues[propName] as LinkItemCollection;
                foreach (var linkItem in linkCollection)
                {
                    if (linkCollection.IndexOf(linkItem) == int.Parse(spl[1]))
                    {
                        if (spl[2].Equals("text", StringComparison.CurrentCultureIgnoreCase))
                        {
                            linkItem.Text = translatable.value;
                        }
                        else if (spl[2].Equals("title", StringComparison.CurrentCultureIgnoreCase))
                        {
                            linkItem.Title = translatable.value;
                        }
                    }
                }
            }
            else
            {
                // Third branch: xhtml properties, named like MainBody@fragment3, where the number
                // is the entry's index in the joinFragments numbering.
                if (originalPage.Property[propName] is PropertyXhtmlString)
                {
                    int fragment = int.Parse(translatable.name.Substring(translatable.name.IndexOf("@fragment") + "@fragment".Length));

                    // The fragment list is built once per property, on its first translated
                    // fragment. Later fragments only replace their own entry.
                    if (!ilistJoin.ContainsKey(propName))
                    {
                        //check if copyFrom is not null before accessing its properties
                        var copyFromXhtml = copyFrom != null ? copyFrom.Property[propName] as PropertyXhtmlString : null;
                        var origxhtml = originalPage.Property[propName] as PropertyXhtmlString;

                        // The copy-from content supplies the structure when it has xhtml that
                        // matches the original's structure and whose joined count covers this
                        // fragment index. Otherwise xhtmlCopyStr decides what happens.
                        if (copyFromXhtml == null || copyFromXhtml.XhtmlString == null || !isXhtmlStructureMatch(copyFromXhtml, origxhtml, new List<int>() { fragment }))
                        {
                            // xhtmlSource falls back to the original's xhtml. xhtmlSkip drops this
                            // fragment without storing anything, so each later fragment of the
                            // property repeats the check and is skipped too. Any other setting
                            // stops the import with an exception.
                            if (xhtmlCopyStr.Equals("xhtmlSource"))
                            {
                                log(2, "Using source structure for xhtml [" + propName + "]", "ImportPage");
                                if (origxhtml.XhtmlString != null)
                                {
                                    copyFromXhtml = origxhtml;
                                }
                                else
                                {
                                    throw new Exception("Problem importing xhtml. Fragment count in translated [" + fragment + "] >= number of fragments in copyFrom and original xhtml is empty");
                                }

                            }
                            else if (xhtmlCopyStr.Equals("xhtmlSkip"))
                            {
                                log(3, "skipping xhtml [" + propName + "]", "ImportPage");
                                return;
                            }
                            else
                            {
                                throw new Exception("Problem importing xhtml. Fragment count in translated [" + fragment + "] >= number of fragments in copyFrom and 'Xml import fail' setting is not Source/Ignore");
                            }
                        }

                        List<string> fragments = new List<string>();


                        if (copyFromXhtml != null && copyFromXhtml.XhtmlString != null)
                        {
                            fragments = joinFragments(copyFromXhtml.XhtmlString);
                        }
                        // The list is stored in ilistJoin, and each fragment then overwrites its
                        // own entry. On the fallback path the index is not checked, so an index
                        // past the end throws ArgumentOutOfRangeException from the List indexer.
                        ilistJoin.Add(propName, fragments);
                    }
                    ((List<string>)ilistJoin[propName])[fragment] = translatable.value;
                }
                else
                {
                    // Fourth branch: a registered property handler turns the XML value back into
                    // an object, which replaces any earlier value stored for the property. The
                    // clone added first is overwritten right away.
                    var phRepo = ServiceLocator.Current.GetInstance<IPropertyHanderRepository>();
                    var handler = phRepo.FindHandler(originalPage.Property[propName].GetType());
                    if (handler != null)
                    {
                        if (!ilistValues.ContainsKey(propName))
                        {
                            ilistValues.Add(propName, CloneObject(originalPage.Property[propName].Value));
                        }
                        object obj = phRepo.InvokeFromXml(handler, translatable.value);
                        ilistValues[propName] = obj;
                    }
                    else
                    {
                        // Without a handler, the full name and value go to importInnerBlock
                        // together with the property collections of newPage and originalPage.
                        importInnerBlock(translatable.name, newPage.Property, translatable.value, originalPage.Property);
                    }
                }
            }
        }


        /// <summary>
        /// Saves the content and, when the save fails on a URL name clash, renames its URL segment
        /// and tries again. index is the suffix to try next.
        /// </summary>
        private static ContentReference saveContent(IContentRepository rep, ContentData newPage, EPiServer.DataAccess.SaveAction saveAction, int index = 1)
        {
            // The save asks for AccessLevel.NoAccess as the required access level.
            try
            {
                return rep.Save(newPage as IContent, saveAction, AccessLevel.NoAccess);
            }
            catch (Exception ex)
            {
                // Only errors whose message contains "Name in URL" are retried. Any other
                // exception is rethrown with its stack intact by the bare throw.
                if (ex.Message.IndexOf("Name in URL") >= 0)
                {
                    // Recursion stops after 100 renamed attempts: the call with index 101 throws,
                    // wrapping the last save error.
                    if (index > 100)
                    {
                        throw new Exception("Problem saving page. Index is [" + index + "] ", ex);
                    }
                    else
                    {
                        // The URL segment gets a number suffix: the previous suffix -(index-1) is
                        // stripped, then -index is added. Example: if about fails it becomes
                        // about-1; if that also fails, -1 is stripped and about-2 is tried.
                        string url = ((newPage as IContent).Property["PageURLSegment"].Value)?.ToString() ?? "";
                        if (url.EndsWith("-" + (index - 1)))
                        {
                            url = url.Substring(0, url.Length - ("-" + (index - 1)).Length);
                        }
                        (newPage as IContent).Property["PageURLSegment"].Value = (url + "-" + (index)).ToString();
                        return saveContent(rep, newPage, saveAction, index + 1);
                    }
                }

                throw;
            }

        }

        /// <summary>
        /// Copies the stored configuration's URL and credentials, plus the user agent, into a new
        /// ProjectDirectorConfig. Any exception is logged and turns into null, so callers must
        /// check the result.
        /// </summary>
        public static ProjectDirectorConfig getPDConfig()
        {
            try
            {
                GLConfiguration glConfig = getConfiguration();
                ProjectDirectorConfig pdConfig = new ProjectDirectorConfig
                {
                    url = glConfig.pdurl,
                    username = glConfig.username,
                    password = glConfig.password,
                    userAgent = getUserAgent(),
                };
                return pdConfig;
            }
            catch (Exception ex)
            {
                log(4, "Exception getting getPDConfig", "getPDConfig()", ex);
                return null;
            }
        }

        public static string getUserAgent()
        {
            // A blank or missing user-agent setting falls back to the fixed default below.
            string userAgent = getGLSettingValue(Constants.GLSETTING_USER_AGENT);

            if (string.IsNullOrEmpty(userAgent))
            {
                userAgent = "GLEPI12.1.3";
            }

            return userAgent;
        }

        public static GLExchange getPDWSClient()
        {
            // Passes getPDConfig's result, which may be null, to GLExchange. Any exception during
            // construction is logged and turns into null.
            try
            {
                GLExchange gl = new GLExchange(getPDConfig());
                return gl;
            }
            catch (Exception ex)
            {
                log(4, "Exception getting PDWSClient", "getPDWSClient()", ex);
                return null;
            }
        }
        public static MemoryStream generateDocument(ArchiveTranslationJobItem tp, string pageLink, string projectLanguage, string pageType, string sourceLanguage, bool preview, Guid jobGuid = default(Guid))
        {
            // The job GUID prefix appears in the log only when a non-empty GUID was passed. The
            // document itself comes from the overload that takes the property list.
            string jobGuidMessage = (jobGuid != default(Guid)) ? $"Job GUID: {jobGuid}. " : string.Empty;
            log(2, jobGuidMessage + "Generate for " + tp.pageName + ", " + tp.pageType, "generateDocument()");
    
            var ret = generateDocument(pageLink, pageType, projectLanguage, tp.Properties, sourceLanguage, preview);
            return ret;
        }

        /// <summary>
        /// Resolves a content item's URL for a language and, when asked, makes it absolute against
        /// the site's chosen host.
        /// </summary>
        public static string ContentExternalUrl(ContentReference contentLink, string contentLanguage, bool absoluteUrl)
        {
            try
            {
                Uri siteUrl = null;
                HostDefinition externalHost = null;
                SiteDefinition externalHostSiteDefinition = null;

                // Failures looking up the site and host are swallowed, leaving siteUrl,
                // externalHost and the site definition null for the steps below.
                try
                {
                    ISiteDefinitionResolver definitionResolver = ServiceLocator.Current.GetInstance<ISiteDefinitionResolver>();
                    externalHostSiteDefinition = definitionResolver.GetByContent(contentLink, true, true);
                    List<HostDefinition> hosts = externalHostSiteDefinition.GetHosts(System.Globalization.CultureInfo.GetCultureInfo(contentLanguage), true).ToList();
                    // Among the hosts for the language, a Primary host wins, then an Undefined
                    // one; hosts of other types are not used.
                    externalHost = hosts.FirstOrDefault(h => h.Type == HostDefinitionType.Primary) ??
                                   hosts.FirstOrDefault(h => h.Type == HostDefinitionType.Undefined);
                    siteUrl = externalHostSiteDefinition.SiteUrl;
                }
                catch (Exception) { }
                UrlResolver urlResolver = ServiceLocator.Current.GetInstance<UrlResolver>();
                // The URL is resolved in default context mode, not edit or preview, and
                // ForceCanonical follows absoluteUrl.
                string originalUrl = urlResolver.GetUrl(contentLink, contentLanguage, new VirtualPathArguments() { ContextMode = ContextMode.Default, ForceCanonical = absoluteUrl });

                // Only a relative result needs a base when an absolute URL was asked for. An
                // absolute result, or absoluteUrl false, returns originalUrl unchanged.
                if (absoluteUrl && Uri.TryCreate(originalUrl, UriKind.RelativeOrAbsolute, out Uri originalUri) && !originalUri.IsAbsoluteUri)
                {

                    // A named host other than the wildcard * replaces the host of the site URL and
                    // keeps the site URL's scheme. Otherwise the site definition's SiteUrl is the
                    // base.
                    if (externalHost != null && !externalHost.Name.Equals("*"))
                    {

                        Uri.TryCreate(externalHostSiteDefinition.SiteUrl.Scheme + "://" + externalHost.Name, UriKind.Absolute, out siteUrl);
                    }
                    Uri myUri = new Uri(siteUrl, originalUri);
                    return myUri.AbsoluteUri;
                }
                return originalUrl;
            }
            catch (Exception)
            {

                // Any failure, such as a null base after the site lookup failed, gives null.
                // generateDocument treats a null or blank result as no URL.
                return null;
            }
        }

        /// <summary>
        /// Writes the translation document for one item into a new MemoryStream: first the URL
        /// attributes, then one property element per value.
        /// </summary>
        public static MemoryStream generateDocument(string pageLink, string pageType, string projectLanguage, IList<TranslatableProperty> properties, string sourceLanguage, bool isPreview)
        {
            // Configured page properties supply StringLength for properties that do not carry
            // their own.
            var innerList = getConfiguredPageProperties();
            MemoryStream stream = new MemoryStream();
            // The writer uses UTF-8 and is never closed, because closing an XmlTextWriter also
            // closes its stream. The caller gets the stream positioned at its end and must rewind
            // it before reading.
            XmlTextWriter w = new XmlTextWriter(stream, System.Text.Encoding.UTF8);

            // The result has the shape pages/page(itemid, type, pageUrl,
            // preview-url)/property(name, StringLength) with CDATA content, and its declaration
            // marks it standalone.
            w.WriteStartDocument(true);
            w.WriteStartElement("pages");
            w.WriteStartElement("page");
            w.WriteAttributeString("itemid", pageLink);
            w.WriteAttributeString("type", pageType != null ? pageType : "Page");

            // A null type counts as Page. Pages and the catalog types use the default URL, while
            // blocks use the preview-mode URL.
            if (pageType == null || pageType.Equals("Page"))
            {
                try
                {
                    string link = UrlResolver.Current.GetUrl(ContentReference.Parse(pageLink));
                    string link1 = SiteDefinition.Current.SiteUrl.AbsoluteUri;

                    // A URL that already starts with the site URL is used as it is. Otherwise the
                    // site URL, minus any trailing slash, is put in front of the link so the two
                    // join with a single slash.
                    if (!string.IsNullOrEmpty(link) && link.StartsWith(link1))
                    {
                        w.WriteAttributeString("pageUrl", link);

                        // preview-url is requested only outside preview runs, since each call to
                        // CreatePreviewUrl zips and uploads the page.
                        if (!isPreview)
                        {
                            string previewUrl = CreatePreviewUrl(link);
                            if (!string.IsNullOrEmpty(previewUrl))
                            {
                                w.WriteAttributeString("preview-url", previewUrl);
                            }
                        }
                    }
                    else
                    {
                        if (link1.EndsWith("/"))
                        {
                            link1 = link1.Substring(0, link1.Length - 1);
                        }
                        w.WriteAttributeString("pageUrl", link1 + link);

                        if (!isPreview)
                        {
                            string previewUrl = CreatePreviewUrl(link1 + link);
                            if (!string.IsNullOrEmpty(previewUrl))
                            {
                                w.WriteAttributeString("preview-url", previewUrl);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If resolving the URL throws, the external URL for the source language is
                    // tried. Only when that is also empty is the first exception logged, and no
                    // URL is written.
                    string externalPageUrl = ContentExternalUrl(ContentReference.Parse(pageLink), sourceLanguage, true);
                    if (!string.IsNullOrWhiteSpace(externalPageUrl))
                    {
                        w.WriteAttributeString("pageUrl", externalPageUrl);

                        if (!isPreview)
                        {
                            string previewUrl = CreatePreviewUrl(externalPageUrl);
                            if (!string.IsNullOrEmpty(previewUrl))
                            {
                                w.WriteAttributeString("preview-url", previewUrl);
                            }
                        }
                    }
                    else
                    {
                        log(3, "Exception getting page url", "generateDocument()", ex);
                    }
                }
            }
            else if (pageType!= null && pageType.Equals("Block"))
            {
                try
                {
                    // Blocks use the preview-mode URL with no language given. A null URL writes no
                    // attributes.
                    string link = UrlResolver.Current.GetUrl(ContentReference.Parse(pageLink), null, new VirtualPathArguments() { ContextMode = ContextMode.Preview });
                    if (link != null)
                    {
                        string link1 = SiteDefinition.Current.SiteUrl.AbsoluteUri;

                        if (link1.EndsWith("/"))
                        {
                            link1 = link1.Substring(0, link1.Length - 1);
                        }
                        w.WriteAttributeString("pageUrl", link.StartsWith(link1) ? link : link1 + link);

                        if (!isPreview)
                        {
                            string previewUrl = CreatePreviewUrl(link.StartsWith(link1) ? link : link1 + link);
                            if (!string.IsNullOrEmpty(previewUrl))
                            {
                                w.WriteAttributeString("preview-url", previewUrl);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log(3, "Exception getting block url", "generateDocument()", ex);
                }
            }
            else
            {
                // Only these five catalog types get URL attributes; any other type gets none.
                // pageType cannot be null here, because null went to the Page branch.
                if (pageType.Equals("Product") || pageType.Equals("Variation") || pageType.Equals("Node") || pageType.Equals("Package") || pageType.Equals("Bundle"))
                {
                try
                {
                    string link = UrlResolver.Current.GetUrl(ContentReference.Parse(pageLink));
                    string link1 = SiteDefinition.Current.SiteUrl.AbsoluteUri;

                    if (!string.IsNullOrEmpty(link) && link.StartsWith(link1))
                    {
                        w.WriteAttributeString("pageUrl", link);

                        if (!isPreview)
                        {
                            string previewUrl = CreatePreviewUrl(link);
                            if (!string.IsNullOrEmpty(previewUrl))
                            {
                                w.WriteAttributeString("preview-url", previewUrl);
                            }
                        }
                    }
                    else
                    {
                        if (link1.EndsWith("/"))
                        {
                            link1 = link1.Substring(0, link1.Length - 1);
                        }
                        w.WriteAttributeString("pageUrl", link1 + link);

                        if (!isPreview)
                        {
                            string previewUrl = CreatePreviewUrl(link1 + link);
                            if (!string.IsNullOrEmpty(previewUrl))
                            {
                                w.WriteAttributeString("preview-url", previewUrl);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string externalPageUrl = ContentExternalUrl(ContentReference.Parse(pageLink), sourceLanguage, true);
                    if (!string.IsNullOrWhiteSpace(externalPageUrl))
                    {
                        w.WriteAttributeString("pageUrl", externalPageUrl);

                        if (!isPreview)
                        {
                            string previewUrl = CreatePreviewUrl(externalPageUrl);
                            if (!string.IsNullOrEmpty(previewUrl))
                            {
                                w.WriteAttributeString("preview-url", previewUrl);
                            }
                        }
                    }
                    else
                    {
                        log(3, "Exception getting product url", "generateDocument()", ex);
                    }
                    }
                }

            }

            // Each property except productURL becomes one property element. Values are turned into
            // XML strings, and any CDATA markers inside them are renamed to cdata tags, because a
            // CDATA section cannot contain ]]> and would end early.
            foreach (TranslatableProperty trProp in properties)
            {
                if (!trProp.name.Equals("productURL"))
                {
                    if (trProp.propertyDataObject == null)
                    {
                        w.WriteStartElement("property");
                        // StringLength is written only when it is set and is not "0".
                        if (!string.IsNullOrWhiteSpace(trProp.stringLength) && !trProp.stringLength.Equals("0"))
                        {
                            w.WriteAttributeString("StringLength", trProp.stringLength);
                        }
                        w.WriteAttributeString("name", trProp.name);
                        string str = BuildInProperty.BasicStringHandler.TranslateToXml(trProp.value);
                        str = str.Replace("<![CDATA[", "<cdata>");
                        str = str.Replace("]]>", "</cdata>");
                        w.WriteCData(str);
                        w.WriteEndElement();
                    }
                    else
                    {
                        // Properties backed by PropertyData skip the three names below and any
                        // value whose text is empty. A registered handler serializes the value;
                        // otherwise the basic string handler does.
                        var propData = (PropertyData)trProp.propertyDataObject;

                        if (!(trProp.name.Equals("ExtensionContentFunctionProperty") || trProp.name.Equals("PersonalizationData") || trProp.name.Equals("ExtensionPageProperty"))) {
                            if (propData.Value != null && propData.Value.ToString().Length > 0)
                            {
                                var phRepo = ServiceLocator.Current.GetInstance<IPropertyHanderRepository>();
                                var handler = phRepo.FindHandler(propData.GetType());
                                string value = propData.Value.ToString();
                                if (handler != null)
                                {
                                    value = phRepo.InvokeToXml(handler, propData);
                                }
                                else
                                {
                                    value = BuildInProperty.BasicStringHandler.TranslateToXml(propData.Value);
                                }
                                value = value.Replace("<![CDATA[", "<cdata>");
                                value = value.Replace("]]>", "</cdata>");
                                w.WriteStartElement("property");
                                w.WriteAttributeString("name", trProp.name);
                                string inStringLenth = null;
                                // StringLength comes from the property itself, else from the
                                // configured property with the same definition ID, else 255 for
                                // String properties. Other types get no attribute.
                                if (!string.IsNullOrWhiteSpace(trProp.stringLength) && !trProp.stringLength.Equals("0"))
                                {
                                    inStringLenth = trProp.stringLength;
                                }
                                else
                                {
                                    foreach (PageProperty pp in innerList)
                                    {
                                        if (pp.propertyId == propData.PropertyDefinitionID)
                                        {
                                            inStringLenth = pp.stringLength;
                                            break;
                                        }
                                    }
                                }
                                if (inStringLenth != null)
                                {
                                    w.WriteAttributeString("StringLength", inStringLenth);
                                }
                                else if (propData.Type.ToString().Equals("String"))
                                {
                                    w.WriteAttributeString("StringLength", "255");
                                }
                                // Values of this one property value type are written unescaped
                                // inside a root element, with name tags renamed to notname,
                                // instead of as CDATA. The value must therefore already be
                                // well-formed XML.
                                if (propData.PropertyValueType.Name != null && propData.PropertyValueType.Name.Equals("Ixvodor.Corporate.Extensions.Modules.Edit"))
                                {
                                    value = value.Replace("<name>", "<notname>");
                                    value = value.Replace("</name>", "</notname>");
                                    w.WriteRaw("<root>" + value + "</root>");
                                }
                                else
                                {
                                    w.WriteCData(value);
                                }

                                w.WriteEndElement();
                            }
                        }
                    }
                }
            }
            // Closes the page element; the flush and the closing pages element follow.
            w.WriteEndElement();

            w.Flush();
            w.WriteEndElement(); //Pages
            w.WriteEndDocument(); //End
            w.Flush();
            return stream;
        }

        public static TalbeRio.Connect.RestClient.GCExchange GetGCExchange()
        {
            // Builds a PSS REST client from four stored settings. Without an API key or URL it
            // returns null; the connector ID and user agent may be missing and are then passed as
            // null.
            var settings = getGLSettings();
            var pssApiKey = settings.Find(s => s.name.Equals(Constants.GLSETTING_PSS_API))?.value;
            var pssUrl = settings.Find(s => s.name.Equals(Constants.GLSETTING_PSS_URL))?.value;
            var pssConnId = settings.Find(s => s.name.Equals(Constants.GLSETTING_PSS_CONNECTOR_ID))?.value;
            var userAgent = settings.Find(s => s.name.Equals(Constants.GLSETTING_USER_AGENT))?.value;

            if (string.IsNullOrWhiteSpace(pssApiKey) || string.IsNullOrWhiteSpace(pssUrl))
            {
                return null;
            }
            var config = TalbeRio.Connect.RestClient.GCConfig.CreateGCConfigWithApiKey(pssUrl, pssApiKey, pssConnId, userAgent);
            return new TalbeRio.Connect.RestClient.GCExchange(config);
        }


        /// <summary>
        /// Build preview url from page url via PSS
        /// </summary>
        /// <param name="pageUrl"></param>
        /// <returns>null if preview is disabled or failed</returns>
        private static string CreatePreviewUrl(string pageUrl)
        {
            try
            {
                var settings = getGLSettings();
                var enablePreview = settings.Where(x => x.name.Equals(Constants.GLSETTING_PSS_ENABLED)).FirstOrDefault();
                // Preview runs only when the enabled setting is "1" or "true" in any case.
                // Otherwise a log line is written and null is returned.
                if (enablePreview != null && enablePreview.value != null)
                {
                    if ((enablePreview.value.Equals("1")) || (enablePreview.value.ToLower().Equals("true")))
                    {
                        // A null exchange, caused by missing PSS settings, makes the next call
                        // throw. The catch below logs that, and the result is null.
                        var gcExchange = GetGCExchange();
                        log(1, gcExchange.getConfig().apiUrl, "CreatePreview(" + pageUrl + ")");

                        // GLPss.CreateZip packs the page at pageUrl into a local zip, which is
                        // uploaded as ZIP context. The upload's result is the preview URL
                        // returned.
                        string archiveFilepath = TalbeRio.Connect.Pss.GLPss.CreateZip(pageUrl);
                        TalbeRio.Connect.RestClient.Request.UploadFileContextRequest req = new TalbeRio.Connect.RestClient.Request.UploadFileContextRequest(archiveFilepath, TalbeRio.Connect.RestClient.Request.UploadFileContextRequest.ContextType.ZIP);
                        var previewUrl = gcExchange.uploadContext(req);
                        var cleanup = settings.Where(x => x.name.Equals(Constants.GLSETTING_PSS_CLEANUP)).FirstOrDefault();
                        // A missing cleanup setting, or the value "1", deletes the zip. Any other
                        // value keeps it and logs its local path.
                        if (cleanup == null || cleanup.value.Equals("1"))
                        {
                            System.IO.File.Delete(archiveFilepath);
                            log(1, "Preview:" + previewUrl + ". Zip removed", "CreatePreview(" + pageUrl + ")");
                        }
                        else
                        {
                            log(1, "Preview:" + previewUrl + ". Local:" + archiveFilepath, "CreatePreview(" + pageUrl + ")");
                        }
                        return previewUrl;
                    }
                }
                log(1, "Preview generation disabled", "CreatePrewviewUrl");
            }
            catch (Exception e)
            {
                log(3, "Cannot create preview url: " + pageUrl, e);
            }
            return null;
        }

        public static bool CheckPssConnection()
        {
            // Returns true whenever GetGCExchange does not throw, even when it returns null
            // because the key or URL is blank. Exceptions from reading the settings reach the
            // caller.
            GetGCExchange();
            return true;
        }
    }
}
