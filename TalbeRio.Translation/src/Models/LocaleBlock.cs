/*
 * Defines a block type, hidden from creation in edit mode, whose four string properties hold a
 * translation project choice, a source locale, target locales and custom attributes. Each
 * property's editor draws its options from a selection factory. The Display orders 120 to 123
 * place them in sequence on the Languages tab.
 */
using TalbeRio.Translation.Repositories;
using EPiServer.DataAnnotations;
using System.ComponentModel.DataAnnotations;
using EPiServer.Core;
using EPiServer.Shell.ObjectEditing;

namespace TalbeRio.Translation.Core
{
    [ContentType(AvailableInEditMode = false)]
    public class LocaleBlock : BlockData
    {
        /// <summary>
        /// Stores the value picked in a single-select list filled by the project selection factory.
        /// </summary>
        [Editable(true)]
        [Display(
        Name = "TalbeRio Translation Project",
        Description = "",
        GroupName = "Languages",
        Order = 120)]
        [SelectOne(SelectionFactoryType = typeof(TalbeRioProjectSelectionFactoryJson))]
        public virtual string ProjectTicket { get; set; }

        [Editable(true)]
        [Display(
        Name = "Source Locale",
        Description = "",
        GroupName = "Languages",
        Order = 121)]
        [ClientEditor(
                ClientEditingClass = "gl-translations/component/FilterableSelectionEditor",
                SelectionFactoryType = typeof(SourceLanguagesSelectionFactory)
            )]
        public virtual string SourceLocale { get; set; }

        /// <summary>
        /// Uses a checkbox-list client editor, so several locales can be chosen, yet the result is
        /// kept in one string.
        /// </summary>
        [Editable(true)]
        [Display(
        Name = "Target Locales",
        Description = "",
        GroupName = "Languages",
        Order = 122)]
        [ClientEditor(
                ClientEditingClass = "gl-translations/component/ExtendedCheckBoxListEditor",
                SelectionFactoryType = typeof(TargetLanguagesSelectionFactory)
            )]
        public virtual string TargetLocales { get; set; }

        [Editable(true)]
        [Display(
        Name = "Custom attributes",
        Description = "",
        GroupName = "Languages",
        Order = 123)]
        [ClientEditor(
                ClientEditingClass = "gl-translations/component/CustomAttributesEditor",
                SelectionFactoryType = typeof(CustomAttributesSelectionFactory)
            )]
        public virtual string CustomAttributes { get; set; }
    }
}
