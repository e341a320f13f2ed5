/*
 * Block type hidden from edit mode that carries one editable string, ReferenceTypes, shown in the
 * ReferenceTypes group through a checkbox list client editor whose options come from
 * ReferenceTypesSelectionFactory.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.Shell.ObjectEditing;
using TalbeRio.Translation.Repositories;
using System.ComponentModel.DataAnnotations;

namespace TalbeRio.Translation.Core
{
    [ContentType(AvailableInEditMode = false)]
    public class ReferencedContent : BlockData
    {
        [Editable(true)]
        [Display(Name = "Reference Types",
            Description = "",
            GroupName = "ReferenceTypes",
            Order = 122)]
        [ClientEditor(ClientEditingClass = "gl-translations/component/ExtendedCheckBoxListEditor", SelectionFactoryType = typeof(ReferenceTypesSelectionFactory))]
        public virtual string ReferenceTypes { get; set; }
    }
}
