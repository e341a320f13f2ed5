/*
 * Contract for finding the translation handler of a property type, calling its generic XML
 * conversions through the non-generic handler interface, and reading translation attributes from
 * properties, value types and types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EPiServer.Core;

namespace TalbeRio.Translation.Core
{
    public interface IPropertyHanderRepository
    {
        IPropertyTranslationHandler FindHandler(Type propertyDataType);

        string InvokeToXml(IPropertyTranslationHandler handler, PropertyData property);

        object InvokeFromXml(IPropertyTranslationHandler handler, string xml);

        IEnumerable<ITranslationAttribute> GetTranslationAttributes(PropertyInfo propertyInfo);

        IEnumerable<ITranslationAttribute> GetGlobalAttributes(Type valueType);

        bool IsAttributeExist(Type type, Type attributeType);
    }
}
