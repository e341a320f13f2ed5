namespace TalbeRio.Connect.SubmissionServiceRef {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="addOwner", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class addOwnerRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionTicket;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public string username;

        public addOwnerRequest()
        {
        }

        public addOwnerRequest(string submissionTicket, string username)
        {
            this.submissionTicket = submissionTicket;
            this.username = username;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="addOwnerResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class addOwnerResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public addOwnerResponse()
        {
        }

        public addOwnerResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelSubmission", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelSubmissionRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionId;

        public cancelSubmissionRequest()
        {
        }

        public cancelSubmissionRequest(string submissionId)
        {
            this.submissionId = submissionId;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelSubmissionResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelSubmissionResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public cancelSubmissionResponse()
        {
        }

        public cancelSubmissionResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelSubmissionWithComment", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelSubmissionWithCommentRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionId;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public string comment;

        public cancelSubmissionWithCommentRequest()
        {
        }

        public cancelSubmissionWithCommentRequest(string submissionId, string comment)
        {
            this.submissionId = submissionId;
            this.comment = comment;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="cancelSubmissionWithCommentResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class cancelSubmissionWithCommentResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public cancelSubmissionWithCommentResponse()
        {
        }

        public cancelSubmissionWithCommentResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="checkDownloadDeliverableCollateral", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class checkDownloadDeliverableCollateralRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string uuid;

        public checkDownloadDeliverableCollateralRequest()
        {
        }

        public checkDownloadDeliverableCollateralRequest(string uuid)
        {
            this.uuid = uuid;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="checkDownloadDeliverableCollateralResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class checkDownloadDeliverableCollateralResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public DownloadCollateralResult @return;

        public checkDownloadDeliverableCollateralResponse()
        {
        }

        public checkDownloadDeliverableCollateralResponse(DownloadCollateralResult @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadDeliverableCollateralBySubmissionTicket", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadDeliverableCollateralBySubmissionTicketRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionTicket;

        public downloadDeliverableCollateralBySubmissionTicketRequest()
        {
        }

        public downloadDeliverableCollateralBySubmissionTicketRequest(string submissionTicket)
        {
            this.submissionTicket = submissionTicket;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadDeliverableCollateralBySubmissionTicketResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadDeliverableCollateralBySubmissionTicketResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public downloadDeliverableCollateralBySubmissionTicketResponse()
        {
        }

        public downloadDeliverableCollateralBySubmissionTicketResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadDeliverableCollateralBySubmissionTicketAndTargetLanguages", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionTicket;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        [XmlElementAttribute("targetLanguages")]
        public string[] targetLanguages;

        public downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest()
        {
        }

        public downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesRequest(string submissionTicket, string[] targetLanguages)
        {
            this.submissionTicket = submissionTicket;
            this.targetLanguages = targetLanguages;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse()
        {
        }

        public downloadDeliverableCollateralBySubmissionTicketAndTargetLanguagesResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="findById", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class findByIdRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public long submissionId;

        public findByIdRequest()
        {
        }

        public findByIdRequest(long submissionId)
        {
            this.submissionId = submissionId;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="findByIdResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class findByIdResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public Submission @return;

        public findByIdResponse()
        {
        }

        public findByIdResponse(Submission @return)
        {
            this.@return = @return;
        }
    }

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
        public Submission @return;

        public findByTicketResponse()
        {
        }

        public findByTicketResponse(Submission @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="findCreatingSubmissionsByProjectShortCode", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class findCreatingSubmissionsByProjectShortCodeRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string projectShortCode;

        public findCreatingSubmissionsByProjectShortCodeRequest()
        {
        }

        public findCreatingSubmissionsByProjectShortCodeRequest(string projectShortCode)
        {
            this.projectShortCode = projectShortCode;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="findCreatingSubmissionsByProjectShortCodeResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class findCreatingSubmissionsByProjectShortCodeResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute("return", IsNullable=true)]
        public Submission[] @return;

        public findCreatingSubmissionsByProjectShortCodeResponse()
        {
        }

        public findCreatingSubmissionsByProjectShortCodeResponse(Submission[] @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="startSingleBatchSubmission", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class startSingleBatchSubmissionRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        public string submissionId;

        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=1)]
        public SubmissionInfo submissionInfo;

        public startSingleBatchSubmissionRequest()
        {
        }

        public startSingleBatchSubmissionRequest(string submissionId, SubmissionInfo submissionInfo)
        {
            this.submissionId = submissionId;
            this.submissionInfo = submissionInfo;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="startSingleBatchSubmissionResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.gs4tr.org", IsWrapped=true)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    public class startSingleBatchSubmissionResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.gs4tr.org", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public string @return;

        public startSingleBatchSubmissionResponse()
        {
        }

        public startSingleBatchSubmissionResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class SubmissionInfo
    {
        public string name;

        public string projectTicket;

        public Date dueDate;

        [XmlElementAttribute("metadata")]
        public Metadata[] metadata;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class Submission
    {
        public string ticket;

        public long submissionId;

        public string name;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class Date
    {
        public long date;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class Metadata
    {
        public string key;

        public string value;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class ResourceInfo
    {
        public string name;

        public long size;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class base64Binary
    {
        [XmlAttributeAttribute()]
        public string contentType;

        [XmlTextAttribute()]
        public byte[] Value;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class DownloadCollateralResult
    {
    }
}
