/*
 * Provides extension helpers for the translation add-on: permission checks, CMS and dashboard URL
 * building, paging and setting lookups, and conversions from TranslationProject content to the
 * data and JSON models the UI uses. Each permission check loads the TranslationRoot content
 * through ServiceLocator and reads the access level its security descriptor grants
 * PrincipalInfo.CurrentPrincipal. No check keeps any state between calls. The dashboard links are
 * built from GetCmsUrl, which resolves the module's route base path. ToProjectJson builds its
 * setting entries through the private GetSetting/GetValue pair, which reads a property's value and
 * DisplayAttribute name from a lambda. ToProjectContentTreeJson deselects excluded IDs in place on
 * the SubmissionData lists and then hands those same lists back.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Globalization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using TalbeRio.Connect;
using TalbeRio.Translation;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core.DataModels;
using TalbeRio.Translation.Repositories;
using TalbeRio.Translation.WebAPI.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Principal;
using System.CodeDom;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using TalbeRio.Connect.RestClient;

namespace TalbeRio.Translation.Core
{
    public static class TranslationExtensions
    {
        /// <summary>
        /// check current principal has access to dashboard
        /// </summary>
        /// <param name="currentPrincipal"></param>
        /// <returns></returns>
        public static bool IsValidTalbeRioCredentialDashboard(this IPrincipal currentPrincipal)
        {
            // AccessLevel is a flags value, so each right is tested separately; dashboard access
            // needs Read, Edit and Create all set, and having only Read and Edit returns false.
            var accessLevel = ServiceLocator.Current.GetInstance<IContentLoader>().Get<TranslationRoot>(TranslationProjectService.TranslationRoot).GetSecurityDescriptor().GetAccessLevel(PrincipalInfo.CurrentPrincipal);
            return accessLevel.HasFlag(AccessLevel.Read) && accessLevel.HasFlag(AccessLevel.Edit) && accessLevel.HasFlag(AccessLevel.Create);
        }

        /// <summary>
        /// check current principal has access level
        /// </summary>
        /// <param name="currentPrincipal"></param>
        /// <returns></returns>
        public static bool IsValidTalbeRioCredential(this IPrincipal currentPrincipal, AccessLevel level)
        {
            var accessLevel = ServiceLocator.Current.GetInstance<IContentLoader>().Get<TranslationRoot>(TranslationProjectService.TranslationRoot).GetSecurityDescriptor().GetAccessLevel(PrincipalInfo.CurrentPrincipal);
            // Only the four exact values Read, Create, Edit and Delete get a single-flag test. Any
            // other value, such as Administer or a combination like Read|Edit, falls through to
            // the final branch.
            if (level.Equals(AccessLevel.Read))
            {
                return accessLevel.HasFlag(AccessLevel.Read);
            }
            else if (level.Equals(AccessLevel.Create))
            {
                return accessLevel.HasFlag(AccessLevel.Create);
            }
            else if (level.Equals(AccessLevel.Edit))
            {
                return accessLevel.HasFlag(AccessLevel.Edit);
            }
            else if (level.Equals(AccessLevel.Delete))
            {
                return accessLevel.HasFlag(AccessLevel.Delete);
            }
            else
            {
                // Fallback branch: requires Read, Create, Edit and Delete all together, so asking
                // for Administer here does not test the Administer flag itself.
                return accessLevel.HasFlag(AccessLevel.Read) && accessLevel.HasFlag(AccessLevel.Create) && accessLevel.HasFlag(AccessLevel.Edit) && accessLevel.HasFlag(AccessLevel.Delete);
            }            
        }

        public static bool IsValidTalbeRioCredentialConfig(this IPrincipal currentPrincipal)
        {
            var accessLevel = ServiceLocator.Current.GetInstance<IContentLoader>().Get<TranslationRoot>(TranslationProjectService.TranslationRoot).GetSecurityDescriptor().GetAccessLevel(PrincipalInfo.CurrentPrincipal);
            // Configuration access depends only on the Administer flag on the TranslationRoot
            // descriptor; Read or Edit rights do not affect the result.
            return accessLevel.HasFlag(AccessLevel.Administer);
        }
                

        /// <summary>
        /// Writes six candidate dashboard paths, read from the module table in different ways, to
        /// the log at Info level. It returns nothing and changes no state.
        /// </summary>
        public static void TestCmsUrl()
        {
            try
            {
                var moduleTable = ServiceLocator.Current.GetInstance<EPiServer.Shell.Modules.ModuleTable>();
                // Each lookup sits in its own try block, so an exception in one candidate does not
                // stop the remaining ones from being logged.
                try
                {
                    string path = moduleTable.ResolvePath("TalbeRio.Translation", "Dashboard");
                    Manager.log((int)LogLevel.Info, "Dashboard path1 " + path, "GetCmsUrl");
                }
                catch (Exception ex)
                {
                }
                try
                {
                    Manager.log((int)LogLevel.Info, "Dashboard path2 " + moduleTable.FindModule("TalbeRio.Translation").ResourceBasePath, "GetCmsUrl");
                }
                catch (Exception ex)
                {
                }
                try
                {
                    Manager.log((int)LogLevel.Info, "Dashboard path3 " + moduleTable.FindModule("TalbeRio.Translation").RouteBasePath, "GetCmsUrl");
                }
                catch (Exception ex)
                {
                }
                try
                {
                    Manager.log((int)LogLevel.Info, "Dashboard path4 " + moduleTable.FindModule("TalbeRio.Translation").GetResolvedRouteBasePath(), "GetCmsUrl");
                }
                catch (Exception ex)
                {
                }
                try
                {
                    Manager.log((int)LogLevel.Info, "Dashboard path5 " + moduleTable.FindModule("TalbeRio.Translation").GetRouteForController("Dashboard")?.ToString(), "GetCmsUrl");
                }
                catch (Exception ex)
                {
                }
                try
                {
                    Manager.log((int)LogLevel.Info, "Dashboard path6 " + moduleTable.FindModule("TalbeRio.Translation").GetRouteSegmentForController("Dashboard"), "GetCmsUrl");
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                // Reached only when the ModuleTable instance itself cannot be obtained.
                Manager.log((int)LogLevel.Error, "Error testing CmsUrl", "getCmsUrl()", ex);
            }
        }

        public static string GetCmsUrl()
        {
            var emgrCmsUrl = "EPiServer";

            // The module path is resolved on every call; nothing is cached between calls.
            if (emgrCmsUrl.Equals("EPiServer"))
            {
                try
                {
                    var moduleTable = ServiceLocator.Current.GetInstance<EPiServer.Shell.Modules.ModuleTable>();
                    emgrCmsUrl = moduleTable.FindModule("TalbeRio.Translation").GetResolvedRouteBasePath();
                    // Exactly one leading slash and one trailing slash are trimmed, so that the
                    // single "/" added by the final format is the only one. For example,
                    // "/EPiServer/TalbeRio.Translation/" becomes "EPiServer/TalbeRio.Translation".
                    if (emgrCmsUrl.StartsWith("/"))
                    {
                        emgrCmsUrl = emgrCmsUrl.Substring(1);
                    }
                    if (emgrCmsUrl.EndsWith("/"))
                    {
                        emgrCmsUrl = emgrCmsUrl.Substring(0, (emgrCmsUrl.Length - 1));
                    }
                }
                catch (Exception ex)
                {
                    // If the lookup throws before the path is assigned, the value stays
                    // "EPiServer" and the method returns "/EPiServer".
                    Manager.log((int)LogLevel.Error, "Error getting CmsUrl", "getCmsUrl()", ex);
                }
            }
            // Always returns a string with exactly one leading slash. For example,
            // "EPiServer/TalbeRio.Translation" becomes "/EPiServer/TalbeRio.Translation".
            return string.Format("/{0}", emgrCmsUrl);
        }

        /// <summary>
        /// Builds an anchor that opens the dashboard in a new tab, with the job's guid passed as
        /// the jd query value. A null job gives an empty string, not a link.
        /// </summary>
        public static string NavigateToDashboardJobDetail(this TalbeRioLanguageJob job, string message)
        {
            if (job == null)
                return string.Empty;

            // Only the project name is HTML-encoded; message is inserted into the anchor text as
            // given.
            return $"<a target=\"_blank\" href=\"{GetCmsUrl("TalbeRio.Translation/Dashboard?jd=" + job.guid.ToString())}\">\"{HttpUtility.HtmlEncode(job.EpiProjectName)}\" {message}</a>";
        }

        public static string NavigateToDashboardJobDetail(string id, string projectName, string message)
        {
            // Same anchor as the overload above, but the caller supplies the id and the project
            // name directly.
            return $"<a target=\"_blank\" href=\"{GetCmsUrl("TalbeRio.Translation/Dashboard?jd=" + id)}\">\"{HttpUtility.HtmlEncode(projectName)}\" {message}</a>";
        }

        public static string GetCmsUrl(string additionPath)
        {
            // Joins the base and the extra path with one "/". With a base of "/EPiServer" and
            // "X?jd=1", the result is "/EPiServer/X?jd=1".
            return GetCmsUrl() + "/" + additionPath;
        }


        /// <summary>
        /// Finds the first setting whose name matches exactly and treats only the trimmed value "1"
        /// as true. A missing setting, a null value or any other text gives false.
        /// </summary>
        public static bool GetSetting(this IEnumerable<GLSetting> settings, string settingName)
        {
            var str = settings.FirstOrDefault(x => x.name.Equals(settingName))?.value?.Trim();
            return (bool)Convert.ChangeType((str == "1" ? "true" : "false"), typeof(bool));
        }

        /// <summary>
        /// Splits the source lazily into consecutive pages of pageSize items; the last page may be
        /// shorter. For example, five items with pageSize 2 give [1,2], [3,4], [5], and an empty
        /// source gives no pages.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Page<T>(
            this IEnumerable<T> source, int pageSize)
        {
            // A single enumerator is shared across all pages, so the source is enumerated only
            // once.
            using (var enumerator = source.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    // The element already fetched by the outer MoveNext starts the page. Because
                    // of this, a pageSize of 0 still yields one-item pages, while a negative
                    // pageSize throws when the list is created.
                    var localReference = new List<T>(pageSize) { enumerator.Current };
                    while (localReference.Count < pageSize && enumerator.MoveNext())
                    {
                        localReference.Add(enumerator.Current);
                    }

                    // Each page gets its own list wrapped read-only, so later pages do not
                    // overwrite pages already returned.
                    yield return new ReadOnlyCollection<T>(localReference);
                }
        }

        /// <summary>
        /// Maps a locale to the EPiLanguage of the first matching LangMap. When nothing matches,
        /// the locale is returned unchanged.
        /// </summary>
        private static string GetLocaleName(List<LangMap> langMaps, string locale)
        {
            var lang = langMaps.FirstOrDefault(x => x.EPiLanguageLocale == locale);
            if (lang != null)
                return lang.EPiLanguage;

            return locale;
        }

        public static TranslationProjectDataModel ToDataModel(this TranslationProject translationProject)
        {
            // Source locale, target locales and project ticket are resolved through Manager; every
            // other field is copied straight from the project content.
            return new TranslationProjectDataModel
            {
                ContentLink = translationProject.ContentLink.ToString(),
                Name = translationProject.Name,
                SourceLocale = Manager.getLocaleSource(translationProject),
                TargetLocales = Manager.getLocaleTargets(translationProject),
                ProjectTicket = Manager.getLocaleProjectTicket(translationProject),
                DueDate = translationProject.DueDate,
                IncludeUnchangedContent = translationProject.IncludeUnchangedContent,
                IncludeReferencedContent = translationProject.IncludeReferencedContent,
                RefContentType = translationProject.RefContentTypes.ReferenceTypes,
                IncludeProductVariations = translationProject.IncludeProductVariations,
                IncludeExpiredSource = translationProject.IncludeExpiredSource,
                IncludeExpiredTarget = translationProject.IncludeExpiredTarget,
                IncludeDuplicateRequest = translationProject.IncludeDuplicateRequest,
                IncludeChildItems = translationProject.IncludeChildItems,
                ExcludeExpiredChilds = translationProject.ExcludeExpiredChilds,
                ExcludeExpiredReferences = translationProject.ExcludeExpiredReferences,
                ExcludeItems = translationProject.ExcludeItems,
                Instructions = translationProject.Instructions,
                PostTranslationAction = translationProject.PostTranslationAction
            };
        }

        public static TranslationProject ToPageData(this TranslationProjectDataModel dataModel)
        {
            // Parses the stored ContentLink string and loads that content. The as-cast yields null
            // if the content is not a TranslationProject.
            return ServiceLocator.Current.GetInstance<IContentLoader>().Get<IContent>(ContentReference.Parse(dataModel.ContentLink)) as TranslationProject;
        }

        public static ContentTreeJson ToContentTreeJson(this PageData pageData)
        {
            return new ContentTreeJson()
            {
                Id = pageData.ContentLink.ToString(),
                Name = pageData.Name
            };
        }

        /// <summary>
        /// Works out the property name from the lambda, whose body is a plain member access or, for
        /// value-type properties returned as dynamic, a conversion wrapping one.
        /// </summary>
        private static dynamic GetValue(this TranslationProject instance, LambdaExpression member, out string fieldName, out string displayName)
        {
            MemberExpression memberExpression = (member.Body is MemberExpression) ? 
                (MemberExpression)member.Body : 
                ((member.Body as UnaryExpression).Operand as MemberExpression);

            var memberName = memberExpression.Member.Name;
            // The display name is looked up on the TranslationProject property with that name, and
            // falls back to the property name when no DisplayAttribute is present.
            var displayAttribute = typeof(TranslationProject)
                .GetProperty(memberName)
                .GetCustomAttributes(typeof(DisplayAttribute), false)
                .Cast<DisplayAttribute>()
                .FirstOrDefault();
            displayName = displayAttribute != null ? displayAttribute.Name : memberName;
            fieldName = memberName;
            // The lambda is compiled and invoked against the instance on every call to obtain the
            // current value.
            return member.Compile().DynamicInvoke(instance);
        }
        /// <summary>
        /// Packs the property's display name, value and name into the Name, Value and Field of the
        /// JSON setting entry.
        /// </summary>
        private static JobSettingJson GetSetting(this TranslationProject instance, Expression<Func<TranslationProject, dynamic>> func)
        {
            string fieldName = string.Empty;
            string displayName = string.Empty;
            var value = instance.GetValue(func, out fieldName, out displayName);
            return new JobSettingJson()
            {
                Name = displayName,
                Value = value,
                Field = fieldName
            };
        }
        public static bool LookTheSame(this ContentTreeJson input, ContentTreeJson data)
        {
            // Matches on Id only; a null comparison object gives false.
            return data == null ? false : input.Id == data.Id;
        }
        public static bool LookTheSame(this ContentTreeJson input, string id)
        {
            return id == null ? false : input.Id == id;
        }
        public static bool LookTheSame(this ContentTreeJson input, ContentBaseJson data)
        {
            // True when any of input's referenced blocks carries data's Id. This checks input's
            // children, not input's own Id.
            return data == null ? false : input.ReferencedBlocks.Any(x => x.Id == data.Id);
        }
        public static List<string> GetExcludedItems(this TalbeRio.Translation.Core.DataModels.TranslationProjectDataModel project)
        {
            List<string> excludedItems = new List<string>();
            // Splits the comma-separated ExcludeItems without trimming, so "a, b" gives "a" and "
            // b". Null or empty gives an empty list.
            if (!string.IsNullOrEmpty(project.ExcludeItems))
            {
                excludedItems.AddRange(project.ExcludeItems.Split(','));
            }
            return excludedItems;
        }
        public static ProjectContentTreeJson ToProjectContentTreeJson(this TalbeRio.Translation.Core.DataModels.TranslationProjectDataModel translationProject, SubmissionData data)
        {
            var json = new ProjectContentTreeJson
            {
                Id = translationProject.ContentLink,
                Name = translationProject.Name,
                Status = data.Status
            };
            
            json.SelectedCount = data.SelectedCount;
            json.ReferencedCount = data.ReferencedCount;

            // Content lists are filled only once the submission has moved past Initial and
            // Submitting; before that the JSON carries just the id, name, status and counts.
            if (data.Status != (int)SubmissionState.Initial && data.Status != (int)SubmissionState.Submitting)
            {
                List<ContentTreeJson> Pages = data.Pages;
                List<ContentBaseJson> Blocks = data.Blocks;
                List<ContentTreeJson> ReferencedPages = data.ReferencedPages;
                List<ContentTreeJson> ReferencedBlocks = data.ReferencedBlocks;
                List<ContentTreeJson> Commerce = data.Commerce;
                var excludedItems = translationProject.GetExcludedItems();
                // The objects in data are changed in place, so the deselection also shows in the
                // caller's SubmissionData.
                if (excludedItems.Any())
                {                    
                    // For each page, the page itself, its referenced contents and its referenced
                    // blocks are deselected when their Id is excluded. The page is then marked
                    // expanded.
                    Pages.ForEach(page =>
                    {
                        if (excludedItems.Contains(page.Id))
                        {
                            page.Selected = false;
                        }

                        page.ReferencedContents.ForEach(child =>
                        {
                            if (excludedItems.Contains(child.Id))
                            {
                                child.Selected = false;
                            }
                        });
                        page.ReferencedBlocks.ForEach(block =>
                        {
                            if (excludedItems.Contains(block.Id))
                            {
                                block.Selected = false;
                            }
                        });
                        page.IsExpanded = true;
                    });
                    // Top-level blocks need only their own Id checked, because no children are
                    // walked for them.
                    Blocks.ForEach(block =>
                     {
                         if (excludedItems.Contains(block.Id))
                         {
                             block.Selected = false;
                         }
                     });
                    // Referenced pages get the same treatment as pages: own Id, children, blocks,
                    // then IsExpanded.
                    ReferencedPages.ForEach(refPage =>
                    {
                        if (excludedItems.Contains(refPage.Id))
                        {
                            refPage.Selected = false;
                        }

                        refPage.ReferencedContents.ForEach(child =>
                        {
                            if (excludedItems.Contains(child.Id))
                            {
                                child.Selected = false;
                            }
                        }); 
                        refPage.ReferencedBlocks.ForEach(block =>
                        {
                            if (excludedItems.Contains(block.Id))
                            {
                                block.Selected = false;
                            }
                        });
                        refPage.IsExpanded = true;
                    });
                }
                // Pages and referenced pages are marked expanded only when at least one exclusion
                // exists.
                json.Pages = Pages;
                json.Blocks = Blocks;
                json.ReferencedPages = ReferencedPages;
                // ReferencedBlocks and Commerce are handed on without being matched against the
                // exclusion list.
                json.ReferencedBlocks = ReferencedBlocks;
                json.ExcludeItems = excludedItems;
                json.Commerce = Commerce;
            }

            return json;
        }

        /// <summary>
        /// Builds the project editor's JSON: identity and locale, the list of post-translation
        /// actions, reference-type toggles, content settings and job settings.
        /// </summary>
        public static TranslationProjectJson ToProjectJson(this TranslationProject translationProject)
        {
            var _talbeRioProjectRepository = ServiceLocator.Current.GetInstance<ITalbeRioProjectRepository>();


            //Get CurrentProject Locale
            string currentLocale = Manager.getLocaleSource(translationProject);

            var output = new TranslationProjectJson
            {
                Id = translationProject.ContentLink.ToString(),
                Name = translationProject.Name,
                DueDate = translationProject.DueDate.ToShortDateString(),
                Pd = _talbeRioProjectRepository.GetProjectName(Manager.getLocaleProjectTicket(translationProject)),
                SourceLocale = new ProjectLocaleJson { Name = currentLocale, Code = currentLocale, Field = "SourceLocale", Enabled = true },
                PostAction = translationProject.PostTranslationAction,
                PostActions = new JobSettingJson[]
                {
                    new JobSettingJson{ Name = "None", Value = PostTranslationAction.NONE.ToString()},
                    new JobSettingJson{ Name = "Auto Publish", Value = PostTranslationAction.AUTO_PUBLISH.ToString()},
                    new JobSettingJson{ Name = "Create EPiServer Project For Approval", Value = PostTranslationAction.PROJECT_APPROVAL.ToString()},
                }
            };

            //Project Settings

            List<JobSettingJson> ContentSettings = new List<JobSettingJson>();

            // Content settings appear in the order IncludeChildItems, then
            // IncludeProductVariations (only with commerce), then IncludeReferencedContent.
            ContentSettings.Add(translationProject.GetSetting(x => x.IncludeChildItems));

            // ReferenceTypes is a comma-separated list with empty entries dropped. Matching is
            // exact and case-sensitive, so "Page,Media" ticks Page and Media but not Block.
            var refTypes = string.IsNullOrWhiteSpace(translationProject.RefContentTypes.ReferenceTypes) ? new string[0] : translationProject.RefContentTypes.ReferenceTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            List<JobSettingJson> RefTypes = new List<JobSettingJson>()
            {
                new JobSettingJson { Name = "Page", Value = refTypes.Contains("Page"), Field = "Page" },
                new JobSettingJson { Name = "Block", Value = refTypes.Contains("Block"), Field = "Block" },
                new JobSettingJson { Name = "Media", Value = refTypes.Contains("Media"), Field = "Media" },
            };
            // If no ICommerceAdapter is registered, the out value is null and the commerce entries
            // are left out.
            ServiceLocator.Current.TryGetExistingInstance< ICommerceAdapter>(out var commerceAdapater);
            //Check commerce adapter installed and include Product and Node
            if(commerceAdapater != null)
            {
                // Product and Node toggles and the product-variation setting are added only when a
                // commerce adapter is registered.
                RefTypes.Add(new JobSettingJson { Name = "Product", Value = refTypes.Contains("Product"), Field = "Product" });
                RefTypes.Add(new JobSettingJson { Name = "Node", Value = refTypes.Contains("Node"), Field = "Node" });

                ContentSettings.Add(translationProject.GetSetting(x => x.IncludeProductVariations));
            }


            ContentSettings.Add(translationProject.GetSetting(x => x.IncludeReferencedContent));

            output.RefTypes = RefTypes.ToArray();
            output.ContentSettings = ContentSettings.ToArray();

            //Job Settings


            List<JobSettingJson> JobSettings = new List<JobSettingJson>();

            // The six job flags are always emitted in this fixed order, each with its
            // DisplayAttribute name as its label.
            JobSettings.Add(translationProject.GetSetting(x => x.IncludeExpiredSource));
            JobSettings.Add(translationProject.GetSetting(x => x.IncludeExpiredTarget));
            JobSettings.Add(translationProject.GetSetting(x => x.ExcludeExpiredChilds));
            JobSettings.Add(translationProject.GetSetting(x => x.ExcludeExpiredReferences));
            JobSettings.Add(translationProject.GetSetting(x => x.IncludeUnchangedContent));
            JobSettings.Add(translationProject.GetSetting(x => x.IncludeDuplicateRequest));
            output.JobSettings = JobSettings.ToArray();
            return output;
        }
    }
}
