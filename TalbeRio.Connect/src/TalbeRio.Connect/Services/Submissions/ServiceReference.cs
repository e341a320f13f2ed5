namespace TalbeRio.Connect.SubmissionServiceRef {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="startSubmission", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class startSubmissionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public SubmissionInfo submissionInfo;
        
        public startSubmissionRequest() {
        }
        
        public startSubmissionRequest(string submissionId, SubmissionInfo submissionInfo) {
            this.submissionId = submissionId;
            this.submissionInfo = submissionInfo;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="startSubmissionResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class startSubmissionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string @return;
        
        public startSubmissionResponse() {
        }
        
        public startSubmissionResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadLanguageReference", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class uploadLanguageReferenceRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string language;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public string submissionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=2)]
        public ResourceInfo resourceInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=3)]
        public base64Binary data;
        
        public uploadLanguageReferenceRequest() {
        }
        
        public uploadLanguageReferenceRequest(string language, string submissionId, ResourceInfo resourceInfo, base64Binary data) {
            this.language = language;
            this.submissionId = submissionId;
            this.resourceInfo = resourceInfo;
            this.data = data;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadLanguageReferenceResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class uploadLanguageReferenceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string @return;
        
        public uploadLanguageReferenceResponse() {
        }
        
        public uploadLanguageReferenceResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadReference", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class uploadReferenceRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public ResourceInfo resourceInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=2)]
        public base64Binary data;
        
        public uploadReferenceRequest() {
        }
        
        public uploadReferenceRequest(string submissionId, ResourceInfo resourceInfo, base64Binary data) {
            this.submissionId = submissionId;
            this.resourceInfo = resourceInfo;
            this.data = data;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadReferenceResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class uploadReferenceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string @return;
        
        public uploadReferenceResponse() {
        }
        
        public uploadReferenceResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SubmissionServicePortTypeClient : System.ServiceModel.ClientBase<SubmissionServicePortType>, SubmissionServicePortType {
        
        public SubmissionServicePortTypeClient() {
        }
        
        public SubmissionServicePortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SubmissionServicePortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SubmissionServicePortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SubmissionServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addReferenceAsTextResponse SubmissionServicePortType.addReferenceAsText(addReferenceAsTextRequest request) {
            return base.Channel.addReferenceAsText(request);
        }
        
        public string addReferenceAsText(string referenceText, string referenceDocumentName, string encoding, string submissionTicket) {
            addReferenceAsTextRequest inValue = new addReferenceAsTextRequest();
            inValue.referenceText = referenceText;
            inValue.referenceDocumentName = referenceDocumentName;
            inValue.encoding = encoding;
            inValue.submissionTicket = submissionTicket;
            addReferenceAsTextResponse retVal = ((SubmissionServicePortType)(this)).addReferenceAsText(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<addReferenceAsTextResponse> SubmissionServicePortType.addReferenceAsTextAsync(addReferenceAsTextRequest request) {
            return base.Channel.addReferenceAsTextAsync(request);
        }
        
        public System.Threading.Tasks.Task<addReferenceAsTextResponse> addReferenceAsTextAsync(string referenceText, string referenceDocumentName, string encoding, string submissionTicket) {
            addReferenceAsTextRequest inValue = new addReferenceAsTextRequest();
            inValue.referenceText = referenceText;
            inValue.referenceDocumentName = referenceDocumentName;
            inValue.encoding = encoding;
            inValue.submissionTicket = submissionTicket;
            return ((SubmissionServicePortType)(this)).addReferenceAsTextAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addSubmitterResponse SubmissionServicePortType.addSubmitter(addSubmitterRequest request) {
            return base.Channel.addSubmitter(request);
        }
        
        public string addSubmitter(string submissionTicket, string username) {
            addSubmitterRequest inValue = new addSubmitterRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.username = username;
            addSubmitterResponse retVal = ((SubmissionServicePortType)(this)).addSubmitter(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<addSubmitterResponse> SubmissionServicePortType.addSubmitterAsync(addSubmitterRequest request) {
            return base.Channel.addSubmitterAsync(request);
        }
        
        public System.Threading.Tasks.Task<addSubmitterResponse> addSubmitterAsync(string submissionTicket, string username) {
            addSubmitterRequest inValue = new addSubmitterRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.username = username;
            return ((SubmissionServicePortType)(this)).addSubmitterAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        cancelSubmissionResponse SubmissionServicePortType.cancelSubmission(cancelSubmissionRequest request) {
            return base.Channel.cancelSubmission(request);
        }
        
        public string cancelSubmission(string submissionId) {
            cancelSubmissionRequest inValue = new cancelSubmissionRequest();
            inValue.submissionId = submissionId;
            cancelSubmissionResponse retVal = ((SubmissionServicePortType)(this)).cancelSubmission(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<cancelSubmissionResponse> SubmissionServicePortType.cancelSubmissionAsync(cancelSubmissionRequest request) {
            return base.Channel.cancelSubmissionAsync(request);
        }
        
        public System.Threading.Tasks.Task<cancelSubmissionResponse> cancelSubmissionAsync(string submissionId) {
            cancelSubmissionRequest inValue = new cancelSubmissionRequest();
            inValue.submissionId = submissionId;
            return ((SubmissionServicePortType)(this)).cancelSubmissionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        cancelSubmissionWithCommentResponse SubmissionServicePortType.cancelSubmissionWithComment(cancelSubmissionWithCommentRequest request) {
            return base.Channel.cancelSubmissionWithComment(request);
        }
        
        public string cancelSubmissionWithComment(string submissionId, string comment) {
            cancelSubmissionWithCommentRequest inValue = new cancelSubmissionWithCommentRequest();
            inValue.submissionId = submissionId;
            inValue.comment = comment;
            cancelSubmissionWithCommentResponse retVal = ((SubmissionServicePortType)(this)).cancelSubmissionWithComment(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<cancelSubmissionWithCommentResponse> SubmissionServicePortType.cancelSubmissionWithCommentAsync(cancelSubmissionWithCommentRequest request) {
            return base.Channel.cancelSubmissionWithCommentAsync(request);
        }
        
        public System.Threading.Tasks.Task<cancelSubmissionWithCommentResponse> cancelSubmissionWithCommentAsync(string submissionId, string comment) {
            cancelSubmissionWithCommentRequest inValue = new cancelSubmissionWithCommentRequest();
            inValue.submissionId = submissionId;
            inValue.comment = comment;
            return ((SubmissionServicePortType)(this)).cancelSubmissionWithCommentAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        checkDownloadDeliverableCollateralResponse SubmissionServicePortType.checkDownloadDeliverableCollateral(checkDownloadDeliverableCollateralRequest request) {
            return base.Channel.checkDownloadDeliverableCollateral(request);
        }
        
        public DownloadCollateralResult checkDownloadDeliverableCollateral(string uuid) {
            checkDownloadDeliverableCollateralRequest inValue = new checkDownloadDeliverableCollateralRequest();
            inValue.uuid = uuid;
            checkDownloadDeliverableCollateralResponse retVal = ((SubmissionServicePortType)(this)).checkDownloadDeliverableCollateral(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<checkDownloadDeliverableCollateralResponse> SubmissionServicePortType.checkDownloadDeliverableCollateralAsync(checkDownloadDeliverableCollateralRequest request) {
            return base.Channel.checkDownloadDeliverableCollateralAsync(request);
        }
        
        public System.Threading.Tasks.Task<checkDownloadDeliverableCollateralResponse> checkDownloadDeliverableCollateralAsync(string uuid) {
            checkDownloadDeliverableCollateralRequest inValue = new checkDownloadDeliverableCollateralRequest();
            inValue.uuid = uuid;
            return ((SubmissionServicePortType)(this)).checkDownloadDeliverableCollateralAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        downloadDeliverableCollateralBySubmissionTicketResponse SubmissionServicePortType.downloadDeliverableCollateralBySubmissionTicket(downloadDeliverableCollateralBySubmissionTicketRequest request) {
            return base.Channel.downloadDeliverableCollateralBySubmissionTicket(request);
        }
        
        public string downloadDeliverableCollateralBySubmissionTicket(string submissionTicket) {
            downloadDeliverableCollateralBySubmissionTicketRequest inValue = new downloadDeliverableCollateralBySubmissionTicketRequest();
            inValue.submissionTicket = submissionTicket;
            downloadDeliverableCollateralBySubmissionTicketResponse retVal = ((SubmissionServicePortType)(this)).downloadDeliverableCollateralBySubmissionTicket(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<downloadDeliverableCollateralBySubmissionTicketResponse> SubmissionServicePortType.downloadDeliverableCollateralBySubmissionTicketAsync(downloadDeliverableCollateralBySubmissionTicketRequest request) {
            return base.Channel.downloadDeliverableCollateralBySubmissionTicketAsync(request);
        }
        
        public System.Threading.Tasks.Task<downloadDeliverableCollateralBySubmissionTicketResponse> downloadDeliverableCollateralBySubmissionTicketAsync(string submissionTicket) {
            downloadDeliverableCollateralBySubmissionTicketRequest inValue = new downloadDeliverableCollateralBySubmissionTicketRequest();
            inValue.submissionTicket = submissionTicket;
            return ((SubmissionServicePortType)(this)).downloadDeliverableCollateralBySubmissionTicketAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse SubmissionServicePortType.downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages(downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest request) {
            return base.Channel.downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages(request);
        }
        
        public string downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages(string submissionTicket, string[] targetLanguages) {
            downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest inValue = new downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.targetLanguages = targetLanguages;
            downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse retVal = ((SubmissionServicePortType)(this)).downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse> SubmissionServicePortType.downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesAsync(downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest request) {
            return base.Channel.downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesAsync(request);
        }
        
        public System.Threading.Tasks.Task<downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse> downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesAsync(string submissionTicket, string[] targetLanguages) {
            downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest inValue = new downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.targetLanguages = targetLanguages;
            return ((SubmissionServicePortType)(this)).downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findByIdResponse SubmissionServicePortType.findById(findByIdRequest request) {
            return base.Channel.findById(request);
        }
        
        public Submission findById(long submissionId) {
            findByIdRequest inValue = new findByIdRequest();
            inValue.submissionId = submissionId;
            findByIdResponse retVal = ((SubmissionServicePortType)(this)).findById(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<findByIdResponse> SubmissionServicePortType.findByIdAsync(findByIdRequest request) {
            return base.Channel.findByIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<findByIdResponse> findByIdAsync(long submissionId) {
            findByIdRequest inValue = new findByIdRequest();
            inValue.submissionId = submissionId;
            return ((SubmissionServicePortType)(this)).findByIdAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findByTicketResponse SubmissionServicePortType.findByTicket(findByTicketRequest request) {
            return base.Channel.findByTicket(request);
        }
        
        public Submission findByTicket(string ticket) {
            findByTicketRequest inValue = new findByTicketRequest();
            inValue.ticket = ticket;
            findByTicketResponse retVal = ((SubmissionServicePortType)(this)).findByTicket(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<findByTicketResponse> SubmissionServicePortType.findByTicketAsync(findByTicketRequest request) {
            return base.Channel.findByTicketAsync(request);
        }
        
        public System.Threading.Tasks.Task<findByTicketResponse> findByTicketAsync(string ticket) {
            findByTicketRequest inValue = new findByTicketRequest();
            inValue.ticket = ticket;
            return ((SubmissionServicePortType)(this)).findByTicketAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findCreatingSubmissionsByProjectShortCodeResponse SubmissionServicePortType.findCreatingSubmissionsByProjectShortCode(findCreatingSubmissionsByProjectShortCodeRequest request) {
            return base.Channel.findCreatingSubmissionsByProjectShortCode(request);
        }
        
        public Submission[] findCreatingSubmissionsByProjectShortCode(string projectShortCode) {
            findCreatingSubmissionsByProjectShortCodeRequest inValue = new findCreatingSubmissionsByProjectShortCodeRequest();
            inValue.projectShortCode = projectShortCode;
            findCreatingSubmissionsByProjectShortCodeResponse retVal = ((SubmissionServicePortType)(this)).findCreatingSubmissionsByProjectShortCode(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<findCreatingSubmissionsByProjectShortCodeResponse> SubmissionServicePortType.findCreatingSubmissionsByProjectShortCodeAsync(findCreatingSubmissionsByProjectShortCodeRequest request) {
            return base.Channel.findCreatingSubmissionsByProjectShortCodeAsync(request);
        }
        
        public System.Threading.Tasks.Task<findCreatingSubmissionsByProjectShortCodeResponse> findCreatingSubmissionsByProjectShortCodeAsync(string projectShortCode) {
            findCreatingSubmissionsByProjectShortCodeRequest inValue = new findCreatingSubmissionsByProjectShortCodeRequest();
            inValue.projectShortCode = projectShortCode;
            return ((SubmissionServicePortType)(this)).findCreatingSubmissionsByProjectShortCodeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addOwnerResponse SubmissionServicePortType.addOwner(addOwnerRequest request) {
            return base.Channel.addOwner(request);
        }
        
        public string addOwner(string submissionTicket, string username) {
            addOwnerRequest inValue = new addOwnerRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.username = username;
            addOwnerResponse retVal = ((SubmissionServicePortType)(this)).addOwner(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<addOwnerResponse> SubmissionServicePortType.addOwnerAsync(addOwnerRequest request) {
            return base.Channel.addOwnerAsync(request);
        }
        
        public System.Threading.Tasks.Task<addOwnerResponse> addOwnerAsync(string submissionTicket, string username) {
            addOwnerRequest inValue = new addOwnerRequest();
            inValue.submissionTicket = submissionTicket;
            inValue.username = username;
            return ((SubmissionServicePortType)(this)).addOwnerAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        startSingleBatchSubmissionResponse SubmissionServicePortType.startSingleBatchSubmission(startSingleBatchSubmissionRequest request) {
            return base.Channel.startSingleBatchSubmission(request);
        }
        
        public string startSingleBatchSubmission(string submissionId, SubmissionInfo submissionInfo) {
            startSingleBatchSubmissionRequest inValue = new startSingleBatchSubmissionRequest();
            inValue.submissionId = submissionId;
            inValue.submissionInfo = submissionInfo;
            startSingleBatchSubmissionResponse retVal = ((SubmissionServicePortType)(this)).startSingleBatchSubmission(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<startSingleBatchSubmissionResponse> SubmissionServicePortType.startSingleBatchSubmissionAsync(startSingleBatchSubmissionRequest request) {
            return base.Channel.startSingleBatchSubmissionAsync(request);
        }
        
        public System.Threading.Tasks.Task<startSingleBatchSubmissionResponse> startSingleBatchSubmissionAsync(string submissionId, SubmissionInfo submissionInfo) {
            startSingleBatchSubmissionRequest inValue = new startSingleBatchSubmissionRequest();
            inValue.submissionId = submissionId;
            inValue.submissionInfo = submissionInfo;
            return ((SubmissionServicePortType)(this)).startSingleBatchSubmissionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        startSubmissionResponse SubmissionServicePortType.startSubmission(startSubmissionRequest request) {
            return base.Channel.startSubmission(request);
        }
        
        public string startSubmission(string submissionId, SubmissionInfo submissionInfo) {
            startSubmissionRequest inValue = new startSubmissionRequest();
            inValue.submissionId = submissionId;
            inValue.submissionInfo = submissionInfo;
            startSubmissionResponse retVal = ((SubmissionServicePortType)(this)).startSubmission(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<startSubmissionResponse> SubmissionServicePortType.startSubmissionAsync(startSubmissionRequest request) {
            return base.Channel.startSubmissionAsync(request);
        }
        
        public System.Threading.Tasks.Task<startSubmissionResponse> startSubmissionAsync(string submissionId, SubmissionInfo submissionInfo) {
            startSubmissionRequest inValue = new startSubmissionRequest();
            inValue.submissionId = submissionId;
            inValue.submissionInfo = submissionInfo;
            return ((SubmissionServicePortType)(this)).startSubmissionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        uploadLanguageReferenceResponse SubmissionServicePortType.uploadLanguageReference(uploadLanguageReferenceRequest request) {
            return base.Channel.uploadLanguageReference(request);
        }
        
        public string uploadLanguageReference(string language, string submissionId, ResourceInfo resourceInfo, base64Binary data) {
            uploadLanguageReferenceRequest inValue = new uploadLanguageReferenceRequest();
            inValue.language = language;
            inValue.submissionId = submissionId;
            inValue.resourceInfo = resourceInfo;
            inValue.data = data;
            uploadLanguageReferenceResponse retVal = ((SubmissionServicePortType)(this)).uploadLanguageReference(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<uploadLanguageReferenceResponse> SubmissionServicePortType.uploadLanguageReferenceAsync(uploadLanguageReferenceRequest request) {
            return base.Channel.uploadLanguageReferenceAsync(request);
        }
        
        public System.Threading.Tasks.Task<uploadLanguageReferenceResponse> uploadLanguageReferenceAsync(string language, string submissionId, ResourceInfo resourceInfo, base64Binary data) {
            uploadLanguageReferenceRequest inValue = new uploadLanguageReferenceRequest();
            inValue.language = language;
            inValue.submissionId = submissionId;
            inValue.resourceInfo = resourceInfo;
            inValue.data = data;
            return ((SubmissionServicePortType)(this)).uploadLanguageReferenceAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        uploadReferenceResponse SubmissionServicePortType.uploadReference(uploadReferenceRequest request) {
            return base.Channel.uploadReference(request);
        }
        
        public string uploadReference(string submissionId, ResourceInfo resourceInfo, base64Binary data) {
            uploadReferenceRequest inValue = new uploadReferenceRequest();
            inValue.submissionId = submissionId;
            inValue.resourceInfo = resourceInfo;
            inValue.data = data;
            uploadReferenceResponse retVal = ((SubmissionServicePortType)(this)).uploadReference(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<uploadReferenceResponse> SubmissionServicePortType.uploadReferenceAsync(uploadReferenceRequest request) {
            return base.Channel.uploadReferenceAsync(request);
        }
        
        public System.Threading.Tasks.Task<uploadReferenceResponse> uploadReferenceAsync(string submissionId, ResourceInfo resourceInfo, base64Binary data) {
            uploadReferenceRequest inValue = new uploadReferenceRequest();
            inValue.submissionId = submissionId;
            inValue.resourceInfo = resourceInfo;
            inValue.data = data;
            return ((SubmissionServicePortType)(this)).uploadReferenceAsync(inValue);
        }
    }
}
