/*
 * Imports one translated item from a translation payload into a language branch of its CMS
 * content. It impersonates a configured user and loads the source content, falling back to a
 * setting when that content is gone. It then chooses where untranslated properties are copied from
 * and writes the translated values onto a writable branch. XHTML properties are rebuilt from
 * indexed fragments. The branch is then saved, published, checked in or made the primary draft,
 * and added to the source's projects. The item's status code is updated throughout, and the routed
 * content language is restored on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Globalization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;

using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.PropertyHandlers;
using TalbeRio.Translation.PropertyHandlers.BuildInProperty;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        /// <summary>
        /// Returns the same iData2 object with its status set: 9 after a successful save, 4 when
        /// missing source content is ignored or skipped, 13 when the document is cancelled, and 17
        /// on a save failure or a caught exception. Errors are appended to mailErrorMessage and
        /// imports to mailSuccessMessage. Most failures are caught inside and reported through
        /// status and error rather than thrown to the caller.
        /// </summary>
        public static TalbeRioJobItem ImportPage(TalbeRioJob translationProject2, TalbeRioJobItem iData2, byte[] data, PostTranslationAction PostAction, ref StringBuilder mailErrorMessage, ref StringBuilder mailSuccessMessage) {
            // The current preferred culture is captured before routing changes, so the finally
            // block can route the source content back to it.
            string originalLanguage = ContentLanguage.PreferredCulture.Name;
            // Declared outside the try so the finally block can tell whether content was loaded
            // and routing needs restoring.
            IContent sourceContent = null;
            IUpdateCurrentLanguage languageUpdater = ServiceLocator.Current.GetInstance<IUpdateCurrentLanguage>();

            try {
                GLConfiguration config = getConfiguration();
                IContentRepository contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                IContentVersionRepository versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
                IUserImpersonation impersonation = ServiceLocator.Current.GetInstance<IUserImpersonation>();
                // This is a comma separated list of property names that must not be imported. It
                // is parsed into propertyExcludes below.
                string excludePropertiesSetting = getConfiguration().propertyImportExcludes;
                string creator = translationProject2.Creator;
                // Set only when impersonating the scheduler user succeeds. The job creator is
                // tried only when this stays false.
                bool userSet = false;

                // run the import as the scheduler user, or else as the creator of the job
                if (!string.IsNullOrWhiteSpace(config.scheduleruser)) {
                    try {
                        // The async principal creation is awaited synchronously through Result.
                        // Any failure is only logged, so control falls through to the creator
                        // attempt.
                        PrincipalAccessor.Current = impersonation.CreatePrincipalAsync(config.scheduleruser).Result;
                        log(1, "User:" + config.scheduleruser, "importPage()");
                        userSet = true;
                    }
                    catch (Exception ex) {
                        log(1, "Problem setting user " + config.scheduleruser, "importPage()", ex);
                    }
                }
                if (!userSet && !string.IsNullOrWhiteSpace(translationProject2.Creator)) {
                    try {
                        // If this also fails, the import continues under whatever principal was
                        // already current.
                        PrincipalAccessor.Current = impersonation.CreatePrincipalAsync(translationProject2.Creator).Result;
                        log(1, "User creator:" + translationProject2.Creator, "importPage()");
                    }
                    catch (Exception ex) {
                        log(1, "Problem setting user " + translationProject2.Creator, "importPage()", ex);
                    }
                }

                // Thrown after impersonation and handled by the outer catch.
                if (iData2 == null) {
                    throw new Exception("IData is empty");
                }

                // The publish flag is kept apart from saveAction because the publish-failure retry
                // below downgrades both. It later decides whether Published is recorded in
                // addition to Imported.
                bool publish = PostAction == PostTranslationAction.AUTO_PUBLISH;
                SaveAction saveAction;
                // Precedence: AUTO_PUBLISH publishes. Otherwise a saveStatus of "ready" checks in,
                // and any other value, "primarydraft" included, does a plain save.
                if (PostAction == PostTranslationAction.AUTO_PUBLISH) {
                    saveAction = SaveAction.Publish;
                }
                else if ("ready".Equals(config.saveStatus)) {
                    saveAction = SaveAction.CheckIn;
                }
                else {
                    saveAction = SaveAction.Save;
                }

                log(1, "Importing " + iData2.pageType + " " + iData2.pageName + "(" + iData2.pageLink + ") in sub " + translationProject2.JobName + ":" + Encoding.UTF8.GetString(data),
                    "ImportPage(" + translationProject2.guid + "," + iData2.guid + "," + iData2.projectLanguage + ")");

                // Example: a setting of " Title, MainBody ,," yields {"Title", "MainBody"},
                // because empty entries are dropped and each name is trimmed. The log line prints
                // the untrimmed element.
                HashSet<string> propertyExcludes = new HashSet<string>();
                if (!string.IsNullOrWhiteSpace(excludePropertiesSetting)) {
                    string[] elements = excludePropertiesSetting.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < elements.Length; i++) {
                        propertyExcludes.Add(elements[i].Trim());
                        log(1, "Exclude property: " + elements[i], "ImportPage()");
                    }
                }

                // Items are processed in reversed payload order. Every item whose link matches
                // gets its own branch and save.
                List<TranslationXmlItem> items = GeneralMethods.GetAllPages(data);
                bool saved = false;
                items.Reverse();

                // The version part is removed from the page link, so "12_345" becomes "12".
                // Version listing and the missing-content fallbacks use this versionless link.
                string sourceLink = ContentReference.Parse(iData2.pageLink.ToString()).ToReferenceWithoutVersion().ToString();
                try {
                    // A failing Get is swallowed on purpose, so a null sourceContent drives the
                    // missing-content handling below.
                    sourceContent = contentRepository.Get<IContent>(ContentReference.Parse(iData2.pageLink));
                }
                catch (Exception) {
                }
                log(1, "Original content: " + (sourceContent == null ? "null" : sourceContent.ContentLink?.ToString() ?? ""), "ImportPage()");

                // the content is gone: act on the configured non-existing-content setting
                string nonExistingAction = null;
                // Setting values: empty or "0" ignore the item with status 4. "1" loads the
                // versionless link, and "2" loads it in the target language. "3" cancels with
                // status 13, and anything else skips with status 4. If a load under "1" or "2"
                // throws, the catch logs it and the null check below skips the item.
                if (sourceContent == null) {
                    try {
                        nonExistingAction = getGLSettingValue(TalbeRio.Translation.Common.Constants.GLSETTING_NE_CONTENT);
                        if (string.IsNullOrWhiteSpace(nonExistingAction) || nonExistingAction.Equals("0")) {
                            log(3, "Content " + iData2.pageLink + " doesn`t exist. Ignoring", "ImportPage");
                            iData2.status = 4;
                            return iData2;
                        }
                        if (nonExistingAction.Equals("1")) {
                            sourceContent = contentRepository.Get<IContent>(ContentReference.Parse(sourceLink));
                            log(1, "Content " + iData2.pageLink + " doesn`t exist. Using source " + sourceContent.ContentLink?.ToString(), "ImportPage");
                        }
                        else if (nonExistingAction.Equals("2")) {
                            sourceContent = contentRepository.Get<IContent>(ContentReference.Parse(sourceLink), new LanguageSelector(iData2.projectLanguage));
                            log(1, "Content " + iData2.pageLink + " doesn`t exist. Using target " + sourceContent.ContentLink?.ToString(), "ImportPage");
                        }
                        else if (nonExistingAction.Equals("3")) {
                            // An item with a local guid is cancelled through its stored status.
                            // Otherwise the remote document is cancelled by its remote id.
                            if (iData2.guid != Guid.Empty) {
                                SetLanguagePageStatus2(iData2.guid, TranslationStatus.ToCancel, creator);
                            }
                            else {
                                getPDWSClient().cancelDocument(iData2.remoteId);
                            }
                            log(1, "Content " + iData2.pageLink + " doesn`t exist. Canceled", "ImportPage");
                            iData2.status = 13;
                            iData2.error = "Content does not exist";
                            return iData2;
                        }
                        else {
                            log(3, "Content " + iData2.pageLink + " doesn`t exist and no non-existing-action specified (" + nonExistingAction + "). Skipping", "ImportPage");
                            iData2.status = 4;
                            iData2.error = "Source content does not exist";
                            return iData2;
                        }
                    }
                    catch (Exception ex) {
                        log(3, "Problem processing logic to handle non-existing source", "ImportPage(" + nonExistingAction + "," + iData2.pageLink + ")", ex);
                    }
                }
                // This is reached when a fallback load failed or reading the setting threw.
                if (sourceContent == null) {
                    log(3, "Content " + iData2.pageLink + " doesn`t exist. Skipping", "ImportPage");
                    iData2.status = 4;
                    iData2.error = "Source content does not exist";
                    return iData2;
                }

                // The source content is routed in the target language for the rest of the import.
                // The finally block switches it back.
                languageUpdater.SetRoutedContent(sourceContent, iData2.projectLanguage);

                ProjectRepository projectRepository = ServiceLocator.Current.GetInstance<ProjectRepository>();
                // These are the projects that currently hold the source content. Each gets the
                // newly saved version at the end.
                IEnumerable<ProjectItem> projectItems = projectRepository.GetItems(new ContentReference[] { sourceContent.ContentLink });

                string xhtmlImportSetting = getGLSettingValue(TalbeRio.Translation.Common.Constants.GLSETTING_XHTML_IMPORT);
                // When the setting is unset it defaults to xhtmlSkip. XHTML whose structure cannot
                // be matched is then left as preset rather than failing the item.
                if (string.IsNullOrWhiteSpace(xhtmlImportSetting)) {
                    xhtmlImportSetting = "xhtmlSkip";
                }
                string copyFrom = getGLSettingValue(TalbeRio.Translation.Common.Constants.GLSETTING_COPY_PROPS_FROM);
                string whatToCopy = getGLSettingValue(TalbeRio.Translation.Common.Constants.GLSETTING_WHAT_TO_COPY);
                string simpleAddress = getGLSettingValue(TalbeRio.Translation.Common.Constants.GLSETTING_SIMPLE_ADDRESS);
                string copyFallback = getGLSettingValue(TalbeRio.Translation.Common.Constants.GLSETTING_COPY_FALLBACK);
                log(1, "copyFrom:" + copyFrom + ", whatToCopy:" + whatToCopy + ", copyFallback:" + copyFallback + ", simpleAdd:" + simpleAddress + ", copyUrl:" + config.copyUrl.ToString(), "ImportPage()");

                // "1", "2" and "3" map to the same numbers, and anything else maps to 0, which
                // makes copiedPropertyText return null for the external URL.
                int simpleAddressMode = "1".Equals(simpleAddress) ? 1 : "2".Equals(simpleAddress) ? 2 : "3".Equals(simpleAddress) ? 3 : 0;

                foreach (TranslationXmlItem item in items) {
                    // The payload can hold items for other pages. Only items for this page link
                    // are imported.
                    if (!item.pageLink.Equals(iData2.pageLink)) {
                        continue;
                    }

                    // Untranslated properties are copied from the loaded source by default. The
                    // settings below may switch to a target-language version, or to null to copy
                    // nothing.
                    IContent copyFromContent = sourceContent;
                    string latestVersionLink = null;
                    string latestPublishedLink = null;
                    DateTime latestSaved = DateTime.MinValue;

                    // find the latest target version and the published target version
                    if (config.copyUrl >= 2 || simpleAddressMode == 2 || simpleAddressMode == 3 || "1".Equals(copyFrom) || "2".Equals(copyFrom)) {
                        foreach (ContentVersion version in versionRepository.List(ContentReference.Parse(sourceLink), iData2.projectLanguage)) {
                            if (version != null) {
                                // latestVersionLink ends as the most recently saved version in the
                                // target language. latestPublishedLink ends as the first Published
                                // version in list order.
                                if (latestVersionLink == null || latestSaved < version.Saved) {
                                    latestVersionLink = version.ContentLink.ToString();
                                    latestSaved = version.Saved;
                                }
                                if (latestPublishedLink == null && version.Status == VersionStatus.Published) {
                                    latestPublishedLink = version.ContentLink.ToString();
                                }
                            }
                        }
                    }

                    // With copyFrom "1" or "2", a copyFallback of "none" first clears
                    // copyFromContent, so a missing target version means nothing is copied.
                    // Otherwise the source stays. Example: copyFrom "1" with no published version
                    // keeps the source, or null under "none". A failing load is logged and leaves
                    // the current choice.
                    if (copyFrom != null && (whatToCopy == null || !whatToCopy.Equals("none"))) {
                        if (copyFrom.Equals("0")) {
                            log(2, "Copying from source", "Import page");
                        }
                        else {
                            if (copyFallback != null && copyFallback.Equals("none")) {
                                copyFromContent = null;
                            }
                            try {
                                if (copyFrom.Equals("1") && latestPublishedLink != null) {
                                    log(2, "Copying from latest published " + latestPublishedLink, "Import page");
                                    copyFromContent = contentRepository.Get<IContent>(ContentReference.Parse(latestPublishedLink));
                                }
                                else if (copyFrom.Equals("2") && latestVersionLink != null) {
                                    log(2, "Copying from latest target version " + latestVersionLink, "Import page");
                                    copyFromContent = contentRepository.Get<IContent>(ContentReference.Parse(latestVersionLink));
                                }
                            }
                            catch (Exception ex) {
                                log(2, "Import page", ex);
                            }
                        }
                    }
                    else if (whatToCopy != null && whatToCopy.Equals("none")) {
                        log(2, "Setting 'What to copy' set to don't copy", "Import page");
                        copyFromContent = null;
                    }
                    else {
                        log(2, "Copying from source by default", "Import page");
                    }

                    // Returns null when the content has no such property, "" when the property
                    // value is null, and otherwise the value's string form.
                    string propertyText(IContent content, string propertyName) {
                        return content.Property[propertyName] != null ? content.Property[propertyName].Value?.ToString() ?? "" : null;
                    }

                    // 1 = source, 2 = latest target version, 3 = published or latest target version
                    string copiedPropertyText(int mode, string propertyName) {
                        bool fallbackToSource = copyFallback == null || copyFallback.Equals("source");
                        if (mode == 1) {
                            return propertyText(sourceContent, propertyName);
                        }
                        if (mode == 2) {
                            if (latestVersionLink != null) {
                                return propertyText(contentRepository.Get<IContent>(ContentReference.Parse(latestVersionLink)), propertyName);
                            }
                            return fallbackToSource ? propertyText(sourceContent, propertyName) : null;
                        }
                        if (mode == 3) {
                            if (latestVersionLink != null || latestPublishedLink != null) {
                                return propertyText(contentRepository.Get<IContent>(ContentReference.Parse(latestPublishedLink ?? latestVersionLink)), propertyName);
                            }
                            return fallbackToSource ? propertyText(sourceContent, propertyName) : null;
                        }
                        return null;
                    }

                    // The URL setting selects where the URL segment comes from, and the simple
                    // address mode selects where the external URL comes from. Both results go to
                    // copyPageProperties.
                    string urlSegment = copiedPropertyText(config.copyUrl, "PageURLSegment");
                    string externalUrl = copiedPropertyText(simpleAddressMode, "PageExternalURL");

                    // A new language branch of the source is created for the target language. It
                    // is cloned writable before any property is assigned.
                    ContentData targetContent = (ContentData)contentRepository.CreateLanguageBranch<IContent>(sourceContent.ContentLink, new LanguageSelector(iData2.projectLanguage).Language);
                    targetContent = (ContentData)targetContent.CreateWritableClone();

                    // Copied property values are applied by name before the translated ones, so
                    // translated values below overwrite them.
                    foreach (PropertyData copied in copyPageProperties(sourceContent.Property, copyFromContent != null ? copyFromContent.Property : null, targetContent.Property, config, urlSegment, externalUrl, whatToCopy, sourceContent.ContentTypeID)) {
                        targetContent.Property[copied.Name].Value = copied.Value;
                    }
                    ((IContent)targetContent).Name = copyFromContent != null ? copyFromContent.Name : sourceContent.Name;

                    // Inner property values and XHTML segment lists are gathered here and written
                    // only after all translated properties are read. This lets several parts of
                    // one property be combined first.
                    Dictionary<string, object> innerValues = new Dictionary<string, object>();
                    Dictionary<string, object> xhtmlValues = new Dictionary<string, object>();

                    foreach (TranslatableProperty property in item.Properties) {
                        log(1, "Evaluating property: " + property.name, "ImportPage()");
                        // Restores CDATA sections that the payload carries as cdata tags.
                        property.value = property.value.Replace("<cdata>", "<![CDATA[");
                        property.value = property.value.Replace("</cdata>", "]]>");

                        PropertyData sourceProperty = sourceContent.Property[property.name];
                        // Properties whose source value type is a content area are never imported
                        // from the translation.
                        if (sourceProperty != null && sourceProperty.PropertyValueType != null && "EPiServer.Core.ContentArea".Equals(sourceProperty.PropertyValueType.FullName)) {
                            continue;
                        }

                        bool excluded = false;
                        // An exclude matches the exact name or any inner property of that name,
                        // and "blockname" also matches the glblockname pseudo-property. Example:
                        // the exclude "Teaser" skips "Teaser" and "Teaser@Heading" but not
                        // "TeaserText".
                        foreach (string exclude in propertyExcludes) {
                            if (exclude.Equals(property.name) || property.name.StartsWith(exclude + "@")
                                || (property.name != null && "glblockname".Equals(property.name.ToLower()) && exclude.ToLower().Equals("blockname"))) {
                                excluded = true;
                                break;
                            }
                        }

                        if (excluded) {
                            log(1, "Ignoring Property: " + property.name, "ImportPage()");
                        }
                        else if (property.name.IndexOf("@") > 0) {
                            importInnerProperty(property, sourceContent, targetContent, copyFromContent, xhtmlImportSetting, innerValues, xhtmlValues);
                        }
                        else {
                            try {
                                // The block name pseudo-property sets the content name instead of
                                // a property.
                                if (property.name.Equals("glblockName")) {
                                    ((IContent)targetContent).Name = property.value;
                                }
                                else if (sourceContent.Property[property.name] is PropertyXhtmlString) {
                                    // The translated XHTML arrives as indexed fragments. Each
                                    // index addresses a segment of the copied XHTML built below.
                                    List<XhtmlFragment> translatedFragments = GeneralMethods.GetXhtmlFragments(property.value);
                                    int maxIndex = translatedFragments.Max(x => x.index);
                                    List<int> fragmentIndexes = translatedFragments.Select(x => x.index).ToList();

                                    PropertyXhtmlString copyFromXhtml = copyFromContent != null ? copyFromContent.Property[property.name] as PropertyXhtmlString : null;
                                    PropertyXhtmlString sourceXhtml = sourceContent.Property[property.name] as PropertyXhtmlString;

                                    // The copied XHTML is reused only when it exists and matches
                                    // the source structure for these indexes. Otherwise
                                    // xhtmlSource falls back to the source XHTML and xhtmlSkip
                                    // leaves the property as preset. Any other setting throws,
                                    // which fails the whole item through the catch below.
                                    if (copyFromXhtml == null || copyFromXhtml.XhtmlString == null || !isXhtmlStructureMatch(copyFromXhtml, sourceXhtml, fragmentIndexes)) {
                                        log(3, "Cannot use copyForm xhtml for import. CopyFrom.xhtml:"
                                            + (copyFromXhtml == null ? "xhtml null" : copyFromXhtml.XhtmlString == null ? "xhtml.xhtmlstring null" : "ok")
                                            + ". MaxIndex:" + maxIndex
                                            + ". xhtml.fragments.count:" + (copyFromXhtml == null || copyFromXhtml.XhtmlString == null ? "0" : copyFromXhtml.XhtmlString.Fragments.Count.ToString())
                                            + ". original.fragments.count:" + (sourceXhtml.XhtmlString == null ? "0" : sourceXhtml.XhtmlString.Fragments.Count.ToString()), "importpage()");

                                        if (xhtmlImportSetting.Equals("xhtmlSource")) {
                                            log(2, "Using source structure for xhtml [" + property.name + "]", "ImportPage");
                                            if (sourceXhtml.XhtmlString != null) {
                                                copyFromXhtml = sourceXhtml;
                                            }
                                            else {
                                                throw new Exception("Problem importing xhtml. Fragment count in translated [" + maxIndex + "] >= number of fragments in copyFrom and original xhtml is empty");
                                            }
                                        }
                                        else if (xhtmlImportSetting.Equals("xhtmlSkip")) {
                                            log(3, "skipping xhtml [" + property.name + "]", "ImportPage");
                                            // Moves on to the next translated property, so the
                                            // target keeps the value set by copyPageProperties.
                                            continue;
                                        }
                                        else {
                                            throw new Exception("Problem importing xhtml. Fragment count in translated [" + maxIndex + "] >= number of fragments in copyFrom and 'Xml import fail' setting is not Source/Ignore");
                                        }
                                    }

                                    // split the copied xhtml into segments: each content fragment alone, other text joined
                                    List<string> segments = new List<string>();
                                    // These are the slots of whitespace-only fragments, counted so
                                    // translated indexes address only non-empty segments. Example:
                                    // text "a", space, content fragment C, text "b" gives segments
                                    // ["a", C, "b"] and empty slot 1. Indexes 0 and 2 become "A"
                                    // and "B", and inserting "" gives ["A", "", C, "B"]. The
                                    // whitespace itself is not kept.
                                    List<int> emptyPositions = new List<int>();
                                    if (copyFromXhtml != null && copyFromXhtml.XhtmlString != null) {
                                        StringBuilder pending = new StringBuilder("");
                                        bool hasPending = false;
                                        int position = 0;
                                        foreach (IStringFragment fragment in copyFromXhtml.XhtmlString.Fragments) {
                                            if (fragment is ContentFragment) {
                                                // A content fragment closes any pending text run and
                                                // is kept as its own segment in internal format.
                                                if (hasPending) {
                                                    segments.Add(pending.ToString());
                                                    hasPending = false;
                                                }
                                                segments.Add(fragment.InternalFormat);
                                                pending = new StringBuilder("");
                                            }
                                            else if (!string.IsNullOrWhiteSpace(fragment.InternalFormat)) {
                                                pending.Append(fragment.InternalFormat);
                                                hasPending = true;
                                            }
                                            else {
                                                // The slot counts the segments so far, the earlier
                                                // empty slots and the pending run, which will become
                                                // a segment before this one.
                                                emptyPositions.Add(segments.Count + emptyPositions.Count + (hasPending ? 1 : 0));
                                            }
                                            position++;
                                        }
                                        // The final text run becomes the last segment. Only
                                        // non-whitespace fragments are ever appended to it.
                                        if (!string.IsNullOrWhiteSpace(pending.ToString())) {
                                            segments.Add(pending.ToString());
                                        }
                                    }

                                    // Translated values replace segments by index. An index beyond
                                    // the segment count throws, and the catch below fails the
                                    // item.
                                    foreach (XhtmlFragment translated in translatedFragments) {
                                        segments[translated.index] = translated.value;
                                    }
                                    // Slots are inserted in recorded order, and each position
                                    // already counts the empty slots before it, so insertion lands
                                    // in the right place.
                                    foreach (int emptyPosition in emptyPositions) {
                                        segments.Insert(emptyPosition, "");
                                    }
                                    xhtmlValues.Add(property.name, segments);
                                }
                                else if ((!targetContent.Property[property.name].IsDynamicProperty && targetContent.Property[property.name].IsLanguageSpecific)
                                    || property.name.ToLower() == "pagename" || property.name.ToLower() == "glpagename") {
                                    bool ignored = false;
                                    foreach (string exclude in propertyExcludes) {
                                        if (exclude.Equals(property.name) || exclude.StartsWith(property.name + "@")) {
                                            ignored = true;
                                            break;
                                        }
                                    }

                                    if (ignored) {
                                        log(1, "Ignoring property: " + property.name, "ImportPage()");
                                    }
                                    else if (property.value != null && property.value.Length > 0) {
                                        if (property.name.ToLower().Equals("pagename") || property.name.ToLower().Equals("glpagename")) {
                                            ((IContent)targetContent).Name = property.value;
                                        }
                                        else {
                                            IPropertyHanderRepository handlerRepository = ServiceLocator.Current.GetInstance<IPropertyHanderRepository>();
                                            // The handler is chosen by the runtime type of the
                                            // source property. Without one, the plain string
                                            // converter turns the XML text into the value.
                                            IPropertyTranslationHandler handler = handlerRepository.FindHandler(sourceContent.Property[property.name].GetType());
                                            if (handler != null) {
                                                targetContent.Property[property.name].Value = handlerRepository.InvokeFromXml(handler, property.value);
                                            }
                                            else {
                                                targetContent.Property[property.name].Value = BasicStringHandler.TranslateFromXml(property.value);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex) {
                                // Any property failure is logged and added to the mail text, then
                                // rethrown. The outer catch marks the item 17, and nothing is
                                // saved.
                                log(4, "Exception importing property " + property.name, "ImportPage()", ex);
                                mailErrorMessage.Append("\n Exception importing property " + property.name + "; Page:" + iData2.pageLink);
                                throw new Exception("Exception importing property " + property.name, ex);
                            }
                        }
                    }

                    // Collected inner values are written after all properties are processed. Each
                    // XHTML segment list is then concatenated into one string value.
                    if (innerValues.Count > 0) {
                        foreach (KeyValuePair<string, object> inner in innerValues) {
                            targetContent.Property[inner.Key].Value = inner.Value;
                        }
                    }
                    if (xhtmlValues.Count > 0) {
                        foreach (KeyValuePair<string, object> xhtml in xhtmlValues) {
                            StringBuilder joined = new StringBuilder("");
                            foreach (string segment in xhtml.Value as List<string>) {
                                joined.Append(segment);
                            }
                            targetContent.Property[xhtml.Key].Value = joined.ToString();
                        }
                    }

                    // Stays null unless a save succeeds.
                    ContentReference savedLink = null;
                    try {
                        if (iData2.pageName.Contains("testerror")) {
                            throw new Exception("TestError during import");
                        }
                        // After a successful save, project approval jobs that carry a language job
                        // id also place the page in a CMS project.
                        savedLink = saveContent(contentRepository, targetContent, saveAction, 1);
                        saved = true;
                        if (iData2.LanguageJobId != null && PostAction == PostTranslationAction.PROJECT_APPROVAL) {
                            SavePageInEpiProject(translationProject2, iData2, targetContent);
                        }
                    }
                    catch (Exception saveException) {
                        log(3, "Unknown problem with saving " + iData2.pageType + " " + iData2.pageLink, "ImportPage()", saveException);
                        // Only a failed publish is retried, as a plain save with publish cleared,
                        // so the item is later marked Imported only. Any other save failure ends
                        // the item with status 17. Both error texts quote the first exception.
                        if (saveAction == SaveAction.Publish) {
                            // publishing failed: retry as a plain save
                            try {
                                if (iData2.pageName.Contains("testerror")) {
                                    throw new Exception("TestError during import");
                                }
                                saveAction = SaveAction.Save;
                                publish = false;
                                savedLink = saveContent(contentRepository, targetContent, saveAction, 1);
                                saved = true;
                                if (iData2.LanguageJobId != null && PostAction == PostTranslationAction.PROJECT_APPROVAL) {
                                    SavePageInEpiProject(translationProject2, iData2, targetContent);
                                }
                            }
                            catch (Exception retryException) {
                                log(4, "Unknown problem with saving " + iData2.pageType + " " + iData2.pageLink, "ImportPage()", retryException);
                                mailErrorMessage.Append("\n Unknown problem with saving " + iData2.pageType + " " + iData2.pageLink + ". " + saveException.Message);
                                iData2.status = 17;
                                iData2.error = "Cannot save " + iData2.pageLink + ". " + saveException.Message;
                                return iData2;
                            }
                        }
                        else {
                            log(4, "Unable to save " + iData2.pageType + " " + iData2.pageLink + ". " + saveException.Message + ":" + saveException.StackTrace, "ImportPage()");
                            mailErrorMessage.Append("\n Unable to save " + iData2.pageType + " " + iData2.pageLink + ". " + saveException.Message);
                            iData2.status = 17;
                            iData2.error = "Cannot save " + iData2.pageLink + ". " + saveException.Message;
                            return iData2;
                        }
                    }

                    // Only a saved page adds success mail text and local status. A publish records
                    // Imported and then Published, in that order.
                    if (saved) {
                        log(2, "Updated all properties. Saved the new page: " + ((IContent)targetContent).Name + "; PageLink=" + savedLink.ToString() + " in sub " + translationProject2.JobName + " for lang " + iData2.projectLanguage, "ImportPage()");
                        mailSuccessMessage.Append("Imported " + iData2.pageType + " " + iData2.pageName + " (" + iData2.pageLink + ") from submission " + translationProject2.JobName + " into language " + iData2.projectLanguage + "\n");
                        if (iData2.guid != Guid.Empty) {
                            if (publish) {
                                SetLanguagePageStatus2(iData2.guid, TranslationStatus.Imported, creator);
                                SetLanguagePageStatus2(iData2.guid, TranslationStatus.Published, creator);
                                log(2, "Changed status to published of " + iData2.pageType + ": " + iData2.pageName + " with id: " + iData2.pageLink + " in sub " + translationProject2.JobName + " for lang " + iData2.projectLanguage, "ImportPage()");
                            }
                            else {
                                SetLanguagePageStatus2(iData2.guid, TranslationStatus.Imported, creator);
                                log(2, iData2.pageType + " '" + iData2.pageName + "' with id '" + iData2.pageLink + "' in sub " + translationProject2.JobName + " imported for lang " + iData2.projectLanguage, "ImportPage()");
                            }
                        }
                    }
                    else {
                        log(3, "Not imported " + ((IContent)targetContent).Name + "; PageLink=" + savedLink.ToString() + " in sub " + translationProject2.JobName + " for lang " + iData2.projectLanguage, "ImportPage()");
                    }

                    try {
                        // For the primary draft setting, the saved version is made the common
                        // draft and saved again with ForceCurrentVersion, which replaces
                        // savedLink. AccessLevel.NoAccess requests no access check for that save.
                        // Failures here are only logged and leave the status unchanged.
                        if (saved && "primarydraft".Equals(config.saveStatus)) {
                            versionRepository.SetCommonDraft(savedLink);
                            savedLink = contentRepository.Save((IContent)targetContent, SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                            log(2, "Set version of " + iData2.pageType + " " + iData2.pageName + " with id " + savedLink?.ToString() + " as primary draft", "importPage");
                        }
                    }
                    catch (Exception ex) {
                        log(3, "Problem setting version of " + iData2.pageType + " " + iData2.pageName + " with id " + savedLink?.ToString() + " as primary draft. EX:" + ex.Message, "importPage", ex);
                    }

                    // The saved version reference is stored against the item's local guid.
                    if (iData2.guid != Guid.Empty) {
                        SetPageVersion2(savedLink.ToString(), iData2.guid);
                        log(1, "Saved version id " + savedLink.ToString(), "ImportPage()");
                    }

                    // add the new version to every project that held the source
                    foreach (ProjectItem projectItem in projectItems) {
                        // Each project that held the source gets a new item for the saved version.
                        // A failure to add it is logged per project and does not change the
                        // status.
                        ContentReference versionLink = savedLink;
                        Project project = projectRepository.Get(projectItem.ProjectID);
                        IContent savedContent = contentRepository.Get<IContent>(versionLink);
                        try {
                            ProjectItem newItem = new ProjectItem(project.ID, savedContent);
                            projectRepository.SaveItems(new ProjectItem[] { newItem });
                            log(2, "Added content " + savedContent.Name + "(" + versionLink?.ToString() + "," + iData2.projectLanguage + ") to project " + project.Name, "ImportPage");
                        }
                        catch (Exception ex) {
                            log(2, "Problem adding content " + savedContent.Name + "(" + versionLink?.ToString() + "," + iData2.projectLanguage + ") to project " + project.Name + ". " + ex.Message, "ImportPage");
                        }
                    }
                }

                // Status 9 needs at least one matching item saved. If no payload item matched the
                // page link, the result is 17 with no error text.
                iData2.status = saved ? 9 : 17;
                return iData2;
            }
            catch (Exception ex) {
                log(4, "ImportPage()", ex);
                mailErrorMessage.Append("\n Exception in ImportPage. " + ex.Message);
                iData2.status = 17;
                iData2.error = "Exception importing. " + ex.Message;
                return iData2;
            }
            finally {
                // Runs on every exit after the source content was loaded, including early returns
                // and failures. It restores routing to the original language.
                if (sourceContent != null) {
                    languageUpdater.SetRoutedContent(sourceContent, originalLanguage);
                }
            }
        }
    }
}
