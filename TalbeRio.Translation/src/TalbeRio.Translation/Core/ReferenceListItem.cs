/*
 * Pairs a content reference with its reference depth and orders items by the ordinal string form
 * of their links.
 */
using System;
using System.Linq;
using EPiServer.Core;

namespace TalbeRio.Translation.Core
{
    public class ReferenceListItem : IComparable<ReferenceListItem>
    {
        /// <summary>
        /// Distance from parent page where the last reference was made
        /// </summary>
        public int ReferenceDepth { get; set; }
        public ContentReference ContentLink { get; set; }


        public int CompareTo(ReferenceListItem other)
        {
            // Depth plays no part in ordering; links equal under != return 0, and a null link
            // compares as a null string, which sorts before any other.
            if (this.ContentLink != other.ContentLink)
                return string.CompareOrdinal(this.ContentLink?.ToString(), other.ContentLink?.ToString());
            
            return 0;
        }
    }
}
