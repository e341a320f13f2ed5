using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EPiServer.Core;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Marks a setting of a translation job that only applies when the Commerce add-on is installed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CommerceOnlyAttribute : Attribute
    {
    }

    /// <summary>
    /// A content area may hold each content item once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisallowContentAreaDuplicatesAttribute : ValidationAttribute
    {
        /// <summary>
        /// Items are grouped by ContentLink without its version, so two versions of the same
        /// content count as a duplicate. A null value, a value that is not a ContentArea, or an
        /// area with no items passes.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var area = value as ContentArea;
            if (area?.Items != null && area.Items.GroupBy(i => i.ContentLink.ToReferenceWithoutVersion()).Any(g => g.Count() > 1))
            {
                // DisplayName is read null-safely, so without a context the message ends after "to
                // ".
                return new ValidationResult("The same content is added more than once to " + validationContext?.DisplayName);
            }
            return ValidationResult.Success;
        }
    }
}
