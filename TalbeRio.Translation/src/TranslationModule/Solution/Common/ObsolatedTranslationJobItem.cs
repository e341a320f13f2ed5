/*
 * Holds one translation job item as a flat set of settable values: its language job link, remote
 * id and status, source checksum, page links, dates, submitter details and a post-translation
 * action. asString joins a subset of these into a single semicolon-separated line.
 */
using System;

namespace TalbeRio.Translation.Common
{
    public class ObsolatedTranslationJobItem
    {
        public Guid Id { get; set; }

        public Guid LanguageJobId { get; set; }

        public String  projectLanguage { get; set; }
        public String  remoteStatus { get; set; }
        public String  remoteId { get; set; }
        public Int32     status{ get; set; }
        public String  sourceMD5 { get; set; }


        public DateTime sentDate { get; set; }
        public DateTime receivedDate { get; set; }
        /// <summary>
        /// Unlike the members around it, postAction is a plain public field rather than a property.
        /// </summary>
        public PostTranslationAction postAction;

        public DateTime importDate { get; set; }

        public String subname { get; set; } // submission name

        public String pageLink { get; set; }
        public String baseLink { get; set; }
        public String parentLink { get; set; }
        public Guid workId { get; set; } // identifier for the page work group

        public DateTime cancelDate { get; set; } // cancel information.

        public String pdProjectName { get; set; }

        public String lastModifiedBy { get; set; }

        public String epiVersion { get; set; }

        public String pageType { get; set; }
        public String pageName { get; set; }

        public String userAgent { get; set; }

        public String asString()
        {
            // Concatenation turns a null string into empty text rather than failing. Dates,
            // workId, postAction, lastModifiedBy and the page type and name are left out. Labels
            // from remoteId onward use ':' instead of '=', e.g.
            // "...;remoteStatus=done;remoteId:R7;status:2;...".
            return "Id=" + Id + ";pl=" + pageLink + ";bl=" + baseLink + ";prl=" + parentLink + ";prLang=" + projectLanguage +
                    ";remoteStatus=" + remoteStatus + ";remoteId:" + remoteId + ";status:" + status + ";md5:" + sourceMD5 +
                    ";subname:" + subname + ";projname:" + pdProjectName + ";epiversion:" + epiVersion + ";userAgent:" + userAgent;
        }
    }
}
