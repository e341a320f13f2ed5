/*
 * Implements ICmsAdapter by forwarding each call unchanged to static Manager methods, so the
 * adapter holds no state of its own.
 */
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Common;
using System;
using System.Data;
using System.IO;

namespace TalbeRio.Translation.Core
{
    public class CmsAdapter : ICmsAdapter
    {
        // give the other methods a place to augment the information
        public MemoryStream GenerateProjectItemDocument(String sourceLanguage, TranslationJobItem pageInfo)
        {
            // The third argument is fixed at false, so callers going through this interface cannot
            // choose it.
            return Manager.generateProjectItemDocument(sourceLanguage, pageInfo, false);
        }

        public DataSet ImportDashboardDataFromCommerce(String pageLink)
        {
            return Manager.ImportDashboardDataFromCommerce(pageLink);
        }

    }
}
