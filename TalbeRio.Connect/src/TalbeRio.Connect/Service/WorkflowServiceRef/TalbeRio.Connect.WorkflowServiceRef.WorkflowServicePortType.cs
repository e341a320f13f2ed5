namespace TalbeRio.Connect.WorkflowServiceRef {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", ConfigurationName="WorkflowServiceRef.WorkflowServicePortType")]
    public interface WorkflowServicePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:checkDownloadAction", ReplyAction="urn:checkDownloadActionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.checkDownloadActionResponse checkDownloadAction(TalbeRio.Connect.WorkflowServiceRef.checkDownloadActionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:checkDownloadAction", ReplyAction="urn:checkDownloadActionResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.checkDownloadActionResponse> checkDownloadActionAsync(TalbeRio.Connect.WorkflowServiceRef.checkDownloadActionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:checkUploadAction", ReplyAction="urn:checkUploadActionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.checkUploadActionResponse checkUploadAction(TalbeRio.Connect.WorkflowServiceRef.checkUploadActionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:checkUploadAction", ReplyAction="urn:checkUploadActionResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.checkUploadActionResponse> checkUploadActionAsync(TalbeRio.Connect.WorkflowServiceRef.checkUploadActionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:claim", ReplyAction="urn:claimResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.claimResponse claim(TalbeRio.Connect.WorkflowServiceRef.claimRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:claim", ReplyAction="urn:claimResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.claimResponse> claimAsync(TalbeRio.Connect.WorkflowServiceRef.claimRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:download", ReplyAction="urn:downloadResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.downloadResponse download(TalbeRio.Connect.WorkflowServiceRef.downloadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:download", ReplyAction="urn:downloadResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.downloadResponse> downloadAsync(TalbeRio.Connect.WorkflowServiceRef.downloadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadPreview", ReplyAction="urn:downloadPreviewResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.downloadPreviewResponse downloadPreview(TalbeRio.Connect.WorkflowServiceRef.downloadPreviewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadPreview", ReplyAction="urn:downloadPreviewResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.downloadPreviewResponse> downloadPreviewAsync(TalbeRio.Connect.WorkflowServiceRef.downloadPreviewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findAvailableWorkflowInfosForClaim", ReplyAction="urn:findAvailableWorkflowInfosForClaimResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForClaimResponse findAvailableWorkflowInfosForClaim(TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForClaimRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findAvailableWorkflowInfosForClaim", ReplyAction="urn:findAvailableWorkflowInfosForClaimResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForClaimResponse> findAvailableWorkflowInfosForClaimAsync(TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForClaimRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findAvailableWorkflowInfosForDownload", ReplyAction="urn:findAvailableWorkflowInfosForDownloadResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadResponse findAvailableWorkflowInfosForDownload(TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findAvailableWorkflowInfosForDownload", ReplyAction="urn:findAvailableWorkflowInfosForDownloadResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadResponse> findAvailableWorkflowInfosForDownloadAsync(TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findAvailableWorkflowInfosForDownloadBySubmissionTickets", ReplyAction="urn:findAvailableWorkflowInfosForDownloadBySubmissionTicketsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadBySubmissionTicketsResponse findAvailableWorkflowInfosForDownloadBySubmissionTickets(TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadBySubmissionTicketsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findAvailableWorkflowInfosForDownloadBySubmissionTickets", ReplyAction="urn:findAvailableWorkflowInfosForDownloadBySubmissionTicketsResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadBySubmissionTicketsResponse> findAvailableWorkflowInfosForDownloadBySubmissionTicketsAsync(TalbeRio.Connect.WorkflowServiceRef.findAvailableWorkflowInfosForDownloadBySubmissionTicketsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:upload", ReplyAction="urn:uploadResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.WorkflowServiceRef.uploadResponse upload(TalbeRio.Connect.WorkflowServiceRef.uploadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:upload", ReplyAction="urn:uploadResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.WorkflowServiceRef.uploadResponse> uploadAsync(TalbeRio.Connect.WorkflowServiceRef.uploadRequest request);
    }
}
