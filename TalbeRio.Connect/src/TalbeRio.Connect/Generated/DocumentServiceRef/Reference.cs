namespace TalbeRio.Connect.DocumentServiceRef {
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", ConfigurationName="DocumentServiceRef.DocumentServicePortType")]
    public interface DocumentServicePortType {
        
        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        findByTicketResponse findByTicket(findByTicketRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        System.Threading.Tasks.Task<findByTicketResponse> findByTicketAsync(findByTicketRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:submitDocumentWithTextResource", ReplyAction="urn:submitDocumentWithTextResourceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        submitDocumentWithTextResourceResponse submitDocumentWithTextResource(submitDocumentWithTextResourceRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:submitDocumentWithTextResource", ReplyAction="urn:submitDocumentWithTextResourceResponse")]
        System.Threading.Tasks.Task<submitDocumentWithTextResourceResponse> submitDocumentWithTextResourceAsync(submitDocumentWithTextResourceRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelDocument", ReplyAction="urn:cancelDocumentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        cancelDocumentResponse cancelDocument(cancelDocumentRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelDocument", ReplyAction="urn:cancelDocumentResponse")]
        System.Threading.Tasks.Task<cancelDocumentResponse> cancelDocumentAsync(cancelDocumentRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:submitDocumentWithBinaryResource", ReplyAction="urn:submitDocumentWithBinaryResourceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        submitDocumentWithBinaryResourceResponse submitDocumentWithBinaryResource(submitDocumentWithBinaryResourceRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:submitDocumentWithBinaryResource", ReplyAction="urn:submitDocumentWithBinaryResourceResponse")]
        System.Threading.Tasks.Task<submitDocumentWithBinaryResourceResponse> submitDocumentWithBinaryResourceAsync(submitDocumentWithBinaryResourceRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:search", ReplyAction="urn:searchResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        searchResponse search(searchRequest request);

        // CODEGEN: Generating message contract since element name return from namespace  is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="urn:search", ReplyAction="urn:searchResponse")]
        System.Threading.Tasks.Task<searchResponse> searchAsync(searchRequest request);
    }
}
