namespace TalbeRio.Connect.TargetServiceRef
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TargetServicePortTypeClient : System.ServiceModel.ClientBase<TalbeRio.Connect.TargetServiceRef.TargetServicePortType>, TalbeRio.Connect.TargetServiceRef.TargetServicePortType
    {
        
        public TargetServicePortTypeClient()
        {
        }

        public TargetServicePortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }

        public TargetServicePortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public TargetServicePortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public TargetServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.findByTicketResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.findByTicket(TalbeRio.Connect.TargetServiceRef.findByTicketRequest request)
        {
            return base.Channel.findByTicket(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target findByTicket(string ticket)
        {
            TalbeRio.Connect.TargetServiceRef.findByTicketRequest inValue = new TalbeRio.Connect.TargetServiceRef.findByTicketRequest();
            inValue.ticket = ticket;
            TalbeRio.Connect.TargetServiceRef.findByTicketResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).findByTicket(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.findByTicketResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.findByTicketAsync(TalbeRio.Connect.TargetServiceRef.findByTicketRequest request)
        {
            return base.Channel.findByTicketAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.findByTicketResponse> findByTicketAsync(string ticket)
        {
            TalbeRio.Connect.TargetServiceRef.findByTicketRequest inValue = new TalbeRio.Connect.TargetServiceRef.findByTicketRequest();
            inValue.ticket = ticket;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).findByTicketAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.cancelTargetResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.cancelTarget(TalbeRio.Connect.TargetServiceRef.cancelTargetRequest request)
        {
            return base.Channel.cancelTarget(request);
        }
        
        public string cancelTarget(string targetId)
        {
            TalbeRio.Connect.TargetServiceRef.cancelTargetRequest inValue = new TalbeRio.Connect.TargetServiceRef.cancelTargetRequest();
            inValue.targetId = targetId;
            TalbeRio.Connect.TargetServiceRef.cancelTargetResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).cancelTarget(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.cancelTargetResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.cancelTargetAsync(TalbeRio.Connect.TargetServiceRef.cancelTargetRequest request)
        {
            return base.Channel.cancelTargetAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.cancelTargetResponse> cancelTargetAsync(string targetId)
        {
            TalbeRio.Connect.TargetServiceRef.cancelTargetRequest inValue = new TalbeRio.Connect.TargetServiceRef.cancelTargetRequest();
            inValue.targetId = targetId;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).cancelTargetAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.cancelTargetByDocumentId(TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest request)
        {
            return base.Channel.cancelTargetByDocumentId(request);
        }
        
        public string cancelTargetByDocumentId(TalbeRio.Connect.TargetServiceRef.DocumentTicket documentId, string targetLocale)
        {
            TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest inValue = new TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest();
            inValue.documentId = documentId;
            inValue.targetLocale = targetLocale;
            TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).cancelTargetByDocumentId(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.cancelTargetByDocumentIdAsync(TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest request)
        {
            return base.Channel.cancelTargetByDocumentIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdResponse> cancelTargetByDocumentIdAsync(TalbeRio.Connect.TargetServiceRef.DocumentTicket documentId, string targetLocale)
        {
            TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest inValue = new TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest();
            inValue.documentId = documentId;
            inValue.targetLocale = targetLocale;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).cancelTargetByDocumentIdAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCompletedTargetsBySubmissions(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest request)
        {
            return base.Channel.getCompletedTargetsBySubmissions(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target[] getCompletedTargetsBySubmissions(string[] submissionTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest();
            inValue.submissionTickets = submissionTickets;
            inValue.maxResults = maxResults;
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCompletedTargetsBySubmissions(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCompletedTargetsBySubmissionsAsync(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest request)
        {
            return base.Channel.getCompletedTargetsBySubmissionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsResponse> getCompletedTargetsBySubmissionsAsync(string[] submissionTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest();
            inValue.submissionTickets = submissionTickets;
            inValue.maxResults = maxResults;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCompletedTargetsBySubmissionsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCompletedTargetsByProjects(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest request)
        {
            return base.Channel.getCompletedTargetsByProjects(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target[] getCompletedTargetsByProjects(string[] projectTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest();
            inValue.projectTickets = projectTickets;
            inValue.maxResults = maxResults;
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCompletedTargetsByProjects(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCompletedTargetsByProjectsAsync(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest request)
        {
            return base.Channel.getCompletedTargetsByProjectsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsResponse> getCompletedTargetsByProjectsAsync(string[] projectTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest();
            inValue.projectTickets = projectTickets;
            inValue.maxResults = maxResults;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCompletedTargetsByProjectsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getLanguagePhaseInfo(TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest request)
        {
            return base.Channel.getLanguagePhaseInfo(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.LanguagePhaseInfo getLanguagePhaseInfo(string submissionTicket, string batchName, string targetLanguage, string phaseName)
        {
            TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest inValue = new TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.batchName = batchName;
            inValue.targetLanguage = targetLanguage;
            inValue.phaseName = phaseName;
            TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getLanguagePhaseInfo(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getLanguagePhaseInfoAsync(TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest request)
        {
            return base.Channel.getLanguagePhaseInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoResponse> getLanguagePhaseInfoAsync(string submissionTicket, string batchName, string targetLanguage, string phaseName)
        {
            TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest inValue = new TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.batchName = batchName;
            inValue.targetLanguage = targetLanguage;
            inValue.phaseName = phaseName;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getLanguagePhaseInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getPagedCompletedTargetsBySubmissions(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest request)
        {
            return base.Channel.getPagedCompletedTargetsBySubmissions(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.TargetPagedList getPagedCompletedTargetsBySubmissions(string[] submissionTickets, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest();
            inValue.submissionTickets = submissionTickets;
            inValue.info = info;
            TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getPagedCompletedTargetsBySubmissions(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getPagedCompletedTargetsBySubmissionsAsync(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest request)
        {
            return base.Channel.getPagedCompletedTargetsBySubmissionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsResponse> getPagedCompletedTargetsBySubmissionsAsync(string[] submissionTickets, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest();
            inValue.submissionTickets = submissionTickets;
            inValue.info = info;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getPagedCompletedTargetsBySubmissionsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getPagedCompletedTargetsByProjects(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest request)
        {
            return base.Channel.getPagedCompletedTargetsByProjects(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.TargetPagedList getPagedCompletedTargetsByProjects(string[] projectTickets, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest();
            inValue.projectTickets = projectTickets;
            inValue.info = info;
            TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getPagedCompletedTargetsByProjects(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getPagedCompletedTargetsByProjectsAsync(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest request)
        {
            return base.Channel.getPagedCompletedTargetsByProjectsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsResponse> getPagedCompletedTargetsByProjectsAsync(string[] projectTickets, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest();
            inValue.projectTickets = projectTickets;
            inValue.info = info;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getPagedCompletedTargetsByProjectsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.downloadTargetResourceResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.downloadTargetResource(TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest request)
        {
            return base.Channel.downloadTargetResource(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.RepositoryItem downloadTargetResource(string targetId)
        {
            TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest inValue = new TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest();
            inValue.targetId = targetId;
            TalbeRio.Connect.TargetServiceRef.downloadTargetResourceResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).downloadTargetResource(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.downloadTargetResourceResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.downloadTargetResourceAsync(TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest request)
        {
            return base.Channel.downloadTargetResourceAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.downloadTargetResourceResponse> downloadTargetResourceAsync(string targetId)
        {
            TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest inValue = new TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest();
            inValue.targetId = targetId;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).downloadTargetResourceAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.downloadTranslationPreview(TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest request)
        {
            return base.Channel.downloadTranslationPreview(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.PreviewResult downloadTranslationPreview(string uuid)
        {
            TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest inValue = new TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest();
            inValue.uuid = uuid;
            TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).downloadTranslationPreview(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.downloadTranslationPreviewAsync(TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest request)
        {
            return base.Channel.downloadTranslationPreviewAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewResponse> downloadTranslationPreviewAsync(string uuid)
        {
            TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest inValue = new TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest();
            inValue.uuid = uuid;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).downloadTranslationPreviewAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.sendDownloadConfirmation(TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest request)
        {
            return base.Channel.sendDownloadConfirmation(request);
        }
        
        public string sendDownloadConfirmation(string targetId)
        {
            TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest inValue = new TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest();
            inValue.targetId = targetId;
            TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).sendDownloadConfirmation(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.sendDownloadConfirmationAsync(TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest request)
        {
            return base.Channel.sendDownloadConfirmationAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationResponse> sendDownloadConfirmationAsync(string targetId)
        {
            TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest inValue = new TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest();
            inValue.targetId = targetId;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).sendDownloadConfirmationAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCompletedTargetsByDocuments(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest request)
        {
            return base.Channel.getCompletedTargetsByDocuments(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target[] getCompletedTargetsByDocuments(string[] documentTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest();
            inValue.documentTickets = documentTickets;
            inValue.maxResults = maxResults;
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCompletedTargetsByDocuments(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCompletedTargetsByDocumentsAsync(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest request)
        {
            return base.Channel.getCompletedTargetsByDocumentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsResponse> getCompletedTargetsByDocumentsAsync(string[] documentTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest();
            inValue.documentTickets = documentTickets;
            inValue.maxResults = maxResults;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCompletedTargetsByDocumentsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.requestTranslationPreview(TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest request)
        {
            return base.Channel.requestTranslationPreview(request);
        }
        
        public string requestTranslationPreview(string[] targetId)
        {
            TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest inValue = new TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest();
            inValue.targetId = targetId;
            TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).requestTranslationPreview(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.requestTranslationPreviewAsync(TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest request)
        {
            return base.Channel.requestTranslationPreviewAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewResponse> requestTranslationPreviewAsync(string[] targetId)
        {
            TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest inValue = new TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest();
            inValue.targetId = targetId;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).requestTranslationPreviewAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.searchResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.search(TalbeRio.Connect.TargetServiceRef.searchRequest request)
        {
            return base.Channel.search(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.TargetPagedList search(TalbeRio.Connect.TargetServiceRef.TargetSearchRequest command, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.searchRequest inValue = new TalbeRio.Connect.TargetServiceRef.searchRequest();
            inValue.command = command;
            inValue.info = info;
            TalbeRio.Connect.TargetServiceRef.searchResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).search(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.searchResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.searchAsync(TalbeRio.Connect.TargetServiceRef.searchRequest request)
        {
            return base.Channel.searchAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.searchResponse> searchAsync(TalbeRio.Connect.TargetServiceRef.TargetSearchRequest command, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.searchRequest inValue = new TalbeRio.Connect.TargetServiceRef.searchRequest();
            inValue.command = command;
            inValue.info = info;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).searchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.browseTargetsByDocuments(TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest request)
        {
            return base.Channel.browseTargetsByDocuments(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target[] browseTargetsByDocuments(string[] documentTickets, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest inValue = new TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest();
            inValue.documentTickets = documentTickets;
            inValue.info = info;
            TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).browseTargetsByDocuments(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.browseTargetsByDocumentsAsync(TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest request)
        {
            return base.Channel.browseTargetsByDocumentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsResponse> browseTargetsByDocumentsAsync(string[] documentTickets, TalbeRio.Connect.TargetServiceRef.PagedListInfo info)
        {
            TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest inValue = new TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest();
            inValue.documentTickets = documentTickets;
            inValue.info = info;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).browseTargetsByDocumentsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCanceledTargetsByDocuments(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest request)
        {
            return base.Channel.getCanceledTargetsByDocuments(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target[] getCanceledTargetsByDocuments(string[] documentTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest();
            inValue.documentTickets = documentTickets;
            inValue.maxResults = maxResults;
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCanceledTargetsByDocuments(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCanceledTargetsByDocumentsAsync(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest request)
        {
            return base.Channel.getCanceledTargetsByDocumentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsResponse> getCanceledTargetsByDocumentsAsync(string[] documentTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest();
            inValue.documentTickets = documentTickets;
            inValue.maxResults = maxResults;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCanceledTargetsByDocumentsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCanceledTargetsByProjects(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest request)
        {
            return base.Channel.getCanceledTargetsByProjects(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target[] getCanceledTargetsByProjects(string[] projectTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest();
            inValue.projectTickets = projectTickets;
            inValue.maxResults = maxResults;
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCanceledTargetsByProjects(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCanceledTargetsByProjectsAsync(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest request)
        {
            return base.Channel.getCanceledTargetsByProjectsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsResponse> getCanceledTargetsByProjectsAsync(string[] projectTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest();
            inValue.projectTickets = projectTickets;
            inValue.maxResults = maxResults;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCanceledTargetsByProjectsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsResponse TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCanceledTargetsBySubmissions(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest request)
        {
            return base.Channel.getCanceledTargetsBySubmissions(request);
        }
        
        public TalbeRio.Connect.TargetServiceRef.Target[] getCanceledTargetsBySubmissions(string[] submissionTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest();
            inValue.submissionTickets = submissionTickets;
            inValue.maxResults = maxResults;
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsResponse retVal = ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCanceledTargetsBySubmissions(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsResponse> TalbeRio.Connect.TargetServiceRef.TargetServicePortType.getCanceledTargetsBySubmissionsAsync(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest request)
        {
            return base.Channel.getCanceledTargetsBySubmissionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsResponse> getCanceledTargetsBySubmissionsAsync(string[] submissionTickets, int maxResults)
        {
            TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest inValue = new TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest();
            inValue.submissionTickets = submissionTickets;
            inValue.maxResults = maxResults;
            return ((TalbeRio.Connect.TargetServiceRef.TargetServicePortType)(this)).getCanceledTargetsBySubmissionsAsync(inValue);
        }
    }
}
