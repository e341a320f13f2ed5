// Stand-in for the EPiServer shell (EPiServer.Shell.*): add-on modules under /modules/{name}/, menu providers, gadgets,
// editor attributes, REST stores and push messages. The site reads the registrations; push messages go nowhere.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace EPiServer.Shell.Modules
{
    public class ShellModule
    {
        internal ShellModule(string name) => Name = name;

        public string Name { get; }
        public string ResourceBasePath => "/modules/" + Name + "/";
        public string RouteBasePath => "/modules/" + Name + "/";

        public string GetResolvedRouteBasePath() => RouteBasePath;

        public object GetRouteForController(string controllerName) => RouteBasePath + controllerName;

        public string GetRouteSegmentForController(string controllerName) => controllerName;
    }

    /// <summary>Every add-on is a module whose files are served from /modules/{name}/.</summary>
    public class ModuleTable
    {
        /// <summary>
        /// Any name gives a module, even one no add-on registers, whereas the CMS returns null for
        /// an unknown module name.
        /// </summary>
        public ShellModule FindModule(string moduleName) => new ShellModule(moduleName);

        public string ResolvePath(string moduleName, string moduleRelativeResourcePath) => FindModule(moduleName).ResourceBasePath + moduleRelativeResourcePath;
    }
}

namespace EPiServer.Shell.Navigation
{
    public interface IMenuProvider
    {
        IEnumerable<MenuItem> GetMenuItems();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MenuProviderAttribute : Attribute { }

    public abstract class MenuItem
    {
        protected MenuItem(string text, string path, string url)
        {
            Text = text;
            Path = path;
            Url = url;
        }

        public string Text { get; }
        public string Path { get; }
        public string Url { get; }
        public int SortIndex { get; set; }
        public Func<object, bool> IsAvailable { get; set; } = request => true;
    }

    public class UrlMenuItem : MenuItem
    {
        public UrlMenuItem(string text, string path, string url) : base(text, path, url) { }
    }
}

namespace EPiServer.Shell.ViewComposition
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IFrameComponentAttribute : Attribute
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string Categories { get; set; }
        public int MaxHeight { get; set; }
        public bool ReloadOnContextChange { get; set; }
        public int SortOrder { get; set; }
    }
}

namespace EPiServer.Shell.ObjectEditing
{
    public class ExtendedMetadata { }

    public interface ISelectItem
    {
        string Text { get; }
        object Value { get; }
    }

    public class SelectItem : ISelectItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
    }

    public interface ISelectionFactory
    {
        IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ClientEditorAttribute : Attribute
    {
        public string ClientEditingClass { get; set; }
        public Type SelectionFactoryType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SelectOneAttribute : Attribute
    {
        public Type SelectionFactoryType { get; set; }
    }
}

namespace EPiServer.Shell.Services.Rest
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RestStoreAttribute : Attribute
    {
        public RestStoreAttribute(string storeName) => StoreName = storeName;

        public string StoreName { get; }
    }

    /// <summary>An object sent back as JSON.</summary>
    public class RestResult : ActionResult
    {
        public object Data { get; set; }
    }

    public class RestStatusCodeResult : StatusCodeResult
    {
        public RestStatusCodeResult(HttpStatusCode statusCode, string statusDescription) : base((int)statusCode) => StatusDescription = statusDescription;

        public string StatusDescription { get; }
    }

    public abstract class RestControllerBase : ControllerBase
    {
        public virtual RestResult Rest(object data) => new RestResult { Data = data };
    }
}

namespace EPiServer.Shell.UI.Messaging.Internal
{
    public class PushMessage
    {
        public PushMessage(string topic, object data) { }
    }

    public class PushMessenger
    {
        public Task SendAsync(PushMessage message) => Task.CompletedTask;
    }
}

namespace EPiServer.Shell.UI
{
    public static class Translation { }
}
