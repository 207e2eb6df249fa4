namespace TalreLio.Core.com.talrelio.ws {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;


    /// <summary>
    /// SOAP client proxy for the bug-report service. Send posts one error report and returns the
    /// service's reply as a string.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BugReportingSoap", Namespace="http://tempuri.org/")]
    public sealed class BugReporting : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public BugReporting() {
            this.Url = "https://ws.vendor.example/BugReporting/BugReporting.asmx";
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Send", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Send(string productId, string emailFrom, string applicationName, string report, string attachment) {
            object[] results = this.Invoke("Send", new object[] {
                        productId, emailFrom, applicationName, report, attachment});
            return ((string)(results[0]));
        }

        public System.IAsyncResult BeginSend(string productId, string emailFrom, string applicationName, string report, string attachment, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Send", new object[] {
                        productId, emailFrom, applicationName, report, attachment}, callback, asyncState);
        }

        public string EndSend(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
