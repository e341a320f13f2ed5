/*
 * Holds the one configuration record as flat properties for the Project Director connection,
 * submission and import choices, logging and error mail, and renders them as semicolon-separated
 * text for logs. Many switches are strings, such as allowCancel holding 0 or 1, so readers parse
 * them themselves. EmailService.Send reads the server, port, login and password from it.
 */
namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// The add-on's configuration: one row of type "default" in the store GLConfig.
    /// </summary>
    public class GLConfiguration
    {
        public string type { get; set; }
        public int dbVersion { get; set; }

        // Project Director connection
        public string pdurl { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string fileFormat { get; set; }
        public string commerceFileFormat { get; set; }
        public string commerceProject { get; set; }
        public string cmsProject { get; set; }
        public string submissionPrefix { get; set; }
        /// <summary>
        /// Kept as text, so a number read from it needs parsing.
        /// </summary>
        public string maxTargets { get; set; }

        // submission and import
        public string pushToPD { get; set; }
        public string defaultSource { get; set; }
        public string includeUnpublished { get; set; }
        public string propertyImportExcludes { get; set; }
        public string scheduleruser { get; set; }
        public string skipSummary { get; set; }
        public string saveStatus { get; set; }
        public string grantedRoles2 { get; set; }
        public int dashboardLevel { get; set; }
        public int copyUrl { get; set; }
        // "0" or "1"
        public string allowCancel { get; set; }
        // "0" or "1"
        public string keepOnUninstall { get; set; }

        // logging
        public string logfile { get; set; }
        public string logLevel { get; set; }

        // error mails
        public bool mailSendErrors { get; set; }
        /// <summary>
        /// Only a null server makes EmailService.Send skip sending; an empty string still tries to
        /// connect.
        /// </summary>
        public string mailServer { get; set; }
        /// <summary>
        /// Zero or negative values make EmailService.Send pass port 0, which lets MailKit use its
        /// default port.
        /// </summary>
        public int mailPort { get; set; }
        public bool mailSSL { get; set; }
        /// <summary>
        /// When mail is sent, a login without @ becomes an address on the site host; with no login,
        /// the sender falls back to a notifications address.
        /// </summary>
        public string mailLogin { get; set; }
        public string mailPassword { get; set; }
        public string mailRecepients { get; set; }
        public string mailLastMessage { get; set; }

        public string asString()
        {
            // password, mailPassword and mailLastMessage are left out; null values print as
            // nothing, so a new record starts type:;dbVersion:0.
            return "type:" + type + ";dbVersion:" + dbVersion + ";pdurl:" + pdurl + ";username:" + username
                + ";fileFormat:" + fileFormat + ";commerceFileFormat:" + commerceFileFormat + ";cmsProject:" + cmsProject
                + ";commerceProject:" + commerceProject + ";submissionPrefix:" + submissionPrefix + ";maxTargets:" + maxTargets
                + ";pushToPD:" + pushToPD + ";defaultSource:" + defaultSource + ";includeUnpublished:" + includeUnpublished
                + ";propertyImportExcludes:" + propertyImportExcludes + ";scheduleruser:" + scheduleruser
                + ";skipSummary:" + skipSummary + ";saveStatus:" + saveStatus + ";grantedRoles2:" + grantedRoles2
                + ";dashboardLevel:" + dashboardLevel + ";copyUrl:" + copyUrl + ";allowCancel:" + allowCancel
                + ";keepOnUninstall:" + keepOnUninstall + ";logfile:" + logfile + ";logLevel:" + logLevel
                + ";mailSendErrors:" + mailSendErrors + ";mailServer:" + mailServer + ";mailPort:" + mailPort
                + ";mailSSL:" + mailSSL + ";mailLogin:" + mailLogin + ";mailRecepients:" + mailRecepients;
        }
    }
}
