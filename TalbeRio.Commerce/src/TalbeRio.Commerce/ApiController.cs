using System;
using EPiServer.Core;
using TalbeRio.Translation.Common;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Data;
using System.Linq;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;
using TalbeRio.Translation.Common.Database;

namespace TalbeRio.Commerce
{
    /// <summary>
    /// This class is invoked from CM through reflection to get the required translatable properties from EPCommerce
    /// When performing the reflection invovation, ensure all the assemblies in this project are also loaded by
    /// .NET. This project should not have direct assembly references to CM and its dependencies.
    /// </summary>
    public class ApiController : ICommerceAdapter
    {
        /// <summary>
        /// Check if EPCommerce is installed.
        /// When this method of this assembly is invoked through relfection, we always have enough load the
        /// required assemblies for this method to execute. 
        /// If the assemblies missing, ReflectionTypeLoadException exception will be thrown by CLR
        /// </summary>
        /// <returns>string - return "1" if installed, null otherwise</returns>
        public static string isInstalled()
        {
            // Touching MetaDataContext forces the Commerce assemblies to load. If they are absent,
            // the exception turns the result into null.
            string ret = "1";
            try {
                // ensure all assemblies required we done loading by the CLR
                bool useCurrent = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture;
                // The value just read is written back, so the setting is left as it was.
                Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = useCurrent;
            } catch (Exception) {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Called through reflection, the caller needs to load all assemblies in this project
        /// </summary>
        /// <param name="pageLink">Page link of the page to find translatable properties</param>
        /// <param name="pageType">Page type of the concerned page</param>
        /// <param name="sourceLanguage">Source language of the page</param>
        public static List<TranslatableProperty> getProperties(String pageLink, String pageType, string sourceLanguage)
        {
            // for _CatalogContent pages, we work with regular EPiServer inferface
            // the rest is handled with EPCommerce library
            if (pageLink.EndsWith("_CatalogContent"))
            {
                // Links ending in "_CatalogContent" are content references and not numeric catalog
                // ids. They go through the IContent API, so the MetaDataContext language is never
                // switched for them.
                return CommerceController.getIContentProperties(pageLink, sourceLanguage);
            }
            
            // The shared MetaDataContext settings are saved here so the finally block can restore
            // them. The source language must not stay set after this call, even if it fails.
            bool useCurrent = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture;
            string language = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language;

            List<TranslatableProperty> ret = null;
            try
            {
                // Culture lookup is turned off so the MetaDataPlus reads use sourceLanguage and
                // not the current thread culture.
                Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = false;
                Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language = sourceLanguage;

                if ("Product".Equals(pageType) || "Variation".Equals(pageType)) {
                    // Int32.Parse throws on a non-numeric link. The exception reaches the caller,
                    // but only after the finally block has restored the context.
                    ret = CommerceController.getProductProperties(Int32.Parse(pageLink), sourceLanguage);
                } else if ("Node".Equals(pageType)) {
                    // Any other pageType leaves ret null, so callers get null rather than an empty
                    // list.
                    ret = CommerceController.getNodeProperties(Int32.Parse(pageLink), sourceLanguage);
                }
            }
            finally
            {
                Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language = language;
                Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = useCurrent;
            }

            return ret;
        }

        /// <summary>
        /// Fetched child nodes up to the given level
        /// </summary>
        public static List<string> getChilds(ContentReference contentLink, int level, int maxValues)
        {
            List<string> guidList = new List<string>();
            // The walk starts at depth 0. Results only accumulate in guidList, and entries may
            // repeat.
            CommerceController.getChilds(contentLink, 0, level, maxValues, ref guidList);
            return guidList;
        }

        /// <summary>
        /// Fetched the child nodes of a parent
        /// </summary>
        public static List<string> getVariations(ContentReference contentLink)
        {
            return CommerceController.getVariations(contentLink);
        }

        /// <summary>
        /// Pass the project id to the scheduled job and send the project
        /// </summary>
        public static void fireScheduledJobSend(Guid projectId)
        {
            Type cmsClass = getCMSAssembly("ScheduledJob");
            if (cmsClass == null)
            {
                return;
            }
            try
            {
                // The order and count must match the doSendProject signature, because InvokeMember
                // binds by the runtime types of these arguments.
                object[] parametersArray = new object[] { projectId, 0, false, null };
                object classInstance = Activator.CreateInstance(cmsClass);
                cmsClass.InvokeMember("doSendProject", BindingFlags.InvokeMethod, null, classInstance, parametersArray);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller cannot tell whether the project
                // was sent.
                Logger.log(1, "Exception while trying to push project to PD", "sendToPD()", ex);
            }
        }

        /// <summary>
        /// Invokes generateProjectItemDocument() in CMS Manager
        /// </summary>
        public static MemoryStream generateDocument(TalbeRioJobItem item, string sourceLanguage)
        {
            Type cmsClass = getCMSAssembly("Manager");
            if (cmsClass == null)
            {
                return null;
            }
            try
            {
                // The argument order must match generateProjectItemDocument in the Manager class.
                object[] parametersArray = new object[] { sourceLanguage, item, false };
                object classInstance = Activator.CreateInstance(cmsClass);
                // Null is returned whenever the assembly or class is missing or the call throws.
                return (MemoryStream)cmsClass.InvokeMember("generateProjectItemDocument", BindingFlags.InvokeMethod, null, classInstance, parametersArray);
            }
            catch (Exception ex)
            {
                Logger.log(1, "Exception while trying to generateDocument in CMS", "sendToPD()", ex);
            }
            return null;
        }

        /// <summary>
        /// Get the dashboard data
        /// </summary>
        public static DataSet getDashboardData(string pageLink)
        {
            Type cmsClass = getCMSAssembly("Manager");
            if (cmsClass == null)
            {
                return null;
            }
            try
            {
                object[] parametersArray = new object[] { pageLink };
                object classInstance = Activator.CreateInstance(cmsClass);
                return (DataSet)cmsClass.InvokeMember("ImportDashboardDataFromCommerce", BindingFlags.InvokeMethod, null, classInstance, parametersArray);
            }
            catch (Exception ex)
            {
                Logger.log(1, "Exception while trying to ImportDashboardDataFromCommerce in CMS", "sendToPD()", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the first class whose full name ends with "." + className, or null when none is
        /// found. If several types share that suffix, whichever GetTypes lists first is used.
        /// </summary>
        private static System.Type getCMSAssembly(String className)
        {
            Assembly asm = null;
            try
            {
                // The modulesbin folder is tried first, and bin is only tried if loading from
                // modulesbin throws.
                asm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modulesbin", "TalbeRio.Translation.dll"));
            }
            catch (System.Exception)
            {
                try
                {
                    asm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "TalbeRio.Translation.dll"));
                }
                catch (System.Exception)
                {
                    // not found in default locations
                    Logger.log(4, "TalbeRio.Translation.dll not found, not sending", "getCMSAssembly()");
                }
            }
            try
            {
                if (asm != null)
                {
                    // GetTypes can throw ReflectionTypeLoadException when dependencies are
                    // missing. The catch below then turns that into null.
                    foreach (var type in asm.GetTypes())
                    {
                        if (type.IsClass && type.FullName.EndsWith("." + className))
                        {
                            return type;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // not able to get the requested class
                Logger.log(4, "Scheduled job not found, not sending", "getCMSAssembly()");
            }
            return null;
        }

        string ICommerceAdapter.IsInstalled() => isInstalled();

        List<TranslatableProperty> ICommerceAdapter.GetProperties(string pageLink, string pageType, string sourceLanguage) => getProperties(pageLink, pageType, sourceLanguage);

        /// <summary>
        /// Child content and variations, each once: level 0 only the direct ones, -1 any level; at most maxValues of them (0 no limit)
        /// </summary>
        List<string> ICommerceAdapter.GetChilds(string contentLink, int level, int maxValues)
        {
            // level -1 means no depth limit, and otherwise depth is level + 1. For example, level
            // 0 gives maxLevel 1 (direct children and variations only), and level 2 gives three
            // levels. Versions are stripped so the same item reached through a relation and as a
            // child collapses to one entry.
            IEnumerable<string> childs = getChilds(ContentReference.Parse(contentLink), level < 0 ? int.MaxValue : level + 1, maxValues)
                .Select(c => ContentReference.Parse(c).ToReferenceWithoutVersion().ToString()).Distinct();
            // The limit is applied after Distinct, so maxValues counts unique links. Distinct
            // keeps first-seen order, which puts variations ahead of child content.
            return (maxValues > 0 ? childs.Take(maxValues) : childs).ToList();
        }

        List<string> ICommerceAdapter.GetVariations(string contentLink) => getVariations(ContentReference.Parse(contentLink));

        /// <summary>
        /// "Node", "Product" or "Variation" for catalog content, empty for the catalog root and content outside the catalog
        /// </summary>
        string ICommerceAdapter.GetCommerceContentType(string contentLink)
        {
            ContentReference link = ContentReference.Parse(contentLink);
            // Only catalog provider references carry this suffix. Anything else is treated as
            // non-catalog without asking the ReferenceConverter.
            if (!link.ToString().EndsWith("_CatalogContent"))
            {
                return "";
            }
            switch (ServiceLocator.Current.GetInstance<ReferenceConverter>().GetContentType(link))
            {
                case CatalogContentType.CatalogEntry:
                    // Any entry that is not VariationContent is reported as a product.
                    return ServiceLocator.Current.GetInstance<EPiServer.IContentLoader>().Get<IContent>(link) is VariationContent ? Constants.TYPE_VARIATION : Constants.TYPE_PRODUCT;
                case CatalogContentType.CatalogNode:
                // A catalog itself is reported the same as a node.
                case CatalogContentType.Catalog:
                    return Constants.TYPE_NODE;
                default:
                    return "";
            }
        }
    }
}
