/*
 * Data shapes for the dashboard's paged views. SearchJobs is a page of LanguageJob rows together
 * with the language and status filters used. JobDetail is a page of the JobDataItem rows of one
 * job. Some dates are given both as a DateTime and as a display string.
 */
using System;
using System.Collections.Generic;

namespace TalbeRio.Translation.Models
{
    /// <summary>
    /// A page of language jobs of the dashboard.
    /// </summary>
    public class SearchJobs
    {
        public IEnumerable<LanguageJob> jobs { get; set; }
        public string lang { get; set; }
        public string status { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public int total { get; set; }
    }

    public class LanguageJob
    {
        public string Id { get; set; }
        /// <summary>
        /// A number here, whereas JobDataItem carries SubmissionId as a string.
        /// </summary>
        public long SubmissionId { get; set; }
        public string Name { get; set; }
        public string Creator { get; set; }
        public string Created { get; set; }
        public DateTime CreatedDate { get; set; }
        public string LastModified { get; set; }
        public string Status { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Language and LanguageCode are separate fields, so a row can show a language name and
        /// still carry its code.
        /// </summary>
        public string LanguageCode { get; set; }
    }

    /// <summary>
    /// A page of the items of one language job.
    /// </summary>
    public class JobDetail
    {
        public string name { get; set; }
        public List<JobDataItem> jobItemDetails { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public int total { get; set; }
    }

    public class JobDataItem
    {
        public string Id { get; set; }
        public string SubmissionId { get; set; }
        public string Name { get; set; }
        public string Language { get; set; }
        public string PageLink { get; set; }
        public string PageUrl { get; set; }
        public string ContentType { get; set; }
        public string PdProjectName { get; set; }
        public string Status { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Translated and Published each have a string twin (TranslatedString, PublishedString);
        /// SendDate has none.
        /// </summary>
        public DateTime SendDate { get; set; }
        public DateTime Translated { get; set; }
        public string TranslatedString { get; set; }
        public DateTime Published { get; set; }
        public string PublishedString { get; set; }
    }
}
