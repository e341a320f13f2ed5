/*
 * Builds translation source documents for job items, lists the translatable properties of content
 * types, and reads job items and language jobs from the dynamic data store. Both
 * generateProjectItemDocument overloads build an ArchiveTranslationJobItem and pass it through
 * setPageProperties. They return null when nothing is left to translate, and otherwise hand it to
 * generateDocument. getContentTypeProperties turns each property definition, including list,
 * link-collection and nested class members, into PageProperty rows with derived ids and names,
 * then applies overrides from the caller's configured list. The store helpers filter
 * TalbeRioJobItem rows by status, work id or ticket. They log failures and return an empty list or
 * null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.IO;
using EPiServer.ServiceLocation;
using EPiServer.DataAbstraction;
using EPiServer.Core;
using EPiServer.SpecializedProperties;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using TalbeRio.Connect.RestClient;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        // * Item creation - page information
        public static MemoryStream generateProjectItemDocument(string sourceLanguage, TalbeRioJobItem pageInfo, bool preview)
        {
            // This overload has no job object, so the caller supplies the source language and
            // generateDocument receives Guid.Empty in place of a project guid.
            TalbeRio.Translation.Common.ArchiveTranslationJobItem tpage = new TalbeRio.Translation.Common.ArchiveTranslationJobItem();
            tpage.pageName = pageInfo.pageName;
            tpage.pageLink = pageInfo.pageLink;
            tpage.pageType = pageInfo.pageType;
            // The result of setPageProperties replaces tpage, and the two checks below read its
            // Properties collection.
            tpage = setPageProperties(tpage, pageInfo.pageLink, pageInfo.pageType, sourceLanguage, pageInfo.projectLanguage);

            // With no properties the method logs at level 3 and returns null instead of a stream,
            // so callers must test for null before using the result.
            if (tpage.Properties.Count <= 0)
            {
                log(3, "Content " + tpage.pageName + "(" + tpage.pageLink.ToString() + ") in " +
                    pageInfo.subname + " in locale " + sourceLanguage + " doesn't have translatable properties", "generateProjectItemDocument(" + tpage.Id.ToString() + ")");
                return null;
            }
            // A single property named exactly productURL (case-sensitive) also counts as nothing
            // to translate; it is logged as a product rather than as content.
            if ((tpage.Properties.Count == 1) && (tpage.Properties.ElementAt(0).name.Equals("productURL")))
            {
                log(3, "Product " + tpage.pageName + "(" + tpage.pageLink.ToString() + ") in " +
                    pageInfo.subname + " in locale " + sourceLanguage + " doesn't have translatable properties", "generateProjectItemDocument(" + tpage.Id.ToString() + ")");
                return null;
            }

            // The trailing Guid.Empty is where the other overload passes project.guid.
            return (generateDocument(tpage, pageInfo.pageLink, pageInfo.projectLanguage, pageInfo.pageType, sourceLanguage, preview, Guid.Empty));
        }

        // * Item creation
        public static MemoryStream generateProjectItemDocument(TalbeRioJob project, TalbeRioJobItem pageInfo, bool preview)
        {
            TalbeRio.Translation.Common.ArchiveTranslationJobItem tpage = new TalbeRio.Translation.Common.ArchiveTranslationJobItem();
            // The source language comes from the job's SourceLocale instead of a parameter;
            // everything else follows the same steps as the overload above.
            string sourceLanguage = project.SourceLocale;
            tpage.pageName = pageInfo.pageName;
            tpage.pageLink = pageInfo.pageLink;
            tpage.pageType = pageInfo.pageType;
            tpage = setPageProperties(tpage, pageInfo.pageLink, pageInfo.pageType, sourceLanguage, pageInfo.projectLanguage);

            // Same empty-property rule as the other overload: log at level 3 and return null.
            if (tpage.Properties.Count <= 0)
            {
                log(3, "Content " + tpage.pageName + "(" + tpage.pageLink.ToString() + ") in " +
                    pageInfo.subname + " in locale " + sourceLanguage + " doesn't have translatable properties",
                    "generateProjectItemDocument(" + tpage.Id.ToString() + ")");
                return null;
            }
            // Same productURL-only rule as the other overload.
            if ((tpage.Properties.Count == 1) && (tpage.Properties.ElementAt(0).name.Equals("productURL")))
            {
                log(3, "Product " + tpage.pageName + "(" + tpage.pageLink.ToString() + ") in " +
                    pageInfo.subname + " in locale " + sourceLanguage + " doesn't have translatable properties",
                    "generateProjectItemDocument(" + tpage.Id.ToString() + ")");
                return null;
            }

            // The job's guid is passed on, which is the only other difference from the
            // language-based overload.
            return (generateDocument(tpage, pageInfo.pageLink, pageInfo.projectLanguage, pageInfo.pageType, sourceLanguage, preview, project.guid));
        }

        /// <summary>
        /// Resolves the commerce type through an optional ICommerceAdapter service. An empty string
        /// comes back both when no adapter is registered and when the adapter throws.
        /// </summary>
        public static string GetCommerceContentType(string contentLink)
        {
            ICommerceAdapter cs = null;
            // TryGetExistingInstance leaves cs null when no adapter is registered, so sites
            // without the adapter take the empty-string branch without any exception.
            ServiceLocator.Current.TryGetExistingInstance<ICommerceAdapter>(out cs);
            if (cs == null)
            {
                return string.Empty;
            }
            
            try
            {
                return cs.GetCommerceContentType(contentLink);
            }
            catch (Exception ex)
            {
                // Any exception from the adapter is logged at level 1 under the label passed here
                // and swallowed.
                log(1, "getCommerceProperties()", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds one PageProperty per translatable text value of a content type. Top-level,
        /// link-collection and PageName/block-name rows are matched to configured entries by
        /// content type id and property id. List and nested members are matched by content type id
        /// and composed name. A matched entry supplies translatable and stringLength.
        /// </summary>
        public static List<PageProperty> getContentTypeProperties(ContentType typeModel, List<PageProperty> configured)
        {
            var tprops = new List<PageProperty>();
            // cntComplex is shared by every link-collection property of the type. For example,
            // with two such properties the Title/Text pairs get offsets 0/1000 and then 2000/3000.
            int cntComplex = 0;
            // ModelType can be null, and then fieldInfo stays null, no attribute lookup is
            // possible, and prevent stays false for every property.
            PropertyInfo[] fieldInfo = typeModel.ModelType?.GetProperties();

            foreach (var propDef in typeModel.PropertyDefinitions)
            {
                PropertyInfo pInfo = null;
                if (fieldInfo != null)
                {
                    // The CLR property is paired with the definition by exact name, to read
                    // attributes that the definition itself does not carry.
                    pInfo = fieldInfo.FirstOrDefault(p => p.Name == propDef.Name);
                }
                bool prevent = false;
                if (pInfo != null)
                {
                    // PreventTranslationAttribute only sets the prevent flag; it does not change
                    // translatable.
                    Attribute attribute = Attribute.GetCustomAttributes(pInfo).FirstOrDefault(a => a is PreventTranslationAttribute);
                    if (attribute != null)
                    {
                        prevent = true;
                    }
                }
                
                // Matching is a substring test on the definition type name, so any type whose name
                // contains "String" or "string" takes this branch. Such properties keep their real
                // definition id.
                if ((propDef.Type.Name.IndexOf("String") >= 0) || (propDef.Type.Name.IndexOf("string") >= 0))
                {
                    PageProperty newprop = new PageProperty { localized = propDef.LanguageSpecific, contentTypeId = typeModel.ID, propertyId = propDef.ID, name = propDef.Name, type = propDef.Type.Name, translatable = propDef.LanguageSpecific, prevent = prevent, displayName = propDef.TranslateDisplayName() };

                    // A configured entry is found by content type id plus property id.
                    // translatable then stays true only if it is configured and the definition is
                    // language-specific, and stringLength is copied even when the configured value
                    // is empty.
                    PageProperty compare = configured.Where(c => ((c.contentTypeId == newprop.contentTypeId) && (c.propertyId == newprop.propertyId))).FirstOrDefault();
                    if (compare != null)
                    {
                        newprop.translatable = compare.translatable && propDef.LanguageSpecific;
                        newprop.stringLength = compare.stringLength;
                    }
                    tprops.Add(newprop);
                    continue;
                }

                // A link collection produces two rows, Title and Text, with derived ids. For
                // example, definition ID 42 as the first such property gives 200042 for Title and
                // 201042 for Text.
                if (propDef.Type.DefinitionType.Equals(typeof(PropertyLinkCollection)))
                {
                    PageProperty prop = new PageProperty { localized = propDef.LanguageSpecific, contentTypeId = typeModel.ID, propertyId = 200000 + 1000 * cntComplex + propDef.ID, name = propDef.Name + "@Title", type = propDef.Type.Name, translatable = propDef.LanguageSpecific, prevent = prevent, displayName = propDef.TranslateDisplayName() + "->Title" };
                    cntComplex++;
                    foreach (PageProperty conf in configured)
                    {
                        if ((conf.propertyId == prop.propertyId) && (conf.contentTypeId == prop.contentTypeId))
                        {
                            prop.translatable = conf.translatable && propDef.LanguageSpecific;
                            prop.stringLength = conf.stringLength;
                            break;
                        }
                    }
                    tprops.Add(prop);

                    // The Text row is built like the Title row but takes the next cntComplex
                    // value, so its id is 1000 higher.
                    prop = new PageProperty();
                    prop.localized = propDef.LanguageSpecific;
                    prop.contentTypeId = typeModel.ID;
                    prop.propertyId = 200000 + 1000 * cntComplex + propDef.ID;
                    cntComplex++;
                    prop.name = propDef.Name + "@Text";
                    prop.type = propDef.Type.Name;
                    prop.translatable = propDef.LanguageSpecific;
                    prop.prevent = prevent;
                    prop.displayName = propDef.TranslateDisplayName() + "->Text";
                    foreach (PageProperty conf in configured)
                    {
                        if ((conf.propertyId == prop.propertyId) && (conf.contentTypeId == prop.contentTypeId))
                        {
                            prop.translatable = conf.translatable && propDef.LanguageSpecific;
                            prop.stringLength = conf.stringLength;
                            break;
                        }
                    }
                    tprops.Add(prop);
                    continue;
                }
                // Everything below handles list-like properties. Any exception is logged and the
                // definition is skipped, while the loop moves on to the next definition.
                try
                {
                    // The inspection starts from the base type of the property's definition type,
                    // not from the definition type itself.
                    Type propertyBaseType = propDef.Type.DefinitionType.BaseType;
                    if (propertyBaseType.IsGenericType)
                    {
                        Type genericTypeDef = propertyBaseType;
                        // The loop walks up through base types while they stay generic and keeps
                        // the last generic one. For example, a chain of Derived<T> then
                        // PropertyList<T> then a non-generic base ends on PropertyList<T>.
                        for (var t = genericTypeDef; t.IsGenericType; t = t.BaseType)
                        {
                            genericTypeDef = t;
                            if (t.BaseType == null)
                            {
                                break;
                            }
                        }
                        // genericTypeDef holds a generic type at this point, so the first operand
                        // is true and the block runs for any generic base.
                        if (genericTypeDef.IsGenericType || (genericTypeDef.GetGenericTypeDefinition() == typeof(PropertyList<>)))
                        {
                            var targs = genericTypeDef.GetGenericArguments();
                            // The first generic argument is the item type; lists of
                            // ContentReference have no text members and are skipped.
                            Type complexType = targs[0];
                            if (complexType != typeof(ContentReference))
                            {
                                // cnt numbers the text members of this one list property, giving
                                // ids 100000 + 1000*cnt + definition ID.
                                int cnt = 0;
                                // Each property of the item type is inspected by reflection and
                                // may become its own row.
                                var complexPropertiesList = RuntimeReflectionExtensions.GetRuntimeProperties(complexType);
                                foreach (var complexProp in complexPropertiesList)
                                {
                                    if ((complexProp.PropertyType.Name.IndexOf("String") >= 0) ||
                                        (complexProp.PropertyType.Name.IndexOf("string") >= 0))
                                    {
                                        var preventLocal = Attribute.GetCustomAttribute(complexProp, typeof(PreventTranslationAttribute));
                                        // For a definition "Items" with ID 7 and a string member
                                        // Heading at cnt 0, this yields name "Items@Heading", id
                                        // 100007 and display "<Items display name>->Heading".
                                        PageProperty newprop = new PageProperty { localized = propDef.LanguageSpecific, contentTypeId = typeModel.ID, propertyId = 100000 + 1000 * cnt + propDef.ID, name = propDef.Name + "@" + complexProp.Name, type = complexProp.PropertyType.Name, translatable = propDef.LanguageSpecific, prevent = (preventLocal != null), displayName = propDef.TranslateDisplayName() + "->" + complexProp.Name };
                                        cnt++;

                                        // See if we have constraints
                                        if (Attribute.IsDefined(complexProp, typeof(StringLengthAttribute)))
                                        {
                                            Attribute att = Attribute.GetCustomAttribute(complexProp, typeof(StringLengthAttribute));
                                            if (att != null)
                                            {
                                                newprop.stringLength = ((StringLengthAttribute)att).MaximumLength.ToString();
                                            }
                                        }
                                        else
                                        {
                                            // MaxLengthAttribute
                                            if (Attribute.IsDefined(complexProp, typeof(MaxLengthAttribute)))
                                            {
                                                Attribute att = Attribute.GetCustomAttribute(complexProp, typeof(MaxLengthAttribute));
                                                if (att != null)
                                                {
                                                    newprop.stringLength = ((MaxLengthAttribute)att).Length.ToString();
                                                }
                                            }
                                        }

                                        // Nested rows are matched on composed name plus content
                                        // type id, and a match replaces translatable outright
                                        // instead of combining it with LanguageSpecific. It also
                                        // overwrites any length read from attributes.
                                        foreach (PageProperty conf in configured)
                                        {
                                            if ((conf.name == newprop.name) && (conf.contentTypeId == newprop.contentTypeId))
                                            {
                                                newprop.translatable = conf.translatable;
                                                newprop.stringLength = conf.stringLength;
                                                break;
                                            }
                                        }
                                        tprops.Add(newprop);
                                    }
                                    else if (complexProp.PropertyType.Equals(typeof(IList<string>)))
                                    {
                                        var preventLocal = Attribute.GetCustomAttribute(complexProp, typeof(PreventTranslationAttribute));
                                        PageProperty newprop = new PageProperty { localized = propDef.LanguageSpecific, contentTypeId = typeModel.ID, propertyId = 100000 + 1000 * cnt + propDef.ID, name = propDef.Name + "@" + complexProp.Name, type = "List<string>", translatable = propDef.LanguageSpecific, prevent = (preventLocal != null), displayName = propDef.TranslateDisplayName() + "->" + complexProp.Name };
                                        cnt++;
                                        foreach (PageProperty conf in configured)
                                        {
                                            if ((conf.name == newprop.name) && (conf.contentTypeId == newprop.contentTypeId))
                                            {
                                                newprop.translatable = conf.translatable;
                                                newprop.stringLength = conf.stringLength;
                                                break;
                                            }
                                        }
                                        tprops.Add(newprop);
                                    }
                                    else
                                    {
                                        // Any other member type is treated as a second-level
                                        // complex value. A failure here is caught just for this
                                        // member, so the remaining members of the list item are
                                        // still processed.
                                        try
                                        {
                                            // 2nd level complex
                                            Type complexType2 = complexProp.PropertyType;

                                            // Generic member types, such as a nested list, are
                                            // unwrapped with the same base-type walk used at the
                                            // first level.
                                            if (complexType2.IsGenericType)
                                            {
                                                Type genericTypeDef2 = complexType2;
                                                for (var t = genericTypeDef2; t.IsGenericType; t = t.BaseType)
                                                {
                                                    genericTypeDef2 = t;
                                                    if (t.BaseType == null)
                                                    {
                                                        break;
                                                    }
                                                }
                                                // As at the first level, the walk only keeps generic
                                                // types, so this condition holds whenever it is
                                                // reached.
                                                if (genericTypeDef2.IsGenericType || (genericTypeDef2.GetGenericTypeDefinition() == typeof(PropertyList<>)))
                                                {
                                                    var targs2 = genericTypeDef2.GetGenericArguments();
                                                    Type complexType3 = targs2[0];
                                                    if (complexType3 != typeof(ContentReference))
                                                    {
                                                        // cnt2 restarts at 0 for each nested member and
                                                        // feeds the 110000 id range. Because of that,
                                                        // configured matching for these rows relies on the
                                                        // composed name, not the id.
                                                        int cnt2 = 0;
                                                        var complexPropertiesList2 = RuntimeReflectionExtensions.GetRuntimeProperties(complexType3);
                                                        foreach (var complexProp2 in complexPropertiesList2)
                                                        {
                                                            if ((complexProp2.PropertyType.Name.IndexOf("String") >= 0) ||
                                                                (complexProp2.PropertyType.Name.IndexOf("string") >= 0))
                                                            {
                                                                var preventLocal = Attribute.GetCustomAttribute(complexProp2,
                                                                    typeof(PreventTranslationAttribute));
                                                                // The name joins three levels with '@'. For example,
                                                                // Items, then Links, then Label gives
                                                                // "Items@Links@Label", with display "<Items display
                                                                // name>->Links->Label".
                                                                PageProperty newprop = new PageProperty { localized = propDef.LanguageSpecific, contentTypeId = typeModel.ID, propertyId = 110000 + 1000 * cnt2 + propDef.ID, name = propDef.Name + "@" + complexProp.Name + "@" + complexProp2.Name, type = complexProp2.PropertyType.Name, translatable = propDef.LanguageSpecific, prevent = (preventLocal != null), displayName = propDef.TranslateDisplayName() + "->" + complexProp.Name + "->" + complexProp2.Name };
                                                                cnt2++;

                                                                // See if we have constraints
                                                                if (Attribute.IsDefined(complexProp2, typeof(StringLengthAttribute)))
                                                                {
                                                                    Attribute att = Attribute.GetCustomAttribute(complexProp2, typeof(StringLengthAttribute));
                                                                    if (att != null)
                                                                    {
                                                                        newprop.stringLength = ((StringLengthAttribute)att).MaximumLength.ToString();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // MaxLengthAttribute
                                                                    if (Attribute.IsDefined(complexProp2, typeof(MaxLengthAttribute)))
                                                                    {
                                                                        Attribute att = Attribute.GetCustomAttribute(complexProp2, typeof(MaxLengthAttribute));
                                                                        if (att != null)
                                                                        {
                                                                            newprop.stringLength = ((MaxLengthAttribute)att).Length.ToString();
                                                                        }
                                                                    }
                                                                }

                                                                // search configured
                                                                foreach (PageProperty conf in configured)
                                                                {
                                                                    if ((conf.name == newprop.name) && (conf.contentTypeId == newprop.contentTypeId))
                                                                    {
                                                                        newprop.translatable = conf.translatable;
                                                                        newprop.stringLength = conf.stringLength;
                                                                        break;
                                                                    }
                                                                }
                                                                tprops.Add(newprop);
                                                            }
                                                            else if (complexProp2.PropertyType.Equals(typeof(IList<string>)))
                                                            {
                                                                // Same as the string case but typed "List<string>",
                                                                // with no length constraints read.
                                                                var preventLocal = Attribute.GetCustomAttribute(complexProp2, typeof(PreventTranslationAttribute));
                                                                PageProperty newprop = new PageProperty { localized = propDef.LanguageSpecific, contentTypeId = typeModel.ID, propertyId = 110000 + 1000 * cnt2 + propDef.ID, name = propDef.Name + "@" + complexProp.Name + "@" + complexProp2.Name, type = "List<string>", translatable = propDef.LanguageSpecific, prevent = (preventLocal != null), displayName = propDef.TranslateDisplayName() + "->" + complexProp.Name + "->" + complexProp2.Name };
                                                                cnt2++;
                                                                foreach (PageProperty conf in configured)
                                                                {
                                                                    if ((conf.name == newprop.name) && (conf.contentTypeId == newprop.contentTypeId))
                                                                    {
                                                                        newprop.translatable = conf.translatable;
                                                                        newprop.stringLength = conf.stringLength;
                                                                        break;
                                                                    }
                                                                }
                                                                tprops.Add(newprop);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // not generic
                                                var complexPropertiesList2 = RuntimeReflectionExtensions.GetRuntimeProperties(complexType2);
                                                // A non-generic nested class gets ids in the 300000
                                                // range, numbered by cnt2 across its text members.
                                                int cnt2 = 0;
                                                foreach (var complexProp2 in complexPropertiesList2)
                                                {
                                                    // This level lowercases the type name before the
                                                    // substring test, so any casing of "string" matches.
                                                    if (complexProp2.PropertyType.Name.ToLower().IndexOf("string") >= 0)
                                                    {
                                                        var preventLocal = Attribute.GetCustomAttribute(complexProp2, typeof(PreventTranslationAttribute));
                                                        PageProperty newprop = new PageProperty { localized = propDef.LanguageSpecific, contentTypeId = typeModel.ID, propertyId = 300000 + 1000 * cnt2 + propDef.ID, name = propDef.Name + "@" + complexProp.Name + "@" + complexProp2.Name, type = complexProp2.PropertyType.Name, translatable = propDef.LanguageSpecific, prevent = (preventLocal != null), displayName = propDef.TranslateDisplayName() + "->" + complexProp.Name + "->" + complexProp2.Name };
                                                        cnt2++;

                                                        // The length constraint order is the same as at the
                                                        // other levels: StringLength first, then MaxLength.
                                                        if (Attribute.IsDefined(complexProp2, typeof(StringLengthAttribute)))
                                                        {
                                                            Attribute att = Attribute.GetCustomAttribute(complexProp2, typeof(StringLengthAttribute));
                                                            if (att != null)
                                                            {
                                                                newprop.stringLength = ((StringLengthAttribute)att).MaximumLength.ToString();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // MaxLengthAttribute
                                                            if (Attribute.IsDefined(complexProp2, typeof(MaxLengthAttribute)))
                                                            {
                                                                Attribute att = Attribute.GetCustomAttribute(complexProp2, typeof(MaxLengthAttribute));
                                                                if (att != null)
                                                                {
                                                                    newprop.stringLength = ((MaxLengthAttribute)att).Length.ToString();
                                                                }
                                                            }
                                                        }
                                                        // The configured override is matched on composed
                                                        // name and content type id, as at the first nested
                                                        // level.
                                                        foreach (PageProperty conf in configured)
                                                        {
                                                            if ((conf.name == newprop.name) && (conf.contentTypeId == newprop.contentTypeId))
                                                            {
                                                                newprop.translatable = conf.translatable;
                                                                newprop.stringLength = conf.stringLength;
                                                                break;
                                                            }
                                                        }
                                                        tprops.Add(newprop);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Only this member is lost; the exception text is
                                            // logged and the loop over the outer item's members
                                            // continues.
                                            log("ex:" + ex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the outer list handling drops all rows of this definition that
                    // were not yet added, but rows already added to tprops stay.
                    log("ex:" + ex);
                }
            }
            // A synthetic name row with propertyId 0 is added based on the runtime class name of
            // the content type. PageType gets "PageName" and BlockType gets "glblockName", and
            // other content types get none.
            if (typeModel.GetType().Name.Equals("PageType"))
            {
                // Only translatable is taken from a configured entry here; stringLength is left
                // unset.
                var prop = new PageProperty { localized = true, contentTypeId = typeModel.ID, propertyId = 0, name = "PageName", type = "String", translatable = true, displayName = "Page Name" };
                foreach (PageProperty conf in configured)
                {
                    if ((conf.propertyId == prop.propertyId) && (conf.contentTypeId == prop.contentTypeId))
                    {
                        prop.translatable = conf.translatable;
                        break;
                    }
                }
                tprops.Add(prop);
            }
            else
            {
                if (typeModel.GetType().Name.Equals("BlockType"))
                {
                    var prop = new PageProperty { localized = true, contentTypeId = typeModel.ID, propertyId = 0, name = "glblockName", type = "String", translatable = true, displayName = "Block Name" };
                    foreach (PageProperty conf in configured)
                    {
                        if ((conf.propertyId == prop.propertyId) && (conf.contentTypeId == prop.contentTypeId))
                        {
                            prop.translatable = conf.translatable;
                            break;
                        }
                    }
                    tprops.Add(prop);
                }
            }
            return tprops;
        }

        /// <summary>
        /// Returns every job item whose status equals the given value. On a store failure it logs
        /// at level 4 and returns an empty list, never null.
        /// </summary>
        public static List<TalbeRioJobItem> GetProjectDatasByStatus(int status)
        {
            var succs = new List<TalbeRioJobItem>();

            try
            {
                // The whole filtered result is materialised with ToList before returning.
                return GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(item => item.status == status).ToList();
            }
            catch (Exception ex)
            {
                log(4, "GetProjectItems(" + status + ")", ex);
            }

            return succs;
        }

        public static List<TalbeRioLanguageJob> getProjectLanguageJobs(Guid projectID)
        {
            // There is no exception handling here, so store errors reach the caller. The job id is
            // stored as text and compared with the guid's default string form using an exact,
            // case-sensitive Equals.
            return GetDBMethods.getStore("TalbeRioLangJob").Items<TalbeRioLanguageJob>().Where(j => j.TalbeRioJobId.Equals(projectID.ToString())).ToList();
        }

        /// <summary>
        /// Returns the items whose workId equals the given guid, or an empty list if the store
        /// query throws.
        /// </summary>
        public static List<TalbeRioJobItem> GetProjectDatasByWorkId(Guid guid)
        {
            var succs = new List<TalbeRioJobItem>();
            try
            {
                return GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(item => item.workId.Equals(guid)).ToList();
            }
            catch (Exception ex)
            {
                log(4, "GetProjectDatasByJob(" + guid.ToString() + ")", ex);
            }

            return succs;
        }

        // This function returns a maximum of targetsLeft tickets
        public static List<string> getSentDatasTickets(string userAgent, int targetsLeft)
        {
            // tickets stays null when the store query throws, so callers must tell null (error)
            // apart from an empty list (nothing sent).
            List<string> tickets = null;

            try
            {
                var datast = GetDBMethods.getStore("TalbeRioJobItem");

                if (userAgent == null)
                {
                    // Status 4 items are read in full and only then cut to targetsLeft entries.
                    // Items sharing a remoteId each contribute a ticket, because there is no
                    // de-duplication. A targetsLeft of 0 or less gives an empty list.
                    tickets = datast.Items<TalbeRioJobItem>().Where(item => ((item.status == 4))).Select(item => item.remoteId).ToList().Take(targetsLeft).ToList();
                }
                else
                {
                    // With a user agent given, items that have no userAgent are still included
                    // alongside items whose userAgent matches exactly.
                    tickets = datast.Items<TalbeRioJobItem>().Where(item => ((item.status == 4) && ((item.userAgent == null) || (item.userAgent.Equals(userAgent))))).Select(item => item.remoteId).ToList().Take(targetsLeft).ToList();
                }
            }
            catch (Exception ex)
            {
                log(4, "Problem getting sent datas", "getDataFromRemoteId()", ex, null);
            }
            return tickets;
        }

        // Find item by ticket, and filter by userAgent (could be null)
        public static List<TalbeRioJobItem> getDatasFromRemoteId(string ticket, string userAgent)
        {
            // Returns null when the query fails, when nothing matches the ticket, or when every
            // match belongs to a different user agent; otherwise it returns the matching items.
            List<TalbeRioJobItem> targets = null, itemList = null;

            try
            {
                // ticket.Equals is called on the argument, so a null ticket throws inside the
                // query; the catch below logs it and null is returned.
                targets = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(item => ticket.Equals(item.remoteId)).ToList();
            
                // Filter by userAgent
                if (userAgent == null)
                {
                    // Without a user agent, every item carrying the ticket is returned unfiltered.
                    itemList = targets;
                }
                else
                {
                    itemList = new List<TalbeRioJobItem>();
                    foreach (TalbeRioJobItem item in targets)
                    {
                        // Items stored without a userAgent are accepted for any caller's agent.
                        if (item.userAgent == null)
                        {
                            itemList.Add(item);
                        }
                        else if (userAgent.Equals(item.userAgent))
                        {
                            itemList.Add(item);
                        }
                        else
                        {
                            // Items owned by another agent are left out and logged at level 2, one
                            // message per such item.
                            log(2, "Item with ticket " + ticket + " exists, but with other userAgent '" + item.userAgent + "'", "getDatasFromRemoteId()");
                        }
                    }
                }

                if (itemList == null)
                {
                    log(2, "Item with ticket " + ticket + " doesn`t exist", "getDatasFromRemoteId()");
                }
                else if (itemList.Count == 0)
                {
                    // An empty result is turned into null, so callers see the same null for "no
                    // matching item" as for an error.
                    itemList = null;
                }
            }
            catch (Exception ex)
            {
                log(4, "Problem getting data by ticket " + ticket, "getDataFromRemoteId()", ex, null);
            }

            return itemList;
        }
    }
}
