/*
 * Tree nodes for the submission wizard. ContentBaseJson holds the flags of one content item, and
 * ContentTreeJson adds expansion and the pages and blocks it references. ProjectContentTreeJson
 * groups a submission's roots by kind, with counts and excluded items. The copy constructors turn
 * a base node into a tree node with the same flags.
 */
using System.Collections.Generic;

namespace TalbeRio.Translation.WebAPI.Models
{
    /// <summary>
    /// A content item of the submission tree, as the wizard shows it.
    /// </summary>
    public class ContentBaseJson
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public bool Selected { get; set; }
        public bool Selectable { get; set; }
        public bool IsExpired { get; set; }
        public string SelectedStatus { get; set; }

        public ContentBaseJson()
        {
        }

        /// <summary>
        /// Copies all seven fields, so a field added to ContentBaseJson must be added here too or
        /// copied nodes lose it. A null item throws NullReferenceException.
        /// </summary>
        public ContentBaseJson(ContentBaseJson item)
        {
            Id = item.Id;
            Name = item.Name;
            ContentType = item.ContentType;
            Selected = item.Selected;
            Selectable = item.Selectable;
            IsExpired = item.IsExpired;
            SelectedStatus = item.SelectedStatus;
        }
    }

    /// <summary>
    /// A content item of the submission tree with the content it references.
    /// </summary>
    public class ContentTreeJson : ContentBaseJson
    {
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Both lists start empty, so any node, including a copied one, can take children without a
        /// null check.
        /// </summary>
        public List<ContentTreeJson> ReferencedContents { get; set; } = new List<ContentTreeJson>();
        public List<ContentBaseJson> ReferencedBlocks { get; set; } = new List<ContentBaseJson>();

        public ContentTreeJson()
        {
        }

        public ContentTreeJson(ContentBaseJson item) : base(item)
        {
        }
    }

    /// <summary>
    /// The content tree of a submission.
    /// </summary>
    public class ProjectContentTreeJson
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Status { get; set; }
        public int SelectedCount { get; set; }
        public int ReferencedCount { get; set; }
        /// <summary>
        /// Unlike ContentTreeJson's lists, these stay null until they are set.
        /// </summary>
        public List<ContentTreeJson> Pages { get; set; }
        public List<ContentBaseJson> Blocks { get; set; }
        public List<ContentTreeJson> ReferencedPages { get; set; }
        public List<ContentTreeJson> ReferencedBlocks { get; set; }
        public List<ContentTreeJson> Commerce { get; set; }
        public List<string> ExcludeItems { get; set; }
    }
}
