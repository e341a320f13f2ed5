/*
 * Opens Dynamic Data Store stores by name, and creates the known GL stores with their record types
 * the first time they are requested. getConfiguration reads the record whose type is "default".
 * getConfiguredPageProperties returns the property configuration that CommerceController uses to
 * skip non-translatable properties. Both methods log failures at level 4 and return null or an
 * empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Data.Dynamic;
using EPiServer.Data;
using TalbeRio.Translation.Common;
using EPiServer.Core;

namespace TalbeRio.Commerce
{
    public class DDSController
    {
        /// <summary>
        /// Returns the existing store, or creates it if the name is one of the seven known names.
        /// Any other unknown name gives null.
        /// </summary>
        public static DynamicDataStore getStore(string storeName){
            DynamicDataStore store = DynamicDataStoreFactory.Instance.GetStore(storeName);
            if(store == null){
                if(storeName.Equals("GLProject"))
                    store = DynamicDataStoreFactory.Instance.CreateStore("GLProject", typeof(TalbeRio.Translation.Common.ObsolatedGLProject));
                else if (storeName.Equals("GLProjectItem"))
                    store = DynamicDataStoreFactory.Instance.CreateStore("GLProjectItem", typeof(TalbeRio.Translation.Common.ArchiveTranslationJobItem));
                else if (storeName.Equals("GLProjectItemData"))
                    store = DynamicDataStoreFactory.Instance.CreateStore("GLProjectItemData", typeof(TalbeRio.Translation.Common.ObsolatedProjectItemData));
                else if (storeName.Equals("GLTranslationLanguageMap"))
                    store = DynamicDataStoreFactory.Instance.CreateStore("GLTranslationLanguageMap", typeof(TalbeRio.Translation.Common.TranslationLanguageMap));
                else if (storeName.Equals("GLProjectLanguage"))
                    store = DynamicDataStoreFactory.Instance.CreateStore("GLProjectLanguage", typeof(TalbeRio.Translation.Common.ProjectLanguage));
                else if (storeName.Equals("GLPropertyConfig"))
                    store = DynamicDataStoreFactory.Instance.CreateStore("GLPropertyConfig", typeof(TalbeRio.Translation.Common.PageProperty));
                else if (storeName.Equals("GLSetting"))
                    store = DynamicDataStoreFactory.Instance.CreateStore("GLSetting", typeof(TalbeRio.Translation.Common.GLSetting));
            }
            return store;
        }

        public static GLConfiguration getConfiguration()
        {
            try
            {
                // "GLConfig" has no creation branch in getStore, so when that store is absent this
                // method returns null. The using block disposes the store after the read.
                using (DynamicDataStore ddsTranslateSettings = getStore("GLConfig"))
                {
                    if (ddsTranslateSettings != null)
                    {
                        // Only the first record with type "default" is returned. If there is none,
                        // the result is null.
                        return ddsTranslateSettings.Items<GLConfiguration>().Where(configuration => configuration.type == "default").FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log(4, "getConfiguration()", ex);
            }
            return null;
        }

        public static List<PageProperty> getConfiguredPageProperties()
        {
            List<PageProperty> configuredProps = new List<PageProperty>();
            try
            {
                // Returns every stored PageProperty record. Because getStore creates
                // "GLPropertyConfig" when it is missing, an empty store gives an empty list, and
                // failures are logged with an empty list returned.
                configuredProps = getStore("GLPropertyConfig").Items<PageProperty>().Select(items => items).ToList<PageProperty>();
            }
            catch (Exception ex)
            {
                Logger.log(4, "getConfiguredPageProperties()", ex);
            }
            return configuredProps;
        }
    

}
}
