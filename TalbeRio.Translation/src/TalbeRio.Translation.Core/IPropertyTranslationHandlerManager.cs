using EPiServer.Core;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Defines a repository in the Episerver eco-system. This re-porository can handles different property types.
    /// </summary>
    public interface IPropertyTranslationHandlerManager
    {
        /// <summary>
        /// Gets the repository that handles a Episerver property data type.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        IPropertyTranslationHandler GetPropertyTranslationHandler(PropertyData property);

        /// <summary>
        /// Gets the reference handler for an Episerver property, alongside the handler that
        /// GetPropertyTranslationHandler returns for the same property.
        /// </summary>
        IPropertyTranslationReferenceHandler GetPropertyTranslationReferenceHandler(PropertyData property);
    }
}
