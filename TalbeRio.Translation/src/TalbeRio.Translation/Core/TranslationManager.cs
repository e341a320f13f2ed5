/*
 * Builds an in-memory UTF-8 XML document that describes one content item for translation: a root
 * "pages" element wraps a single "page" element. For page items (pageType null or "Page"), the
 * page element first gets "pageUrl" and, outside preview, "preview-url" attributes. It then gets
 * one "property" child per language-specific property that has a translation handler and no
 * PreventTranslationAttribute. Each property value is produced by calling the handler's generic
 * TranslateToXml through reflection and is written as CDATA. Failures while building the URL
 * attributes are logged through the injected logger, and the document is still produced without
 * them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction.RuntimeModel;
using EPiServer.Logging;
using Level = EPiServer.Logging.Level;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using TalbeRio.Connect.Pss;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Repositories;
using Newtonsoft.Json;

namespace TalbeRio.Translation.Core
{
    public class TranslationManager
    {
        private readonly ILogger _logger;
        
        private readonly IUrlResolver _urlResolver;

        private readonly SiteDefinition _siteDefinition;
        
        private readonly IContentLoader _contentLoader;

        /// <summary>
        /// Supplies the per-property handler; a property with no handler is left out of the
        /// document.
        /// </summary>
        private readonly IPropertyTranslationHandlerManager _propertyTranslationHandlerManager;

        /// <summary>
        /// Read by PreventTranslationIsDefined to drop properties marked with
        /// PreventTranslationAttribute.
        /// </summary>
        private readonly PropertyAttributeResolver _propertyAttributeResolver;

        public TranslationManager(ILogger logger,
            IUrlResolver urlResolver,
            SiteDefinition siteDefinition,
            IContentLoader contentLoader,
            IPropertyTranslationHandlerManager propertyTranslationHandlerManager,
            PropertyAttributeResolver propertyAttributeResolver)
        {
            _logger = logger;
            _urlResolver = urlResolver;
            _siteDefinition = siteDefinition;
            _contentLoader = contentLoader;
            _propertyTranslationHandlerManager = propertyTranslationHandlerManager;
            _propertyAttributeResolver = propertyAttributeResolver;
        }

        /// <summary>
        /// Returns the stream the writer filled; the XmlTextWriter is flushed before returning but
        /// never closed, so the stream stays open for the caller.
        /// </summary>
        public MemoryStream GenerateProjectItemDocument(string sourceLanguage, TalbeRioJobItem pageInfo, bool preview)
        {
            ArchiveTranslationJobItem job = new ArchiveTranslationJobItem();
            job.pageName = pageInfo.pageName;
            job.pageLink = pageInfo.pageLink;
            job.pageType = pageInfo.pageType;

            // Create the XML tor wite to
            MemoryStream memStream = new MemoryStream();
            // WriteStartDocument(true) below emits an XML declaration with standalone="yes".
            XmlTextWriter xmlWriter = new XmlTextWriter(memStream, Encoding.UTF8);
            xmlWriter.WriteStartDocument(true);
            xmlWriter.WriteStartElement("pages");
            xmlWriter.WriteStartElement("page");
            // The item id is the raw pageLink string from the job item, written before parsing, so
            // it appears exactly as supplied.
            xmlWriter.WriteAttributeString("itemid", pageInfo.pageLink.ToString());

            // A null pageType counts as a page. Any other type, such as a block, skips the URL
            // attributes but still gets its properties written.
            if (pageInfo.pageType == null || pageInfo.pageType.Equals("Page"))
            {
                // This must run before GenerateXmlForProperties: attributes on "page" can only be
                // written while no child element has been started.
                GenerateXmlForPage(ContentReference.Parse(pageInfo.pageLink), sourceLanguage, preview, xmlWriter);
            }

            // Get all the page properties and add to the package.
            IContent content = _contentLoader.Get<IContent>(ContentReference.Parse(pageInfo.pageLink));
            // Property elements are written for every content type, not just pages.
            GenerateXmlForProperties(content.Property, xmlWriter);
            
            // The first WriteEndElement closes "page" and the second closes "pages".
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();

            return memStream;
        }
        
        /// <summary>
        /// Writes attributes onto the currently open "page" element. Any exception, such as a
        /// failed URL resolve, is logged and leaves the element without URL attributes instead of
        /// aborting the document.
        /// </summary>
        private void GenerateXmlForPage(
            ContentReference contentLink,
            string sourceLanguage,
            bool isPreview,
            XmlTextWriter xmlWriter)
        {
            try
            {
                string pageUrl = _urlResolver.GetUrl(contentLink, sourceLanguage, new UrlResolverArguments());

                var baseUrl = _siteDefinition.SiteUrl.AbsoluteUri;
                // A resolved URL that is already rooted at the site URL is kept. Otherwise the
                // site URL is prefixed with its trailing slash removed, so a base ending in "/"
                // plus "/en/about/" joins with a single slash.
                if (!pageUrl.StartsWith(baseUrl))
                {
                    if (baseUrl.EndsWith("/"))
                    {
                        baseUrl = baseUrl.Substring(0, baseUrl.Length - 1);
                    }

                    pageUrl = baseUrl + pageUrl;
                }

                xmlWriter.WriteAttributeString("pageUrl", pageUrl);

                // The preview attribute is only written for non-preview documents, and only when
                // CreatePreviewUrl returns a non-empty value.
                if (!isPreview)
                {
                    string previewUrl = CreatePreviewUrl(pageUrl);
                    if (!String.IsNullOrEmpty(previewUrl))
                    {
                        xmlWriter.WriteAttributeString("preview-url", previewUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(Level.Error, "Exception getting page url", ex);
            }
        }

        private void GenerateXmlForProperties(PropertyDataCollection properties, XmlWriter xmlWriter)
        {
            foreach (var property in properties)
            {
                // Properties that are not language specific are shared across languages, so they
                // are skipped.
                if (!property.IsLanguageSpecific)
                {
                    continue;
                }

                var handler = _propertyTranslationHandlerManager.GetPropertyTranslationHandler(property);
                // Both conditions must hold: a handler exists for the property and the property
                // carries no PreventTranslationAttribute.
                if (handler != null && !PreventTranslationIsDefined(property))
                {
                    WritePropertyToWriter(xmlWriter, property, handler);
                }
            }
        }

        private void WritePropertyToWriter(XmlWriter xmlWriter, PropertyData property, IPropertyTranslationHandler handler)
        {
            xmlWriter.WriteStartElement("property");
            xmlWriter.WriteAttributeString("name", property.Name);

            // The PropertyData itself, not its value, is passed to the handler.
            var value = InvokeToXml(handler, property);

            xmlWriter.WriteCData(value);
            xmlWriter.WriteEndElement();
        }

        private bool PreventTranslationIsDefined(PropertyData property)
        {
            var attributes = _propertyAttributeResolver.GetAttributesForProperty(property);
            // A null attribute set from the resolver counts as "not prevented".
            return attributes != null && attributes.AttributeExist<PreventTranslationAttribute>();
        }

        private string GetContentExternalUrl(ContentReference contentLink, string contentLanguage, bool absoluteUrl)
        {
            try
            {
                var baseUrl = (Uri)null;
                HostDefinition host = null;
                SiteDefinition siteDefinition = null;
                try
                {
                    siteDefinition = ServiceLocator.Current.GetInstance<ISiteDefinitionResolver>().GetByContent(contentLink, true, true);
                    var hosts = siteDefinition.GetHosts(CultureInfo.GetCultureInfo(contentLanguage), true).ToList();

                    //try to find the primary host, otherwise a host with undefined type
                    host = hosts.FirstOrDefault(h => h.Type == HostDefinitionType.Primary) ??
                           hosts.FirstOrDefault(h => h.Type == HostDefinitionType.Undefined);
                    baseUrl = siteDefinition.SiteUrl;
                }
                catch (Exception)
                {
                }

                var url = _urlResolver.GetUrl(contentLink, contentLanguage,
                    new UrlResolverArguments() {ContextMode = ContextMode.Default, ForceCanonical = absoluteUrl});

                // non-virtual content
                if (absoluteUrl && Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var parsedUrl) && !parsedUrl.IsAbsoluteUri)
                {
                    //if current host is not a wildcard name then we set it into host url since by default the host is not included in content url.
                    if (host != null && !host.Name.Equals("*"))
                    {
                        Uri.TryCreate(siteDefinition.SiteUrl.Scheme + Uri.SchemeDelimiter + host.Name, UriKind.Absolute,
                            out baseUrl);
                    }

                    var absoluteResult = new Uri(baseUrl, parsedUrl);
                    return absoluteResult.AbsoluteUri;
                }


                // virtual content or content contains a wildcard host name
                return url;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private object InvokeFromXml(IPropertyTranslationHandler handler, string xml)
        {
            return handler.GetOriginalType().GetInterfaces().First(i => i.GetGenericTypeDefinition() == typeof(IPropertyTranslationHandler<>)).GetMethod("TranslateFromXml").Invoke(handler, new object[] { xml });
        }

        private string InvokeToXml(IPropertyTranslationHandler handler, object input)
        {
            // Looks up the first closed generic IPropertyTranslationHandler<> interface on the
            // handler's original type and invokes its TranslateToXml. First throws if the type
            // implements no such interface, and a non-string return becomes null through the "as"
            // cast.
            return handler.GetOriginalType().GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPropertyTranslationHandler<>)).GetMethod("TranslateToXml").Invoke(handler, new object[] { input }) as string;
        }

        private string CreatePreviewUrl(string pageUrl)
        {
            try
            {
                // Any exception from GLPss.CreateZip is logged, and null is returned so the caller
                // omits the attribute.
                return GLPss.CreateZip(pageUrl);
            }
            catch (Exception ex)
            {
                Log(Level.Error, "Cannot create preview url", ex);
            }
            return null;
        }

        /// <summary>
        /// Both Log overloads pass straight through to the injected ILogger. One takes a source
        /// string and the other an exception.
        /// </summary>
        public void Log(Level level, string message, string source)
        {
            _logger.Log(level, message, source);
        }

        public void Log(Level level, string message, Exception e)
        {
            _logger.Log(level, message, e);
        }
    }
}
