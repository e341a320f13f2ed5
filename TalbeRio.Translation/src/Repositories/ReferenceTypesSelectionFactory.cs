/*
 * Supplies the fixed list of content kinds an editor can pick from. Each item has a plural label
 * and a singular stored value.
 */
using EPiServer.Shell.ObjectEditing;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using System.Collections.Generic;
using System.Web;

namespace TalbeRio.Translation.Repositories
{
    public class ReferenceTypesSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            List<ISelectItem> result = new List<ISelectItem>();
            result.Add(new SelectItem { Text = "Pages", Value = "Page" });
            result.Add(new SelectItem { Text = "Blocks", Value = "Block" });
            result.Add(new SelectItem { Text = "Media", Value = "Media" });
            // Products and Nodes appear only when the commerce check passes, and always after the
            // three base kinds.
            if (Manager.isCommerceInstalled())
            {
                result.Add(new SelectItem { Text = "Products", Value = "Product" });
                result.Add(new SelectItem { Text = "Nodes", Value = "Node" });
            }

            return result;
        }
    }
}
