/*
 * Starts the translation add-on with the CMS. It registers repositories, background services and
 * every scanned property handler in the container. At initialization it makes sure a translation
 * root exists under the root page and records its link, sets default translation attributes for
 * common property types, and subscribes to content publishing. Each publish of content other than
 * a translation project updates the status of the matching translation job item with a user name,
 * and on success updates the job status on the dashboard. Uninitialize removes that subscription.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core.DataModels;
using TalbeRio.Translation.Core.Jobs;
using TalbeRio.Translation.PropertyHandlers;
using TalbeRio.Translation.Repositories;
using TalbeRio.Translation.WebAPI.Models;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalbeRio.Translation.Core
{
    [InitializableModule]
    [ModuleDependency(typeof(InitializationModule))]
    public class TranslationAddonInit : IInitializableModule, IConfigurableModule
    {
        private IContentEvents _contentEvents;
        
        public void Initialize(InitializationEngine context)
        {            
            // The existence check stores the link of an existing root and CreateTranslationRoot
            // stores the link of a new one, so TranslationProjectService.TranslationRoot is set on
            // both paths.
            if (!TranslationRootIsExist())
            {
                CreateTranslationRoot();
            }

            ConfigDefaultTranslationAttributes();

            // Kept in a field so that Uninitialize can detach the same handler.
            _contentEvents = ServiceLocator.Current.GetInstance<IContentEvents>();
            _contentEvents.PublishedContent += _contentEvents_PublishedContent;
        }

        private void _contentEvents_PublishedContent(object sender, ContentEventArgs e)
        {
            try
            {
                var velnoniaProject = default(TranslationProject);
                try
                {
                    // Get throws when the published content can't be loaded as a
                    // TranslationProject. The exception is caught and the variable stays null, so
                    // only publishing a translation project returns early.
                    velnoniaProject = ServiceLocator.Current.GetInstance<IContentRepository>().Get<TranslationProject>(e.ContentLink);
                }
                catch
                {
                }
                if (velnoniaProject!=default(TranslationProject))
                {
                    return;
                }
                string userName = "";
                try
                {
                    // When the current identity can't be read, the configured scheduler user is
                    // recorded instead.
                    userName = PrincipalInfo.CurrentPrincipal.Identity.Name;
                }
                catch(Exception ex)
                {
                    userName = Manager.getConfiguration().scheduleruser;
                }

                // Versions are sorted newest first by save time, so latest is the most recently
                // saved version of the published content.
                IEnumerable<ContentVersion> cvs = (from contentVersion in ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(e.ContentLink)
                                                   orderby contentVersion.Saved descending
                                                   select contentVersion);
                if (cvs.Any())
                {
                    var latest = cvs.FirstOrDefault();

                    var _repo = ServiceLocator.Current.GetInstance<ITranslationProjectRepository>();
                    var _dashBoardRepo = ServiceLocator.Current.GetInstance<ITranslationDashboardRepository>();

                    // The job item is looked up by the string form of that version's ContentLink,
                    // and the dashboard is updated only when that update reports success.
                    bool isSuccess = _repo.UpdateTalbeRioJobItemStatus(latest.ContentLink.ToString(), userName);
                    if (isSuccess)
                        _dashBoardRepo.UpdateTalbeRioJobStatus(latest.ContentLink);
                }
              }
            catch(Exception ex)
            {
                // Failures are logged rather than rethrown, so errors here don't propagate into
                // the publish.
                Manager.log(3, "Exception while handling PublishedPage event", "PublishedPage()", ex, null);
            }
        }

        private void CreateTranslationRoot()
        {
            IContentRepository _repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            // Creates the root as a child of the site's root page and publishes it with
            // AccessLevel.NoAccess, so the save doesn't require any access right from the current
            // user.
            IContent _root = _repo.GetDefault<TranslationRoot>(ContentReference.RootPage);
            _root.Name = "TalbeRio Translations";
            _repo.Save(_root, EPiServer.DataAccess.SaveAction.Publish, AccessLevel.NoAccess);

            TranslationProjectService.TranslationRoot = _root.ContentLink;
        }

        private static void ConfigDefaultTranslationAttributes()
        {
            // Attributes built with no type lists accept every type in IsValid. XhtmlString gets
            // both kinds, so both the references and the links inside it are followed.
            GlobalAttributeConfig.Default.Add(typeof(ContentArea), new ITranslationAttribute[] { new TranslateReferencesAttribute() });
            GlobalAttributeConfig.Default.Add(typeof(LinkItemCollection), new ITranslationAttribute[] { new TranslateLinksAttribute() });
            GlobalAttributeConfig.Default.Add(typeof(XhtmlString), new ITranslationAttribute[] { new TranslateReferencesAttribute(), new TranslateLinksAttribute() });
            GlobalAttributeConfig.Default.Add(typeof(IEnumerable<ContentReference>), new ITranslationAttribute[] { new TranslateReferencesAttribute() });
            GlobalAttributeConfig.Default.Add(typeof(ContentReference), new ITranslationAttribute[] { new TranslateReferencesAttribute() });
        }

        private bool TranslationRootIsExist()
        {
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            // Only direct children of the root page are searched, and the first TranslationRoot
            // found is used.
            var root = repo.GetChildren<TranslationRoot>(ContentReference.RootPage).FirstOrDefault();
            if (root != null)
            {
                TranslationProjectService.TranslationRoot = root.ContentLink;
            }
            return root != null;
        }

        public void Preload(string[] parameters)
        {           
        }

        public void Uninitialize(InitializationEngine context)
        {            
            // Covers the case where Initialize never assigned the field; removing a handler that
            // was never added has no effect.
            if (_contentEvents == null)
            {
                _contentEvents = ServiceLocator.Current.GetInstance<IContentEvents>();
            }
            _contentEvents.PublishedContent -= _contentEvents_PublishedContent;
        }

        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            // The job manager and the notification service are shared singletons, and the
            // repositories are transient, with a new instance for each resolve.
            context.Services.AddSingleton<IBackgroundJobManager, BackgroundJobManager>();
            context.Services.AddSingleton<Notification.IEPiNotification, Notification.EPiNotification>();
            context.Services.AddTransient<ITalbeRioProjectRepository, TalbeRioProjectRepository>();
            context.Services.AddTransient<ILanguageRepository, LanguageRepository>();
            context.Services.AddTransient<ITranslationProjectRepository, TranslationProjectRepository>();
            context.Services.AddTransient<ITranslationDashboardRepository, TranslationDashboardRepository>();
            context.Services.AddTransient<IPropertyHanderRepository, PropertyHandlerRepository>();
            RegisterPropertyTranslationHandlers(context);
        }

        private void RegisterPropertyTranslationHandlers(ServiceConfigurationContext context)
        {
            // Scans every assembly loaded at this point; assemblies loaded later aren't scanned.
            var asms = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var a in asms)
            {
                try
                {
                    // GetTypes can throw for an assembly whose types can't all be loaded. Such an
                    // assembly is skipped whole, while a type that fails is skipped alone.
                    foreach (Type type in a.GetTypes())
                    {
                        try
                        {
                            var attributes = type.GetCustomAttributes(typeof(TranslationHandlerRegistrationAttribute), false);

                            if (attributes != null && attributes.Count() != 0)
                            {
                                // A type is registered under its first closed
                                // IPropertyTranslationHandler<> interface.
                                // IPropertyTranslationReferenceHandler<> is tried only when there
                                // is none, so a type implementing both is registered once, as a
                                // property handler.
                                Type handlerType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPropertyTranslationHandler<>));
                                if (handlerType != null)
                                {
                                    context.Services.AddTransient(handlerType, type);
                                }
                                else
                                {
                                    handlerType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPropertyTranslationReferenceHandler<>));
                                    if (handlerType != null)
                                    {
                                        context.Services.AddTransient(handlerType, type);
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        { }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
