namespace TalbeRio.Connect.SubmissionServiceRef {
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", ConfigurationName="SubmissionServiceRef.SubmissionServicePortType")]
    public interface SubmissionServicePortType {
        
        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:addReferenceAsText", ReplyAction="urn:addReferenceAsTextResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        addReferenceAsTextResponse addReferenceAsText(addReferenceAsTextRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:addReferenceAsText", ReplyAction="urn:addReferenceAsTextResponse")]
        System.Threading.Tasks.Task<addReferenceAsTextResponse> addReferenceAsTextAsync(addReferenceAsTextRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:addSubmitter", ReplyAction="urn:addSubmitterResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        addSubmitterResponse addSubmitter(addSubmitterRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:addSubmitter", ReplyAction="urn:addSubmitterResponse")]
        System.Threading.Tasks.Task<addSubmitterResponse> addSubmitterAsync(addSubmitterRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelSubmission", ReplyAction="urn:cancelSubmissionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        cancelSubmissionResponse cancelSubmission(cancelSubmissionRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelSubmission", ReplyAction="urn:cancelSubmissionResponse")]
        System.Threading.Tasks.Task<cancelSubmissionResponse> cancelSubmissionAsync(cancelSubmissionRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelSubmissionWithComment", ReplyAction="urn:cancelSubmissionWithCommentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        cancelSubmissionWithCommentResponse cancelSubmissionWithComment(cancelSubmissionWithCommentRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelSubmissionWithComment", ReplyAction="urn:cancelSubmissionWithCommentResponse")]
        System.Threading.Tasks.Task<cancelSubmissionWithCommentResponse> cancelSubmissionWithCommentAsync(cancelSubmissionWithCommentRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="checkDownloadDeliverableCollateral", ReplyAction="urn:checkDownloadDeliverableCollateralResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        checkDownloadDeliverableCollateralResponse checkDownloadDeliverableCollateral(checkDownloadDeliverableCollateralRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="checkDownloadDeliverableCollateral", ReplyAction="urn:checkDownloadDeliverableCollateralResponse")]
        System.Threading.Tasks.Task<checkDownloadDeliverableCollateralResponse> checkDownloadDeliverableCollateralAsync(checkDownloadDeliverableCollateralRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadDeliverableCollateralBySubmissionTicket", ReplyAction="urn:downloadDeliverableCollateralBySubmissionTicketResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        downloadDeliverableCollateralBySubmissionTicketResponse downloadDeliverableCollateralBySubmissionTicket(downloadDeliverableCollateralBySubmissionTicketRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadDeliverableCollateralBySubmissionTicket", ReplyAction="urn:downloadDeliverableCollateralBySubmissionTicketResponse")]
        System.Threading.Tasks.Task<downloadDeliverableCollateralBySubmissionTicketResponse> downloadDeliverableCollateralBySubmissionTicketAsync(downloadDeliverableCollateralBySubmissionTicketRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages", ReplyAction="urn:downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages(downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages", ReplyAction="urn:downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse")]
        System.Threading.Tasks.Task<downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse> downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesAsync(downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findById", ReplyAction="urn:findByIdResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        findByIdResponse findById(findByIdRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findById", ReplyAction="urn:findByIdResponse")]
        System.Threading.Tasks.Task<findByIdResponse> findByIdAsync(findByIdRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        findByTicketResponse findByTicket(findByTicketRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        System.Threading.Tasks.Task<findByTicketResponse> findByTicketAsync(findByTicketRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findCreatingSubmissionsByProjectShortCode", ReplyAction="urn:findCreatingSubmissionsByProjectShortCodeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        findCreatingSubmissionsByProjectShortCodeResponse findCreatingSubmissionsByProjectShortCode(findCreatingSubmissionsByProjectShortCodeRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findCreatingSubmissionsByProjectShortCode", ReplyAction="urn:findCreatingSubmissionsByProjectShortCodeResponse")]
        System.Threading.Tasks.Task<findCreatingSubmissionsByProjectShortCodeResponse> findCreatingSubmissionsByProjectShortCodeAsync(findCreatingSubmissionsByProjectShortCodeRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:addOwner", ReplyAction="urn:addOwnerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        addOwnerResponse addOwner(addOwnerRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:addOwner", ReplyAction="urn:addOwnerResponse")]
        System.Threading.Tasks.Task<addOwnerResponse> addOwnerAsync(addOwnerRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:startSingleBatchSubmission", ReplyAction="urn:startSingleBatchSubmissionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        startSingleBatchSubmissionResponse startSingleBatchSubmission(startSingleBatchSubmissionRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:startSingleBatchSubmission", ReplyAction="urn:startSingleBatchSubmissionResponse")]
        System.Threading.Tasks.Task<startSingleBatchSubmissionResponse> startSingleBatchSubmissionAsync(startSingleBatchSubmissionRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:startSubmission", ReplyAction="urn:startSubmissionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        startSubmissionResponse startSubmission(startSubmissionRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:startSubmission", ReplyAction="urn:startSubmissionResponse")]
        System.Threading.Tasks.Task<startSubmissionResponse> startSubmissionAsync(startSubmissionRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadLanguageReferenceRequest", ReplyAction="urn:uploadLanguageReferenceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        uploadLanguageReferenceResponse uploadLanguageReference(uploadLanguageReferenceRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadLanguageReferenceRequest", ReplyAction="urn:uploadLanguageReferenceResponse")]
        System.Threading.Tasks.Task<uploadLanguageReferenceResponse> uploadLanguageReferenceAsync(uploadLanguageReferenceRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadReferenceRequest", ReplyAction="urn:uploadReferenceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        uploadReferenceResponse uploadReference(uploadReferenceRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadReferenceRequest", ReplyAction="urn:uploadReferenceResponse")]
        System.Threading.Tasks.Task<uploadReferenceResponse> uploadReferenceAsync(uploadReferenceRequest request);
    }
}
