/*
 * Turns the properties inside block properties into translatable properties of a job item and
 * works out their maximum lengths. setPageSubProperties walks a block's properties and skips those
 * that should not be translated. It recurses into nested blocks with a longer name prefix and
 * splits XHTML into text runs around embedded content. Plain values are added with a limit from
 * getStringLength. A failure on one property is logged, and the walk goes on.
 */
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using TalbeRio.Translation.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        /// <summary>
        /// Adds the translatable properties of a block property to the item, named [prefix]block@property
        /// (the names importInnerBlock reads back).
        /// </summary>
        public static ArchiveTranslationJobItem setPageSubProperties(ArchiveTranslationJobItem projectItem, string sourceLanguage, string targetLanguage,
            List<PageProperty> configuredProps, PropertyData prop, string prefix)
        {
            // A value that is not a block, including null, leaves the item unchanged.
            ContentData block = prop.Value as ContentData;
            if (block == null)
            {
                return projectItem;
            }
            IPropertyHanderRepository propHandler = ServiceLocator.Current.GetInstance<IPropertyHanderRepository>();
            foreach (PropertyData sub in block.Property)
            {
                // With prefix "", property "Teaser" and sub-property "Heading", the name is
                // "Teaser@Heading"; a nested block adds a segment, as in "Teaser@Inner@Heading".
                string name = prefix + prop.Name + "@" + sub.Name;
                try
                {
                    // Skips empty, non-language-specific and metadata properties. The
                    // configured-property check drops the prefix, so it compares only the last two
                    // segments, such as "Inner@Heading" at depth two.
                    if (sub.Value == null || !sub.IsLanguageSpecific || sub.IsMetaData
                        || configuredProps.Any(p => p.name == name.Substring(prefix.Length) && !p.translatable))
                    {
                        continue;
                    }
                    PropertyInfo propertyInfo = block.GetType().GetProperty(sub.Name);
                    // A property that carries PreventTranslationAttribute among its translation
                    // attributes is left out.
                    if (propertyInfo != null && propHandler.GetTranslationAttributes(propertyInfo).Any(p => p is PreventTranslationAttribute))
                    {
                        continue;
                    }
                    if (sub.Type.ToString().Equals("Block"))
                    {
                        // The recursion's prefix gains this property's name, so nested names keep
                        // the whole path.
                        projectItem = setPageSubProperties(projectItem, sourceLanguage, targetLanguage, configuredProps, sub, prefix + prop.Name + "@");
                    }
                    else if (sub is PropertyXhtmlString)
                    {
                        // The counter also advances for each content fragment. So text, block,
                        // text yields @fragment0 and @fragment2, and block, text yields
                        // @fragment1.
                        int fragmentCounter = 0;
                        StringBuilder text = new StringBuilder("");
                        foreach (IStringFragment fragment in ((PropertyXhtmlString)sub).XhtmlString.Fragments)
                        {
                            if (fragment is ContentFragment)
                            {
                                if (!string.IsNullOrWhiteSpace(text.ToString()))
                                {
                                    projectItem.Properties.Add(new TranslatableProperty(name + "@fragment" + fragmentCounter, text.ToString(), null));
                                    fragmentCounter++;
                                }
                                text = new StringBuilder("");
                                fragmentCounter++;
                            }
                            else
                            {
                                // InternalFormat keeps the run's markup in the translated text.
                                text.Append(fragment.InternalFormat);
                            }
                        }
                        // Adds the text that follows the last content fragment, or the whole value
                        // when there is none.
                        if (!string.IsNullOrWhiteSpace(text.ToString()))
                        {
                            projectItem.Properties.Add(new TranslatableProperty(name + "@fragment" + fragmentCounter, text.ToString(), null));
                        }
                    }
                    else if (sub.Value is string || propHandler.FindHandler(sub.GetType()) != null)
                    {
                        // Strings and types with a registered handler are sent whole. A value of
                        // any other type is not added.
                        projectItem.Properties.Add(new TranslatableProperty(name, sub, getStringLength(propertyInfo, sub, block, targetLanguage)));
                    }
                }
                catch (Exception ex)
                {
                    // Logs at level 3; the block's remaining properties are still processed.
                    log(3, "Exception iterating block property " + name, "setPageSubProperties(" + projectItem.asString() + "," + sourceLanguage + ")", ex);
                }
            }
            return projectItem;
        }

        /// <summary>
        /// The maximum length of a string property: its [StringLength] or [MaxLength], else the length configured for it; "0" when none.
        /// </summary>
        public static string getStringLength(PropertyInfo propertyInfo, PropertyData prop, ContentData currentBlock, string targetLanguage)
        {
            // Without a PropertyInfo, looks up the block type's property of the same name.
            if (propertyInfo == null && currentBlock != null && prop != null)
            {
                propertyInfo = currentBlock.GetType().GetProperty(prop.Name);
            }
            if (propertyInfo != null)
            {
                // StringLength is checked before MaxLength, so it wins when both are present;
                // inherited attributes count.
                StringLengthAttribute stringLength = propertyInfo.GetCustomAttributes(typeof(StringLengthAttribute), true).FirstOrDefault() as StringLengthAttribute;
                if (stringLength != null)
                {
                    return stringLength.MaximumLength.ToString();
                }
                MaxLengthAttribute maxLength = propertyInfo.GetCustomAttributes(typeof(MaxLengthAttribute), true).FirstOrDefault() as MaxLengthAttribute;
                if (maxLength != null)
                {
                    return maxLength.Length.ToString();
                }
            }
            // Only a property with a positive definition id can match a configured property.
            if (prop != null && prop.PropertyDefinitionID > 0)
            {
                PageProperty configured = getConfiguredPageProperties().FirstOrDefault(p => p.propertyId == prop.PropertyDefinitionID);
                if (configured != null && !string.IsNullOrWhiteSpace(configured.stringLength))
                {
                    return configured.stringLength;
                }
            }
            // "0" stands for no known limit.
            return "0";
        }
    }
}
