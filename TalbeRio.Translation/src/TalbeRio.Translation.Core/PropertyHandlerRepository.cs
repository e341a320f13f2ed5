/*
 * Scans every loaded assembly once for classes implementing IPropertyTranslationHandler<T> and
 * pairs each type named by their registration attributes with that generic interface, caching the
 * list in a static field. FindHandler takes the first pair whose registered type accepts the
 * property type and resolves the handler by interface through the service locator. InvokeToXml and
 * InvokeFromXml call the generic methods by reflection, because callers hold only the non-generic
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EPiServer.Core;
using EPiServer.ServiceLocation;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Finds the property translation handlers that TranslationAddonInit registered, calls them,
    /// and reads the translation attributes of properties and content types.
    /// </summary>
    public class PropertyHandlerRepository : IPropertyHanderRepository
    {
        /// <summary>
        /// Item1 is the registered property type and Item2 the closed handler interface; once
        /// filled, the list is never rebuilt, so assemblies loaded later are not scanned.
        /// </summary>
        private static List<Tuple<Type, Type>> handlerTypes;

        private static List<Tuple<Type, Type>> GetHandlerTypes()
        {
            if (handlerTypes == null)
            {
                var found = new List<Tuple<Type, Type>>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // Types that did load are kept, and the null slots of the failed ones are
                        // dropped.
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (Type type in types)
                    {
                        var handlerInterface = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPropertyTranslationHandler<>));
                        if (handlerInterface == null)
                        {
                            continue;
                        }
                        // One pair is added per registration attribute, and inherited attributes
                        // are not read; a handler class without the attribute yields nothing.
                        foreach (TranslationHandlerRegistrationAttribute attr in type.GetCustomAttributes(typeof(TranslationHandlerRegistrationAttribute), false))
                        {
                            found.Add(new Tuple<Type, Type>(attr.ServiceType, handlerInterface));
                        }
                    }
                }
                // Set only after a full scan, so a scan that throws leaves the field null and the
                // next call scans again.
                handlerTypes = found;
            }
            return handlerTypes;
        }

        public IPropertyTranslationHandler FindHandler(Type propertyDataType)
        {
            // The first match in assembly and type order wins, so a handler registered for a base
            // type can shadow one registered for a derived type; no match returns null.
            var match = GetHandlerTypes().FirstOrDefault(h => h.Item1.IsAssignableFrom(propertyDataType));
            return match == null ? null : ServiceLocator.Current.GetInstance(match.Item2) as IPropertyTranslationHandler;
        }

        public string InvokeToXml(IPropertyTranslationHandler handler, PropertyData property)
        {
            return GetHandlerInterface(handler).GetMethod("TranslateToXml").Invoke(handler, new object[] { property }) as string;
        }

        public object InvokeFromXml(IPropertyTranslationHandler handler, string xml)
        {
            return GetHandlerInterface(handler).GetMethod("TranslateFromXml").Invoke(handler, new object[] { xml });
        }

        private static Type GetHandlerInterface(IPropertyTranslationHandler handler)
        {
            return handler.GetType().GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPropertyTranslationHandler<>));
        }

        public IEnumerable<ITranslationAttribute> GetTranslationAttributes(PropertyInfo propertyInfo)
        {
            return propertyInfo == null ? Enumerable.Empty<ITranslationAttribute>() : propertyInfo.GetCustomAttributes(true).OfType<ITranslationAttribute>();
        }

        public IEnumerable<ITranslationAttribute> GetGlobalAttributes(Type valueType)
        {
            return GlobalAttributeConfig.Default.Get(valueType);
        }

        public bool IsAttributeExist(Type type, Type attributeType)
        {
            return type != null && type.GetCustomAttributes(attributeType, true).Any();
        }
    }
}
