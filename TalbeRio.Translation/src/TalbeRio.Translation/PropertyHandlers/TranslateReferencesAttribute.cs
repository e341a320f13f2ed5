/*
 * Marks a property for reference translation, limited to properties by AttributeUsage, with
 * constructors that pass allowed and restricted type lists to the base check.
 */
using System;

namespace TalbeRio.Translation.PropertyHandlers
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslateReferencesAttribute : TranslateCollectionBaseAttribute
    {
        public TranslateReferencesAttribute() : base() { }
        public TranslateReferencesAttribute(Type[] allowedTypes) : base(allowedTypes) { }
        public TranslateReferencesAttribute(Type[] allowedTypes, Type[] restrictedTypes) : base(allowedTypes, restrictedTypes) { }
    }
}
