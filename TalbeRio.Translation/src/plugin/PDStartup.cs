/*
 * Hooks translation bookkeeping into CMS content events. Start subscribes handlers for published,
 * deleted and moved content, and a move that leaves the item deleted is handled as a deletion.
 * Publishing marks matching job items as published. Deleting cancels each related remote document
 * through the client from Manager and marks the item Cancelled locally only when cancelDocument
 * returns a non-null result. Each handler catches and logs its own exceptions, so a failure does
 * not reach the content operation that raised the event.
 */
using System;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using TalbeRio.Connect;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using log4net;
using EPiServer.Personalization;
using EPiServer.PlugIn;

namespace TalbeRio.Translation.Core
{
	public class AttachEvents : PlugInAttribute
	{
		/// <summary>
		/// Writes under the logger named for the Manager type.
		/// </summary>
		private static ILog logger = LogManager.GetLogger(typeof(Manager));
        /// <summary>
        /// Each call adds the handlers again, because += on an event appends, so calling it twice
        /// would run every handler twice per event.
        /// </summary>
        public static void Start()
        {
            try
            {
                Environment.SetEnvironmentVariable("jsse.enableSNIExtension", "false");
                IContentEvents ce = ServiceLocator.Current.GetInstance<IContentEvents>(); 
                ce.PublishedContent += new EventHandler<EPiServer.ContentEventArgs>(PublishedPage);
                // DeletedPage takes ContentEventArgs, and delegate contravariance lets it serve as
                // a handler for DeleteContentEventArgs.
                ce.DeletedContent += new EventHandler<EPiServer.DeleteContentEventArgs>(DeletedPage);
                ce.MovedContent += new EventHandler<EPiServer.ContentEventArgs>(MovedContent);
            }
            catch (Exception e)
            {
                Manager.log(Manager.LEVEL_WARN, "Exception while attaching events", "Start()", e);
            }
        }

        private static void MovedContent(object sender, ContentEventArgs e)
        {
            try
            {
                IContent item = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(e.ContentLink);
                // Moving content to the trash raises a move event, and IsDeleted tells that case
                // apart from an ordinary move.
                if (item.IsDeleted)
                {
                    DeletedPage(sender, e);
                }
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_WARN, "Exception while handling MovedContent event", "MovedContent()", ex);
            }
        }

        private static void PublishedPage(object sender, EPiServer.ContentEventArgs e)
        {
            try
            {
                 string currentUser = "";
                 try
                 {
                     currentUser = EPiServerProfile.Current.DisplayName;
                 }
                 catch (Exception)
                 {
                     // Falls back to the configured scheduler user when the current profile cannot
                     // be read.
                     currentUser = Manager.getConfiguration().scheduleruser;
                 }
                 Manager.log(Manager.LEVEL_DEBUG, "Setting published " + e.ContentLink.ToString(), "PagePublished");
                 Manager.setPublished(e.ContentLink.ToString(), currentUser);
            } catch (Exception ex) {
                Manager.log(Manager.LEVEL_WARN, "Exception while handling PublishedPage event", "PublishedPage()", ex);
            }
        
        }

		private static void DeletedPage(object sender, ContentEventArgs e)
        {
            
            try 
            {
                GLExchange client = Manager.getPDWSClient();
                // Without a client, nothing is cancelled.
                if(client != null) {
					   logger.Info("Cancelling content with pageLink=" + e.ContentLink);
                       string currentUser = "";
                       try
                       {
                           // Uses UserName here, whereas PublishedPage records DisplayName.
                           currentUser = EPiServerProfile.Current.UserName;
                       }
                       catch (Exception)
                       {
                           currentUser = Manager.getConfiguration().scheduleruser;
                       }
                       foreach (TalbeRioJobItem data in Manager.getPagesByPageLink(e.ContentLink.ToPageReference().ToString())) 
                       {
						        logger.Debug("Cancelling PD target with ID=" + data.remoteId + " and language=" + data.projectLanguage);
                                // The local status changes only for documents whose remote cancel
                                // returned a result.
                                if(client.cancelDocument(data.remoteId, Manager.getPDLanguage(data.projectLanguage)) != null) {
                                    Manager.SetLanguagePageStatus2(data.guid, TranslationStatus.Cancelled, currentUser);
							    }
                    }
                }
            }
            catch (Exception ex) 
            {
                Manager.log(Manager.LEVEL_WARN, "Exception while handling DeletedPage event", "DeletedPage()", ex);
            }
        }
    }
}
