namespace TalbeRio.Connect.TargetServiceRef {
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
        public string ticket;

        public findByTicketRequest()
        {
        }

        public findByTicketRequest(string ticket)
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
        public Target @return;

        public findByTicketResponse()
        {
        }

        public findByTicketResponse(Target @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelTarget", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelTargetRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string targetId;

        public cancelTargetRequest()
        {
        }

        public cancelTargetRequest(string targetId)
        {
            this.targetId = targetId;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelTargetResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelTargetResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public cancelTargetResponse()
        {
        }

        public cancelTargetResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelTargetByDocumentId", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelTargetByDocumentIdRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public DocumentTicket documentId;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public string targetLocale;

        public cancelTargetByDocumentIdRequest()
        {
        }

        public cancelTargetByDocumentIdRequest(DocumentTicket documentId, string targetLocale)
        {
            this.documentId = documentId;
            this.targetLocale = targetLocale;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelTargetByDocumentIdResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelTargetByDocumentIdResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public cancelTargetByDocumentIdResponse()
        {
        }

        public cancelTargetByDocumentIdResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCompletedTargetsBySubmissions", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCompletedTargetsBySubmissionsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute("submissionTickets")]
        public string[] submissionTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public int maxResults;

        public getCompletedTargetsBySubmissionsRequest()
        {
        }

        public getCompletedTargetsBySubmissionsRequest(string[] submissionTickets, int maxResults)
        {
            this.submissionTickets = submissionTickets;
            this.maxResults = maxResults;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCompletedTargetsBySubmissionsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCompletedTargetsBySubmissionsResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute("return", IsNullable=true)]
        public Target[] @return;

        public getCompletedTargetsBySubmissionsResponse()
        {
        }

        public getCompletedTargetsBySubmissionsResponse(Target[] @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCompletedTargetsByProjects", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCompletedTargetsByProjectsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute("projectTickets")]
        public string[] projectTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public int maxResults;

        public getCompletedTargetsByProjectsRequest()
        {
        }

        public getCompletedTargetsByProjectsRequest(string[] projectTickets, int maxResults)
        {
            this.projectTickets = projectTickets;
            this.maxResults = maxResults;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCompletedTargetsByProjectsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCompletedTargetsByProjectsResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute("return", IsNullable=true)]
        public Target[] @return;

        public getCompletedTargetsByProjectsResponse()
        {
        }

        public getCompletedTargetsByProjectsResponse(Target[] @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadTargetResource", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadTargetResourceRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string targetId;

        public downloadTargetResourceRequest()
        {
        }

        public downloadTargetResourceRequest(string targetId)
        {
            this.targetId = targetId;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadTranslationPreview", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadTranslationPreviewRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string uuid;

        public downloadTranslationPreviewRequest()
        {
        }

        public downloadTranslationPreviewRequest(string uuid)
        {
            this.uuid = uuid;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="sendDownloadConfirmation", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class sendDownloadConfirmationRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string targetId;

        public sendDownloadConfirmationRequest()
        {
        }

        public sendDownloadConfirmationRequest(string targetId)
        {
            this.targetId = targetId;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="requestTranslationPreviewResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class requestTranslationPreviewResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public requestTranslationPreviewResponse()
        {
        }

        public requestTranslationPreviewResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class Target
    {
        public string ticket;

        public string documentTicket;

        public string documentName;

        public string submissionName;

        public string targetLocale;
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
    public partial class RepositoryItem
    {
        public byte[] data;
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
    public partial class TargetPagedList
    {
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class TargetSearchRequest
    {
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class LanguagePhaseInfo
    {
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class PreviewResult
    {
    }
}
