/*
 * Lets a class carry one or more service Type markers, since AllowMultiple permits applying this
 * attribute repeatedly.
 */
using System;

namespace TalbeRio.Translation.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TranslationHandlerRegistrationAttribute : Attribute
    {
        public TranslationHandlerRegistrationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; internal set; }
    }
}
