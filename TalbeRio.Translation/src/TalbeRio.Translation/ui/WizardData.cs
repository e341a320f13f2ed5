using System;
using System.Collections.Generic;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;

namespace TalbeRio.Translation.ui
{
    /// <summary>
    /// Status of an item collected by a wizard: created (to translate) or left unchanged (not sent).
    /// </summary>
    public enum ETempItemStatus
    {
        EItemCreated = 2,
        EItemUnchanged = 11
    }

    /// <summary>
    /// What a submission wizard keeps between its postbacks and its background work, one per open wizard.
    /// </summary>
    public class WizardData
    {
        /// <summary>
        /// Set once when the wizard object is built, in local server time, not UTC.
        /// </summary>
        public DateTime createTime { get; set; } = DateTime.Now;
        public Boolean isFinished { get; set; }
        public String selectedId { get; set; }
        public String contentReference { get; set; }
        public GLConfiguration _config { get; set; }
        public TalbeRio.Connect.Model.Project[] projects { get; set; }

        public List<String> availableLanguages3 { get; set; } = new List<String>();
        public List<TalbeRioJobItemWithData> projectItems3 { get; set; } = new List<TalbeRioJobItemWithData>();
        public List<TalbeRioJobItemWithData> existingItems3 { get; set; } = new List<TalbeRioJobItemWithData>();
        public List<String> _processedItems { get; set; } = new List<String>();

        public String selectedSourceLanguage { get; set; }
        public List<String> selectedTargetLanguages { get; set; } = new List<String>();
        public String selectedProjectName { get; set; }
        public String selectedProjectTicket { get; set; }
        public String selectedDueDate { get; set; }
        public String selectedSubmissionname { get; set; }
        public String selectedInstructions { get; set; }
        public String selectedCreator { get; set; }
        public Boolean selectedSkipCA { get; set; }
        public PostTranslationAction PostAction { get; set; }

        /// <summary>
        /// These are plain fields, not properties, and cleanUp resets all seven to zero together.
        /// </summary>
        public int countNodes, countProducts, countVariations, countBlocks, countPages, countChilds, countRefs;

        /// <summary>Forgets the collected items, so that the next step collects them again.</summary>
        public void cleanUp()
        {
            // New lists replace the old ones rather than being cleared, so a caller still holding
            // an old list keeps its contents. The language, project and due-date selections are
            // left as they were.
            projectItems3 = new List<TalbeRioJobItemWithData>();
            existingItems3 = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<String>();
            countNodes = countProducts = countVariations = countBlocks = countPages = countChilds = countRefs = 0;
        }
    }
}
