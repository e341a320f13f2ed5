/*
 * Groups job items for one submission: a parent item, items sharing its links, and child item
 * lists keyed by string, with a name list; only the dictionary and name list start non-null.
 */
using System.Collections.Generic;
using TalbeRio.Translation.Common.Database;

namespace TalbeRio.Translation.Service
{
    public class GroupedSubmissionTarget
    {
        public TalbeRioJobItem parent;
        public List<TalbeRioJobItem> groupWithSameLinks;
        public Dictionary<string, List<TalbeRioJobItem>> childItems;
        public List<string> childNames;

        public GroupedSubmissionTarget()
        {
            childItems = new Dictionary<string, List<TalbeRioJobItem>>();
            childNames = new List<string>();
        }
    }
}
