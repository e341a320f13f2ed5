namespace TalbeRio.Connect.SubmissionServiceRef
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addReferenceAsText", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class addReferenceAsTextRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string referenceText;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public string referenceDocumentName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=2)]
        public string encoding;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=3)]
        public string submissionTicket;
        
        public addReferenceAsTextRequest()
        {
        }
        
        public addReferenceAsTextRequest(string referenceText, string referenceDocumentName, string encoding, string submissionTicket)
        {
            this.referenceText = referenceText;
            this.referenceDocumentName = referenceDocumentName;
            this.encoding = encoding;
            this.submissionTicket = submissionTicket;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addReferenceAsTextResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class addReferenceAsTextResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string @return;
        
        public addReferenceAsTextResponse()
        {
        }
        
        public addReferenceAsTextResponse(string @return)
        {
            this.@return = @return;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addSubmitter", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class addSubmitterRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionTicket;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public string username;
        
        public addSubmitterRequest()
        {
        }
        
        public addSubmitterRequest(string submissionTicket, string username)
        {
            this.submissionTicket = submissionTicket;
            this.username = username;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addSubmitterResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    public class addSubmitterResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string @return;
        
        public addSubmitterResponse()
        {
        }
        
        public addSubmitterResponse(string @return)
        {
            this.@return = @return;
        }
    }
}
