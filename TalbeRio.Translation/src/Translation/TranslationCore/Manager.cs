/*
 * Reads and updates translation job rows kept in EPiServer Dynamic Data Store stores, each fetched
 * by name through GetDBMethods.getStore. Job item updaters load a row by its guid, change fields
 * on that loaded object and save it back through the same store instance, so the change replaces
 * the stored row. Status setters also stamp the date field that matches the new status with local
 * DateTime.Now. Page and language selections are read and toggled in the language-map store, and
 * whole stores can be dumped to the log or to UTF-8 bytes, or wiped. Most methods catch every
 * exception and log it at level 4, so callers get a default value or a silent no-op instead of an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO.Compression;
using System.Linq;
using System.Text;
using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using TalbeRio.Connect;
using TalbeRio.Connect.RestClient;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {

        /// <summary>
        /// Returns the stored status of the job item whose guid equals pidId, cast straight from
        /// its int column. It falls back to NotExists both when no row matches and when the query
        /// throws.
        /// </summary>
        public static TranslationStatus GetLanguagePageStatus2(Guid pidId)
        {
            TranslationStatus ret = TranslationStatus.NotExists;
            try

            {

                // ToList materialises every match before FirstOrDefault, so if several rows share
                // the guid, the first one returned by the store wins.
                TalbeRioJobItem idata = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(item => item.guid.Equals(pidId)).ToList().FirstOrDefault();
                if (idata != null)
                {
                    ret = (TranslationStatus)idata.status;

                }

            } catch(Exception e)
            {
                log(4, "GetLanguagePageStatus(" + pidId.ToString() + ")", e);
            }

            return ret;
        }

       

        /// <summary>
        /// True only when the language-map row for this page, work id and locale has isChecked
        /// equal to 1. With no such row, First throws, the catch logs it, and false is returned,
        /// the same as an unchecked row.
        /// </summary>
        public static Boolean GetLanguagePageStatus(string pageID, Guid workId, string language)
        {

            bool ret = false;
            try

            {
                if (GetDBMethods.getStore("GLTranslationLanguageMap").Items<TranslationLanguageMap>().Where(map => map.pageLink.Equals(pageID)  && map.workId.Equals(workId) && map.localeId.Equals(language)).First().isChecked == 1)
                {
                    
                    ret = true;
                }
                return ret;
            } catch(Exception e)
            {
                log(4, "GetLanguagePageStatus(" + pageID + "," + workId.ToString() + "," + language + ")", e);

            }

            return ret;
            
        }

        /// <summary>
        /// Sets a job item's status and last modifier and stamps one date per status. SentAhead
        /// sets sentDate, Imported or Received sets receivedDate, Published sets importDate, and
        /// Cancelled sets cancelDate. Any other status, Sent included here, changes no date.
        /// </summary>
        public static void setItemDataStatus(TalbeRioJobItem itemData2, TranslationStatus newStatus, string userName)
        {
            try
            {
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                // The row is reloaded by guid rather than saving itemData2, so only the fields
                // assigned below change. If no row matches, the next line throws and the catch
                // logs it.
                TalbeRioJobItem itemData =
                    store.Items<TalbeRioJobItem>().Where(items => items.guid.Equals(itemData2.guid)).ToList()
                        .FirstOrDefault();


                itemData.status = (int)newStatus;

                itemData.lastModifiedBy = userName;

                if (TranslationStatus.SentAhead == newStatus)
                {
                    itemData.sentDate = DateTime.Now;
                }
                else if (TranslationStatus.Imported == newStatus || TranslationStatus.Received == newStatus)
                {
                    itemData.receivedDate = DateTime.Now;
                }
                else if (TranslationStatus.Published == newStatus)
                {
                    itemData.importDate = DateTime.Now;
                }
                else if (TranslationStatus.Cancelled == newStatus)
                {
                    itemData.cancelDate = DateTime.Now;
                }
                store.Save(itemData);

                // The logged status is the stored int value, not the enum name.
                log(1, "Updated '" + itemData.pageName + "' status to '" + itemData.status.ToString() + "' by '" + userName + "'", "setItemDataStatus(" + itemData2.guid.ToString() +")");

            } catch(Exception e)
            {
                log(4, "setItemDataStatus(" + itemData2.guid.ToString() + "," + newStatus.ToString() + "," + userName + ")", e);
            }
        }

        /// <summary>
        /// Writes the remote id and user agent onto the stored job item that has the same guid as
        /// pid. Other fields of pid are not copied.
        /// </summary>
        public static void SetRemoteID2(TalbeRioJobItem pid, string newRemoteId, string userAgent)

        {

            try

            {
                 DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                TalbeRioJobItem idata =

                    store.Items<TalbeRioJobItem>().Where(item => item.guid.Equals(pid.guid)).ToList().FirstOrDefault();

                idata.remoteId = newRemoteId;
                idata.userAgent = userAgent;
                store.Save(idata);

            }
            catch (Exception e)

            {
                // The log label names SetLanguagePageData even though this method stores the
                // remote id, so search logs for that text.
                log(4, "SetLanguagePageData(" + pid.guid.ToString() + "," + pid.projectLanguage + "," + newRemoteId + ")", e);
            }

        }

        /// <summary>
        /// Stores the source hash on the job item with pid's guid. Unlike the other setters, a
        /// missing row is skipped quietly instead of throwing into the catch.
        /// </summary>
        public static void SetSourceMD52(TalbeRioJobItem  pid, string MD5)
        {
            try

            {
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                TalbeRioJobItem idata =

                    store.Items<TalbeRioJobItem>().Where(item => item.guid.Equals(pid.guid)).ToList().FirstOrDefault();
                if (idata != null)
                {
                    idata.Md5 = MD5;
                    store.Save(idata);
                }

            } catch(Exception e)
            {
                log(4, "SetsourceMD5(" + pid.guid.ToString() + "," + MD5 + "," + pid.projectLanguage + ")", e);
            }

        }

        /// <summary>
        /// True when no job item for this page and language already carries the same hash with a
        /// status value not above Published's. For example, a Published row with hash "ab" makes
        /// CheckUniqueMD5(lang, page, "ab") false, while a row whose status value is above
        /// Published's is ignored.
        /// </summary>
        public static Boolean CheckUniqueMD5(string language, string pageID, string MD5)
        {

            log(1, "", "CheckMD5Status(" + language + "," + pageID + "," + MD5 + ")");
            try

            {
                // MD5.Equals(item.Md5) puts the argument on the left, so a null stored hash does
                // not throw, but a null MD5 argument does.
                return  GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(item => item.pageLink.Equals(pageID) && item.projectLanguage.Equals(language) && MD5.Equals(item.Md5) && item.status <= (int)TranslationStatus.Published).Count() == 0;

            } catch(Exception e)
            {
                log(4, "CheckMD5Status(" + language + "," + pageID + "," + MD5 + ")", e);
            }
            // Reached only after a failed query, so errors are reported as unique.
            return true;

        }

        /// <summary>
        /// Records the EPiServer version id on the job item with this guid. A missing row throws
        /// into the catch and is logged.
        /// </summary>
        public static void SetPageVersion2(string versionId, Guid pidId)

        {

            try

            {
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                TalbeRioJobItem pID =

                    store.Items<TalbeRioJobItem>().Where(item => item.guid.Equals(pidId)).ToList().FirstOrDefault();
                pID.epiVersion = versionId;
                store.Save(pID);
            } catch(Exception e)
            {
                log(4, "SetPageVersion(" + versionId + "," + pidId.ToString() + ")", e);
            }

        }

        /// <summary>
        /// Convenience overload that passes null for autoPublish.
        /// </summary>
        public static void SetLanguagePageStatus2(Guid itemID, TranslationStatus newStatus, string userName)
        {
            SetLanguagePageStatus2(itemID, newStatus, userName, null);

        }

        /// <summary>
        /// Updates a job item from the values on pid. projectName replaces subname only when it is
        /// non-null, and pid.error replaces the stored error only when it is not blank. Status and
        /// dates change only when newStatus is greater than 0, so 0 or a negative value updates
        /// just the subname, modifier and error.
        /// </summary>
        public static void updateSentItemData2(TalbeRioJobItem pid, int newStatus, string userName, string projectName = null)
        {
           
                try
                {
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                TalbeRioJobItem itemData =

                    store.Items<TalbeRioJobItem>().Where(item => item.guid.Equals(pid.guid)).ToList().FirstOrDefault();

                itemData.subname = projectName != null ? projectName : itemData.subname;
                itemData.lastModifiedBy = userName;
                // The copied error can be cleared again below. With pid.error "timeout" and
                // newStatus Sent, the error is set to "timeout" and then to null, while a
                // Cancelled status keeps it.
                itemData.error = !String.IsNullOrWhiteSpace(pid.error) ? pid.error : itemData.error;
            if (newStatus > 0) { 
                        itemData.status = newStatus;

                        // Sent and SentAhead both stamp sentDate here, unlike setItemDataStatus,
                        // where only SentAhead does.
                        if ((int)TranslationStatus.SentAhead == newStatus || (int)TranslationStatus.Sent == newStatus)

                        {
                            itemData.sentDate = DateTime.Now;
                            itemData.error = null;
                        }
                        else if ((int)TranslationStatus.Imported == newStatus || (int)TranslationStatus.Received  == newStatus) 
                        {
                            itemData.receivedDate = DateTime.Now;
                            itemData.error = null;
                        }
                        else if ((int)TranslationStatus.Published == newStatus)  

                        {
                            itemData.importDate = DateTime.Now;
                            itemData.error = null;
                        } else if ((int)TranslationStatus.Cancelled == newStatus)
                    {
                        itemData.cancelDate = DateTime.Now;
                    }
                }
                    store.Save(itemData);

                    // The message logs the raw int status, and the source label is
                    // updateSendItemData.
                    log(1, "Updated '" + itemData.pageName + "' status to '" + newStatus.ToString() + "' by '" + userName + "'", "updateSendItemData");

                }
                catch (Exception e)
                {
                    log(4, "SetLanguagePageStatus(" + pid.guid.ToString() + "," + pid.projectLanguage + "," + newStatus.ToString() + "," + userName + ")", e);
                }
            
        }
        /// <summary>
        /// Sets status, modifier and the matching date on the job item with itemID, using the same
        /// date mapping as updateSentItemData2 but without touching error or subname. An explicit
        /// throw on a missing row sends that case to the catch, so it is logged rather than raised
        /// to the caller.
        /// </summary>
        public static void SetLanguagePageStatus2(Guid itemID, TranslationStatus newStatus, string userName, string autoPublish)
        {

            try

            {
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                TalbeRioJobItem itemData =

                    store.Items<TalbeRioJobItem>().Where(item => item.guid.Equals(itemID)).ToList().FirstOrDefault();
                if (itemData == null)
                {
                    throw new Exception("TalbeRioJobItem with id " + itemID.ToString() + " not found");
                }


                {
                    itemData.status = (int)newStatus;

                    itemData.lastModifiedBy = userName;

                    if (TranslationStatus.SentAhead == newStatus || TranslationStatus.Sent == newStatus)

                    {
                        itemData.sentDate = DateTime.Now;
                    }
                    else if (TranslationStatus.Imported == newStatus || TranslationStatus.Received == newStatus) {
                        itemData.receivedDate = DateTime.Now;
                    }
                    else if (TranslationStatus.Published == newStatus)

                    {
                        itemData.importDate = DateTime.Now;
                    } else if (TranslationStatus.Cancelled == newStatus)
                    {
                        itemData.cancelDate = DateTime.Now;
                    }

                }

                store.Save(itemData);

                log(1, "Updated '" + itemData.pageName + "' status to '" + newStatus.ToString()  + "' by '" + userName + "'", "updateSendItemData");

            }
            catch (Exception e)
            {
                log(4, "SetLanguagePageStatus(" + itemID.ToString() + "," + newStatus.ToString() + "," + userName + ")", e);
            }

        }

        /// <summary>
        /// True when at least one language-map row for this work id has isChecked equal to 1. There
        /// is no try/catch here, so store errors reach the caller.
        /// </summary>
        public static Boolean projectHasPagesToTranslate(Guid workId)
        {

            if (GetDBMethods.getStore("GLTranslationLanguageMap").Items<TranslationLanguageMap>().Where(items => items.workId.Equals(workId) && items.isChecked == 1).ToList().Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets isChecked on every language-map row that matches the work id, page and locale. A
        /// status of 0 or 11 clears the flag and any other value sets it, so SetPageStatus(w, p,
        /// 11, "en") unchecks, while a status of 5 checks.
        /// </summary>
        public static void SetPageStatus(Guid workId,string pageID,int status, string language)
        {

            try

            {   DynamicDataStore store = GetDBMethods.getStore("GLTranslationLanguageMap");
            List<TranslationLanguageMap> map = store.Items<TranslationLanguageMap>().Where(items => items.workId.Equals(workId) && items.pageLink.Equals(pageID) && items.localeId.Equals(language)).ToList();
            foreach (TranslationLanguageMap work in map)
            {
                if (status == 0 || status == 11)
                {
                    work.isChecked = 0;
                }
                else
                {
                    work.isChecked = 1;
                }

                // Each row is logged before it is saved, so the log shows the state being written.
                log(1, "changing " + work.asString(), "SetPageStatus(" + workId.ToString() + "," + pageID + "," + status.ToString() + "," + language + ")");
                store.Save(work);
            }


            } catch(Exception e)
            {
                log(4, "SetPageStatus(" + workId.ToString() + "," + pageID + "," + status.ToString() + "," + language + ")", e);
            }
        }

       

        /// <summary>
        /// Logs the contents of seven stores, one asString line per row, between marker lines, and
        /// adds row counts for jobs and job items. No exceptions are caught, so a failing store
        /// stops the dump partway.
        /// </summary>
        public static void dumpDB()
        {
            log("-----------STARTING DB DUMP-----------");
            log("-----------Config-----------");
            foreach (GLConfiguration item2 in GetDBMethods.getStore("GLConfig").LoadAll<GLConfiguration>())
            {
                log(item2.asString());
            }
            log("-----------LangMap-----------");
            foreach (LangMap item4 in GetDBMethods.getStore("GLLanguageMap").LoadAll<LangMap>())
            {
                log(item4.asString());
            }
            log("-----------Projects-----------");
            List<TalbeRioJob> itemList = GetDBMethods.getStore("TalbeRioJob").LoadAll<TalbeRioJob>().ToList();
            foreach (TalbeRioJob item in itemList)
            {
                log(item.asString());
            }
            log("proj:" + itemList.Count.ToString());
            log("-----------ProjectItemDatas-----------");
            List<TalbeRioJobItem> itemList2 = GetDBMethods.getStore("TalbeRioJobItem").LoadAll<TalbeRioJobItem>().ToList();
            foreach (TalbeRioJobItem item3 in itemList2)
            {
                log(item3.asString());
            }
            log("itemdatas:" + itemList2.Count.ToString());
            log("-----------ProjectLang-----------");
            foreach (ProjectLanguage item6 in GetDBMethods.getStore("GLProjectLanguage").LoadAll<ProjectLanguage>())
            {
                log(item6.asString());
            }
            log("-----------TransLangMap-----------");
            foreach (TranslationLanguageMap item8 in GetDBMethods.getStore("GLTranslationLanguageMap").LoadAll<TranslationLanguageMap>())
            {
                log(item8.asString());
            }
            log("-----------PropertyConfig-----------");
            foreach (PageProperty item10 in GetDBMethods.getStore("GLPropertyConfig").LoadAll<PageProperty>())
            {
                log(item10.asString());
            }
            log("-----------FINISHED DB DUMP-----------");
        }

        /// <summary>
        /// Builds the same dump as dumpDB in a StringBuilder and returns it as UTF-8 bytes. Append
        /// adds no separators, so sections and rows run together on one line.
        /// </summary>
        public static byte[] downloadDB()
        {
            StringBuilder dump = new StringBuilder();
            dump.Append("-----------STARTING DB DUMP-----------");
            dump.Append("-----------Config-----------");
            foreach (GLConfiguration item2 in GetDBMethods.getStore("GLConfig").LoadAll<GLConfiguration>())
            {
                dump.Append(item2.asString());
            }
            dump.Append("-----------LangMap-----------");
            foreach (LangMap item4 in GetDBMethods.getStore("GLLanguageMap").LoadAll<LangMap>())
            {
                dump.Append(item4.asString());
            }
            dump.Append("-----------Projects-----------");
            List<TalbeRioJob> itemList = GetDBMethods.getStore("TalbeRioJob").LoadAll<TalbeRioJob>().ToList();
            foreach (TalbeRioJob item in itemList)
            {
                dump.Append(item.asString());
            }
            dump.Append("proj:" + itemList.Count.ToString());
            dump.Append("-----------ProjectItemDatas-----------");
            List<TalbeRioJobItem> itemList2 = GetDBMethods.getStore("TalbeRioJobItem").LoadAll<TalbeRioJobItem>().ToList();
            foreach (TalbeRioJobItem item3 in itemList2)
            {
                dump.Append(item3.asString());
            }
            dump.Append("itemdatas:" + itemList2.Count.ToString());
           
            dump.Append("-----------ProjectLang-----------");
            foreach (ProjectLanguage item6 in GetDBMethods.getStore("GLProjectLanguage").LoadAll<ProjectLanguage>())
            {
                dump.Append(item6.asString());
            }
            dump.Append("-----------TransLangMap-----------");
            foreach (TranslationLanguageMap item8 in GetDBMethods.getStore("GLTranslationLanguageMap").LoadAll<TranslationLanguageMap>())
            {
                dump.Append(item8.asString());
            }
            dump.Append("-----------PropertyConfig-----------");
            foreach (PageProperty item10 in GetDBMethods.getStore("GLPropertyConfig").LoadAll<PageProperty>())
            {
                dump.Append(item10.asString());
            }
            dump.Append("-----------FINISHED DB DUMP-----------");

            return Encoding.UTF8.GetBytes(dump.ToString());
        }

        /// <summary>
        /// Deletes six stores through the factory, leaving GLConfig and GLLanguageMap in place. The
        /// deletions run in order without a catch, so a failure leaves the earlier stores already
        /// gone.
        /// </summary>
        public static void cleanDB()
        {
            DynamicDataStoreFactory.Instance.DeleteStore("TalbeRioJob", true);
            DynamicDataStoreFactory.Instance.DeleteStore("GLProjectItem", true);
            DynamicDataStoreFactory.Instance.DeleteStore("TalbeRioJobItem", true);
             DynamicDataStoreFactory.Instance.DeleteStore("GLProjectLanguage", true);
            DynamicDataStoreFactory.Instance.DeleteStore("GLTranslationLanguageMap", true);
            DynamicDataStoreFactory.Instance.DeleteStore("GLPropertyConfig", true);
        }

        /// <summary>
        /// Empties the job, language job and job item stores with DeleteAll, keeping the stores
        /// themselves, and then deletes the project language and language-map stores outright. It
        /// returns a success message, or "ERROR: " followed by the exception message.
        /// </summary>
        public static string cleanAllSubmissions()
        {
            string results = "All submissions deleted";
            log(2, "Deleting all submissions", "cleanAllSubmissions()");
            try
            {
                // Steps run in sequence, so an exception midway leaves the earlier stores already
                // emptied while the later ones are untouched.
                GetDBMethods.getStore("TalbeRioJob").DeleteAll();
                GetDBMethods.getStore("TalbeRioLangJob").DeleteAll();
                GetDBMethods.getStore("TalbeRioJobItem").DeleteAll();
                DynamicDataStoreFactory.Instance.DeleteStore("GLProjectLanguage", true);
                DynamicDataStoreFactory.Instance.DeleteStore("GLTranslationLanguageMap", true);
            }
            catch (Exception ex)
            {
                results = "ERROR: " + ex.Message;
                log(3, results, "cleanAllSubmissions", ex, null);
            }

            return results;
        }
    }
}
