/*
 * Implements a SOAP client proxy for a license activation web service, together with the data type
 * its replies deserialize into. LicenseActivation chooses its endpoint when constructed: a
 * configured property if a property service is registered, otherwise a built-in default. Each
 * activation method sends a byte array as base64 and casts the first result to ActivationInfo.
 * ActivationInfo carries a status, a message, an expiration date and a current date.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Schema;

namespace TalreLio.GhostDoc.Package
{
	/// <summary>
	/// The namespace must match the one the service uses, or XmlSerializer will not map the reply
	/// elements; the parameterless constructor and public read/write properties are what it needs
	/// to fill instances.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
	public class ActivationInfo {
		string statusField;

		System.DateTime expirationDateField;

		System.DateTime currentDateField;

		string messageField;

		public ActivationInfo() {
		}

		/// <summary>
		/// Stamps the current date with UtcNow at construction; instances read from a reply get it
		/// from the response through the setter instead.
		/// </summary>
		public ActivationInfo(string status, System.DateTime expirationDate, string message) {
			this.statusField = status;
			this.expirationDateField = expirationDate;
			this.currentDateField = DateTime.UtcNow;
			this.messageField = message;
		}

		/// <summary>
		/// Lets the caller supply the current date explicitly instead of the local clock.
		/// </summary>
		public ActivationInfo(string status, System.DateTime expirationDate, System.DateTime currentDate, string message) {
			this.statusField = status;
			this.expirationDateField = expirationDate;
			this.currentDateField = currentDate;
			this.messageField = message;
		}

		public System.DateTime ExpirationDate {
			get {
				return this.expirationDateField;
			}
			set {
				this.expirationDateField = value;
			}
		}

		public System.DateTime CurrentDate {
			get {
				return this.currentDateField;
			}
			set {
				this.currentDateField = value;
			}
		}

		public string Status {
			get {
				return this.statusField;
			}
			set {
				this.statusField = value;
			}
		}

		public string Message {
			get {
				return this.messageField;
			}
			set {
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// DebuggerStepThrough makes the debugger step over these proxy methods, and the binding name
	/// and namespace must match the service description.
	/// </summary>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="LicenseActivationSoap", Namespace="http://tempuri.org/")]
	public class LicenseActivation : System.Web.Services.Protocols.SoapHttpClientProtocol {
		public LicenseActivation() {
            string defaultUrl = "https://activation.example/LicenseActivation/Activate.asmx";
            // If no IPropertyService is registered, or the service is another type, the `as` cast
            // yields null and the default URL is used.
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService =
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService)) as TalreLio.CodeObjectModel.Reflection.IPropertyService;
            if (propertyService != null)
                this.Url = propertyService.GetProperty("LicenseActivationUrl", defaultUrl);
            else
                this.Url = defaultUrl;
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ActivateEx", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
		public ActivationInfo ActivateEx([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
			// The operation name and the attribute's SOAP action must match the service; with the
			// wrapped style, results[0] holds the return value, and SOAP faults surface as
			// SoapException from Invoke.
			object[] results = this.Invoke("ActivateEx", new object[] {
						rawArray});
			return ((ActivationInfo)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ActivateCommunity", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
		public ActivationInfo ActivateCommunity([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
			// Works like ActivateEx, differing only in the operation name and SOAP action sent.
			object[] results = this.Invoke("ActivateCommunity", new object[] {
						rawArray});
			return ((ActivationInfo)(results[0]));
		}
	}
}
