using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// A cell of the wizards' item grid, made in code: the column's name in the header row, and in a data row
    /// an empty Label or CheckBox with the given ID that the row binding fills.
    /// </summary>
    public class GridViewTemplate : ITemplate
    {
        /// <summary>
        /// The ID given for data rows must match the ID the row binding looks the control up by, or
        /// the cell stays empty.
        /// </summary>
        private readonly DataControlRowType _type;
        private readonly string _columnName;
        private readonly string _controlId;
        private readonly string _controlType;

        public GridViewTemplate(DataControlRowType type, string columnName, string controlId, string controlType)
        {
            _type = type;
            _columnName = columnName;
            _controlId = controlId;
            _controlType = controlType;
        }

        public void InstantiateIn(Control container)
        {
            if (_type == DataControlRowType.Header)
            {
                container.Controls.Add(new Literal { Text = _columnName });
            }
            else if (_controlType == "CheckBox")
            {
                container.Controls.Add(new CheckBox { ID = _controlId });
            }
            else
            {
                container.Controls.Add(new Label { ID = _controlId });
            }
        }
    }
}
