namespace TalbeRio.ProjectDirector.WebServices.ProjectServiceRef {
	using System;
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(Namespace="http://impl.services.service.ws.projectdirector.drameria.org", ConfigurationName="ProjectServiceRef.ProjectServicePortType")]
	public interface ProjectServicePortType {
		[System.ServiceModel.OperationContractAttribute(Action="urn:findProjectByShortCode", ReplyAction="urn:findProjectByShortCodeResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		findProjectByShortCodeResponse findProjectByShortCode(findProjectByShortCodeRequest request);

		[System.ServiceModel.OperationContractAttribute(Action="urn:getUserProjects", ReplyAction="urn:getUserProjectsResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		getUserProjectsResponse getUserProjects(getUserProjectsRequest request);
	}

	[Serializable, System.Diagnostics.DebuggerStepThroughAttribute()]
	public partial class Project {
		public string ticket;
		public string name;
		public string shortCode;
		[XmlElement("projectLanguageDirections")]
		public ProjectLanguageDirection[] projectLanguageDirections;
		[XmlElement("fileFormatProfiles")]
		public FileFormatProfile[] fileFormatProfiles;
		[XmlElement("customAttributes")]
		public ProjectCustomAttribute[] customAttributes;
	}

	[Serializable, System.Diagnostics.DebuggerStepThroughAttribute()]
	public partial class ProjectLanguageDirection {
		public Language sourceLanguage;
		public Language targetLanguage;
	}

	[Serializable, System.Diagnostics.DebuggerStepThroughAttribute()]
	public partial class Language {
		public string locale;
	}

	[Serializable, System.Diagnostics.DebuggerStepThroughAttribute()]
	public partial class FileFormatProfile {
		public string profileName;
		public string mimeType;
	}

	[Serializable, System.Diagnostics.DebuggerStepThroughAttribute()]
	public partial class ProjectCustomAttribute {
		public string name;
		public string type;
		public bool mandatory;
		public string values;
	}
}
