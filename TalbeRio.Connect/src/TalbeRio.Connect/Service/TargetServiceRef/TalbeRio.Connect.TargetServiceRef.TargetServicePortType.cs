namespace TalbeRio.Connect.TargetServiceRef {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", ConfigurationName="TargetServiceRef.TargetServicePortType")]
    public interface TargetServicePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.findByTicketResponse findByTicket(TalbeRio.Connect.TargetServiceRef.findByTicketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.findByTicketResponse> findByTicketAsync(TalbeRio.Connect.TargetServiceRef.findByTicketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelTarget", ReplyAction="urn:cancelTargetResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.cancelTargetResponse cancelTarget(TalbeRio.Connect.TargetServiceRef.cancelTargetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelTarget", ReplyAction="urn:cancelTargetResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.cancelTargetResponse> cancelTargetAsync(TalbeRio.Connect.TargetServiceRef.cancelTargetRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelTargetByDocumentId", ReplyAction="urn:cancelTargetByDocumentIdResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdResponse cancelTargetByDocumentId(TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelTargetByDocumentId", ReplyAction="urn:cancelTargetByDocumentIdResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdResponse> cancelTargetByDocumentIdAsync(TalbeRio.Connect.TargetServiceRef.cancelTargetByDocumentIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCompletedTargetsBySubmissions", ReplyAction="urn:getCompletedTargetsBySubmissionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsResponse getCompletedTargetsBySubmissions(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCompletedTargetsBySubmissions", ReplyAction="urn:getCompletedTargetsBySubmissionsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsResponse> getCompletedTargetsBySubmissionsAsync(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsBySubmissionsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="urn:getCompletedTargetsByProjects", ReplyAction="urn:getCompletedTargetsByProjectsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsResponse getCompletedTargetsByProjects(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCompletedTargetsByProjects", ReplyAction="urn:getCompletedTargetsByProjectsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsResponse> getCompletedTargetsByProjectsAsync(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLanguagePhaseInfo", ReplyAction="urn:getLanguagePhaseInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoResponse getLanguagePhaseInfo(TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLanguagePhaseInfo", ReplyAction="urn:getLanguagePhaseInfoResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoResponse> getLanguagePhaseInfoAsync(TalbeRio.Connect.TargetServiceRef.getLanguagePhaseInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPagedCompletedTargetsBySubmissions", ReplyAction="urn:getPagedCompletedTargetsBySubmissionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsResponse getPagedCompletedTargetsBySubmissions(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPagedCompletedTargetsBySubmissions", ReplyAction="urn:getPagedCompletedTargetsBySubmissionsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsResponse> getPagedCompletedTargetsBySubmissionsAsync(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsBySubmissionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPagedCompletedTargetsByProjects", ReplyAction="urn:getPagedCompletedTargetsByProjectsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsResponse getPagedCompletedTargetsByProjects(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPagedCompletedTargetsByProjects", ReplyAction="urn:getPagedCompletedTargetsByProjectsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsResponse> getPagedCompletedTargetsByProjectsAsync(TalbeRio.Connect.TargetServiceRef.getPagedCompletedTargetsByProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadTargetResource", ReplyAction="urn:downloadTargetResourceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.downloadTargetResourceResponse downloadTargetResource(TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadTargetResource", ReplyAction="urn:downloadTargetResourceResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.downloadTargetResourceResponse> downloadTargetResourceAsync(TalbeRio.Connect.TargetServiceRef.downloadTargetResourceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadTranslationPreview", ReplyAction="urn:downloadTranslationPreviewResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewResponse downloadTranslationPreview(TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadTranslationPreview", ReplyAction="urn:downloadTranslationPreviewResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewResponse> downloadTranslationPreviewAsync(TalbeRio.Connect.TargetServiceRef.downloadTranslationPreviewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sendDownloadConfirmation", ReplyAction="urn:sendDownloadConfirmationResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationResponse sendDownloadConfirmation(TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sendDownloadConfirmation", ReplyAction="urn:sendDownloadConfirmationResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationResponse> sendDownloadConfirmationAsync(TalbeRio.Connect.TargetServiceRef.sendDownloadConfirmationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCompletedTargetsByDocuments", ReplyAction="urn:getCompletedTargetsByDocumentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsResponse getCompletedTargetsByDocuments(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCompletedTargetsByDocuments", ReplyAction="urn:getCompletedTargetsByDocumentsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsResponse> getCompletedTargetsByDocumentsAsync(TalbeRio.Connect.TargetServiceRef.getCompletedTargetsByDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:requestTranslationPreview", ReplyAction="urn:requestTranslationPreviewResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewResponse requestTranslationPreview(TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:requestTranslationPreview", ReplyAction="urn:requestTranslationPreviewResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewResponse> requestTranslationPreviewAsync(TalbeRio.Connect.TargetServiceRef.requestTranslationPreviewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:search", ReplyAction="urn:searchResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.searchResponse search(TalbeRio.Connect.TargetServiceRef.searchRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:search", ReplyAction="urn:searchResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.searchResponse> searchAsync(TalbeRio.Connect.TargetServiceRef.searchRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:browseTargetsByDocuments", ReplyAction="urn:browseTargetsByDocumentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsResponse browseTargetsByDocuments(TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:browseTargetsByDocuments", ReplyAction="urn:browseTargetsByDocumentsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsResponse> browseTargetsByDocumentsAsync(TalbeRio.Connect.TargetServiceRef.browseTargetsByDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCanceledTargetsByDocuments", ReplyAction="urn:getCanceledTargetsByDocumentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsResponse getCanceledTargetsByDocuments(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCanceledTargetsByDocuments", ReplyAction="urn:getCanceledTargetsByDocumentsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsResponse> getCanceledTargetsByDocumentsAsync(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCanceledTargetsByProjects", ReplyAction="urn:getCanceledTargetsByProjectsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsResponse getCanceledTargetsByProjects(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCanceledTargetsByProjects", ReplyAction="urn:getCanceledTargetsByProjectsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsResponse> getCanceledTargetsByProjectsAsync(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsByProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCanceledTargetsBySubmissions", ReplyAction="urn:getCanceledTargetsBySubmissionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsResponse getCanceledTargetsBySubmissions(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCanceledTargetsBySubmissions", ReplyAction="urn:getCanceledTargetsBySubmissionsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsResponse> getCanceledTargetsBySubmissionsAsync(TalbeRio.Connect.TargetServiceRef.getCanceledTargetsBySubmissionsRequest request);
    }
}
