/*
 * Maps value types to translation attributes. A lookup gathers the attributes of every registered
 * type that the given type is assignable to, so a registration for a base type or interface also
 * applies to its subtypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Translation attributes that apply to every property of a value type.
    /// </summary>
    public class GlobalAttributeConfig
    {
        public static GlobalAttributeConfig Default { get; } = new GlobalAttributeConfig();

        private readonly Dictionary<Type, ITranslationAttribute[]> attributes = new Dictionary<Type, ITranslationAttribute[]>();

        public void Add(Type valueType, ITranslationAttribute[] translationAttributes)
        {
            // Registering a type again replaces its earlier array; the two are not merged.
            attributes[valueType] = translationAttributes;
        }

        public IEnumerable<ITranslationAttribute> Get(Type valueType)
        {
            // A null type matches nothing and gives an empty list.
            return attributes.Where(a => valueType != null && a.Key.IsAssignableFrom(valueType)).SelectMany(a => a.Value).ToList();
        }
    }
}
