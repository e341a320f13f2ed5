/*
 * Marks a property for link translation; its constructors only pass the allowed and restricted
 * type lists to the base check.
 */
using System;

namespace TalbeRio.Translation.PropertyHandlers
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslateLinksAttribute : TranslateCollectionBaseAttribute
    {
        public TranslateLinksAttribute() : base() { }
        public TranslateLinksAttribute(Type[] allowedTypes) : base(allowedTypes) { }
        public TranslateLinksAttribute(Type[] allowedTypes, Type[] restrictedTypes) : base(allowedTypes, restrictedTypes) { }
    }
}
