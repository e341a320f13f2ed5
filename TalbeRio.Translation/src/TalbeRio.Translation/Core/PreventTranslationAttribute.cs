/*
 * Marker attribute with no members, usable on classes and properties and typed as an
 * ITranslationAttribute.
 */
using System;

namespace TalbeRio.Translation.Core {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class PreventTranslationAttribute : Attribute, ITranslationAttribute {
        public PreventTranslationAttribute() { }
    }
}
