/*
 * Base attribute that decides whether a type may be followed for translation, using optional lists
 * of allowed and restricted types. The default constructor leaves both lists empty, which accepts
 * every type.
 */
using System;
using System.Linq;

namespace TalbeRio.Translation.PropertyHandlers
{
    public class TranslateCollectionBaseAttribute : Attribute, ITranslationAttribute
    {
        public Type[] AllowedTypes { get; private set; }
            = new Type[] { };

        public Type[] RestrictedTypes { get; private set; }
           = new Type[] { };

        public TranslateCollectionBaseAttribute() { }
        public TranslateCollectionBaseAttribute(Type[] allowedTypes)
        {
            AllowedTypes = allowedTypes;
        }
        public TranslateCollectionBaseAttribute(Type[] allowedTypes, Type[] restrictedTypes)
        {
            AllowedTypes = allowedTypes;
            RestrictedTypes = restrictedTypes;

        }
        /// <summary>
        /// Restricted wins over allowed. With allowed {A} and restricted {B}, where B derives from
        /// A, type B is rejected, A passes and an unrelated C is rejected. A null or empty allowed
        /// list skips the second check.
        /// </summary>
        public bool IsValid(Type type)
        {
            // Remove matches in Restricted Types
            if (RestrictedTypes != null)
            {
                if (RestrictedTypes.Any(rt => rt.IsAssignableFrom(type)))
                    return false;
            }
             

            // Only match items in Allowed Types
            if (AllowedTypes != null)
            {
                if (AllowedTypes.Count() > 0)
                {
                    if (!AllowedTypes.Any(at => at.IsAssignableFrom(type)))
                        return false;
                }
            }
   
            return true;
        }
    }

}
