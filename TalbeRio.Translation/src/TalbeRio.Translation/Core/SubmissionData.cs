/*
 * Holds the working state of one translation submission: the project, the selected and referenced
 * pages, blocks and commerce items, the job items to submit and those already present, the chosen
 * languages, the counters and the set of items already handled. The constructor gives every list
 * and set an empty instance so callers can add to them at once. Project, TranslationProjectId,
 * CustomAttributes and selectedSourceLanguage start as null.
 */
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core.DataModels;
using TalbeRio.Translation.WebAPI.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.Core
{
    public class SubmissionData
    {
        public List<TalbeRioJobItemWithData> SubmissionItems { get; set; }
        public TranslationProjectDataModel CurrentProject { get; set; }
        public List<ContentTreeJson> Pages { get; set; }
        public List<ContentTreeJson> ReferencedPages { get; set; }
        public List<ContentTreeJson> ReferencedBlocks { get; set; }
        public List<ContentBaseJson> Blocks { get; set; }
        public List<ContentTreeJson> Commerce { get; set; }
        public String TranslationProjectId { get; set; }
        public List<string> selectedTargetLanguages { get; set; }
        /// <summary>
        /// Keys of items already handled; ItemProcessed checks both a content link and its base
        /// link against this set.
        /// </summary>
        public HashSet<string> ProcessedItems { get; set; }
        public int Status { get; set; }
        public string CustomAttributes { get; set; }
        public TranslationProjectSerialized Project { get; set; }
        public int SelectedCount { get; set; } 
        public int ReferencedCount { get; set; }
        public List<TalbeRioJobItemWithData> ExistingItems { get; set; } 
        public Guid CurrentSession { get; set; }

        /// <summary>
        /// True when either string is present. With only "b" stored, ("a", "b") returns true and
        /// ("a", "c") returns false.
        /// </summary>
        public bool ItemProcessed(string contentLink, string baseLink)
        {
            return ProcessedItems.Any((string x) => { return x == baseLink || x == contentLink; });
        }

        public bool Selectable { get; set; }
        public String selectedSourceLanguage { get; set; }

        public SubmissionData()
        {
            CurrentProject = new TranslationProjectDataModel();
            Commerce = new List<ContentTreeJson>();
            SubmissionItems = new List<TalbeRioJobItemWithData>();
            ProcessedItems = new HashSet<string>();
            ExistingItems = new List<TalbeRioJobItemWithData>();
            selectedTargetLanguages = new List<string>();
            Pages = new List<ContentTreeJson>();
            ReferencedPages = new List<ContentTreeJson>();
            ReferencedBlocks = new List<ContentTreeJson>();
            Blocks = new List<ContentBaseJson>();
            SelectedCount = 0;
            ReferencedCount = 0;
        }
    }
}
