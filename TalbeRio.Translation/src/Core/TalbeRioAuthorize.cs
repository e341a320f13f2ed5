/*
 * Gates controller actions or whole controllers by the signed-in user's rights on the translation
 * root content item. An unauthenticated request gets a challenge. Otherwise the access level is
 * read from the root's security descriptor and checked against the level named in the attribute,
 * and a failed check ends the request with 403. When no result is set, the pipeline goes on to the
 * action.
 */
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Security.Claims;

namespace TalbeRio.Translation.Core
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class TalbeRioAuthorize : AuthorizeAttribute, IAuthorizationFilter
    {
        private readonly string _requestedLevel;

        /// <summary>
        /// The level is matched case-insensitively in OnAuthorization against read, create, edit,
        /// admin, delete, any or rwc. Any other text matches no branch, so isAllowed stays false
        /// and every authenticated request is refused.
        /// </summary>
        public TalbeRioAuthorize(string requestedLevel)
        {
            _requestedLevel = requestedLevel;
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            ClaimsPrincipal principal = context.HttpContext.User;

            // Checked before the content lookup, so anonymous callers get a challenge rather than
            // a 403 and no security descriptor is read for them.
            if (principal?.Identity == null || !principal.Identity.IsAuthenticated)
            {
                context.Result = new ChallengeResult();
                return;
            }
            AccessLevel accessLevel;
            {
                TranslationRoot root = ServiceLocator.Current.GetInstance<EPiServer.IContentLoader>().Get<TranslationRoot>(TranslationProjectService.TranslationRoot);
                ISecurable securable = root as ISecurable;
                accessLevel = securable.GetSecurityDescriptor().GetAccessLevel(principal);
            }
            bool isAllowed = false;
            if (_requestedLevel.Equals("read", StringComparison.CurrentCultureIgnoreCase))
            {
                isAllowed = accessLevel.HasFlag(AccessLevel.Read);
            }
            else if (_requestedLevel.Equals("create", StringComparison.CurrentCultureIgnoreCase))
            {
                isAllowed = accessLevel.HasFlag(AccessLevel.Create);
            }
            else if (_requestedLevel.Equals("edit", StringComparison.CurrentCultureIgnoreCase))
            {
                isAllowed = accessLevel.HasFlag(AccessLevel.Edit);
            }
            else if (_requestedLevel.Equals("admin", StringComparison.CurrentCultureIgnoreCase))
            {
                isAllowed = accessLevel.HasFlag(AccessLevel.Administer);
            }
            else if (_requestedLevel.Equals("delete", StringComparison.CurrentCultureIgnoreCase))
            {
                isAllowed = accessLevel.HasFlag(AccessLevel.Delete);
            }
            else if (_requestedLevel.Equals("any", StringComparison.CurrentCultureIgnoreCase))
            {
                // Administer is not among the flags tested, so a level holding only Administer
                // gives false here.
                isAllowed = accessLevel.HasFlag(AccessLevel.Delete) || accessLevel.HasFlag(AccessLevel.Edit) || accessLevel.HasFlag(AccessLevel.Create) || accessLevel.HasFlag(AccessLevel.Read);
            }
            else if (_requestedLevel.Equals("rwc", StringComparison.CurrentCultureIgnoreCase))
            {
                // All three flags must be present; Delete and Administer play no part in this
                // check.
                isAllowed = accessLevel.HasFlag(AccessLevel.Edit) && accessLevel.HasFlag(AccessLevel.Create) && accessLevel.HasFlag(AccessLevel.Read);
            }

            if (!isAllowed)
            {
                // Setting Result short-circuits the filter pipeline. When the check passes, Result
                // stays unset and the action runs.
                context.Result = new StatusCodeResult(403);
                return;
            }
        }
    }
}
