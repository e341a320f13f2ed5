// Stand-in for EPiServer.Security: access levels, access control lists, the current principal and impersonation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace EPiServer.Security
{
    [Flags]
    public enum AccessLevel
    {
        NoAccess = 0,
        Read = 1,
        Create = 2,
        Edit = 4,
        Delete = 8,
        Publish = 16,
        Administer = 32,
        FullAccess = Read | Create | Edit | Delete | Publish | Administer,
    }

    public interface ISecurityDescriptor
    {
        AccessLevel GetAccessLevel(IPrincipal principal);
    }

    public interface IContentSecurityDescriptor : ISecurityDescriptor { }

    public interface ISecurable
    {
        ISecurityDescriptor GetSecurityDescriptor();
    }

    public interface IContentSecurable : ISecurable
    {
        IContentSecurityDescriptor GetContentSecurityDescriptor();
    }

    /// <summary>Access by user or role name; a new list holds what content inherits from the site root:
    /// full access for the administrators' roles, read for everyone.</summary>
    public class ContentAccessControlList : IContentSecurityDescriptor
    {
        private Dictionary<string, AccessLevel> _entries = new Dictionary<string, AccessLevel>(StringComparer.OrdinalIgnoreCase)
        {
            ["Administrators"] = AccessLevel.FullAccess, ["WebAdmins"] = AccessLevel.FullAccess, ["Everyone"] = AccessLevel.Read,
        };

        public bool IsModified { get; private set; }

        public AccessLevel GetAccessLevel(IPrincipal principal)
        {
            AccessLevel level = AccessLevel.NoAccess;
            foreach (var entry in _entries)
            {
                if (entry.Key == "Everyone" || principal != null && (principal.IsInRole(entry.Key)
                    || string.Equals(principal.Identity?.Name, entry.Key, StringComparison.OrdinalIgnoreCase)))
                {
                    level |= entry.Value;
                }
            }
            return level;
        }

        public ContentAccessControlList CreateWritableClone()
        {
            var clone = (ContentAccessControlList)MemberwiseClone();
            clone._entries = new Dictionary<string, AccessLevel>(_entries, StringComparer.OrdinalIgnoreCase);
            return clone;
        }

        /// <summary>
        /// Does nothing here: the list stays writable, whereas in the CMS a read-only list throws
        /// on any change.
        /// </summary>
        public void MakeReadOnly() { }

        public void ResetModified() => IsModified = false;
    }

    public static class PrincipalAccessor
    {
        public static IPrincipal Current
        {
            get => Thread.CurrentPrincipal;
            set => Thread.CurrentPrincipal = value;
        }
    }

    public class PrincipalInfo
    {
        public static IPrincipal CurrentPrincipal => PrincipalAccessor.Current;
    }

    public interface IUserImpersonation
    {
        Task<IPrincipal> CreatePrincipalAsync(string userName);
    }

    internal class UserImpersonation : IUserImpersonation
    {
        /// <summary>
        /// The principal carries no roles, so a new access list grants it only Read through
        /// Everyone, whereas the CMS builds the principal with the user's roles.
        /// </summary>
        public Task<IPrincipal> CreatePrincipalAsync(string userName) =>
            Task.FromResult<IPrincipal>(new ClaimsPrincipal(new GenericIdentity(userName ?? string.Empty, "Impersonation")));
    }
}

namespace EPiServer.Personalization
{
    /// <summary>The current user's profile; the stand-in keeps no profile data, so the display name is the user name.</summary>
    public class EPiServerProfile
    {
        public static EPiServerProfile Current => new EPiServerProfile { UserName = Security.PrincipalInfo.CurrentPrincipal?.Identity?.Name };

        public string UserName { get; private set; }

        public string DisplayName => UserName;
    }
}
