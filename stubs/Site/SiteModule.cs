// Part of the site standing in for the EPiServer CMS host: starts the site once per application domain, logs the
// editor in, and serves the index page, the job start, the add-ons' REST stores and each content item at its public URL.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Initialization;
using EPiServer.PlugIn;
using EPiServer.Scheduler;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Navigation;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ViewComposition;
using EPiServer.Web.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace TalbeRio.Stubs.Site
{
    public class SiteModule : IHttpModule
    {
        /// <summary>The folder the add-ons' pages and stores are served from.</summary>
        public const string ModuleFolder = "/modules/TalbeRio.Translation/";

        public static string SiteUrl;

        public void Init(HttpApplication application)
        {
            application.BeginRequest += (sender, e) =>
            {
                HttpContext context = ((HttpApplication)sender).Context;
                SiteStartup.Start(HttpRuntime.BinDirectory, SiteUrl ?? context.Request.Url.GetLeftPart(UriPartial.Authority) + "/");
                // Every request runs signed in as the editor, while a CMS site takes the user from
                // authentication.
                context.User = SiteStartup.Editor;
                Thread.CurrentPrincipal = SiteStartup.Editor;
                string path = context.Request.Path;
                if (path == "/" || path == "/index")
                {
                    Send(context, 200, "text/html; charset=utf-8", IndexPage());
                }
                else if (path == "/jobs/start" && context.Request.HttpMethod == "POST")
                {
                    var jobs = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
                    ScheduledJob job = jobs.List().First(j => j.ID == Guid.Parse(context.Request.Form["id"]));
                    ServiceLocator.Current.GetInstance<IScheduledJobExecutor>().StartAsync(job);
                    context.Response.Redirect("/", false);
                    ((HttpApplication)sender).CompleteRequest();
                }
                else if (path.StartsWith(ModuleFolder + "stores/", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = path.Substring(ModuleFolder.Length + "stores/".Length).Split(new[] { '/' }, 2);
                    RestStores.Result result = RestStores.Handle(context, parts[0], parts.Length > 1 ? HttpUtility.UrlDecode(parts[1]) : null);
                    Send(context, result.Status, result.ContentType, result.Body);
                }
                else if (!path.StartsWith(ModuleFolder, StringComparison.OrdinalIgnoreCase) && Routed(path) is IContent content)
                {
                    Send(context, 200, "text/html; charset=utf-8", ContentPage(content));
                }
            };
        }

        public void Dispose() { }

        private static void Send(HttpContext context, int status, string contentType, string body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.Write(body);
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>What the add-ons registered: admin plug-in pages, menu items, scheduled jobs, and the gadgets of each
        /// content item and CMS project, opened with the context the CMS edit view passes.</summary>
        private static string IndexPage()
        {
            var html = new StringBuilder("<!DOCTYPE html><html><head><title>TalbeRio Demo</title></head><body><h1>TalbeRio Demo</h1>");
            Func<string, string> e = HttpUtility.HtmlEncode;
            List<Type> types = InitializationEngine.Types().ToList();

            html.Append("<h2>Admin plug-ins</h2><ul>");
            foreach (Type t in types.Where(t => t.IsDefined(typeof(GuiPlugInAttribute), false)))
            {
                var a = (GuiPlugInAttribute)t.GetCustomAttributes(typeof(GuiPlugInAttribute), false)[0];
                html.Append("<li><a href=\"" + e(ModuleFolder + a.UrlFromModuleFolder) + "\">" + e(a.DisplayName ?? t.Name) + "</a> " + e(a.Description) + "</li>");
            }
            html.Append("</ul><h2>Menu</h2><ul>");
            var services = (IServiceProvider)ServiceLocator.Current;
            foreach (Type t in types.Where(t => typeof(IMenuProvider).IsAssignableFrom(t) && t.IsDefined(typeof(MenuProviderAttribute), false)))
            {
                var provider = (IMenuProvider)ActivatorUtilities.CreateInstance(services, t);
                // Each item's availability check gets null rather than the current request context
                // that the shell's menu passes.
                foreach (MenuItem item in provider.GetMenuItems().Where(i => i.IsAvailable(null)).OrderBy(i => i.SortIndex))
                {
                    html.Append("<li><a href=\"" + e(item.Url) + "\">" + e(item.Text) + "</a> (" + e(item.Path) + ")</li>");
                }
            }
            html.Append("</ul><h2>Scheduled jobs</h2><ul>");
            foreach (ScheduledJob job in ServiceLocator.Current.GetInstance<IScheduledJobRepository>().List())
            {
                html.Append("<li><form method=\"post\" action=\"/jobs/start\"><input type=\"hidden\" name=\"id\" value=\"" + job.ID + "\"/>"
                    + e(job.Name) + " (" + e(job.TypeName) + ") <input type=\"submit\" value=\"Start manually\"" + (job.IsRunning ? " disabled" : "") + "/>"
                    + (job.IsRunning ? " running" : "") + (job.LastExecutionMessage == null ? "" : "<pre>" + e(job.LastExecutionMessage) + "</pre>") + "</form></li>");
            }
            List<IFrameComponentAttribute> gadgets = types.Where(t => t.IsDefined(typeof(IFrameComponentAttribute), false))
                .Select(t => (IFrameComponentAttribute)t.GetCustomAttributes(typeof(IFrameComponentAttribute), false)[0]).OrderBy(g => g.SortOrder).ToList();
            Func<string, string, string> links = (uri, id) => string.Concat(gadgets.Select(g =>
                " <a href=\"" + e(ModuleFolder + g.Url + "?uri=" + HttpUtility.UrlEncode(uri) + "&id=" + id) + "\">" + e(g.Title) + "</a>"));

            html.Append("</ul><h2>Content</h2><ul>");
            var loader = ServiceLocator.Current.GetInstance<IContentLoader>();
            var versions = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            void Tree(ContentReference parent)
            {
                foreach (IContent c in loader.GetChildren<IContent>(parent))
                {
                    string id = c.ContentLink.ToReferenceWithoutVersion().ToString();
                    string languages = string.Join(", ", versions.List(c.ContentLink).Select(v => v.LanguageBranch).Distinct());
                    html.Append("<li>" + e(c.Name) + " [" + id + ", " + e(c.GetOriginalType().Name) + ", " + e(languages) + "]" + links("epi.cms.contentdata:///" + id, id.ToString()));
                    if (HasChoices(c.GetOriginalType()))
                    {
                        Properties(html, (ContentData)c, "");
                    }
                    html.Append("<ul>");
                    Tree(c.ContentLink.ToReferenceWithoutVersion());
                    html.Append("</ul></li>");
                }
            }
            Tree(ContentReference.RootPage);
            html.Append("</ul><h2>CMS projects</h2><ul>");
            var projects = ServiceLocator.Current.GetInstance<ProjectRepository>();
            foreach (Project p in projects.List())
            {
                html.Append("<li>" + e(p.Name) + " [" + p.ID + "]" + links("epi.cms.project:///" + p.ID, p.ID.ToString()) + "<ul>");
                foreach (ProjectItem item in projects.ListItems(p.ID))
                {
                    html.Append("<li>" + e(loader.Get<IContent>(item.ContentLink).Name) + " [" + item.ContentLink + ", " + e(item.Language?.Name) + "]</li>");
                }
                html.Append("</ul></li>");
            }
            return html.Append("</ul></body></html>").ToString();
        }

        /// <summary>The content item, in its language branch, whose public URL the URL resolver gives as <paramref name="path"/>, or null.</summary>
        private static IContent Routed(string path)
        {
            var loader = ServiceLocator.Current.GetInstance<IContentLoader>();
            var versions = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            IContent Find(ContentReference parent)
            {
                foreach (IContent c in loader.GetChildren<IContent>(parent))
                {
                    ContentReference link = c.ContentLink.ToReferenceWithoutVersion();
                    foreach (string language in versions.List(link).Select(v => v.LanguageBranch).Distinct())
                    {
                        // The route is found by walking the whole content tree and comparing each
                        // item's resolved URL in each of its languages. Only an exact match
                        // counts, unlike CMS routing, which resolves the URL segment by segment.
                        if (UrlResolver.Current.GetUrl(link, language, new VirtualPathArguments()) == path)
                        {
                            return loader.Get<IContent>(link, new LanguageSelector(language));
                        }
                    }
                    IContent found = Find(link);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            return Find(ContentReference.RootPage);
        }

        /// <summary>A content item as the site's templates render it, in its plainest form: its name, then its string and XHTML properties.</summary>
        private static string ContentPage(IContent content)
        {
            Func<string, string> e = HttpUtility.HtmlEncode;
            var html = new StringBuilder("<!DOCTYPE html><html><head><title>" + e(content.Name) + "</title></head><body><h1>" + e(content.Name) + "</h1>");
            foreach (PropertyData property in content.Property.Where(p => !p.IsMetaData))
            {
                if (property.Value is string text)
                {
                    html.Append("<p>" + e(text) + "</p>");
                }
                else if (property.Value is XhtmlString xhtml)
                {
                    html.Append("<div>" + string.Concat(xhtml.Fragments.Select(f => f.GetViewFormat())) + "</div>");
                }
            }
            return html.Append("</body></html>").ToString();
        }

        /// <summary>Content whose properties offer choices from selection factories, as the CMS edit view offers them.</summary>
        private static bool HasChoices(Type type) => type.GetProperties().Any(p => Factory(p) != null || typeof(BlockData).IsAssignableFrom(p.PropertyType) && HasChoices(p.PropertyType));

        private static Type Factory(PropertyInfo p) =>
            p.GetCustomAttribute<SelectOneAttribute>()?.SelectionFactoryType ?? p.GetCustomAttribute<ClientEditorAttribute>()?.SelectionFactoryType;

        /// <summary>The properties an editor sees (block properties nested), read-only, each with its choices and the chosen ones selected.</summary>
        private static void Properties(StringBuilder html, ContentData content, string prefix)
        {
            Func<string, string> e = HttpUtility.HtmlEncode;
            html.Append("<dl>");
            foreach (PropertyData property in content.Property.Where(p => !p.IsMetaData))
            {
                PropertyInfo info = content.GetOriginalType().GetProperty(property.Name);
                if (info == null || info.GetCustomAttribute<ScaffoldColumnAttribute>()?.Scaffold == false)
                {
                    continue;
                }
                string name = prefix + property.Name;
                html.Append("<dt>" + e(name) + "</dt><dd>");
                Type factory = Factory(info);
                if (property.Value is ContentData block)
                {
                    Properties(html, block, name + ".");
                }
                else if (factory != null)
                {
                    string[] chosen = (property.Value as string ?? "").Split(',');
                    html.Append("<select name=\"" + e(name) + "\" disabled" + (info.IsDefined(typeof(SelectOneAttribute)) ? "" : " multiple") + ">");
                    // The factory gets a new, empty ExtendedMetadata. A factory that reads its
                    // owner content or property from the metadata finds nothing here, unlike the
                    // CMS edit view, which passes the edited property's metadata.
                    foreach (ISelectItem item in ((ISelectionFactory)Activator.CreateInstance(factory)).GetSelections(new ExtendedMetadata()))
                    {
                        string value = Convert.ToString(item.Value, CultureInfo.InvariantCulture);
                        html.Append("<option value=\"" + e(value) + "\"" + (chosen.Contains(value) || value == (string)property.Value ? " selected" : "") + ">" + e(item.Text) + "</option>");
                    }
                    html.Append("</select>");
                }
                else
                {
                    html.Append(e(property.Value is ContentArea area ? string.Join(",", area.Items.Select(i => i.ContentLink))
                        : property.Value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : Convert.ToString(property.Value, CultureInfo.InvariantCulture)));
                }
                html.Append("</dd>");
            }
            html.Append("</dl>");
        }
    }
}
