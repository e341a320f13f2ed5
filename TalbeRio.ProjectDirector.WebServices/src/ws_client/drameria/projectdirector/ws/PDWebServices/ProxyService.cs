using System;
using System.Xml;
using System.Text;
using System.ServiceModel;
using TalbeRio.ProjectDirector.WebServices;
using TalbeRio.ProjectDirector.WebServices.Proxy;
using TalbeRio.ProjectDirector.WebServices.ProjectServiceRef;

namespace TalbeRio.ProjectDirector.WebServices.Proxy {
	public static class Constants {
		public static BasicHttpBinding BINDING;
		static Constants() {
			System.Xml.XmlDictionaryReaderQuotas myReadQuotas = new System.Xml.XmlDictionaryReaderQuotas();
			myReadQuotas.MaxDepth = 32;
			myReadQuotas.MaxStringContentLength = 2147483647;
			myReadQuotas.MaxArrayLength = 16384;
			myReadQuotas.MaxBytesPerRead = 4096;
			myReadQuotas.MaxNameTableCharCount = 16384;
			BINDING = new BasicHttpBinding();
			BINDING.MessageEncoding = WSMessageEncoding.Mtom;
			BINDING.Name = "PDServiceSoap11Binding";
			BINDING.CloseTimeout = new TimeSpan(0, 1, 0);
			BINDING.OpenTimeout = new TimeSpan(0, 1, 0);
			BINDING.ReceiveTimeout = new TimeSpan(0, 10, 0);
			BINDING.SendTimeout = new TimeSpan(0, 10, 0);
			BINDING.AllowCookies = false;
			BINDING.BypassProxyOnLocal = false;
			BINDING.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
			BINDING.MaxBufferSize = 99999999;
			BINDING.MaxBufferPoolSize = 99999999;
			BINDING.MaxReceivedMessageSize = 99999999;
			BINDING.MessageEncoding = WSMessageEncoding.Mtom;
			BINDING.TextEncoding = System.Text.Encoding.UTF8;
			BINDING.TransferMode = TransferMode.Buffered;
			BINDING.UseDefaultWebProxy = true;
			BINDING.ReaderQuotas = myReadQuotas;
		}
	}
	public static class SecureConstants {
		public static BasicHttpBinding BINDING;
		static SecureConstants() {
			System.Xml.XmlDictionaryReaderQuotas myReadQuotas = new System.Xml.XmlDictionaryReaderQuotas();
			myReadQuotas.MaxDepth = 32;
			myReadQuotas.MaxStringContentLength = 2147483647;
			myReadQuotas.MaxArrayLength = 16384;
			myReadQuotas.MaxBytesPerRead = 4096;
			myReadQuotas.MaxNameTableCharCount = 16384;
			BINDING = new BasicHttpBinding();
			BINDING.MessageEncoding = WSMessageEncoding.Mtom;
			BINDING.Name = "PDServiceSoap11Binding";
			BINDING.CloseTimeout = new TimeSpan(0, 1, 0);
			BINDING.OpenTimeout = new TimeSpan(0, 1, 0);
			BINDING.ReceiveTimeout = new TimeSpan(0, 10, 0);
			BINDING.SendTimeout = new TimeSpan(0, 10, 0);
			BINDING.AllowCookies = false;
			BINDING.BypassProxyOnLocal = false;
			BINDING.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
			BINDING.MaxBufferSize = 99999999;
			BINDING.MaxBufferPoolSize = 99999999;
			BINDING.MaxReceivedMessageSize = 99999999;
			BINDING.MessageEncoding = WSMessageEncoding.Mtom;
			BINDING.TextEncoding = System.Text.Encoding.UTF8;
			BINDING.TransferMode = TransferMode.Buffered;
			BINDING.UseDefaultWebProxy = true;
			BINDING.ReaderQuotas = myReadQuotas;
			BINDING.Security.Mode = BasicHttpSecurityMode.Transport;
			BINDING.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
		}
	}
}

namespace TalbeRio.ProjectDirector.WebServices.ProjectServiceRef {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	[System.ServiceModel.MessageContractAttribute(WrapperName="findProjectByShortCode", WrapperNamespace="http://impl.services.service.ws.projectdirector.drameria.org", IsWrapped=true)]
	public class findProjectByShortCodeRequest {
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.drameria.org", Order=0)]
		public string projectShortCode;
		public findProjectByShortCodeRequest() {
		}
		public findProjectByShortCodeRequest(string projectShortCode) {
			this.projectShortCode = projectShortCode;
		}
	}
}
namespace TalbeRio.ProjectDirector.WebServices.ProjectServiceRef {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	[System.ServiceModel.MessageContractAttribute(WrapperName="findProjectByShortCodeResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.drameria.org", IsWrapped=true)]
	public class findProjectByShortCodeResponse {
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.drameria.org", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public TalbeRio.ProjectDirector.WebServices.ProjectServiceRef.Project @return;
		public findProjectByShortCodeResponse() {
		}
		public findProjectByShortCodeResponse(TalbeRio.ProjectDirector.WebServices.ProjectServiceRef.Project @return) {
			this.@return = @return;
		}
	}
}
namespace TalbeRio.ProjectDirector.WebServices.ProjectServiceRef {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	[System.ServiceModel.MessageContractAttribute(WrapperName="getUserProjects", WrapperNamespace="http://impl.services.service.ws.projectdirector.drameria.org", IsWrapped=true)]
	public class getUserProjectsRequest {
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.drameria.org", Order=0)]
		public bool isSubProjectIncluded;
		public getUserProjectsRequest() {
		}
		public getUserProjectsRequest(bool isSubProjectIncluded) {
			this.isSubProjectIncluded = isSubProjectIncluded;
		}
	}
}
namespace TalbeRio.ProjectDirector.WebServices.ProjectServiceRef {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	[System.ServiceModel.MessageContractAttribute(WrapperName="getUserProjectsResponse", WrapperNamespace="http://impl.services.service.ws.projectdirector.drameria.org", IsWrapped=true)]
	public class getUserProjectsResponse {
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://impl.services.service.ws.projectdirector.drameria.org", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
		public TalbeRio.ProjectDirector.WebServices.ProjectServiceRef.Project[] @return;
		public getUserProjectsResponse() {
		}
		public getUserProjectsResponse(TalbeRio.ProjectDirector.WebServices.ProjectServiceRef.Project[] @return) {
			this.@return = @return;
		}
	}
}
namespace TalbeRio.ProjectDirector.WebServices {
	public class GLPDConfig {
		public string username;
		public string password;
		public string pdUrl;
	}
}
namespace TalbeRio.ProjectDirector.WebServices {
	public class GLLanguageDirection {
		public string source;
		public string target;
	}
}
