namespace TalbeRio.Connect.UserProfileServiceRef {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", ConfigurationName="UserProfileServiceRef.UserProfileServicePortType")]
    public interface UserProfileServicePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getSubmitters", ReplyAction="urn:getSubmittersResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.UserProfileServiceRef.getSubmittersResponse getSubmitters(TalbeRio.Connect.UserProfileServiceRef.getSubmittersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getSubmitters", ReplyAction="urn:getSubmittersResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.UserProfileServiceRef.getSubmittersResponse> getSubmittersAsync(TalbeRio.Connect.UserProfileServiceRef.getSubmittersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUser", ReplyAction="urn:createUserResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.UserProfileServiceRef.createUserResponse createUser(TalbeRio.Connect.UserProfileServiceRef.createUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUser", ReplyAction="urn:createUserResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.UserProfileServiceRef.createUserResponse> createUserAsync(TalbeRio.Connect.UserProfileServiceRef.createUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.UserProfileServiceRef.findByTicketResponse findByTicket(TalbeRio.Connect.UserProfileServiceRef.findByTicketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:findByTicket", ReplyAction="urn:findByTicketResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.UserProfileServiceRef.findByTicketResponse> findByTicketAsync(TalbeRio.Connect.UserProfileServiceRef.findByTicketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getUserLanguages", ReplyAction="urn:getUserLanguagesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        TalbeRio.Connect.UserProfileServiceRef.getUserLanguagesResponse getUserLanguages(TalbeRio.Connect.UserProfileServiceRef.getUserLanguagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getUserLanguages", ReplyAction="urn:getUserLanguagesResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.UserProfileServiceRef.getUserLanguagesResponse> getUserLanguagesAsync(TalbeRio.Connect.UserProfileServiceRef.getUserLanguagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCurrentUserLanguages", ReplyAction="urn:getCurrentUserLanguagesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TalbeRio.Connect.UserProfileServiceRef.getCurrentUserLanguagesResponse getCurrentUserLanguages(TalbeRio.Connect.UserProfileServiceRef.getCurrentUserLanguagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCurrentUserLanguages", ReplyAction="urn:getCurrentUserLanguagesResponse")]
        System.Threading.Tasks.Task<TalbeRio.Connect.UserProfileServiceRef.getCurrentUserLanguagesResponse> getCurrentUserLanguagesAsync(TalbeRio.Connect.UserProfileServiceRef.getCurrentUserLanguagesRequest request);
    }
}
