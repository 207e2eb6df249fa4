/*
 * Client proxy for a SOAP web service with two operations, each taking a byte array and returning
 * a string. Each operation can be called two ways: as a blocking call through Invoke, or as a
 * Begin/End pair through BeginInvoke and EndInvoke, where the IAsyncResult from Begin must be
 * handed to the matching End to get the string. The constructor fixes the endpoint in Url, and
 * callers can change it or other protocol settings before calling.
 */
namespace TalreLio.CodeItRight.WS.Statistics {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members, and the binding attribute
    /// names the SOAP binding that both operation attributes below belong to.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CirStatisticsSoap", Namespace="http://tempuri.org/")]
    public sealed class CirStatistics : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public CirStatistics() {
            this.Url = "https://ws.vendor.example/Statistics/CirStatistics.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateStatistics", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateStatistics([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
            // Invoke sends rawArray as a base64-encoded element in a wrapped, literal SOAP body
            // and blocks until the reply arrives. The reply's values come back with the return
            // value at index 0, and a SOAP fault is thrown as an exception.
            object[] results = this.Invoke("UpdateStatistics", new object[] {
                        rawArray});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginUpdateStatistics(byte[] rawArray, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateStatistics", new object[] {
                        rawArray}, callback, asyncState);
        }
        
        /// <summary>
        /// EndInvoke waits for the call started by BeginUpdateStatistics if it is still running and
        /// rethrows any error from it, so it takes that call's IAsyncResult once.
        /// </summary>
        public string EndUpdateStatistics(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateRuleStatistics", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateRuleStatistics([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
            object[] results = this.Invoke("UpdateRuleStatistics", new object[] {
                        rawArray});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginUpdateRuleStatistics(byte[] rawArray, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateRuleStatistics", new object[] {
                        rawArray}, callback, asyncState);
        }
        
        public string EndUpdateRuleStatistics(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
