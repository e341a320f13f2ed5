using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Framework;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Adds permissions setting to blocks
    /// </summary>
    public class SecurableBasicContent : BasicContent, IContentSecurable
    {
        /// <summary>
        /// The Access Control List for this BasicContent. 
        /// </summary>
        private ContentAccessControlList _acl = new ContentAccessControlList();

        /// <summary>
        /// Get the Content Security Descriptor for this BasicContent.
        /// </summary>
        /// <returns>The ACL for the BasicContent</returns>
        public IContentSecurityDescriptor GetContentSecurityDescriptor()
        {
            // Returns the live list, not a copy, so changes made through it mark this content as
            // modified.
            return this._acl;
        }
        
        /// <summary>
        /// Get the Security Descriptor for this BasicContent.
        /// </summary>
        /// <returns>The ACL for the BasicContent</returns>
        public ISecurityDescriptor GetSecurityDescriptor()
        {
            return GetContentSecurityDescriptor();
        }

        private bool _isModified;

        protected override bool IsModified
        {
            get
            {
                // An ACL change alone counts as a modification, so permission edits are picked up
                // even when no property changed.
                return base.IsModified || this._acl.IsModified || _isModified;
                }
        }

        /// <summary>
        /// Resets the modification state of this BasicContent and the ACL.
        /// </summary>
        protected override void ResetModified()
        {
            base.ResetModified();
            // The ACL has to be reset as well, or IsModified would keep returning true.
            this._acl.ResetModified();
            _isModified = false;
        }

        /// <summary>
        /// This method is used to create clones by e.g. the mapped properties CreateWritableClone and Data Factory. Will not clone any
        /// property values and these have to be cloned by an overriding method.
        /// </summary>
        /// <returns>
        /// A shallow clone of the BasicContent. The internal reference to the ACL, which is inherited from BasicContent, will
        /// also be cloned to another instance.
        /// </returns>
        /// <remarks>
        /// Newly instantiated properties won't have their PropertyData.IsDirty flag set to true. This has to be done by a clone
        /// method overriding this method.
        /// </remarks>
        protected override object CreateWriteableCloneImplementation()
        {
            // The cast assumes the base returns this same type; a null result would throw on the
            // next statement. The base copy still points at this instance's ACL until it is
            // replaced below.
            var clone = base.CreateWriteableCloneImplementation() as SecurableBasicContent;

            // The base clone is read-only, so make it writable here
            clone.IsReadOnly = false;

            // Also must clone our ACL manually
            clone._acl = _acl.CreateWritableClone();

            return clone;
        }

        /// <summary>
        /// Makes this BasicContent and its ACL read-only.
        /// </summary>
        public override void MakeReadOnly()
        {
            base.MakeReadOnly();
            // Locks the ACL together with the content, so permissions cannot be edited through a
            // read-only instance.
            this._acl.MakeReadOnly();
        }
    }
}
