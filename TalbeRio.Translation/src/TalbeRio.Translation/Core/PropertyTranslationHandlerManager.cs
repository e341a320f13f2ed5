/*
 * Builds two ordered lookup tables at construction, one for property translation handlers and one
 * for reference handlers, and answers which handler applies to a given property. Each handler is
 * entered once for each TranslationHandlerRegistrationAttribute on its concrete class, keyed by
 * that attribute's ServiceType. The two Get methods scan their table in registration order and
 * return the first handler whose key is the property's runtime type or one of its base types or
 * interfaces.
 */
using System;
using System.Collections.Generic;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Framework.TypeScanner;

namespace TalbeRio.Translation.Core
{
    public class PropertyTranslationHandlerManager: IPropertyTranslationHandlerManager
    {
        /// <summary>
        /// Pairs of registration type and handler, kept in the order the injected handlers were
        /// enumerated; a handler carrying two attributes appears twice.
        /// </summary>
        private readonly List<Tuple<Type, IPropertyTranslationHandler>> _propertyTranslationHandlers;
        private readonly List<Tuple<Type, IPropertyTranslationReferenceHandler>> _propertyTranslationReferenceHandlers;
        private readonly TypeRelater _typeRelater;
        public PropertyTranslationHandlerManager(IEnumerable<IPropertyTranslationHandler> propertyHandlers, IEnumerable<IPropertyTranslationReferenceHandler> propertyReferenceHandlers, TypeRelater typeRelater)
        {
            _typeRelater = typeRelater;
            _propertyTranslationHandlers = new List<Tuple<Type, IPropertyTranslationHandler>>();
            InitiatePropertyTranslationHandlers(propertyHandlers);

            _propertyTranslationReferenceHandlers = new List<Tuple<Type, IPropertyTranslationReferenceHandler>>();
            InitiatePropertyTranslationReferenceHandlers(propertyReferenceHandlers);
        }

        private void InitiatePropertyTranslationHandlers(IEnumerable<IPropertyTranslationHandler> propertyHandlers)
        {
            foreach (var handler in propertyHandlers)
            {
                // Passing false reads only attributes declared on the handler's own class, so an
                // attribute inherited from a base class registers nothing, and a handler with no
                // attribute can never be returned.
                var attributes = handler.GetType().GetCustomAttributes(typeof(TranslationHandlerRegistrationAttribute), false);

                foreach (TranslationHandlerRegistrationAttribute attr in attributes)
                {
                    _propertyTranslationHandlers.Add(new Tuple<Type, IPropertyTranslationHandler>(attr.ServiceType, handler));
                }
            }
        }
        private void InitiatePropertyTranslationReferenceHandlers(IEnumerable<IPropertyTranslationReferenceHandler> propertyReferenceHandlers)
        {
            foreach (var handler in propertyReferenceHandlers)
            {
                var attributes = handler.GetType().GetCustomAttributes(typeof(TranslationHandlerRegistrationAttribute), false);

                foreach (TranslationHandlerRegistrationAttribute attr in attributes)
                {
                    _propertyTranslationReferenceHandlers.Add(new Tuple<Type, IPropertyTranslationReferenceHandler>(attr.ServiceType, handler));
                }
            }
        }

        /// <summary>
        /// First match wins: if an entry keyed by base type B comes before one keyed by derived
        /// type D, a property of type D gets B's handler. Returns null when no key matches.
        /// </summary>
        public IPropertyTranslationHandler GetPropertyTranslationHandler(PropertyData property)
        {
            Type propertyType = property.GetType();
            foreach (var handler in _propertyTranslationHandlers)
            {
                if (handler.Item1.IsAssignableFrom(propertyType))
                    return handler.Item2;
            }
            return null;
        }
        /// <summary>
        /// Same first-match scan over the reference table; null means no reference handler applies.
        /// </summary>
        public IPropertyTranslationReferenceHandler GetPropertyTranslationReferenceHandler(PropertyData property)
        {
            Type propertyType = property.GetType();
            foreach (var handler in _propertyTranslationReferenceHandlers)
            {
                if (handler.Item1.IsAssignableFrom(propertyType))
                    return handler.Item2;
            }
            return null;
        }
    }
}
