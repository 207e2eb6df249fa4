/*
 * Sends a raw byte array to a remote license activation SOAP method and turns the XML reply into
 * an ActivationInfo. CirLicenseActivation inherits SoapHttpClientProtocol, which encodes the
 * argument, posts the request and deserializes the wrapped response. ActivationInfo is a plain
 * data holder that the XML serializer fills through its public read-write properties.
 */
namespace TalreLio.CodeItRight.WS.LicenseActivation {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LicenseActivationSoap", Namespace="http://tempuri.org/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public sealed class CirLicenseActivation : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public CirLicenseActivation() {
            // Default endpoint; callers may assign a different Url before calling ActivateEx.
            this.Url = "https://ws.vendor.example/LicenseActivation/Activate.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ActivateEx", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ActivationInfo ActivateEx([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
            // Invoke blocks until the reply arrives, sends the bytes as base64 text and raises
            // SoapException when the server returns a fault.
            object[] results = this.Invoke("ActivateEx", new object[] {
                        rawArray});
            // The single return value sits at index 0, and the cast relies on the reply element
            // mapping to ActivationInfo.
            return ((ActivationInfo)(results[0]));
        }
    
    }
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
public sealed class ActivationInfo {
    private string statusField;
    
    private System.DateTime expirationDateField;
    
    private System.DateTime currentDateField;
    
    private string messageField;
    
    /// <summary>
    /// XmlSerializer needs this parameterless constructor to build the object before setting
    /// properties.
    /// </summary>
    public ActivationInfo() {
    }
    
    public ActivationInfo(string status, System.DateTime expirationDate, string message) {
        statusField = status;
        expirationDateField = expirationDate;
        // This overload stamps CurrentDate from the local clock at construction.
        currentDateField = System.DateTime.Now;
        messageField = message;
    }
    
    /// <summary>
    /// Lets the caller supply CurrentDate, for example one reported by the server.
    /// </summary>
    public ActivationInfo(string status, System.DateTime expirationDate, System.DateTime currentDate, string message) {
        statusField = status;
        expirationDateField = expirationDate;
        currentDateField = currentDate;
        messageField = message;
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
}
