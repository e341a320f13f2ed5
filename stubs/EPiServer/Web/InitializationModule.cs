// Stand-in for EPiServer.Web.InitializationModule, the CMS's own start-up module: registers the host's services.
using EPiServer.Approvals;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAbstraction.RuntimeModel;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Globalization;
using EPiServer.Logging;
using EPiServer.Personalization.VisitorGroups;
using EPiServer.Scheduler;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Modules;
using EPiServer.Shell.UI.Messaging.Internal;
using EPiServer.Web.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Web
{
    [InitializableModule]
    public class InitializationModule : IConfigurableModule
    {
        /// <summary>
        /// Registers in-memory implementations only, with one shared instance behind each group of
        /// interfaces, such as ContentStore behind the repository, loader, version repository and
        /// events; EPiServer's real services are backed by its database.
        /// </summary>
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            IServiceCollection services = context.Services;
            services.AddSingleton<ContentStore>();
            services.AddSingleton<IContentRepository>(s => s.GetService<ContentStore>());
            services.AddSingleton<IContentLoader>(s => s.GetService<ContentStore>());
            services.AddSingleton<IContentVersionRepository>(s => s.GetService<ContentStore>());
            services.AddSingleton<IContentEvents>(s => s.GetService<ContentStore>());
            services.AddSingleton<ContentTypeRepository>();
            services.AddSingleton<IContentTypeRepository>(s => s.GetService<ContentTypeRepository>());
            services.AddSingleton<IPropertyDefinitionRepository>(s => s.GetService<ContentTypeRepository>());
            services.AddSingleton<ContentTypeModelRepository>();
            services.AddSingleton<IContentLanguageSettingsHandler>(ContentLanguageSettingsHandler.Instance);
            services.AddSingleton<ILanguageBranchRepository, LanguageBranchRepository>();
            services.AddSingleton<IUpdateCurrentLanguage, UpdateCurrentLanguage>();
            services.AddSingleton<ProjectRepository, InMemoryProjectRepository>();
            services.AddSingleton<ScheduledJobs>();
            services.AddSingleton<IScheduledJobRepository>(s => s.GetService<ScheduledJobs>());
            services.AddSingleton<IScheduledJobExecutor>(s => s.GetService<ScheduledJobs>());
            services.AddSingleton<SiteDefinitions>();
            services.AddSingleton<ISiteDefinitionRepository>(s => s.GetService<SiteDefinitions>());
            services.AddSingleton<ISiteDefinitionResolver>(s => s.GetService<SiteDefinitions>());
            services.AddTransient(s => SiteDefinition.Current);
            services.AddSingleton<UrlResolver>();
            services.AddSingleton<IUrlResolver>(s => s.GetService<UrlResolver>());
            services.AddSingleton<ModuleTable>();
            services.AddSingleton<IUserImpersonation, UserImpersonation>();
            services.AddSingleton<IApprovalDefinitionRepository, ApprovalDefinitionRepository>();
            services.AddSingleton<IVisitorGroupRepository, VisitorGroupRepository>();
            services.AddSingleton<PushMessenger>();
            services.AddSingleton<Notification.INotifier, Notification.Notifier>();
            services.AddTransient<ILogger>(s => new ConsoleLogger("EPiServer"));
        }
    }
}
