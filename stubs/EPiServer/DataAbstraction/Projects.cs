// Stand-in for EPiServer.DataAbstraction language settings and CMS projects: enabled languages of the site and
// projects with their items, kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Core;

namespace EPiServer.DataAbstraction
{
    public class ContentLanguageSetting
    {
        public string LanguageBranch { get; internal set; }
        public string[] LanguageBranchFallback { get; internal set; } = new string[0];
    }

    public interface IContentLanguageSettingsHandler
    {
        bool IsLanguageAllowed(ContentReference contentLink, string languageBranch);
    }

    /// <summary>The languages enabled for the whole site, the same for every content item.</summary>
    public class ContentLanguageSettingsHandler : IContentLanguageSettingsHandler
    {
        public static ContentLanguageSettingsHandler Instance { get; } = new ContentLanguageSettingsHandler();

        public IList<string> EnabledLanguages { get; } = new List<string>();

        /// <summary>
        /// The contentLink argument is ignored, and the same goes for IsLanguageAllowed below:
        /// every item gets the site-wide list, whereas the CMS can set languages for a branch of
        /// the content tree.
        /// </summary>
        public IEnumerable<ContentLanguageSetting> Get(ContentReference contentLink) =>
            EnabledLanguages.Select(l => new ContentLanguageSetting { LanguageBranch = l }).ToList();

        public bool IsLanguageAllowed(ContentReference contentLink, string languageBranch) =>
            EnabledLanguages.Contains(languageBranch, StringComparer.OrdinalIgnoreCase);
    }

    public class LanguageBranch
    {
        public LanguageBranch(CultureInfo culture)
        {
            LanguageID = culture.Name;
            Name = culture.EnglishName;
        }

        public string LanguageID { get; }
        public string Name { get; }
    }

    public interface ILanguageBranchRepository
    {
        IList<LanguageBranch> ListEnabled();
    }

    internal class LanguageBranchRepository : ILanguageBranchRepository
    {
        public IList<LanguageBranch> ListEnabled() =>
            ContentLanguageSettingsHandler.Instance.EnabledLanguages.Select(l => new LanguageBranch(CultureInfo.GetCultureInfo(l))).ToList();
    }

    public class Project
    {
        public int ID { get; internal set; }
        public string Name { get; set; }
    }

    public class ProjectItem
    {
        public ProjectItem(int projectID, IContent content)
        {
            ProjectID = projectID;
            ContentLink = content.ContentLink;
            Language = (content as ILocalizable)?.Language;
        }

        public int ProjectID { get; }
        public ContentReference ContentLink { get; }
        public CultureInfo Language { get; }
    }

    public abstract class ProjectRepository
    {
        public abstract Project Get(int id);
        public abstract IEnumerable<Project> List();
        public abstract void Save(Project project);
        public abstract void Delete(int id);
        public abstract IEnumerable<ProjectItem> ListItems(int projectId);
        public abstract IEnumerable<ProjectItem> GetItems(IEnumerable<ContentReference> contentReferences);
        public abstract void SaveItems(IEnumerable<ProjectItem> projectItems);
    }

    internal class InMemoryProjectRepository : ProjectRepository
    {
        private readonly List<Project> _projects = new List<Project>();
        private readonly List<ProjectItem> _items = new List<ProjectItem>();

        public override Project Get(int id)
        {
            lock (_projects) return _projects.FirstOrDefault(p => p.ID == id);
        }

        public override IEnumerable<Project> List()
        {
            lock (_projects) return _projects.ToList();
        }

        public override void Save(Project project)
        {
            lock (_projects)
            {
                // A project whose ID is not 0 is neither stored nor updated here, so a different
                // object with an ID already in use is dropped; the CMS repository saves changes to
                // existing projects.
                if (project.ID == 0)
                {
                    project.ID = _projects.Count == 0 ? 1 : _projects.Max(p => p.ID) + 1;
                    _projects.Add(project);
                }
            }
        }

        public override void Delete(int id)
        {
            lock (_projects)
            {
                _projects.RemoveAll(p => p.ID == id);
                _items.RemoveAll(i => i.ProjectID == id);
            }
        }

        public override IEnumerable<ProjectItem> ListItems(int projectId)
        {
            lock (_projects) return _items.Where(i => i.ProjectID == projectId).ToList();
        }

        public override IEnumerable<ProjectItem> GetItems(IEnumerable<ContentReference> contentReferences)
        {
            lock (_projects) return _items.Where(i => contentReferences.Any(r => r.CompareToIgnoreWorkID(i.ContentLink))).ToList();
        }

        public override void SaveItems(IEnumerable<ProjectItem> projectItems)
        {
            lock (_projects)
            {
                // Contains compares references, since ProjectItem has no Equals of its own, so
                // only the very same object is skipped; items also get no ID here, unlike in the
                // CMS.
                foreach (ProjectItem item in projectItems.Where(i => !_items.Contains(i)))
                {
                    _items.Add(item);
                }
            }
        }
    }
}
