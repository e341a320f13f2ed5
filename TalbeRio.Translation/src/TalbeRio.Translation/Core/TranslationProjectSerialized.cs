/*
 * Turns a TranslationProject block into a flat object of strings, booleans, an int and a DateTime
 * that can be serialized as JSON or sent elsewhere. The content area becomes a list of content
 * link strings, the locale values come from Manager helpers that read the project, and the job's
 * own content link is kept in ProjectLink. CustomProjectReference pairs a content reference string
 * with a display name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EPiServer.Core;
using EPiServer.Globalization;
using EPiServer.Web;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.ui;

namespace TalbeRio.Translation.Core
{
    public class CustomProjectReference {
        public string ContentReference { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// TranslationProjectSerialized
    /// </summary>
    public class TranslationProjectSerialized
    {
        public virtual List<string> ReferenceList { get; set; }
        public virtual string CustomReferences { get; set; }
        public virtual string ProjectTicket { get; set; }
        public virtual string SourceLocale { get; set; }
        public virtual string TargetLocales { get; set; }
        public virtual string CustomAttributes { get; set; }

        public virtual DateTime DueDate { get; set; }

        public virtual string Instructions { get; set; }

        public virtual bool IncludeChildItems { get; set; }
        
        public virtual bool IncludeReferencedContent { get; set; }

        public virtual string RefContentTypes { get; set; }

        public virtual int ReferenceDepth { get; set; }

        public virtual bool IncludeProductVariations { get; set; }

        public virtual bool IncludeExpiredSource { get; set; }

        public virtual bool IncludeExpiredTarget { get; set; }

        public virtual bool IncludeUnchangedContent { get; set; }

        public virtual bool IncludeDuplicateRequest { get; set; }

        public virtual bool ExcludeExpiredChilds { get; set; }

        public virtual bool ExcludeExpiredReferences { get; set; }

        public virtual string PostTranslationAction { get; set; }

        public virtual string ExcludeItems { get; set; }

        public virtual string ProjectLink { get; set; }

        /// <summary>
        /// The parameterless constructor lets serializers create an empty instance and set its
        /// properties.
        /// </summary>
        public TranslationProjectSerialized() { }

        public TranslationProjectSerialized(TranslationProject project)
        {
            // A null content area gives an empty list, never null. Each item contributes its
            // ContentLink as a string.
            ReferenceList = (project.ReferenceList != null)
              ? project.ReferenceList.Items.Select(i => i.ContentLink.ToString()).ToList()
              : new List<string>();
            CustomReferences = project.CustomReferences;
            // Ticket, source and targets are read through Manager helpers, while CustomAttributes
            // is taken straight from the Locale block.
            ProjectTicket = Manager.getLocaleProjectTicket(project);
            SourceLocale = Manager.getLocaleSource(project);
            TargetLocales = Manager.getLocaleTargets(project);            
            CustomAttributes = project.Locale.CustomAttributes;            

            DueDate = project.DueDate;
            Instructions = project.Instructions;
            IncludeChildItems = project.IncludeChildItems;
            IncludeReferencedContent = project.IncludeReferencedContent;
            // Only the ReferenceTypes string of the RefContentTypes block is kept.
            RefContentTypes = project.RefContentTypes.ReferenceTypes;
            ReferenceDepth = project.ReferenceDepth;
            IncludeProductVariations = project.IncludeProductVariations;
            IncludeExpiredSource = project.IncludeExpiredSource;
            IncludeExpiredTarget = project.IncludeExpiredTarget;
            IncludeUnchangedContent = project.IncludeUnchangedContent;
            IncludeDuplicateRequest = project.IncludeDuplicateRequest;
            ExcludeExpiredChilds = project.ExcludeExpiredChilds;
            ExcludeExpiredReferences = project.ExcludeExpiredReferences;
            PostTranslationAction = project.PostTranslationAction;            
            ExcludeItems = project.ExcludeItems;
            // The block is cast to IContent to reach its ContentLink; this works only when the
            // project is a stored content instance.
            ProjectLink = ((IContent)project).ContentLink.ToString();
        }
    }
}
