/*
 * Flattens the custom attributes of every repository project into one selection list, packing each
 * attribute's details into a colon-separated value. SelectionCustomAttribute keeps the same
 * details as separate properties and shows its name as the text.
 */
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using TalbeRio.Translation.ui;

namespace TalbeRio.Translation.Repositories
{
    public class CustomAttributesSelectionFactory : ISelectionFactory
    {
        public Injected<ITalbeRioProjectRepository> Repo { get; set; }
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            List<ISelectItem> result = new List<ISelectItem>();
            // Items follow project order, then attribute order. An attribute shared by two
            // projects appears twice, told apart only by the trailing ticket.
            Repo.Service.GetProjects().ToList()
            .ForEach(p => p.CustomAttributes.ForEach(ca => result.Add(new SelectItem()
            {
                Text = ca.name,
                Value = ca.mandatory.ToString() + ":" +  ca.name + ":" + ca.type + ":" + ca.values + ":" + p.Ticket
            })));
            return result;
        }
    }
    public class SelectionCustomAttribute: ISelectItem
    {
        public bool mandatory { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string values { get; set; }
        public string ticket { get; set; }
        public object Value
        {
            get
            {
                return "";
            }
        }
        public string Text
        {
            get
            {
                return name;
            }
        }

        public SelectionCustomAttribute(bool mandatory, string name, string type, string values)
        {            
            this.mandatory = mandatory;
            this.name = name;
            this.type = type;
            this.values = values;   
        }

    }
}
