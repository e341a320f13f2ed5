/*
 * Writes translated text back into EPiServer content properties and drives the import of
 * translated pages. importInnerBlock follows an '@'-separated path from a block property down to
 * one value and sets it. The path can lead into list items, link collections, XHTML fragments or
 * nested blocks, and nested blocks are handled by recursion. copyPageProperties fills a new page's
 * properties from a language branch. It recurses into blocks and applies rules for
 * translatability, required values, the URL segment and the external URL. ImportPage splits a
 * payload into items, works out each item's post-translation action and language, and hands each
 * item to another ImportPage overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using EPiServer.Data;
using EPiServer;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Core;
using System.Text;
using EPiServer.ServiceLocation;
using System.Reflection;
using EPiServer.Logging;
using System.Collections.Generic;
using System.Linq;
using TalbeRio.Translation.PropertyHandlers;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using TalbeRio.Connect.Model;
using EPiServer.Web.Routing;
using EPiServer.Core.Html;
using EPiServer.Security;
using System.IO.Packaging;
using EPiServer.Core.Html.StringParsing;
using static EPiServer.Shell.UI.Translation;
using System.Collections;
using System.Reflection;
using EPiServer.SpecializedProperties;
using EPiServer.SpecializedProperties;
using EPiServer.Core;
using TalbeRio.Translation.Common;
using EPiServer.Web.Routing;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {

        /// <summary>
        /// Sets one translated value inside a block by walking an '@' path. For
        /// "Teaser@Items@3@Heading", the base is "Teaser" and the postfix is "Items@3@Heading"; the
        /// Heading member of element 3 of the Items list then receives propValue. Once the first
        /// segment of the postfix is split off, the remaining shapes are list items, link
        /// collections, XHTML fragments and plain leaf properties. Any other postfix is passed back
        /// into this method, with the block's own property collections, so blocks nested at any
        /// depth are reached.
        /// </summary>
        private static void importInnerBlock(string propertyName, PropertyDataCollection props2, string propValue, PropertyDataCollection originalProps)
        {
            string basePropertyName = propertyName.Split('@')[0];
            // With no '@' in the name, IndexOf returns -1 and Substring(0) yields the whole name,
            // so the postfix equals the base name.
            string postfix = propertyName.Substring(propertyName.IndexOf("@") + 1);
            // continue only if it's a block
            PropertyData pd = props2[basePropertyName];
            log((int)LogLevel.Debug, "Block: " + basePropertyName + ", type:" + pd.Type.ToString() + ", postfix:" + postfix, "importPage");
            // Matches on the name of the PropertyDataType, so only block-typed properties go on;
            // any other property returns without a change and without a log entry.
            if (pd.Type.ToString().IndexOf("Block") >= 0)
            {
                try
                {
                    var blockProps = (ContentData)pd.Value;
                    // The original collection is kept alongside the working one: it decides
                    // whether the list branch applies and supplies the template when the working
                    // list is empty.
                    var originalBlockProps = (ContentData)originalProps[basePropertyName].Value;

                    // Index greater than 0 means the postfix still contains a further path, such
                    // as "Links@2@Text"; a bare name like "Heading" goes to the leaf branch
                    // further down.
                    if (postfix.IndexOf("@") > 0)
                    {
                        //if postfix contains @ that means the propertyis complex with loop inside like in LinkItencollection
                        string collectionPropertyName = postfix.Split('@')[0];
                        object o = blockProps.Property[collectionPropertyName].Value;

                        // The list test looks at the original block's value, not the working one,
                        // and lists of content references are sent on to the later branches.
                        if (blockProps.Property[collectionPropertyName] != null &&
                            originalBlockProps.Property[collectionPropertyName].Value is IList &&
                            !(originalBlockProps.Property[collectionPropertyName].Value is IList<ContentReference>))
                        {
                            //this is list, iterate
                            string[] innerPropPath = postfix.Split('@');

                            //create new item copy if it is empty
                            if (o == null)
                            {
                                // When the working list is null it is replaced by a copy of the
                                // original list, or by an empty list. An empty list has no element
                                // whose index can match, so nothing is set.
                                var cloned = originalBlockProps.Property[collectionPropertyName].Value == null ? new List<object>() : CloneObject(originalBlockProps.Property[collectionPropertyName].Value) as IList;
                                blockProps.Property[collectionPropertyName].Value = cloned;
                            }
                            IList inner_CP = (blockProps.Property[collectionPropertyName].Value as IList);

                            // Enumerates a snapshot copy, so assigning into inner_CP inside the
                            // loop does not invalidate the enumeration.
                            foreach (var objInCollection in inner_CP.Cast<object>().ToList())
                            {

                                // Segment 1 is the element index, e.g. 3 in "Items@3@Heading".
                                // IndexOf compares by equality and returns the first equal
                                // element. A non-numeric segment makes int.Parse throw, and the
                                // outer catch handles it.
                                if (inner_CP.IndexOf(objInCollection) == int.Parse(innerPropPath[1]))
                                {
                                    // A two-segment path such as "Tags@1" replaces the element
                                    // itself with the raw string.
                                    if (innerPropPath.Length == 2)
                                    {
                                        // its simple list
                                        inner_CP[inner_CP.IndexOf(objInCollection)] = propValue;
                                    }
                                    else
                                    {
                                        //process inner properties
                                        foreach (PropertyInfo pInfo in objInCollection.GetType().GetProperties())
                                        {

                                            // Segment 2 names a public property of the element,
                                            // matched by exact, case-sensitive name through
                                            // reflection.
                                            if (pInfo.Name.Equals(innerPropPath[2]))
                                            {
                                                if (pInfo.CanWrite)
                                                {
                                                    var currVal = pInfo.GetValue(objInCollection);
                                                    // The type is compared exactly, so only properties
                                                    // declared as XhtmlString get the text wrapped as
                                                    // XHTML.
                                                    if (pInfo.PropertyType.Equals(typeof(XhtmlString)))
                                                    {
                                                        EPiServer.Core.XhtmlString xhtml = new XhtmlString(propValue);
                                                        pInfo.SetValue(objInCollection, xhtml);
                                                    }
                                                    else if (pInfo.PropertyType.Equals(typeof(LinkItemCollection)))
                                                    {
                                                        // Segment 3 is the link index. A postfix ending in
                                                        // "@text" (any case) sets the link Text; every other
                                                        // ending sets Title. Example: "Items@0@Links@2@Text"
                                                        // sets Text on link 2 of element 0.
                                                        LinkItemCollection links = pInfo.GetValue(objInCollection) as LinkItemCollection;
                                                        foreach (LinkItem link in links)
                                                        {
                                                            if (links.IndexOf(link) == int.Parse(innerPropPath[3]))
                                                            {
                                                                if (postfix.ToLower().EndsWith("@text")) { links[links.IndexOf(link)].Text = propValue; }
                                                                else { links[links.IndexOf(link)].Title = propValue; }
                                                            }
                                                        }
                                                        pInfo.SetValue(objInCollection, links);
                                                    }
                                                    else if (pInfo.PropertyType.Equals(typeof(IList<string>)))
                                                    {
                                                        // The replacement goes into a fresh List<string>
                                                        // copy, which is assigned back; the list instance
                                                        // read from the element is not itself changed.
                                                        // Example: "Items@0@Tags@1" puts propValue at
                                                        // position 1.
                                                        IList<string> stringList = pInfo.GetValue(objInCollection) as IList<string>;
                                                        List<string> newList = new List<string>();
                                                        newList.AddRange(stringList);
                                                        foreach (string link in stringList)
                                                        {
                                                            if (stringList.IndexOf(link) == int.Parse(innerPropPath[3]))
                                                            {
                                                                newList[stringList.IndexOf(link)] = propValue;
                                                            }
                                                        }
                                                        pInfo.SetValue(objInCollection, newList);
                                                    }
                                                    else if (currVal is IList)
                                                    {
                                                        // For any other list-valued member, segment 3 picks
                                                        // the item and segment 4 names that item's member.
                                                        // Example: "Items@0@Rows@1@Body" sets Body on row 1.
                                                        IList currValList = currVal as IList;
                                                        foreach (object collObj in currValList)
                                                        {
                                                            if (currValList.IndexOf(collObj) == int.Parse(innerPropPath[3]))
                                                            {
                                                                foreach (PropertyInfo sInfo in collObj.GetType().GetProperties())
                                                                {
                                                                    if (sInfo.Name.Equals(innerPropPath[4]))
                                                                    {
                                                                        if (sInfo.PropertyType.Equals(typeof(XhtmlString)))
                                                                        {
                                                                            EPiServer.Core.XhtmlString xhtml = new XhtmlString(propValue);
                                                                            sInfo.SetValue(collObj, xhtml);
                                                                        }
                                                                        else if (sInfo.PropertyType.Equals(typeof(IList<string>)))
                                                                        {
                                                                            // A string list one level deeper uses segment 5 as
                                                                            // its index, e.g. "Items@0@Rows@1@Tags@2".
                                                                            IList<string> stringList = sInfo.GetValue(collObj) as IList<string>;
                                                                            List<string> newList = new List<string>();
                                                                            newList.AddRange(stringList);
                                                                            foreach (string link in stringList)
                                                                            {
                                                                                if (stringList.IndexOf(link) == int.Parse(innerPropPath[5]))
                                                                                {
                                                                                    newList[stringList.IndexOf(link.ToString())] = propValue;
                                                                                }
                                                                            }
                                                                            sInfo.SetValue(collObj, newList);
                                                                        }
                                                                        else
                                                                        {
                                                                            // Any other member type receives the raw string. If
                                                                            // the types don't match, SetValue throws and the
                                                                            // outer catch logs the failure.
                                                                            sInfo.SetValue(collObj, propValue);
                                                                        }
                                                                    }

                                                                }
                                                            }
                                                        }

                                                        // Items were changed in place; the same list
                                                        // instance is assigned back to the member.
                                                        pInfo.SetValue(objInCollection, currValList);


                                                    }
                                                    else
                                                    {
                                                        // Writable members of any other type receive
                                                        // propValue as given.
                                                        pInfo.SetValue(objInCollection, propValue);
                                                    }
                                                }
                                                else
                                                {
                                                    log((int)LogLevel.Debug, "Not writable. Skipping", "ImportPage()");
                                                }

                                            }

                                        }

                                    }

                                }
                            }
                            // Writes the list back through the block's property so the block's
                            // value reflects the changes made to the elements.
                            blockProps.Property[collectionPropertyName].Value = inner_CP;
                        }
                        else if (blockProps.Property[collectionPropertyName] != null &&
                            blockProps.Property[collectionPropertyName].Value is LinkItemCollection)
                        {

                            // This branch is reached only when the list test above fails and the
                            // working value is a LinkItemCollection. "Links@2@Title" sets Title on
                            // link 2, "Links@2@Text" sets Text, and any other member name is
                            // ignored. Links are changed in place, with no reassignment.
                            string[] innerPropPath = postfix.Split('@');
                            LinkItemCollection c = blockProps.Property[collectionPropertyName].Value as LinkItemCollection;
                            foreach (LinkItem link in c)
                            {

                                if (c.IndexOf(link) == int.Parse(innerPropPath[1]))
                                {

                                    if (innerPropPath[2].Equals("text", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        link.Text = propValue;
                                    }
                                    else if (innerPropPath[2].Equals("title", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        link.Title = propValue;
                                    }
                                }
                            }

                        }
                        else if (blockProps.Property[collectionPropertyName] is PropertyXhtmlString)
                        {
                            // Rebuilds the XHTML as a list of segments in which the fragment index
                            // counts entries. Each embedded content fragment is its own entry;
                            // runs of other fragments are merged into one text entry, and
                            // whitespace-only runs are dropped. Example: [text "A", block C, text
                            // "B", text "C"] gives ["A", C, "BC"].
                            PropertyXhtmlString propxBlockProps = blockProps.Property[collectionPropertyName] as PropertyXhtmlString;
                            List<string> fragments = new List<string>();
                            if (propxBlockProps.XhtmlString != null)
                            {
                                StringBuilder fragment = new StringBuilder("");
                                foreach (IStringFragment fr in propxBlockProps.XhtmlString.Fragments)
                                {
                                    if (fr is ContentFragment)
                                    {
                                        if (!string.IsNullOrWhiteSpace(fragment.ToString()))
                                        {
                                            fragments.Add(fragment.ToString());
                                        }
                                        fragments.Add(fr.InternalFormat);
                                        fragment = new StringBuilder("");
                                    }
                                    else
                                    {
                                        fragment.Append(fr.InternalFormat);
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(fragment.ToString()))
                                {
                                    fragments.Add(fragment.ToString());
                                }
                            }
                            //gets @fragment3
                            int index = int.Parse(postfix.Substring(postfix.IndexOf("@fragment") + ("@fragment").Length));
                            // The index comes from the digits after "@fragment", so
                            // "Body@fragment2" replaces "BC" in the example above. A null
                            // XhtmlString leaves the list empty, and an out-of-range index throws
                            // into the outer catch.
                            fragments[index] = propValue;
                            // The entries are joined with single spaces, and the resulting string
                            // becomes the property's new value.
                            blockProps.Property[collectionPropertyName].Value = string.Join(" ", fragments.ToArray());
                        }
                        else
                        {
                            //recursive call in case of another block
                            importInnerBlock(postfix, blockProps.Property, propValue, originalBlockProps.Property);
                        }

                    }
                    else
                    {
                        // Leaf case: the property whose name equals the postfix exactly is
                        // updated. A registered handler, found by the property's runtime type,
                        // converts the XML text into the stored value. Without a handler, only
                        // property types whose type name contains "string" or "String" take the
                        // raw text; all others are left unchanged.
                        foreach (PropertyData pData in blockProps.Property)
                        {
                            if (pData.Name.Equals(postfix))
                            {
                                IPropertyTranslationHandler rh = ServiceLocator.Current.GetInstance<IPropertyHanderRepository>().FindHandler(pData.GetType());
                                if (rh != null)
                                {
                                    object parsedValue = ServiceLocator.Current.GetInstance<IPropertyHanderRepository>().InvokeFromXml(rh, propValue);
                                    pData.Value = parsedValue;
                                }
                                else if (pData.GetType().ToString().IndexOf("string") >= 0 || pData.GetType().ToString().IndexOf("String") >= 0)
                                {
                                    pData.Value = propValue;
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any failure on this path is logged as a warning and swallowed, so the caller
                    // carries on with other properties. Changes already made before the failure
                    // stay in place.
                    log((int)LogLevel.Warning, "Exception importing nested property '" + propertyName, "ImportPage()", ex);
                }
            }
        }

        /// <summary>
        /// Copies language-specific values from the language branch into newPage and returns that
        /// same collection. original supplies the master definitions and fallback values, langBr
        /// the existing branch values, and newPage is written to. If there is no language branch,
        /// newPage comes back untouched.
        /// </summary>
        public static PropertyDataCollection copyPageProperties(PropertyDataCollection original, PropertyDataCollection langBr, PropertyDataCollection newPage, GLConfiguration config, string nameInUrl, string simpleAddress, string whatToCopy, int contentTypeId)
        {
            if (langBr == null)
            {
                return newPage;
            }
            // Holds the per-content-type translatability settings; they are consulted only when
            // whatToCopy is "exceptnotrans".
            List<PageProperty> translatingData = getConfiguredPageProperties();
            // iterate thru the keys of the ORIGINAL page
            foreach (String key in original.Keys)
            {
                // if it's an InnerBlock
                if (original[key].Type.ToString().IndexOf("Block") >= 0)
                {
                    var originalBr = (ContentData)original[key].Value;
                    var langBrBr = (ContentData)langBr[key].Value;
                    var newPageBr = (ContentData)newPage[key].Value;

                    // Recursion on the block's own collections writes straight into
                    // newPageBr.Property, because that same collection is what the call returns.
                    PropertyDataCollection fields = copyPageProperties(originalBr.Property, langBrBr.Property, newPageBr.Property, config, nameInUrl, simpleAddress, whatToCopy, contentTypeId);

                    foreach (PropertyData pd in fields)
                    {
                        newPageBr.Property[pd.Name].Value = pd.Value;
                    }
                    // Reassigns the block so the page property holds the updated block instance.
                    newPage[key].Value = newPageBr;
                    try
                    {
                        // The block value may not cast to IContent, or reading its name may fail;
                        // the catch then logs the message without a name.
                        log((int)LogLevel.Debug, "Copied props of inner block '" + ((IContent)original[key].Value).Name + "'", "CopyPageProperties()");
                    }
                    catch (System.Exception)
                    {
                        log((int)LogLevel.Debug, "Copied props of inner block.", "CopyPageProperties()");

                    }
                }
                else if ((original[key].IsMetaData == false && original[key].IsPropertyData == true &&
                        original[key].IsLanguageSpecific == true) ||
                        (config.copyUrl > 0 && key.Equals("PageURLSegment")) || key.ToLower().Equals("pageexternalurl"))
                {
                    // doesn't copy meta-data or non-language-specific fields
                    object originalValue = langBr[key].Value;
                    // The first configured entry that matches the content type decides the
                    // property's translatability. It matches either by property definition ID, or
                    // with propertyId 0 for the page-name keys. Properties with no matching entry
                    // stay translatable.
                    bool translatable = true;
                    if (whatToCopy != null && whatToCopy.Equals("exceptnotrans"))
                    {
                        foreach (PageProperty o in translatingData)
                        {
                            if ((o.contentTypeId == contentTypeId && o.propertyId == original[key].PropertyDefinitionID) ||
                                (o.contentTypeId == contentTypeId && o.propertyId == 0 && (key.ToLower().Equals("pagename") || key.ToLower().Equals("glpagename"))))
                            {
                                if (!o.translatable)
                                {
                                    translatable = false;
                                }
                                break;
                            }
                        }
                    }
                    if (!translatable)
                    {
                        // A non-translatable property starts from null. String-typed properties
                        // later turn this into "", and the required-property rule below can still
                        // fill it from the master.
                        originalValue = null;
                    }
                    // The URL segment is also copied when copyUrl is positive, even if the
                    // property isn't language-specific. A non-null nameInUrl overrides the branch
                    // value.
                    if (key.Equals("PageURLSegment"))
                    {
                        if (nameInUrl != null)
                        {
                            originalValue = nameInUrl;
                        }
                    }
                    else if (key.ToLower().Equals("pageexternalurl"))
                    {
                        // The external URL always comes from simpleAddress, with "" when none is
                        // given.
                        originalValue = (simpleAddress != null) ? simpleAddress : "";
                    }
                    else if (original[key].IsRequired == true)
                    {
                        // A required property whose branch value is empty falls back to the master
                        // value, or to "" when both are empty. Example: branch Heading "" and
                        // master "Hello" gives "Hello".
                        if (langBr[key].Value == null || string.IsNullOrEmpty(langBr[key].Value.ToString()))
                        {
                            if (original[key].Value == null || string.IsNullOrEmpty(original[key].Value.ToString()))
                            {
                                originalValue = "";
                            }
                            else
                            {
                                originalValue = original[key].Value;
                            }
                        }
                    }
                    // Values whose text contains "Castle.Proxies" are not copied, so newPage keeps
                    // whatever it already held for that key.
                    if (!(originalValue != null && originalValue.ToString().IndexOf("Castle.Proxies") >= 0))
                    {
                        if (originalValue == null)
                        {
                            //workaround for Episerver bug in picking string type with null value
                            if (original[key].Type.ToString().IndexOf("string", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                originalValue = "";
                            }
                        }

                        string originalValueString = originalValue != null ? originalValue.ToString() : null;

                        // XHTML properties are replaced by a writable clone before the value is
                        // set. Empty or whitespace text becomes a new empty XhtmlString, and other
                        // text is wrapped as XHTML.
                        if (string.IsNullOrWhiteSpace(originalValueString) && original[key] is PropertyXhtmlString)
                        {
                            newPage[key] = ((PropertyXhtmlString)newPage[key]).CreateWritableClone();
                            newPage[key].Value = new XhtmlString().CreateWritableClone();
                        }
                        else if (original[key] is PropertyXhtmlString)
                        {
                            newPage[key] = ((PropertyXhtmlString)newPage[key]).CreateWritableClone();
                            newPage[key].Value = new XhtmlString(originalValue != null ? originalValue.ToString() : "").CreateWritableClone();
                        }
                        else
                        {
                            // All other types receive the chosen value as is, including null for
                            // non-string types.
                            newPage[key].Value = originalValue;
                        }
                    }
                }
            }
            return newPage;
        }

        /// <summary>
        /// Imports every item in a translation payload and returns the status from the last item
        /// that reached the import call. Items skipped for want of a language don't change the
        /// result.
        /// </summary>
        public static int ImportPage(TalbeRio.Connect.Model.Target target, byte[] data, ref StringBuilder mailErrorMessage, ref StringBuilder mailSuccessMessage)
        {
            // Stays ImportError if the payload has no items or every item is skipped.
            int returnvalue = (int)TranslationStatus.ImportError;
            string xml = System.Text.Encoding.UTF8.GetString(data);
            foreach (TranslationXmlItem page in GeneralMethods.GetAllPages(data))
            {
                // A new job record is built for each item. Its job name, page name and remote id
                // come from the target, so all items of one payload share them.
                TalbeRioJobItem job = new TalbeRioJobItem();
                TalbeRio.Translation.Common.Database.TalbeRioJob glj = new TalbeRio.Translation.Common.Database.TalbeRioJob();
                PostTranslationAction pta = PostTranslationAction.NONE;

                try
                {
                    if (page.PostAction != null)
                    {
                        // Enum.Parse here is case-sensitive. An unknown action is logged and
                        // treated as NONE rather than stopping the item.
                        pta = (PostTranslationAction)Enum.Parse(typeof(PostTranslationAction), page.PostAction);
                    }
                }
                catch (Exception)
                {
                    log((int)LogLevel.Warning, "Error parsing postTranslationAction [" + page.PostAction + "]", "ImportPage");
                    pta = PostTranslationAction.NONE;
                }

                glj.JobName = target.submissionName;
                job.pageLink = page.pageLink;
                job.pageType = page.pageType;
                job.pageName = target.documentName;
                job.remoteId = target.ticket;

                log((int)LogLevel.Information, "Importing from xml. Type:" + job.pageType + ". Link:" + job.pageLink, "ImportPage()");

                job.projectLanguage = page.ProjectLanguage;
                // The item's own language wins. Otherwise the target locale is mapped to an
                // EPiServer language, and an unmappable locale skips the item.
                if (String.IsNullOrWhiteSpace(job.projectLanguage))
                {
                    job.projectLanguage = getEPiLanguage(target.targetLocale);
                    if (String.IsNullOrWhiteSpace(job.projectLanguage))
                    {
                        log((int)LogLevel.Error, "Cannot map PD locale [" + target.targetLocale + "] to epi locale. Skipping", "ImportTarget()");
                        continue;
                    }
                }
                // Each call overwrites the previous status. Both message builders are passed by
                // reference so that every item's text accumulates in them.
                returnvalue = ImportPage(glj, job, data, pta, ref mailErrorMessage, ref mailSuccessMessage).status;
            }
            return returnvalue;
        }
    }
} // namespace
