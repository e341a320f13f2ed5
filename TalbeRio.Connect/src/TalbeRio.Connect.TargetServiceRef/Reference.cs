namespace TalbeRio.Connect.TargetServiceRef {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getLanguagePhaseInfo", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getLanguagePhaseInfoRequest
    {

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionTicket;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public string batchName;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=2)]
        public string targetLanguage;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=3)]
        public string phaseName;

        public getLanguagePhaseInfoRequest()
        {
        }
        
        public getLanguagePhaseInfoRequest(string submissionTicket, string batchName, string targetLanguage, string phaseName)
        {
            this.submissionTicket = submissionTicket;
            this.batchName = batchName;
            this.targetLanguage = targetLanguage;
            this.phaseName = phaseName;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getLanguagePhaseInfoResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getLanguagePhaseInfoResponse
    {

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public LanguagePhaseInfo @return;

        public getLanguagePhaseInfoResponse()
        {
        }
        
        public getLanguagePhaseInfoResponse(LanguagePhaseInfo @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getPagedCompletedTargetsBySubmissions", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getPagedCompletedTargetsBySubmissionsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("submissionTickets")]
        public string[] submissionTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public PagedListInfo info;

        public getPagedCompletedTargetsBySubmissionsRequest()
        {
        }
        
        public getPagedCompletedTargetsBySubmissionsRequest(string[] submissionTickets, PagedListInfo info)
        {
            this.submissionTickets = submissionTickets;
            this.info = info;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getPagedCompletedTargetsBySubmissionsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getPagedCompletedTargetsBySubmissionsResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public TargetPagedList @return;

        public getPagedCompletedTargetsBySubmissionsResponse()
        {
        }
        
        public getPagedCompletedTargetsBySubmissionsResponse(TargetPagedList @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getPagedCompletedTargetsByProjects", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getPagedCompletedTargetsByProjectsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("projectTickets")]
        public string[] projectTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public PagedListInfo info;

        public getPagedCompletedTargetsByProjectsRequest()
        {
        }
        
        public getPagedCompletedTargetsByProjectsRequest(string[] projectTickets, PagedListInfo info)
        {
            this.projectTickets = projectTickets;
            this.info = info;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getPagedCompletedTargetsByProjectsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getPagedCompletedTargetsByProjectsResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public TargetPagedList @return;

        public getPagedCompletedTargetsByProjectsResponse()
        {
        }
        
        public getPagedCompletedTargetsByProjectsResponse(TargetPagedList @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadTargetResourceResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadTargetResourceResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public RepositoryItem @return;

        public downloadTargetResourceResponse()
        {
        }
        
        public downloadTargetResourceResponse(RepositoryItem @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadTranslationPreviewResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadTranslationPreviewResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PreviewResult @return;

        public downloadTranslationPreviewResponse()
        {
        }
        
        public downloadTranslationPreviewResponse(PreviewResult @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="sendDownloadConfirmationResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class sendDownloadConfirmationResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string @return;

        public sendDownloadConfirmationResponse()
        {
        }
        
        public sendDownloadConfirmationResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCompletedTargetsByDocuments", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCompletedTargetsByDocumentsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("documentTickets")]
        public string[] documentTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public int maxResults;

        public getCompletedTargetsByDocumentsRequest()
        {
        }
        
        public getCompletedTargetsByDocumentsRequest(string[] documentTickets, int maxResults)
        {
            this.documentTickets = documentTickets;
            this.maxResults = maxResults;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCompletedTargetsByDocumentsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCompletedTargetsByDocumentsResponse
    {
        
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
        public Target[] @return;

        public getCompletedTargetsByDocumentsResponse()
        {
        }
        
        public getCompletedTargetsByDocumentsResponse(Target[] @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="requestTranslationPreview", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class requestTranslationPreviewRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("targetId")]
        public string[] targetId;

        public requestTranslationPreviewRequest()
        {
        }

        public requestTranslationPreviewRequest(string[] targetId)
        {
            this.targetId = targetId;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="search", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class searchRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public TargetSearchRequest command;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public PagedListInfo info;

        public searchRequest()
        {
        }
        
        public searchRequest(TargetSearchRequest command, PagedListInfo info)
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public TargetPagedList @return;

        public searchResponse()
        {
        }
        
        public searchResponse(TargetPagedList @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="browseTargetsByDocuments", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class browseTargetsByDocumentsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("documentTickets")]
        public string[] documentTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public PagedListInfo info;

        public browseTargetsByDocumentsRequest()
        {
        }
        
        public browseTargetsByDocumentsRequest(string[] documentTickets, PagedListInfo info)
        {
            this.documentTickets = documentTickets;
            this.info = info;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="browseTargetsByDocumentsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class browseTargetsByDocumentsResponse
    {
        
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
        public Target[] @return;

        public browseTargetsByDocumentsResponse()
        {
        }
        
        public browseTargetsByDocumentsResponse(Target[] @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCanceledTargetsByDocuments", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCanceledTargetsByDocumentsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("documentTickets")]
        public string[] documentTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public int maxResults;

        public getCanceledTargetsByDocumentsRequest()
        {
        }
        
        public getCanceledTargetsByDocumentsRequest(string[] documentTickets, int maxResults)
        {
            this.documentTickets = documentTickets;
            this.maxResults = maxResults;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCanceledTargetsByDocumentsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCanceledTargetsByDocumentsResponse
    {
        
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
        public Target[] @return;

        public getCanceledTargetsByDocumentsResponse()
        {
        }
        
        public getCanceledTargetsByDocumentsResponse(Target[] @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCanceledTargetsByProjects", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCanceledTargetsByProjectsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("projectTickets")]
        public string[] projectTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public int maxResults;

        public getCanceledTargetsByProjectsRequest()
        {
        }
        
        public getCanceledTargetsByProjectsRequest(string[] projectTickets, int maxResults)
        {
            this.projectTickets = projectTickets;
            this.maxResults = maxResults;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCanceledTargetsByProjectsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCanceledTargetsByProjectsResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
        public Target[] @return;

        public getCanceledTargetsByProjectsResponse()
        {
        }
        
        public getCanceledTargetsByProjectsResponse(Target[] @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCanceledTargetsBySubmissions", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCanceledTargetsBySubmissionsRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("submissionTickets")]
        public string[] submissionTickets;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public int maxResults;

        public getCanceledTargetsBySubmissionsRequest()
        {
        }
        
        public getCanceledTargetsBySubmissionsRequest(string[] submissionTickets, int maxResults)
        {
            this.submissionTickets = submissionTickets;
            this.maxResults = maxResults;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="getCanceledTargetsBySubmissionsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class getCanceledTargetsBySubmissionsResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
        public Target[] @return;

        public getCanceledTargetsBySubmissionsResponse()
        {
        }
        
        public getCanceledTargetsBySubmissionsResponse(Target[] @return)
        {
            this.@return = @return;
        }
    }
}
