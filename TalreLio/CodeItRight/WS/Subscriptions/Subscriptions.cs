/*
 * Client proxy for a SOAP web service with three operations: the subscription expiration date, a
 * new-version check and a subscription check. Each takes a byte array, sent as base64, and returns
 * one string that the caller must interpret. Each operation has a blocking method and a Begin/End
 * pair, and all three forms pass the same operation name string to the protocol. All calls made on
 * an instance go to the Url set in the constructor.
 */
namespace TalreLio.CodeItRight.WS.Subscriptions {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SubscriptionsSoap", Namespace="http://tempuri.org/")]
    public sealed class Subscriptions : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public Subscriptions() {
            // Url is read on each call, so changing it on an instance redirects that instance's
            // later requests, while every new instance starts with this address.
            this.Url = "https://ws.vendor.example/Subscriptions/Subscriptions.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSubscriptionExpirationDate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSubscriptionExpirationDate([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
            // The string given to Invoke must be the name of the attributed method on this class,
            // because the protocol looks up that method's SOAP action and namespaces by this name.
            // Renaming the method without updating the string, here and in the Begin method,
            // breaks the call.
            object[] results = this.Invoke("GetSubscriptionExpirationDate", new object[] {
                        rawArray});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetSubscriptionExpirationDate(byte[] rawArray, System.AsyncCallback callback, object asyncState) {
            // BeginInvoke returns at once; callback runs when the reply arrives, and asyncState
            // comes back through the result's AsyncState.
            return this.BeginInvoke("GetSubscriptionExpirationDate", new object[] {
                        rawArray}, callback, asyncState);
        }
        
        public string EndGetSubscriptionExpirationDate(System.IAsyncResult asyncResult) {
            // EndInvoke blocks until the reply is in and rethrows any fault or transport error
            // from the call, so errors from an asynchronous call only appear here.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckNewVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckNewVersion([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
            object[] results = this.Invoke("CheckNewVersion", new object[] {
                        rawArray});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckNewVersion(byte[] rawArray, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckNewVersion", new object[] {
                        rawArray}, callback, asyncState);
        }
        
        public string EndCheckNewVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckSubscription", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckSubscription([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rawArray) {
            // The reply's single wrapped return element is deserialized as a string at index 0,
            // matching this method's return type.
            object[] results = this.Invoke("CheckSubscription", new object[] {
                        rawArray});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckSubscription(byte[] rawArray, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckSubscription", new object[] {
                        rawArray}, callback, asyncState);
        }
        
        public string EndCheckSubscription(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
