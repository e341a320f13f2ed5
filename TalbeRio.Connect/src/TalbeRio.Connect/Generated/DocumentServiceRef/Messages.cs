namespace TalbeRio.Connect.DocumentServiceRef {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="findByTicket", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class findByTicketRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public DocumentTicket ticket;

        public findByTicketRequest()
        {
        }

        public findByTicketRequest(DocumentTicket ticket)
        {
            this.ticket = ticket;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="findByTicketResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class findByTicketResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public Document @return;

        public findByTicketResponse()
        {
        }

        public findByTicketResponse(Document @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="submitDocumentWithTextResource", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class submitDocumentWithTextResourceRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public DocumentInfo documentInfo;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public ResourceInfo resourceInfo;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=2)]
        public string data;

        public submitDocumentWithTextResourceRequest()
        {
        }

        public submitDocumentWithTextResourceRequest(DocumentInfo documentInfo, ResourceInfo resourceInfo, string data)
        {
            this.documentInfo = documentInfo;
            this.resourceInfo = resourceInfo;
            this.data = data;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="submitDocumentWithTextResourceResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class submitDocumentWithTextResourceResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public DocumentTicket @return;

        public submitDocumentWithTextResourceResponse()
        {
        }

        public submitDocumentWithTextResourceResponse(DocumentTicket @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelDocument", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelDocumentRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public DocumentTicket documentId;

        public cancelDocumentRequest()
        {
        }

        public cancelDocumentRequest(DocumentTicket documentId)
        {
            this.documentId = documentId;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelDocumentResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelDocumentResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public cancelDocumentResponse()
        {
        }

        public cancelDocumentResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="submitDocumentWithBinaryResource", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class submitDocumentWithBinaryResourceRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public DocumentInfo documentInfo;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public ResourceInfo resourceInfo;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=2)]
        public base64Binary data;

        public submitDocumentWithBinaryResourceRequest()
        {
        }

        public submitDocumentWithBinaryResourceRequest(DocumentInfo documentInfo, ResourceInfo resourceInfo, base64Binary data)
        {
            this.documentInfo = documentInfo;
            this.resourceInfo = resourceInfo;
            this.data = data;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="submitDocumentWithBinaryResourceResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class submitDocumentWithBinaryResourceResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public DocumentTicket @return;

        public submitDocumentWithBinaryResourceResponse()
        {
        }

        public submitDocumentWithBinaryResourceResponse(DocumentTicket @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="search", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class searchRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public DocumentSearchRequest command;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public PagedListInfo info;

        public searchRequest()
        {
        }

        public searchRequest(DocumentSearchRequest command, PagedListInfo info)
        {
            this.command = command;
            this.info = info;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="searchResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class searchResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public DocumentPagedList @return;

        public searchResponse()
        {
        }

        public searchResponse(DocumentPagedList @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class DocumentInfo
    {
        public string projectTicket;

        public string name;

        public string sourceLocale;

        [XmlElementAttribute("targetInfos")]
        public TargetInfo[] targetInfos;

        [XmlElementAttribute("metadata")]
        public Metadata[] metadata;

        public string instructions;

        public string submissionTicket;

        public string clientIdentifier;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class TargetInfo
    {
        public string targetLocale;

        public string encoding;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class Metadata
    {
        public string key;

        public string value;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class ResourceInfo
    {
        public string classifier;

        public string name;

        public string mimeType;

        public string encoding;

        public long size;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class base64Binary
    {
        [XmlAttributeAttribute()]
        public string contentType;

        [XmlTextAttribute()]
        public byte[] Value;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class DocumentTicket
    {
        public string ticketId;

        public string submissionTicket;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class Document
    {
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class DocumentSearchRequest
    {
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class PagedListInfo
    {
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class DocumentPagedList
    {
    }
}
