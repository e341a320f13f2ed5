/*
 * Turns the projects from the injected project repository into drop-down items for the editor. The
 * first factory keys each item by project ticket and adds array copies of its language directions
 * and custom attributes. The JSON variant puts the whole serialized project into the value
 * instead.
 */
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using TalbeRio.Translation.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.Repositories
{
    public class TalbeRioProjectSelectionFactory : ISelectionFactory
    {
        public Injected<ITalbeRioProjectRepository> Repo { get; set; }

        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            // The Select is deferred, so the projection runs once when the log line serializes it
            // and again each time the caller enumerates the result.
            IEnumerable<ProjectTicketSelectItem> result =
                Repo.Service.GetProjects().Select(p => new ProjectTicketSelectItem { Text = p.Name, Value = p.Ticket, 
                                                  LanguageDirections=p.LanguageDirections.ToArray(),
                                                  CustomAttributes=p.CustomAttributes.ToArray()});
            Manager.log("selections:" + JsonConvert.SerializeObject(result));
            return result;
        }
    }
    public class TalbeRioProjectSelectionFactoryJson : ISelectionFactory
    {
        public Injected<ITalbeRioProjectRepository> Repo { get; set; }

        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            // Value holds the full project as a JSON string, so one item carries every project
            // field.
            return Repo.Service.GetProjects().Select(p => new ProjectTicketSelectItem { Text = p.Name, Value = JsonConvert.SerializeObject(p) });
        }
    }
    public class ProjectTicketSelectItem : ISelectItem
    {
        public object Value { get; set; }
        public string Text { get; set; }

        public ui.GLLanguageDirection[] LanguageDirections { get; set; }

        public ui.GLCustomAttribute[] CustomAttributes { get; set; }
    }
}
