/*
 * Exposes Commerce catalog operations to a translation component as static calls. The catalog
 * methods save the MetaDataContext culture settings, force an explicit language, delegate to
 * CommerceController, and put the saved settings back before returning. The document, dashboard
 * and scheduled-job methods instead load TalbeRio.Translation.dll from the application's
 * modulesbin or bin folder. They then find a class in it by name suffix and call its methods
 * through reflection. When that lookup or call fails, the failure is logged and the caller gets
 * null or nothing.
 */
using System;
using System.Collections.Generic;
using Mediachase.Commerce.Catalog.Manager;
using Mediachase.Commerce.Catalog.Dto;
using System.Data;
using Mediachase.Commerce.Catalog;
using EPiServer.ServiceLocation;
using System.IO;
using System.Reflection;
using EPiServer.Core;


namespace TalbeRio.Commerce
{
    public class APIController
    {
        /// <summary>
        /// Returns "1" if reading the meta data context succeeds and null if that access throws, so
        /// callers can use it as an availability probe; the value read is discarded.
        /// </summary>
        public static String isInstalled()
        {                      
            String result = "1";
            try
            {                
                bool test = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture;                
            }
            catch (Exception e)
            {
                result = null;
            }
            return result;

        }

        public static String importProjectItem(TalbeRio.Translation.Common.ProjectItem projectItem, String targetLanguage, String sourceLanguage, TalbeRio.Translation.Common.ProjectItem newItem)
        {
            String result = "1";

            // Both settings are captured here so each of the two return statements below can
            // restore them.
            bool oldCulture = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture;
            string oldLanguage = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language;

            // Thread culture is switched off so that the explicit Language assigned next governs
            // the meta data work for the target language.
            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = false;
            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language = targetLanguage;

            int pageLink = 0;
            String objectId = projectItem.pageLink;
            // Catalog content ids carry a suffix, for example "42_CatalogContent" becomes "42";
            // other values go to the integer parse unchanged.
            if (objectId.EndsWith("CatalogContent"))
            {
                objectId = objectId.Substring(0, objectId.IndexOf('_'));
            }
            // The identifiers are copied before validation, so newItem carries workId and Id even
            // when the validation message is returned.
            newItem.workId = projectItem.workId;
            newItem.Id = projectItem.Id;
            // On a non-numeric id the saved settings are restored and a readable error string is
            // returned in place of "1".
            if (!Int32.TryParse(objectId, out pageLink))
            {
                Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language = oldLanguage;
                Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = oldCulture;
                return "Validation error - ObjectId was not in the correct format. ObjectId = " + projectItem.pageLink;
            }



            // The page type picks the import path; any type other than Product, Variation or Node
            // imports nothing and leaves result as "1".
            if ("Product".Equals(projectItem.pageType) || "Variation".Equals(projectItem.pageType))
            {
                result = CommerceController.ImportEntryTranslation(pageLink, newItem, targetLanguage, sourceLanguage);
            }
            else if ("Node".Equals(projectItem.pageType))
            {
                // For nodes the numeric id is turned back into a ContentReference, for example
                // "42" parsed as content link 42, and ReferenceConverter maps it to the catalog
                // object id that ImportFolderTranslation expects.
                var referenceConverter = ServiceLocator.Current.GetInstance<Mediachase.Commerce.Catalog.ReferenceConverter>();
                result = CommerceController.ImportFolderTranslation(referenceConverter.GetObjectId(ContentReference.Parse(pageLink.ToString())), newItem, targetLanguage, sourceLanguage);
            }

            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language = oldLanguage;
            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = oldCulture;
            return result;
        }

        public static List<TalbeRio.Translation.Common.TranslatableProperty> getProperties(string pageLink, string pageType, string sourceLanguage)
        {
            // Ids of IContent-style catalog content take a separate path that neither changes nor
            // restores the meta data context.
            if(pageLink.EndsWith("_CatalogContent")) {                
                return CommerceController.getIContentProperties(pageLink, sourceLanguage);
            }

            bool oldCulture = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture;
            string oldLanguage = Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language;

            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = false;
            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language = sourceLanguage;

            List<TalbeRio.Translation.Common.TranslatableProperty> propList = null;
            // Other ids must be plain integers, since int.Parse throws otherwise; an unknown
            // pageType returns null.
            if ("Product".Equals(pageType) || "Variation".Equals(pageType))
            {
                propList = CommerceController.getProductProperties(int.Parse(pageLink), sourceLanguage);
            }
            else if ("Node".Equals(pageType))
            {
                propList = CommerceController.getNodeProperties(Int32.Parse(pageLink), sourceLanguage);
            }
            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.Language = oldLanguage;
            Mediachase.Commerce.Catalog.CatalogContext.MetaDataContext.UseCurrentThreadCulture = oldCulture;
            return propList;
        }

        public static List<string> getChilds(ContentReference contentLink, int level, int maxValues)
        {
            List<string> list = new List<string>();
            // The recursion starts at depth 0 and appends into this one shared list, which is
            // passed by ref down to maxValues and the requested level.
            CommerceController.getChilds(contentLink, 0, level, maxValues, ref list);
            return list;
        }

        public static List<string> getVariations(ContentReference contentLink)
        {
            return CommerceController.getVariations(contentLink);
        }

        public static void fireScheduledJobSend(Guid projectId)
        {
            // If no class named ScheduledJob can be found, nothing is sent and no error is raised
            // to the caller.
            Type dllType = getCMSAssembly("ScheduledJob");
            if (dllType == null)
            {
                return;
            }

            try
            {
                object[] args = new object[1];
                args[0] = projectId;
                object objClass = Activator.CreateInstance(dllType);
                // doSendProject is invoked on a fresh instance with the project Guid as its only
                // argument; exceptions from the invocation are logged at level 1 and swallowed.
                dllType.InvokeMember("doSendProject", BindingFlags.InvokeMethod, null, objClass, args);
            }
            catch (Exception e)
            {
                Logger.log(1, "Exception while trying to push project to PD", "sendToPD()", e);
            }
        }
     

        public static MemoryStream generateDocument(TalbeRio.Translation.Common.ProjectItem item, String sourceLanguage)
        {
            // Returns null both when the Manager class is missing and when the reflected call
            // throws.
            Type dllType = getCMSAssembly("Manager");
            if (dllType == null)
            {                
                return null;
            }

            try
            {
                object[] args = new object[2];
                args[0] = sourceLanguage;
                args[1] = item;
                object objClass = Activator.CreateInstance(dllType);

                // The argument order, language then item, must match generateProjectItemDocument's
                // parameter list, and its result must be a MemoryStream for the cast to succeed.
                return (MemoryStream)dllType.InvokeMember("generateProjectItemDocument", BindingFlags.InvokeMethod, null, objClass, args);

            }
            catch (Exception e)
            {
                Logger.log(1, "Exception while trying to generateDocument in CMS", "sendToPD()", e);
            }
            return null;
        }

        public static DataSet getDashboardData(string pageLink)
        {
            Type dllType = getCMSAssembly("Manager");
            if (dllType == null)
            {
                return null;
            }

            try
            {

                object[] args = new object[1];
                args[0] = pageLink;
                object objClass = Activator.CreateInstance(dllType);

                // The reflected method's return value is cast to DataSet; any exception, including
                // a failed cast, ends in a logged null.
                return (DataSet)dllType.InvokeMember("ImportDashboardDataFromCommerce", BindingFlags.InvokeMethod, null, objClass, args);

            }
            catch (Exception e)
            {
                Logger.log(1, "Exception while trying to ImportDashboardDataFromCommerce in CMS", "sendToPD()", e);
            }
            return null;
        }
     
        private static Type getCMSAssembly(String className)
        {            
            Assembly assembly = null;
            try
            {
                // The modulesbin location is tried first, and bin is tried only if loading from
                // modulesbin throws.
                assembly = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + "modulesbin\\TalbeRio.Translation.dll");
            }
            catch (Exception e)
            {
                try
                {
                    assembly = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + "bin\\TalbeRio.Translation.dll");
                }
                catch (Exception e1)
                {
                    Logger.log(4, "TalbeRio.Translation.dll not found, not sending", "getCMSAssembly()");
                }
            }
            try
            {
                if (assembly != null)
                {
                    // The first class whose full name ends in "." plus className is returned, so
                    // "Manager" matches "X.Manager" but not "X.TaskManager". If several classes
                    // match, the GetTypes order decides which one is used.
                    foreach (Type t in assembly.GetTypes())
                    {
                        if (t.IsClass && t.FullName.EndsWith("." + className))
                        {
                            return t;                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.log(4, "Scheduled job not found, not sending", "getCMSAssembly()");
            }

            return null;
           
        }
    }
}
