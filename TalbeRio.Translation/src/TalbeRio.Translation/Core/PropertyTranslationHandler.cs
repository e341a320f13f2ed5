using System.Collections.Generic;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction.RuntimeModel;
using EPiServer.Security;
using EPiServer.Web.Routing;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Repositories;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// PropertyTranslationHandlerManager
    /// </summary>
    public interface IPropertyTranslationHandlerManager
    {
        /// <summary>
        /// Gets the property translation handlers.
        /// </summary>
        IEnumerable<IPropertyTranslationHandler> GetPropertyTranslationHandlers();

        /// <summary>
        /// Gets the property translation handler.
        /// </summary>
        /// <param name="property">The property.</param>
        IPropertyTranslationHandler GetPropertyTranslationHandler(PropertyData property);
    }
}
