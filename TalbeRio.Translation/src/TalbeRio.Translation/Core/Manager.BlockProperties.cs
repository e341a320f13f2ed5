/*
 * Collects the translatable text of one content item into an ArchiveTranslationJobItem for a
 * translation order. The single method loads the content and walks every property that has a
 * value. Depending on the property's shape (block, list of items, link collection, XHTML string,
 * plain or custom property), it adds TranslatableProperty entries whose names encode the path back
 * to the value as '@'-separated member names and list indexes. Whether a value is sent is first
 * decided by the first configured PageProperty entry that matches the content type and the path or
 * property id. A PreventTranslationAttribute can then veto it, and for several shapes language
 * specificity is also required. After the properties it adds the content name for blocks and
 * media, or a productURL for other content kinds, and it logs failures rather than throwing them.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.Data;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using EPiServer.SpecializedProperties;
using TalbeRio.Connect;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.PropertyHandlers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace TalbeRio.Translation.Core
{        
    public partial class Manager
    {
        #region ProcessPageProperties
        /// <summary>
        /// Given block get all the attributes
        /// </summary>
        /// <param name="pageLink">The unique identifier of the block</param>
        /// <param name="pageType">pageOrBlock</param>
        /// <param name="sourceLanguage">The language of the order</param>
        /// <returns>The populated ArchiveTranslationJobItem</returns>
        private static ArchiveTranslationJobItem ProcessBlockProperties(ArchiveTranslationJobItem projectItem, string pageLink, string pageType,
            string sourceLanguage, string targetLanguage, IPropertyDefinitionRepository propRep, List<PageProperty> configuredProps, IPropertyHanderRepository propHandler)
        {
            // Any exception from loading or walking the content, including a link that does not
            // resolve, ends the whole walk in the outer catch. Entries added up to that point stay
            // on the item that is returned.
            try
            {
                // The repository comes from the service locator rather than a parameter, so it
                // must be registered before this method runs.
                IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();
                // The same link is loaded twice: as IContent for the property collection, type id
                // and name, and as ContentData, which is only handed to getStringLength below.
                var currentPage = repo.Get<IContent>(PageReference.Parse(pageLink));
                var currentBlock = repo.Get<ContentData>(ContentReference.Parse(pageLink));
                // Public CLR properties of the runtime content type. They are later matched by the
                // EPiServer property name to read PreventTranslation and CultureSpecific
                // attributes; when no CLR property has that name, those attribute checks are
                // skipped.
                PropertyInfo[] props = currentPage.GetType().GetProperties();
                // Configured PageProperty entries only apply to this content when their
                // contentTypeId equals this value (one nested case below relaxes this).
                int contentTypeId = currentPage.ContentTypeID;
                // The key of each EPiServer property is also the entry name for XHTML, image,
                // plain and custom properties, so renaming a property changes the names sent out.
                foreach (string name in currentPage.Property.Keys)
                {
                    PropertyData prop = currentPage.Property[name];
                    // Properties with a null value produce no entry and no log line.
                    if (prop.Value != null)
                    {
                        
                        #region PropertyBlock
                        // Block properties are delegated to setPageSubProperties with an empty
                        // prefix; the item it returns replaces projectItem for the rest of the
                        // walk.
                        if (prop.Type.ToString().Equals("Block"))
                        {
                            projectItem = setPageSubProperties(projectItem, sourceLanguage, targetLanguage, configuredProps, prop, "");
                        }
                        #endregion
                        #region Lists
                        else if (prop.Value is IList && !(prop.Value is IList<ContentReference>) && !(prop.Value is string[]))
                        {
                            // Lists other than content reference lists and string arrays are only
                            // walked when the property varies by language; otherwise nothing is
                            // added and nothing is logged.
                            if (prop.IsLanguageSpecific)
                            {
                                var propertyList = prop.Value as IList;
                                foreach (var i in propertyList)
                                {
                                    // Plain string items become entries named Name@index. IndexOf
                                    // returns the first equal item, so two identical strings in
                                    // one list both get the first one's index and therefore the
                                    // same entry name.
                                    if (i is string)
                                    {
                                        projectItem.Properties.Add(new TranslatableProperty(prop.Name + "@" + propertyList.IndexOf(i).ToString(), i?.ToString() ?? "", null));
                                    }
                                    else
                                    {
                                        // For object items each public property is examined on its
                                        // own. The config path is Name@Member without the item
                                        // index, so one setting covers that member on every item
                                        // in the list.
                                        PropertyInfo[] propertyInfos = i.GetType().GetProperties();
                                        foreach (PropertyInfo propertyInfo in propertyInfos)
                                        {
                                            // Translation is on by default; only a matching config
                                            // entry marked not translatable, or the attribute
                                            // check below, turns it off.
                                            bool translatableProperty = true;
                                            // Check the property translatable setting
                                            foreach (PageProperty pageProp in configuredProps)
                                            {
                                                // The first entry with the same content type and
                                                // path decides: a translatable entry stops the
                                                // search leaving true, a non-translatable one sets
                                                // false. Later entries with the same path are never
                                                // consulted.
                                                if (pageProp.contentTypeId == contentTypeId
                                                    && pageProp.name == (prop.Name + "@" + propertyInfo.Name))
                                                {
                                                    if (pageProp.translatable)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        translatableProperty = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            // Checked after the config loop, so PreventTranslation
                                            // overrides a configured translatable entry.
                                            if (propHandler.GetTranslationAttributes(propertyInfo).Any(p => p is PreventTranslationAttribute ))
                                            {
                                                translatableProperty = false;
                                            }
                                            // The member's runtime value picks the link-collection
                                            // and nested-list branches; its declared type name
                                            // picks the string and nested-object branches further
                                            // down.
                                            object val = propertyInfo.GetValue(i);
                                            // A link collection inside an item yields separate
                                            // entries for each link's Text and Title, addressed by
                                            // list index, member name, link index and Text or
                                            // Title.
                                            if (val is LinkItemCollection)
                                            {
                                                var str = val as LinkItemCollection;
                                                // The member-level decision is saved so that each
                                                // link's Text check starts again from it rather than
                                                // from whatever the previous link left.
                                                bool linkTranslatable = translatableProperty;
                                                foreach (var j in str)
                                                {
                                                    if (!string.IsNullOrEmpty(j.Text))
                                                    {
                                                        translatableProperty = linkTranslatable;
                                                        // Link text can be switched off with the path
                                                        // Name@Member@Text; indexes are not part of the
                                                        // config path, so the setting applies to every link.
                                                        foreach (var pp in configuredProps)
                                                        {
                                                            if (pp.contentTypeId == contentTypeId
                                                                && pp.name == (prop.Name + "@" + propertyInfo.Name + "@Text"))
                                                            {
                                                                if (pp.translatable)
                                                                {
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    translatableProperty = false;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        if (translatableProperty)
                                                        {
                                                            // Example: the link at index 0 in member Links of
                                                            // item 2 in list Teasers gives
                                                            // Teasers@2@Links@0@Text.
                                                            projectItem.Properties.Add(new TranslatableProperty
                                                                (prop.Name + "@" + propertyList.IndexOf(i).ToString() + "@" + propertyInfo.Name + "@" + str.IndexOf(j).ToString() + "@Text", j.Text ?? "", null));
                                                        }
                                                        else
                                                        {
                                                            // The log line names the config path, without
                                                            // indexes.
                                                            log(1, prop.Name + "@" + propertyInfo.Name + "@Text is not translatable", "setPageProperties");
                                                        }
                                                    }
                                                    // Title has its own config path, Name@Member@Title,
                                                    // and is only checked when the link has a non-empty
                                                    // title.
                                                    if (!string.IsNullOrEmpty(j.Title))
                                                    {
                                                        foreach (var pp in configuredProps)
                                                        {
                                                            if (pp.contentTypeId == contentTypeId
                                                                && pp.name == (prop.Name + "@" + propertyInfo.Name + "@Title"))
                                                            {
                                                                if (pp.translatable)
                                                                {
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    translatableProperty = false;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        if (translatableProperty)
                                                        {
                                                            // Same key layout as the Text entry, ending in
                                                            // @Title.
                                                            projectItem.Properties.Add(new TranslatableProperty
                                                                (prop.Name + "@" + propertyList.IndexOf(i).ToString() + "@" + propertyInfo.Name + "@" + str.IndexOf(j).ToString() + "@Title", j.Title ?? "", null));
                                                        }
                                                        else
                                                        {
                                                            log(1, prop.Name + "@" + propertyInfo.Name + "@Title is not translatable", "setPageProperties");
                                                        }
                                                    }
                                                }
                                            }
                                            else if (val is IList && !(val is IList<ContentReference>) && !(val is string[]))
                                            {
                                                // A nested list is expanded only when the member
                                                // itself is translatable; otherwise the whole list
                                                // is skipped with a single log line.
                                                if (!translatableProperty)
                                                {
                                                    log(1, prop.Name + "@" + propertyInfo.Name + " is not translatable", "setPageProperties");
                                                }
                                                else
                                                {
                                                    var str = val as IList;
                                                    foreach (var j in str)
                                                    {
                                                        // String items of the nested list get
                                                        // Name@i@Member@j entries; for example list Faq,
                                                        // item 1, member Tags, tag 3 gives Faq@1@Tags@3. The
                                                        // same first-match IndexOf rule applies to
                                                        // duplicates.
                                                        if (j is string)
                                                        {
                                                            projectItem.Properties.Add(new TranslatableProperty(prop.Name + "@" + propertyList.IndexOf(i).ToString() + "@" + propertyInfo.Name + "@" + str.IndexOf(j).ToString(), j?.ToString() ?? "", null));
                                                        }
                                                        else
                                                        {
                                                            // Objects in the nested list are reflected one level
                                                            // deeper, with config path Name@Member@SubMember.
                                                            PropertyInfo[] jpropertyInfos = j.GetType().GetProperties();
                                                            foreach (PropertyInfo jpropertyInfo in jpropertyInfos)
                                                            {
                                                                // The flag is reset for every sub-member, so one
                                                                // sub-member's setting does not carry over to the
                                                                // next.
                                                                translatableProperty = true;
                                                                // Check the property translatable setting
                                                                foreach (PageProperty pageProp in configuredProps)
                                                                {
                                                                    // The condition reduces to: the name matches and
                                                                    // either the type ids are equal with a positive id,
                                                                    // or this content's id is 0 or below, in which case
                                                                    // an entry with any contentTypeId is accepted.
                                                                    if (((contentTypeId > 0
                                                                        && pageProp.contentTypeId == contentTypeId)
                                                                        || contentTypeId <= 0
                                                                        || contentTypeId > 0
                                                                        && pageProp.contentTypeId == contentTypeId)
                                                                        && pageProp.name == (prop.Name + "@" + propertyInfo.Name + "@" + jpropertyInfo.Name))
                                                                    {
                                                                        if (pageProp.translatable)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            translatableProperty = false;
                                                                            break;
                                                                        }
                                                                    }
                                                                }


                                                                // As at member level, PreventTranslation on the
                                                                // sub-member overrides a configured translatable
                                                                // entry.
                                                                if (propHandler.GetTranslationAttributes(jpropertyInfo).Any(p => p is PreventTranslationAttribute))
                                                                {
                                                                    translatableProperty = false;
                                                                }

                                                                if (!translatableProperty)
                                                                {
                                                                    log(1, prop.Name + "@" + propertyInfo.Name + "@" + jpropertyInfo.Name + " is not translatable", "setPageProperties");
                                                                }
                                                                else
                                                                {
                                                                    // Values are only read for sub-members that passed
                                                                    // the translatable checks.
                                                                    object v = jpropertyInfo.GetValue(j);
                                                                    // A list-valued sub-member adds only its string
                                                                    // items, each with the six-part path
                                                                    // Name@i@Member@j@SubMember@k; non-string items are
                                                                    // ignored without logging.
                                                                    if (v is IList && !(v is IList<ContentReference>))
                                                                    {
                                                                        var k = v as IList;
                                                                        foreach (var vv in k)
                                                                        {
                                                                            if (vv is string)
                                                                            {
                                                                                projectItem.Properties.Add(new TranslatableProperty(prop.Name + "@" + propertyList.IndexOf(i).ToString() + "@" + propertyInfo.Name + "@" + str.IndexOf(j).ToString() + "@" + jpropertyInfo.Name + "@" + k.IndexOf(vv).ToString(), vv?.ToString() ?? "", null));

                                                                            }
                                                                        }
                                                                    }
                                                                    else if (jpropertyInfo.PropertyType.Name.IndexOf("string", StringComparison.CurrentCultureIgnoreCase) >= 0
                                                                    && jpropertyInfo.CanRead && jpropertyInfo.CanWrite)
                                                                    {
                                                                        // The string test is a case-insensitive substring
                                                                        // match on the type name, so any type whose name
                                                                        // contains "string", such as XhtmlString, counts;
                                                                        // its ToString() is sent, with null as the empty
                                                                        // string.
                                                                        projectItem.Properties.Add(new TranslatableProperty(prop.Name + "@" + propertyList.IndexOf(i).ToString() + "@" + propertyInfo.Name + "@" + str.IndexOf(j).ToString() + "@" + jpropertyInfo.Name, jpropertyInfo.GetValue(j)?.ToString() ?? "", null));
                                                                    }
                                                                    else if (jpropertyInfo.PropertyType.Name.IndexOf("string", StringComparison.CurrentCultureIgnoreCase) >= 0)
                                                                    {
                                                                        // String-like sub-members that cannot be both read
                                                                        // and written are logged and skipped; sub-members of
                                                                        // other types produce nothing.
                                                                        if (!jpropertyInfo.CanRead || !jpropertyInfo.CanWrite)
                                                                        {
                                                                            log(1, "Not adding " + prop.Name + "@" + propertyInfo.Name + "@" + jpropertyInfo.Name + ". CanRead:" + jpropertyInfo.CanRead.ToString() + ", canWrite:" + jpropertyInfo.CanWrite.ToString(), "setPageProperties");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (propertyInfo.PropertyType.Name.IndexOf("string", StringComparison.CurrentCultureIgnoreCase) >= 0
                                            && propertyInfo.CanRead && propertyInfo.CanWrite)
                                            {
                                                // A direct string-like member of a list item is
                                                // added as Name@i@Member, with a null value sent as
                                                // the empty string, or logged when it is switched
                                                // off.
                                                if (!translatableProperty)
                                                {
                                                    log(1, prop.Name + "@" + propertyInfo.Name + " is not translatable", "setPageProperties");
                                                }
                                                else
                                                {
                                                    projectItem.Properties.Add(new TranslatableProperty(prop.Name + "@" + propertyList.IndexOf(i).ToString() + "@" + propertyInfo.Name, propertyInfo.GetValue(i)?.ToString() ?? "", null));
                                                }
                                            }
                                            else
                                            {
                                                // Remaining members are non-string values, which are
                                                // either dropped or reflected into below.
                                                if (!translatableProperty)
                                                {
                                                    log(1, prop.Name + "@" + propertyInfo.Name + " is not translatable", "setPageProperties");
                                                }
                                                else
                                                {
                                                    if (propertyInfo.PropertyType.Name.IndexOf("string", StringComparison.CurrentCultureIgnoreCase) >= 0)
                                                    {
                                                        // String-like members that are read-only or
                                                        // write-only are logged, and continue moves on to
                                                        // the next member of the same item.
                                                        if (!propertyInfo.CanRead || !propertyInfo.CanWrite)
                                                        {
                                                            log(1, "Not adding " + prop.Name + "@" + propertyInfo.Name + ". CanRead:" + propertyInfo.CanRead.ToString() + ", canWrite:" + propertyInfo.CanWrite.ToString(), "setPageProperties");
                                                            continue;
                                                        }
                                                    }

                                                    // Only complex values are reflected into. Null
                                                    // values are skipped, as are types whose lower-cased
                                                    // name starts with string, bool, int (which covers
                                                    // Int16, Int32 and Int64), long or contentarea, or
                                                    // equals contentreference. For example, an Int32
                                                    // member is skipped, while a member of a custom
                                                    // class type is reflected.
                                                    if (val != null && !propertyInfo.PropertyType.Name.ToLower().StartsWith("string") &&
                                                        !propertyInfo.PropertyType.Name.ToLower().StartsWith("bool") &&
                                                        !propertyInfo.PropertyType.Name.ToLower().StartsWith("int") &&
                                                        !propertyInfo.PropertyType.Name.ToLower().StartsWith("long") &&
                                                        !propertyInfo.PropertyType.Name.ToLower().Equals("contentreference") &&
                                                        !propertyInfo.PropertyType.Name.ToLower().StartsWith("string") &&
                                                        !propertyInfo.PropertyType.Name.ToLower().StartsWith("contentarea"))
                                                    {
                                                        PropertyInfo[] jpropertyInfos = val.GetType().GetProperties();
                                                        foreach (PropertyInfo jpropertyInfo in jpropertyInfos)
                                                        {
                                                            // Each sub-member gets its own flag, starting at
                                                            // true and independent of the member's flag computed
                                                            // above.
                                                            bool jtranslatableProperty = true;
                                                            // Check the property translatable setting
                                                            foreach (PageProperty pageProp in configuredProps)
                                                            {
                                                                // The config path is Name@Member@SubMember with an
                                                                // exact contentTypeId match, unlike the relaxed
                                                                // check used for nested lists.
                                                                if (pageProp.contentTypeId == contentTypeId
                                                                    && pageProp.name == (prop.Name + "@" + propertyInfo.Name + "@" + jpropertyInfo.Name))
                                                                {
                                                                    if (pageProp.translatable)
                                                                    {
                                                                        break;
                                                                    }
                                                                    else
                                                                    {
                                                                        jtranslatableProperty = false;
                                                                        break;
                                                                    }
                                                                }
                                                            }


                                                            if (propHandler.GetTranslationAttributes(jpropertyInfo).Any(p => p is PreventTranslationAttribute))
                                                            {
                                                                jtranslatableProperty = false;
                                                            }

                                                            object jv = jpropertyInfo.GetValue(val);
                                                            // Only string-like, read-write sub-members are sent,
                                                            // as Name@i@Member@SubMember. The key carries the
                                                            // item's list index, but the nested object has no
                                                            // index of its own.
                                                            if (jpropertyInfo.PropertyType.Name.IndexOf("string", StringComparison.CurrentCultureIgnoreCase) >= 0
                                                                 && jpropertyInfo.CanRead && jpropertyInfo.CanWrite)
                                                            {
                                                                if (!jtranslatableProperty)
                                                                {
                                                                    log(1, prop.Name + "@" + propertyInfo.Name + "@" + jpropertyInfo.Name + " is not translatable", "setPageProperties");
                                                                }
                                                                else
                                                                {
                                                                    projectItem.Properties.Add(new TranslatableProperty(prop.Name + "@" + propertyList.IndexOf(i).ToString() + "@" + propertyInfo.Name + "@" + jpropertyInfo.Name, jv?.ToString() ?? "", null));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion                        
                        else if (prop.Value is LinkItemCollection)
                        {
                            // For a top-level link collection, each link with a non-empty Text or
                            // Title gives an entry keyed Name@linkIndex@Text or
                            // Name@linkIndex@Title; the config paths are Name@Text and Name@Title.
                            var lic = prop.Value as LinkItemCollection;
                            foreach (var i in lic)
                            {
                                if (!string.IsNullOrEmpty(i.Text))
                                {
                                    // The flag is rebuilt for every link, so the config, attribute
                                    // and culture checks repeat per link.
                                    bool translatableProperty = true;
                                    foreach (PageProperty pageProp in configuredProps)
                                    {
                                        if (pageProp.contentTypeId == contentTypeId
                                            && pageProp.name == (prop.Name + "@Text"))
                                        {
                                            if (pageProp.translatable)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                translatableProperty = false;
                                                break;
                                            }
                                        }
                                    }

                                    // A CLR property with the same name adds two rules:
                                    // PreventTranslation turns the text off, and otherwise the
                                    // property must carry CultureSpecific to be sent. With no such
                                    // CLR property, only the config decides.
                                    PropertyInfo propertyInfo = props.FirstOrDefault(p => p.Name.Equals(prop.Name));
                                    if (propertyInfo != null)
                                    {
                                        if (propHandler.GetTranslationAttributes(propertyInfo).Any(p => p is PreventTranslationAttribute))
                                        {
                                            translatableProperty = false;
                                        }
                                        else
                                        {
                                            CultureSpecificAttribute cultureSpecificAttribute = (CultureSpecificAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(CultureSpecificAttribute));
                                            translatableProperty = translatableProperty && cultureSpecificAttribute != null;
                                        }
                                    }
                                    if (!translatableProperty)
                                    {
                                        log(1, prop.Name + "@Text is not translatable", "collectPageProperties");
                                    }
                                    else
                                    {
                                        // Example: the third link of property RelatedLinks gives
                                        // RelatedLinks@2@Text; identical links share the first
                                        // one's index.
                                        projectItem.Properties.Add(new TranslatableProperty(
                                        prop.Name + "@" + lic.IndexOf(i).ToString() + "@Text",
                                        i.Text ?? "", null));


                                    }
                                }
                                if (!string.IsNullOrEmpty(i.Title))
                                {
                                    // Title follows the same rules as Text, with its own config
                                    // path Name@Title.
                                    bool translatableProperty = true;
                                    foreach (PageProperty pageProp in configuredProps)
                                    {
                                        if (pageProp.contentTypeId == contentTypeId
                                            && pageProp.name == (prop.Name + "@Title"))
                                        {
                                            if (pageProp.translatable)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                translatableProperty = false;
                                                break;
                                            }
                                        }
                                    }

                                    PropertyInfo propertyInfo = props.FirstOrDefault(p => p.Name.Equals(prop.Name));
                                    if (propertyInfo != null)
                                    {
                                        if (propHandler.GetTranslationAttributes(propertyInfo).Any(p => p is PreventTranslationAttribute))
                                        {
                                            translatableProperty = false;
                                        }
                                        else
                                        {
                                            CultureSpecificAttribute cultureSpecificAttribute = (CultureSpecificAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(CultureSpecificAttribute));
                                            translatableProperty = translatableProperty && cultureSpecificAttribute != null;
                                        }
                                    }
                                    if (!translatableProperty)
                                    {
                                        log(1, prop.Name + "@Title is not translatable", "setPageProperties");
                                    }
                                    else
                                    {
                                        projectItem.Properties.Add(new TranslatableProperty(
                                        prop.Name + "@" + lic.IndexOf(i).ToString() + "@Title",
                                        i.Title ?? "", null));

                                    }
                                }
                            }
                        }
                        else
                        {
                            // Per-property try: an exception here is logged with the property name
                            // and the loop goes on with the next property, unlike the outer catch,
                            // which stops the whole walk.
                            try
                            {
                                bool translatableProperty = true;

                                // Here the config entry is matched by PropertyDefinitionID rather
                                // than by a name path.
                                foreach (PageProperty pageProp in configuredProps)
                                {
                                    if (pageProp.contentTypeId == contentTypeId
                                        && pageProp.propertyId == prop.PropertyDefinitionID)
                                    {
                                        if (pageProp.translatable)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            translatableProperty = false;
                                            break;
                                        }
                                    }
                                }



                                // Attribute lookup is skipped when the content type has no CLR
                                // property of this name.
                                PropertyInfo propertyInfo = props.FirstOrDefault(p => p.Name.Equals(prop.Name));
                                if (propertyInfo != null && propHandler.GetTranslationAttributes(propertyInfo).Any(p => p is PreventTranslationAttribute))
                                {
                                    translatableProperty = false;
                                }

                                // A property that is not language-specific ends up with a false
                                // flag but is not rejected here. The branches below check language
                                // specificity themselves, except the image branch.
                                translatableProperty = translatableProperty && prop.IsLanguageSpecific;
                                #region PropertyXhtmlString
                                // Only language-specific properties that are switched off are
                                // logged and skipped; continue moves to the next property key.
                                if (!translatableProperty && prop.IsLanguageSpecific)
                                {
                                    log(1, prop.Name + " is not translatable", "ProcessBlockProperties");
                                    continue;
                                }
                                if (prop is PropertyXhtmlString)
                                {
                                    PropertyXhtmlString px = prop as PropertyXhtmlString;
                                    StringBuilder xfe = new StringBuilder("");
                                    // XHTML text is only sent when the property varies by language
                                    // and holds a value.
                                    if (px.IsLanguageSpecific && px.XhtmlString != null)
                                    {
                                        int fragmentCounter = 0;

                                        // The result of getStringLength picks the output shape.
                                        // "0" sends each text run as its own entry named
                                        // name@fragmentN. Any other value joins the runs as
                                        // xhtmlfragment elements into a single entry under name,
                                        // which carries that value as its third argument.
                                        string mdef = getStringLength(propertyInfo, prop, currentBlock, targetLanguage);
                                        // For properties whose key starts with
                                        // GLMainBodyDoctypeTes, each text run is wrapped in a
                                        // minimal HTML document before it is sent.
                                        bool hasDoctypeTes = name.StartsWith("GLMainBodyDoctypeTes");
                                        StringBuilder sbbb = new StringBuilder("");
                                        // Consecutive non-content fragments are concatenated
                                        // through their InternalFormat. A ContentFragment ends the
                                        // current run and is not sent itself; runs that are only
                                        // whitespace are dropped.
                                        foreach (var eachFra in px.XhtmlString.Fragments)
                                        {
                                            if (eachFra is ContentFragment)
                                            {
                                                if (!string.IsNullOrWhiteSpace(sbbb.ToString()))
                                                {
                                                    string txt = hasDoctypeTes ? "<!DOCTYPE html><html><head></head><body>" + sbbb.ToString() + "</body></html>" : sbbb.ToString();
                                                    if (mdef.Equals("0"))
                                                    {
                                                        projectItem.Properties.Add(new TranslatableProperty(name + "@fragment" + fragmentCounter.ToString(), txt, null));
                                                    }
                                                    else
                                                    {
                                                        xfe.Append("<xhtmlfragment index=\"" + fragmentCounter.ToString() + "\"><fragment>" + txt + "</fragment></xhtmlfragment>");
                                                    }
                                                    // The counter advances once for a flushed run and
                                                    // again for the content fragment below, so indexes
                                                    // track positions of both. Example: text A, a block,
                                                    // then text B gives A index 0, the block index 1 and
                                                    // B index 2.
                                                    fragmentCounter++;
                                                }
                                                sbbb = new StringBuilder("");
                                                // Advanced even when no run was flushed. Example: a
                                                // block followed by text B gives B index 1.
                                                fragmentCounter++;
                                            }
                                            else
                                            {
                                                sbbb.Append(eachFra.InternalFormat);
                                            }
                                        }

                                        // Flushes the trailing run after the last content
                                        // fragment, or the whole text when there is none; the
                                        // counter is not advanced afterwards.
                                        if (!string.IsNullOrWhiteSpace(sbbb.ToString()))
                                        {
                                            string txt = hasDoctypeTes ? "<!DOCTYPE html><html><head></head><body>" + sbbb.ToString() + "</body></html>" : sbbb.ToString();

                                            if (mdef.Equals("0"))
                                            {
                                                projectItem.Properties.Add(new TranslatableProperty(name + "@fragment" + fragmentCounter.ToString(), txt, null));
                                            }
                                            else
                                            {
                                                xfe.Append("<xhtmlfragment index=\"" + fragmentCounter.ToString() + "\"><fragment>" + txt + "</fragment></xhtmlfragment>");
                                            }
                                        }

                                        // In combined mode the entry is added even when no run had
                                        // text, in which case its value is empty.
                                        if (!mdef.Equals("0"))
                                        {
                                            projectItem.Properties.Add(new
                                                TranslatableProperty
                                                (name, xfe.ToString(), mdef));
                                        }
                                    }
                                }
                                #endregion PropertyXhtmlString
                                #region PropertyImage
                                else if (prop.PropertyValueType != null && prop.PropertyValueType.Name != null
                                    && prop.PropertyValueType.Name.Equals("Ixvodor.Corporate.Extensions.Modules.Edit"))
                                {
                                    // Properties whose value type name equals this string are sent
                                    // as the whole PropertyData, without a length and without the
                                    // language check.
                                    projectItem.Properties.Add(new
                                        TranslatableProperty(name, prop, null));
                                }
                                else
                                {
                                    // Properties with a definition id are sent when they are
                                    // language-specific and either their definition type name
                                    // contains String or string, or a handler is registered for
                                    // their PropertyData type; other types are dropped without
                                    // logging.
                                    if (prop.PropertyDefinitionID > 0)
                                    {
                                        string len = getStringLength(propertyInfo, prop, currentBlock, targetLanguage);
                                        var pD = propRep.Load(prop.PropertyDefinitionID);
                                        if (prop.IsLanguageSpecific)
                                        {
                                            if (pD.Type.Name.IndexOf("String") >= 0 ||
                                                pD.Type.Name.IndexOf("string") >= 0)
                                            {
                                                projectItem.Properties.Add(new
                                                    TranslatableProperty(name, prop, len));
                                            }
                                            else if (propHandler.FindHandler(prop.GetType()) != null)
                                            {
                                                projectItem.Properties.Add(new
                                               TranslatableProperty(name, prop, len));
                                            }
                                        }
                                    }
                                    #endregion                                   
                                    #region CustomProperty
                                    else if (prop.Value != null
                                        && !prop.Value.ToString().Equals("EPiServer.XForms.XForm")
                                        && !prop.IsDynamicProperty
                                        && prop.IsLanguageSpecific)
                                    {
                                        // Reached only for a property without a definition id
                                        // whose value is non-null, not dynamic, language-specific
                                        // and whose text differs from the XForm type name.
                                        // Metadata properties are skipped except pagename and
                                        // glpagename, compared case-insensitively.
                                        if (!prop.IsMetaData || (name.ToLower() == "pagename" || name.ToLower() == "glpagename"))
                                        {
                                            // Link collections are excluded here by full type
                                            // name.
                                            if (!prop.GetType().ToString().Equals
                                            ("EPiServer.SpecializedProperties.PropertyLinkCollection"))
                                            {
                                                string len = getStringLength(propertyInfo, prop, currentBlock, targetLanguage);

                                                projectItem.Properties. Add(new
                                                         TranslatableProperty(name, prop, len));
                                            }
                                        }
                                        #endregion

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Level 3 log carrying the item's asString() and the source
                                // language; the outer loop then continues.
                                log(3, "Exception iterating property " + name, "setPageProperties(" + projectItem.asString() + "," + sourceLanguage + ")", ex);
                            }
                        }
                    }
                }
                #region Page/Block/Media(!=Commerce)
                // The content name is handled for the three standard kinds; any other pageType is
                // treated as commerce content.
                if (pageType.Equals("Block") || pageType.Equals("Media") || pageType.Equals("Page"))
                {
                    bool translatableProperty = true;
                    // A config entry with propertyId 0 stands for the content name. It is only
                    // consulted when the name is non-empty, so an empty or null name leaves the
                    // flag true and a block or media item still gets a glblockName entry with that
                    // value.
                    if (currentPage.Name != null && currentPage.Name.Length > 0)
                    {
                        foreach (PageProperty pageProp in configuredProps)
                        {
                            if (pageProp.contentTypeId == contentTypeId &&
                                pageProp.propertyId == 0)
                            {
                                if (pageProp.translatable)
                                {
                                    break;
                                }
                                else
                                {
                                    translatableProperty = false;
                                    break;
                                }
                            }
                        }
                    }

                    // PreventTranslation on the content class itself removes the name even when
                    // the config allows it.
                    if (propHandler.IsAttributeExist(currentPage.GetType(), typeof(PreventTranslationAttribute)))
                    {
                        translatableProperty = false;
                    }

                    // Pages never get glblockName here; blocks and media send their name under
                    // this fixed key with length "255".
                    if (translatableProperty && !pageType.Equals("Page"))
                    {
                        projectItem.Properties.Add(new TranslatableProperty("glblockName", currentPage.Name, "255"));
                    }
                }
                #endregion
                else
                {
                    // Only the productURL entry is copied from getCommerceProperties, without a
                    // length; a null result adds nothing.
                    List<TranslatableProperty> commerceProps = getCommerceProperties(pageLink, pageType, sourceLanguage);
                    if (commerceProps != null)
                    {
                        foreach (TranslatableProperty tp in commerceProps)
                        {
                            if (tp.name.Equals("productURL"))
                            {
                                projectItem.Properties.Add(new TranslatableProperty
                                    ("productURL", tp.value, null));
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The item is returned with whatever entries were added before the failure.
                log(3, "page or block doesnt exist! Skipping", "GetProjectPages()", ex);

            }

            // Returned both after a full walk and after a caught exception.
            return projectItem;
        }

       

        #endregion

    }
}
