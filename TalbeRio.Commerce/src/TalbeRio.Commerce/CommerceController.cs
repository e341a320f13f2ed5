/*
 * Gathers translatable text from Commerce catalog content and returns it as TranslatableProperty
 * entries. Content items are read property by property. Blocks, lists, link collections and XHTML
 * are flattened into keys joined with "@", and a "productURL" entry comes first when a preview URL
 * resolves. Catalog nodes and entries are read through their MetaDataPlus meta fields, followed by
 * the SEO row for the requested language. The property configuration from
 * DDSController.getConfiguredPageProperties decides which properties are skipped. Most failures
 * are logged through Logger and produce a partial or empty list rather than an exception.
 */
using TalbeRio.Translation.Common;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using Mediachase.Commerce.Catalog.Managers;
using Mediachase.MetaDataPlus.Configurator;
using Mediachase.MetaDataPlus;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using EPiServer;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core.Html.StringParsing;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;
using EPiServer.Framework.TypeScanner;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using EPiServer.SpecializedProperties;



namespace TalbeRio.Commerce
{

    /// <summary>
    /// Stateless helpers: every method resolves its repositories from ServiceLocator on each call,
    /// and the only shared state is the read-only SEO filter format at the bottom.
    /// </summary>
    public static class CommerceController
    {

        /// <summary>
        /// Walks the tree depth first and appends content links as strings to result: first a
        /// node's product variations, then each child followed by that child's own subtree. The
        /// walk goes deeper only while maxLevel &gt; curLevel. For example, (root, 0, 2) lists the
        /// root's variations and children, then each child's variations and children, and the calls
        /// at level 2 add nothing.
        /// </summary>
        public static void getChilds(ContentReference contentReference, int curLevel, int maxLevel, int maxValues, ref List<string> result)
        {
            if (maxLevel > curLevel)
            {
                try
                {
                    // Both repositories are looked up again on every recursive call.
                    var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                    var relationRepository = ServiceLocator.Current.GetInstance<ILinksRepository>();
                    List<IContent> lstContent = contentRepository.GetChildren<IContent>(contentReference).ToList();
                    foreach (var variation in relationRepository.GetRelationsBySource(contentReference).OfType<ProductVariation>().ToList())
                    {
                        // Concatenating with "" turns the ContentReference into its string form so
                        // it fits the List<string>.
                        result.Add("" + variation.Target);
                    }
                    foreach (IContent content in lstContent)
                    {
                        result.Add("" + content.ContentLink);
                        // result is passed by ref, so every level appends to the single list owned
                        // by the first caller.
                        getChilds(content.ContentLink, curLevel + 1, maxLevel, maxValues, ref result);
                    }
                }
                catch (Exception ex)
                {
                    // Each call has its own catch. A failure in one node's subtree loses only that
                    // node's remaining entries, and anything already added to result stays.
                    Logger.log(4, "addChildNodesAndEntries(" + contentReference + ")", ex);
                }
            }
        }

        /// <summary>
        /// Does the same variation lookup as getChilds, but for one level only. It returns an empty
        /// list when there are no variations, and exceptions are not caught here.
        /// </summary>
        public static List<string> getVariations(ContentReference contentReference)
        {
            var relationRepository = ServiceLocator.Current.GetInstance<ILinksRepository>();
            var relations = relationRepository.GetRelationsBySource(contentReference).OfType<ProductVariation>().ToList();
            var variations = new List<string>();
            foreach (var variation in relations)
            {
                variations.Add("" + variation.Target);
            }
            return variations;
        }

        /// <summary>
        /// Loads the content named by catalogNodeId, which must be a parseable ContentReference
        /// string, and flattens its non-null properties into keys. Blocks go through
        /// setPageSubProperties with an empty prefix. Lists (other than content reference lists)
        /// produce "Name@index@Member". Link collections produce "Name@index@Text" and
        /// "Name@index@Title". Everything else passes the configuration check and then the XHTML or
        /// string rules. language is used only in log messages and passed on to
        /// setPageSubProperties.
        /// </summary>
        public static List<TranslatableProperty> getIContentProperties(String catalogNodeId, String language)
        {
            Logger.log(1, "Getting properties for item", "getIContentProperties(" + catalogNodeId + "," + language + ")");
            List<TranslatableProperty> properties = new List<TranslatableProperty>();
            try
            {
                List<PageProperty> configuredProps = DDSController.getConfiguredPageProperties();
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                var content = contentRepository.Get<IContent>(ContentReference.Parse(catalogNodeId));
                try
                {
                    // The URL is resolved in preview context mode. A null result means no
                    // "productURL" entry is added.
                    string productURL = EPiServer.Web.Routing.UrlResolver.Current.GetUrl(ContentReference.Parse(catalogNodeId), null, new EPiServer.Web.Routing.VirtualPathArguments { ContextMode = EPiServer.Web.ContextMode.Preview });
                    if (productURL != null)
                    {
                        string siteUrl = EPiServer.Web.SiteDefinition.Current.SiteUrl.AbsoluteUri;
                        // The trailing slash of the site root is trimmed before the resolved path
                        // is appended, so that a path beginning with "/" does not produce a
                        // doubled slash.
                        if (siteUrl.EndsWith("/"))
                            siteUrl = siteUrl.Substring(0, siteUrl.Length - 1);
                        TranslatableProperty productURLProp = new TranslatableProperty();
                        productURLProp.name = "productURL";
                        productURLProp.value = siteUrl + productURL;
                        properties.Add(productURLProp);
                    }
                }
                catch (Exception ex)
                {
                    // A URL failure is logged at level 3 and the properties are still read.
                    Logger.log(3, "Exception getting product url", "getIContentProperties(" + catalogNodeId + "," + language + ")", ex);
                }

                foreach (string propertyName in content.Property.Keys)
                {
                    var prop = content.Property[propertyName];
                    // Properties with a null value produce no entry in any branch.
                    if (prop.Value != null)
                    {
                        // Blocks are recognised by the text form of the property type, not by the
                        // CLR type.
                        if (prop.Type.ToString().Equals("Block"))
                        {
                            properties.AddRange(setPageSubProperties(language, configuredProps, prop, ""));
                        }
                        else if(prop.Value is System.Collections.IList && !(prop.Value is IList<ContentReference>)){
                            IList lst = prop.Value as IList;
                            foreach(Object item in lst){
                                foreach (var subProp in item.GetType().GetProperties()) {
                                    // A list member is taken only if its type name contains
                                    // "string" (case-insensitive), it can be both read and
                                    // written, and it carries CultureSpecificAttribute. The index
                                    // comes from IndexOf, so equal items share the index of the
                                    // first match.
                                    if(subProp.PropertyType.Name.IndexOf("string", StringComparison.CurrentCultureIgnoreCase) >= 0 
                                        && subProp.CanRead && subProp.CanWrite 
                                        && Attribute.IsDefined(subProp, typeof(CultureSpecificAttribute)) ){
                                        properties.Add(new TranslatableProperty(prop.Name+"@"+lst.IndexOf(item)+"@"+subProp.Name, ""+subProp.GetValue(item)));
                                    }
                                }
                            }
                        }
                        else if(prop.Value is LinkItemCollection){
                            LinkItemCollection links = prop.Value as LinkItemCollection;
                            foreach (LinkItem link in links) {
                                // Empty link texts and titles are left out, so a link may produce
                                // zero, one or two entries.
                                if(!string.IsNullOrEmpty(link.Text))
                                    properties.Add(new TranslatableProperty(prop.Name+"@"+links.IndexOf(link)+"@Text", link.Text ?? ""));
                                if(!string.IsNullOrEmpty(link.Title))
                                    properties.Add(new TranslatableProperty(prop.Name+"@"+links.IndexOf(link)+"@Title", link.Title ?? ""));
                            }
                        }
                        else{
                            bool translate = true;
                            // The first configured entry with the same PropertyDefinitionID that
                            // is marked not translatable causes the property to be skipped.
                            // Properties with no configured entry are translated.
                            foreach (PageProperty pageProp in configuredProps)
                            {
                                if (pageProp.propertyId == prop.PropertyDefinitionID && !pageProp.translatable)
                                {
                                    Logger.log(2, "Skipping " + prop.Name, "getIContentProperties(" + catalogNodeId + "," + language + ")");
                                    translate = false;
                                    break;
                                }
                            }
                            if (translate)
                            {
                                if (prop is PropertyXhtmlString)
                                {
                                    PropertyXhtmlString xhtmlProp = prop as PropertyXhtmlString;
                                    // The XHTML is split at ContentFragments. Text between them is
                                    // buffered and emitted as "Name@fragmentN", and N advances by
                                    // 2 at each ContentFragment. For example, [text A, content,
                                    // text B] gives fragment0 = A and fragment2 = B, while
                                    // [content, text B] gives only fragment2 = B.
                                    if (xhtmlProp.IsLanguageSpecific && xhtmlProp.XhtmlString != null)
                                    {
                                        int fragmentIndex = 0;
                                        StringBuilder xhtmlBuilder = new StringBuilder("");
                                        foreach (IStringFragment fragment in xhtmlProp.XhtmlString.Fragments)
                                        {
                                            if (fragment is ContentFragment)
                                            {
                                                if (xhtmlBuilder.Length > 0)
                                                    properties.Add(new TranslatableProperty(propertyName + "@fragment" + fragmentIndex, xhtmlBuilder.ToString()));
                                                xhtmlBuilder = new StringBuilder("");
                                                fragmentIndex += 2;
                                            }
                                            else
                                                xhtmlBuilder.Append(fragment.InternalFormat);
                                        }
                                        // Flushes the text that follows the last ContentFragment,
                                        // or the whole string if it had none.
                                        if (xhtmlBuilder.Length > 0)
                                            properties.Add(new TranslatableProperty(propertyName + "@fragment" + fragmentIndex, xhtmlBuilder.ToString()));
                                    }
                                }
                                else if ( (prop.Type.Equals(PropertyDataType.LongString) || (prop.Type.Equals(PropertyDataType.String) && ! prop.IsDynamicProperty && prop.IsLanguageSpecific && !prop.Name.Equals("SeoUri") && !prop.GetType().ToString().Equals("EPiServer.SpecializedProperties.PropertyLinkCollection") ))){
                                    properties.Add(new TranslatableProperty(propertyName, prop));
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure such as an unparseable id or missing content is logged at level 2, and
                // whatever was collected before it is returned.
                Logger.log(2, "getIContentProperties(" + catalogNodeId + "," + language + ")", ex);
            }
            return properties;
        }
                

                
        /// <summary>
        /// Flattens the properties of a block (the ContentData in prop.Value) into keys of the form
        /// prefix + block name + "@" + sub-property name. A nested block recurses with the current
        /// block's name plus "@" as its prefix. For example, "Title" in block "Hero" gives
        /// "Hero@Title", and "Text" in block "Inner" inside "Hero" gives "Hero@Inner@Text".
        /// </summary>
        private static List<TranslatableProperty> setPageSubProperties(String sourceLanguage, List<PageProperty> configuredProps, PropertyData prop, String prefix)
        {

            List<TranslatableProperty> properties = new List<TranslatableProperty>();
            foreach (var subProp in ((ContentData)prop.Value).Property)
            {
                try{
                    // ContentArea sub-properties are always skipped, whatever their value.
                    if(subProp.PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea")){
                        continue;
                    }
                    if (subProp.Value == null)
                    {
                        continue;
                    }
                    else if (subProp.Type.ToString().Equals("Block"))
                    {
                        properties.AddRange(setPageSubProperties(sourceLanguage, configuredProps, subProp, prop.Name + "@"));

                    }
                    else if (subProp.Type.ToString().IndexOf("String") >= 0)
                    {
                        bool translate = true;
                        // Unlike the top level, the configured flag is copied in either direction.
                        // Even a sub-property configured as translatable must still be
                        // language-specific to be kept.
                        foreach (PageProperty property in configuredProps)
                        {
                            if (property.propertyId == subProp.PropertyDefinitionID)
                            {
                                translate = property.translatable;
                                break;
                            }
                        }
                        if (!(subProp.IsLanguageSpecific & translate))
                        {
                            continue;
                        }
                        String prop_name = prefix + prop.Name + "@" + subProp.Name;
                        // Empty values, and values whose text form is the XForm type name, are
                        // left out.
                        if (subProp.Value != null && subProp.Value.ToString().Length > 0 && !subProp.Value.ToString().Equals("EPiServer.XForms.XForm"))
                        {
                            properties.Add(new TranslatableProperty(prop_name, subProp));

                        }
                    }
                } catch (Exception ex){
                    // A failing sub-property is logged at level 3 and the loop moves on to the
                    // next one.
                    Logger.log(3, "Problem getting property "+subProp.Name, "setPageProperties(" + sourceLanguage + ")", ex);
                }
            }
          return properties;
        }

        /// <summary>
        /// Loads the catalog node with the full response group and serializes its meta fields. It
        /// then appends the SEO Title, Description and Keywords from the first SEO row for
        /// language. DBNull, empty and whitespace-only SEO values are skipped.
        /// </summary>
        public static List<TranslatableProperty> getNodeProperties(int catalogNodeId, String language)
        {
            Logger.log(1, "Getting properties for node", "getNodeProperties(" + catalogNodeId + "," + language + ")");
            List<TranslatableProperty> properties = new List<TranslatableProperty>();
            try
            {
                using (CatalogNodeDto catalogNodeDto = CatalogContext.Current.GetCatalogNodeDto(catalogNodeId, new CatalogNodeResponseGroup(CatalogNodeResponseGroup.ResponseGroup.CatalogNodeFull)))
                {
                    // Single throws if more than one row is present. The catch below then returns
                    // the list as it stood, which is still empty at that point.
                    if(catalogNodeDto.CatalogNode.Rows.Count > 0)
                        properties = serializeNode(catalogNodeDto.CatalogNode.Single());

                    // For example, language "en" gives the DataTable filter LanguageCode='en'.
                    // Only the first matching row is used.
                    CatalogNodeDto.CatalogItemSeoRow[] seoRow = (CatalogNodeDto.CatalogItemSeoRow[])catalogNodeDto.CatalogItemSeo.Select(String.Format(_languageCodeFormat, language));
                    if (seoRow != null && seoRow.Length != 0)
                    {
                        CatalogNodeDto.CatalogItemSeoRow seoData = seoRow[0];
                        if (!Convert.IsDBNull(seoData.Title) && !String.IsNullOrWhiteSpace(seoData.Title))
                            properties.Add(new TranslatableProperty("SEOTitle", seoData.Title));
                        if (!Convert.IsDBNull(seoData.Description) && !String.IsNullOrWhiteSpace(seoData.Description))
                            properties.Add(new TranslatableProperty("SEODescription", seoData.Description));
                        if (!Convert.IsDBNull(seoData.Keywords) && !String.IsNullOrWhiteSpace(seoData.Keywords))
                            properties.Add(new TranslatableProperty("SEOKeywords", seoData.Keywords));
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures, including a meta field failure rethrown by extractProperties, are
                // logged at level 2. The method then returns whatever list was assigned so far.
                Logger.log(2, "getNodeProperties(" + catalogNodeId + "," + language + ")", ex);
            }
            return properties;
        }

        /// <summary>
        /// Does the same as getNodeProperties for a catalog entry. The difference is that
        /// serializeProduct returns null when the meta class is missing, so in that case this
        /// method returns null rather than an empty list.
        /// </summary>
        public static List<TranslatableProperty> getProductProperties(int catalogEntryId, String language)
        {
            Logger.log(1, "Getting properties for product", "getProductProperties(" + catalogEntryId + "," + language + ")");
            List<TranslatableProperty> properties = new List<TranslatableProperty>();
            try
            {
                using (CatalogEntryDto catalogEntryDto = CatalogContext.Current.GetCatalogEntryDto(catalogEntryId, new CatalogEntryResponseGroup(CatalogEntryResponseGroup.ResponseGroup.CatalogEntryFull)))
                {
                    if (catalogEntryDto.CatalogEntry.Rows.Count > 0)
                        properties = serializeProduct(catalogEntryDto.CatalogEntry.Single());

                    CatalogEntryDto.CatalogItemSeoRow[] seoRow = (CatalogEntryDto.CatalogItemSeoRow[])catalogEntryDto.CatalogItemSeo.Select(String.Format(_languageCodeFormat, language));
                    if (seoRow != null && seoRow.Length != 0)
                    {
                        CatalogEntryDto.CatalogItemSeoRow seoData = seoRow[0];
                        if (!Convert.IsDBNull(seoData.Title) && !String.IsNullOrWhiteSpace(seoData.Title))
                            properties.Add(new TranslatableProperty("SEOTitle", seoData.Title));
                        if (!Convert.IsDBNull(seoData.Description) && !String.IsNullOrWhiteSpace(seoData.Description))
                            properties.Add(new TranslatableProperty("SEODescription", seoData.Description));
                        if (!Convert.IsDBNull(seoData.Keywords) && !String.IsNullOrWhiteSpace(seoData.Keywords))
                            properties.Add(new TranslatableProperty("SEOKeywords", seoData.Keywords));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log(2, "getProductProperties(" + catalogEntryId + "," + language + ")", ex);
            }
            return properties;
        }

        /// <summary>
        /// Looads the node's meta class and its saved meta object. If no meta object is stored, an
        /// empty one is built for the node id. If the meta class cannot be loaded, an empty list is
        /// returned.
        /// </summary>
        private static List<TranslatableProperty> serializeNode(CatalogNodeDto.CatalogNodeRow nodeRow)
        {
            MetaClass metaClass = MetaClass.Load(CatalogContext.MetaDataContext, nodeRow.MetaClassId);
            
            MetaObject metaObject = MetaObject.Load(CatalogContext.MetaDataContext, nodeRow.CatalogNodeId, nodeRow.MetaClassId);
            if (metaObject == null)
                metaObject = new MetaObject(metaClass, nodeRow.CatalogNodeId);
            if (metaClass == null)
                return new List<TranslatableProperty>();
            return extractProperties(nodeRow.CatalogNodeId, nodeRow.Name, metaClass, metaObject, nodeRow.Code);
        }

        /// <summary>
        /// Mirrors serializeNode for an entry, but returns null rather than an empty list when the
        /// meta class cannot be loaded.
        /// </summary>
        private static List<TranslatableProperty> serializeProduct(CatalogEntryDto.CatalogEntryRow entryRow)
        {
            MetaClass metaClass = MetaClass.Load(CatalogContext.MetaDataContext, entryRow.MetaClassId);
            MetaObject metaObject = MetaObject.Load(CatalogContext.MetaDataContext, entryRow.CatalogEntryId, entryRow.MetaClassId);
            if (metaObject == null)
                metaObject = new MetaObject(metaClass, entryRow.CatalogEntryId);
            if (metaClass == null)
                return null;
            return extractProperties(entryRow.CatalogEntryId, entryRow.Name, metaClass, metaObject, entryRow.Code);
        }
        
        /// <summary>
        /// Resolves the catalog item's code to content through ReferenceConverter. That content is
        /// used for the "productURL" entry and to match the configuration, which is keyed by
        /// PropertyDefinitionID, to property names. Then each multi-language meta field that is not
        /// excluded by name is read through getMetaFieldValue.
        /// </summary>
        private static List<TranslatableProperty> extractProperties(int objectId, string name, MetaClass metaClass, MetaObject metaObject, string code)
        {
            List<PageProperty> configuredProps = DDSController.getConfiguredPageProperties();
            List<TranslatableProperty> properties = new List<TranslatableProperty>();
            var referenceConverter = ServiceLocator.Current.GetInstance<ReferenceConverter>();
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            // If the code cannot be resolved or loaded, the exception propagates to
            // getNodeProperties or getProductProperties, which log it.
            ContentReference conref = referenceConverter.GetContentLink(code);
            var content = contentRepository.Get<IContent>(conref);
            List<string> translatableProperties = new List<string>();
            

            try
            {
                string productURL = EPiServer.Web.Routing.UrlResolver.Current.GetUrl(conref, null, new EPiServer.Web.Routing.VirtualPathArguments { ContextMode = EPiServer.Web.ContextMode.Preview });
                if (productURL != null)
                {
                    string siteUrl = EPiServer.Web.SiteDefinition.Current.SiteUrl.AbsoluteUri;
                    if (siteUrl.EndsWith("/"))
                        siteUrl = siteUrl.Substring(0, siteUrl.Length - 1);
                    TranslatableProperty productURLProp = new TranslatableProperty();
                    productURLProp.name = "productURL";
                    productURLProp.value = siteUrl + productURL;
                    properties.Add(productURLProp);
                }
            }
            catch (Exception ex)
            {
                Logger.log(3, "Exception getting product url", "extractProperties(" + objectId + "," + name + ")", ex);
            }
            foreach (MetaField metaField in metaClass.MetaFields)
            {   
           
            try {
                // Meta fields that are not multi-language are never offered for translation.
                if (!metaField.MultiLanguageValue)
                {
                    continue;
                }
                bool translate = true;
                // Collects the names of content properties whose configured entry is marked not
                // translatable. A meta field with the same name as one of them is then skipped
                // below.
                foreach (PageProperty prop in configuredProps)
                {
                    foreach (PropertyData pd in content.Property)
                    {
                        if (prop.propertyId == pd.PropertyDefinitionID && !prop.translatable)
                        {
                            translatableProperties.Add(pd.Name);
                        }
                    }
                }

                foreach (String name1 in translatableProperties)
                {
                    if (name1.Equals(metaField.Name))
                    {
                        Logger.log(2, "Skipping " + metaField.Name, "extractProperties(" + objectId + "," + name + ")");
                        translate = false;
                        break;
                    }
                }
                if (!translate)
                    continue;
                    // getMetaFieldValue returns null for unsupported types and blank values. Those
                    // fields add nothing.
                    TranslatableProperty prop1 = getMetaFieldValue(metaField, metaObject);
                    if (prop1 != null)
                    {
                    properties.Add(prop1);
                }
                }catch(System.Exception ex){
                    // Unlike the other loops, a failure here ends the whole extraction. It is
                    // wrapped with the field name and rethrown to the caller's catch.
                    throw new System.Exception("Exception occured while extracting MetaField "+metaField.Name, ex);
                }
                
            }
            return properties;

        }

        /// <summary>
        /// Only text meta types produce a value. Short string types are given the max length "255",
        /// long text types get a null max length, and every other type returns null. Values that
        /// are null or whitespace-only after MetaHelper.GetMetaFieldValue also return null.
        /// </summary>
        private static TranslatableProperty getMetaFieldValue(MetaField metaField, MetaObject metaObject)
        {
            string metaMaxLength = null;
            if (metaField.DataType == MetaDataType.Char || metaField.DataType == MetaDataType.ShortString
                || metaField.DataType == MetaDataType.VarChar || metaField.DataType == MetaDataType.NVarChar || metaField.DataType == MetaDataType.NChar)
                metaMaxLength = "255";
            else if (metaField.DataType == MetaDataType.LongHtmlString || metaField.DataType == MetaDataType.LongString
                || metaField.DataType == MetaDataType.NText || metaField.DataType == MetaDataType.Text)
                metaMaxLength = null;
            else
                return null;
            object metaValue = MetaHelper.GetMetaFieldValue(metaField, metaObject[metaField.Name]);
            if (metaValue != null)
            {
                if (!String.IsNullOrWhiteSpace(metaValue.ToString()))
                    return new TranslatableProperty(metaField.Name, metaValue.ToString(), metaMaxLength);
            }
            return null;
        }

        /// <summary>
        /// Copies values into newPage, taking them from langBr where allowed, and returns newPage
        /// itself. Blocks recurse on a writable clone of newPage's block, write the returned values
        /// back into the clone, and then assign the clone. Other property data is considered only
        /// when it is not metadata and is language-specific.
        /// </summary>
        private static PropertyDataCollection copyPageProperties(PropertyDataCollection original, PropertyDataCollection langBr, PropertyDataCollection newPage)
        {
            foreach (string propertyName in original.Keys){
                if(original[propertyName].Type.ToString().IndexOf("Block") >= 0){
                    ContentData prop = (ContentData)original[propertyName].Value;
                    ContentData blockBr = (ContentData)langBr[propertyName].Value;
                    // The block in newPage is cloned with CreateWritableClone before changes are
                    // made, and the clone replaces it afterwards.
                    ContentData cloned = (ContentData)((ContentData)newPage[propertyName].Value).CreateWritableClone();
                    foreach(PropertyData clone in copyPageProperties(prop.Property, blockBr.Property, cloned.Property)){
                        Logger.log(1, "copy " + clone.Name, "test222");
                        cloned.Property[clone.Name].Value = clone.Value;
                    }
                    newPage[propertyName].Value = cloned;
                }
                else if (!original[propertyName].IsMetaData && original[propertyName].IsPropertyData)
                {
                    if (original[propertyName].IsLanguageSpecific)
                    {
                        Object newVal = original[propertyName].Value;
                        // The langBr value wins unless the property is required and that value is
                        // null or empty. For example, a required property with an empty branch
                        // value keeps the original.
                        if (!original[propertyName].IsRequired || (langBr[propertyName].Value != null && !(String.IsNullOrEmpty(langBr[propertyName].Value.ToString()))))
                            newVal = langBr[propertyName].Value;
                        // ContentArea values always keep the original, overriding the choice
                        // above.
                        if(original[propertyName].PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea")){
                            newVal = original[propertyName].Value;
                        }
                        // Null values, and values whose text contains "Castle.Proxies", are not
                        // written, so newPage keeps its existing value. For example, a
                        // non-required property with a null branch value leaves newPage unchanged.
                        if(newVal != null && newVal.ToString().IndexOf("Castle.Proxies") < 0){
                            newPage[propertyName].Value = newVal;
                        }
                    }
                }
            }
            return newPage;
        }
         

        /// <summary>
        /// Returns the node's single row. Any failure, including zero or several rows, is logged at
        /// level 4 and gives null.
        /// </summary>
        public static CatalogNodeDto.CatalogNodeRow loadCatalogNode(int catalogNodeId)
        {
            try{
                using (CatalogNodeDto catalogNodeDto = CatalogContext.Current.GetCatalogNodeDto(catalogNodeId))
                {
                    return catalogNodeDto.CatalogNode.Single();
                }
            }catch(Exception ex){
                Logger.log(4, "loadCatalogNode(" + catalogNodeId + ")", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the entry's single row, loaded with the full response group. Any failure,
        /// including zero or several rows, is logged at level 4 and gives null.
        /// </summary>
        public static CatalogEntryDto.CatalogEntryRow loadCatalogEntry(int catalogEntryId)
        {
            try
            {
                using (CatalogEntryDto catalogEntryDto = CatalogContext.Current.GetCatalogEntryDto(catalogEntryId, new CatalogEntryResponseGroup(CatalogEntryResponseGroup.ResponseGroup.CatalogEntryFull)))
                {
                    return catalogEntryDto.CatalogEntry.Single();
                }
            }
            catch (Exception ex)
            {
                Logger.log(4, "loadCatalogEntry(" + catalogEntryId + ")", ex);
            }

            return null;
        }       

        /// <summary>
        /// A DataTable.Select filter used for SEO rows. The language is inserted as-is inside
        /// single quotes.
        /// </summary>
        private static string _languageCodeFormat = "LanguageCode='{0}'";
    }
}
