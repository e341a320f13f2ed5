/*
 * Collects content references together with the depth at which each was found, keeping at most one
 * entry per content ID.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;

namespace TalbeRio.Translation.Core
{
    public class ReferenceList
    {
        public ReferenceList()
        {
            Items = new List<ReferenceListItem>();
        }

        public void ConditionallyAddReference(ContentReference referenceToAdd, int depth)
        {
            var newItem = new ReferenceListItem() { ContentLink = referenceToAdd, ReferenceDepth = depth };

            // Matching is on ID alone, so a later reference to the same ID, even at a smaller
            // depth or for another version, is dropped and the first depth stays.
            if (Items.FirstOrDefault(m => m.ContentLink.ID == referenceToAdd.ID) == null)
                Items.Add(newItem);

        }
        public List<ReferenceListItem> Items { get; private set; }
    }
}
