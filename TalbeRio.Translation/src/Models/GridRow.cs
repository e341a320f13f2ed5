/*
 * Holds one row of translation tracking data as flat properties, with each date kept both as a
 * string and as a DateTime. The copy constructor duplicates every property into a new instance.
 * Equality and hashing depend on pkid alone, so two rows with the same pkid count as one in sets,
 * dictionary keys and list lookups even when their other fields differ.
 */
using System;

namespace TalbeRio.Translation.Core
{
    public class GridRow
    {
        public string sourceLanguage { get; set; }
        public string pageType { get; set; }
        public string pageLink { get; set; }
        public string parentLink { get; set; }
        public int baseLink { get; set; }
        public string pageName { get; set; }
        public string projectLanguage { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Each date appears twice: the string form here and a DateTime twin with the Date suffix.
        /// Nothing in this class keeps the two in step.
        /// </summary>
        public string createdDate { get; set; }
        public DateTime createdDateDate { get; set; }
        public string dueDate { get; set; }
        public DateTime dueDateDate { get; set; }
        public string createdBy { get; set; }
        public string remoteId { get; set; }
        public string subname { get; set; }
        public Guid pkid { get; set; }
        public string pdProjectName { get; set; }
        public string sentDate { get; set; }
        public DateTime sentDateDate { get; set; }
        public string receivedDate { get; set; }
        public DateTime receivedDateDate { get; set; }
        public string importDate { get; set; }
        public DateTime importDateDate { get; set; }
        public string cancelDate { get; set; }
        public DateTime cancelDateDate { get; set; }
        public string lastModifiedBy { get; set; }
        public string PostAction { get; set; }
        public Guid subgiud { get; set; }
        public Guid workId { get; set; }
        public string pageUrl { get; set; }
        public GridRow() { }
        /// <summary>
        /// Copies member by member. Every property is a string, int, DateTime or Guid, so the new
        /// row shares no mutable state with newRow. A null newRow throws NullReferenceException at
        /// the first read.
        /// </summary>
        public GridRow(GridRow newRow)
        {
            this.sourceLanguage = newRow.sourceLanguage;
            this.pageType = newRow.pageType;
            this.pageLink = newRow.pageLink;
            this.parentLink = newRow.parentLink;
            this.baseLink = newRow.baseLink;
            this.pageName = newRow.pageName;
            this.projectLanguage = newRow.projectLanguage;
            this.status = newRow.status;
            this.createdDate = newRow.createdDate;
            this.createdDateDate = newRow.createdDateDate;
            this.dueDate = newRow.dueDate;
            this.dueDateDate = newRow.dueDateDate;
            this.createdBy = newRow.createdBy;
            this.remoteId = newRow.remoteId;
            this.subname = newRow.subname;
            this.pkid = newRow.pkid;
            this.pdProjectName = newRow.pdProjectName;
            this.sentDate = newRow.sentDate;
            this.sentDateDate = newRow.sentDateDate;
            this.receivedDate = newRow.receivedDate;
            this.receivedDateDate = newRow.receivedDateDate;
            this.importDate = newRow.importDate;
            this.importDateDate = newRow.importDateDate;
            this.cancelDate = newRow.cancelDate;
            this.cancelDateDate = newRow.cancelDateDate;
            this.lastModifiedBy = newRow.lastModifiedBy;
            this.PostAction = newRow.PostAction;
            this.pageUrl = newRow.pageUrl;
            this.subgiud = newRow.subgiud;
            this.workId = newRow.workId;
        }
        public override bool Equals(Object obj)
        {
            // Comparing exact runtime types means an instance of a subclass never equals a plain
            // GridRow, even with the same pkid.
            if ((obj == null) || this.GetType() != obj.GetType())
                return false;
            GridRow grd = (GridRow)obj;
            return grd.pkid.Equals(pkid);
        }

        public override int GetHashCode()
        {
            // Hashes the same single field that Equals compares, so rows that are equal always
            // land in the same hash bucket. If pkid is changed while a row sits in a set or
            // dictionary, it can no longer be found there.
            return pkid.GetHashCode();
        }
    }
}
