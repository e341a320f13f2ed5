/*
 * Prepares a translation job item for import by passing it, with the property definition
 * repository, the configured page properties and the property handler repository, to
 * ProcessBlockProperties, then dropping properties named in the configured import exclude list.
 * Exclusion runs last, so it filters whatever list the block step returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Packaging;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.PropertyHandlers;
using TalbeRio.Connect.RestClient;
using Newtonsoft.Json;
using EPiServer.Web;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        // Updates item properties with translated values
        public static ArchiveTranslationJobItem setPageProperties(ArchiveTranslationJobItem projectItem, string pageLink, string pageType, string sourceLanguage, string targetLanguage)
        {
            // These services are resolved on every call and are only passed on to
            // ProcessBlockProperties.
            IPropertyDefinitionRepository pdR = ServiceLocator.Current.GetInstance<IPropertyDefinitionRepository>();
            var pageProperties = getConfiguredPageProperties();
            IPropertyHanderRepository handlers = ServiceLocator.Current.GetInstance<IPropertyHanderRepository>();

            // Move properties downloaded from TalbeRio into the right places
            projectItem = ProcessBlockProperties(projectItem, pageLink, pageType, sourceLanguage, targetLanguage, pdR, pageProperties, handlers);
            // Remove properties we dont want 
            projectItem = RemoveExcludeProperties(projectItem);
            return projectItem;
        }

        // Remove properties we dont want 
        public static ArchiveTranslationJobItem RemoveExcludeProperties(ArchiveTranslationJobItem projectItem)
        {
            // The setting is a comma-separated list of property names; a blank value leaves the
            // item's properties unchanged.
            string xpathPropertyExcludes = getConfiguration().propertyImportExcludes;
            if (!string.IsNullOrWhiteSpace(xpathPropertyExcludes))
            {
                string[] property = xpathPropertyExcludes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                HashSet<string> propertyExcludes = new HashSet<string>();
                for (int i = 0; i < property.Length; i++)
                {
                    // Entries are trimmed and stored in a set, so " Title, Title" yields a single
                    // "Title".
                    propertyExcludes.Add(property[i].Trim());
                }

                projectItem.Properties = projectItem.Properties.Where(i =>
                {
                    foreach (string pe in propertyExcludes)
                    {
                        // A property is dropped on an exact case-sensitive name match or a name
                        // starting with the entry plus "@". For example, "Title" removes "Title"
                        // and "Title@x" but keeps "TitleText". An entry "blockname" in any case
                        // also removes "glblockname" in any case.
                        if (i.name.Equals(pe) || i.name.StartsWith(pe + "@") || (pe.ToLower().Equals("blockname") && i.name.ToLower().Equals("glblockname")))
                        {
                            // The log names the matching exclude entry, not the property, once per
                            // removed property.
                            log(1,"Excluding property: " + pe, "setPageProperties(" + projectItem.pageName + "," + projectItem.pageLink + ")");
                            return false;
                        }
                    }
                    return true;
                }).ToList();
            }
            return projectItem;
        }
    }
}
