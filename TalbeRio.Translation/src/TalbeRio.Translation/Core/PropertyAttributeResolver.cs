/*
 * Finds the model attributes declared on a content property by pairing its stored property
 * definition with the content-type model.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAbstraction.RuntimeModel;

namespace TalbeRio.Translation.Core {
    public class PropertyAttributeResolver {
        private readonly IPropertyDefinitionRepository _propertyDefinitionRepository;
        private readonly ContentTypeModelRepository _contentTypeModelRepository;

        /// <summary>
        /// Leaves both repositories null; only the two-argument constructor supplies what
        /// GetAttributesForProperty reads.
        /// </summary>
        public PropertyAttributeResolver() { }

        public PropertyAttributeResolver(ContentTypeModelRepository contentTypeModelRepository, IPropertyDefinitionRepository propertyDefinitionRepository) {
            _contentTypeModelRepository = contentTypeModelRepository;
            _propertyDefinitionRepository = propertyDefinitionRepository;
        }
        /// <summary>
        /// Loads the property definition by ID, then asks the content-type model repository for
        /// that property's model on its content type and returns its attributes; an ID of 0 or less
        /// returns null without any lookup.
        /// </summary>
        public virtual ModelAttributeCollection GetAttributesForProperty(PropertyData property) {
            PropertyDefinition property2 = null;
            if (property.PropertyDefinitionID > 0) property2 = _propertyDefinitionRepository.Load(property.PropertyDefinitionID);
            else return null;

            return _contentTypeModelRepository.GetPropertyModel(property2.ContentTypeID, property2).Attributes;
        }
    }
}
