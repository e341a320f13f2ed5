/*
 * Data shape for one node of the dashboard's job menu tree, holding a code, a display name and
 * child nodes; the parameterless constructor leaves children null.
 */
using System.Collections.Generic;

namespace TalbeRio.Translation.Common.Hierarchical
{
    /// <summary>
    /// An entry of the dashboard's job menu.
    /// </summary>
    public class TreeMenuItem
    {
        public string code { get; set; }
        public string name { get; set; }
        public List<TreeMenuItem> children { get; set; }

        public TreeMenuItem()
        {
        }

        public TreeMenuItem(string code, string name, List<TreeMenuItem> children)
        {
            this.code = code;
            this.name = name;
            this.children = children;
        }
    }
}
