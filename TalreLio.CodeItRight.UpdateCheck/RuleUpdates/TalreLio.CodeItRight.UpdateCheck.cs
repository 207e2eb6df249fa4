/*
 * Reads version records from XML attributes and compares dotted version strings numerically, part
 * by part. It also holds a SOAP client proxy for a subscriptions web service and the Update object
 * that two of its calls return. VersionInfo is built either from three strings or from an XmlNode,
 * and CompareVersion says whether its stored version is newer or older than a caller's. Each proxy
 * call sends one byte array, encoded as base64 in the request, and casts the first result element
 * to string or Update. Every operation has a blocking form and a Begin/End pair; End must receive
 * the IAsyncResult returned by the matching Begin.
 */
namespace RuleUpdates
{
    using System;
    using System.Xml;

    /// <summary>
    /// Fields start as empty strings, so a getter returns null only if the three-string constructor
    /// was passed null. No member changes the fields after construction.
    /// </summary>
    internal sealed class VersionInfo
    {
        private string url = string.Empty;
        private string version = string.Empty;
        private string warning = string.Empty;
        private string updateDetails = string.Empty;
        
        /// <summary>
        /// Stores the arguments exactly as given, null included, and leaves updateDetails as an
        /// empty string.
        /// </summary>
        public VersionInfo(string url, string version, string warning)
        {
            this.url = url;
            this.version = version;
            this.warning = warning;
        }
        
        /// <summary>
        /// Attribute names are matched case-sensitively, so the version must sit in "Version" with
        /// a capital V, while the other three names start in lower case. A missing attribute leaves
        /// that field's empty default. The indexer is used on node.Attributes directly, so the node
        /// needs to be an element, since other node kinds return null there.
        /// </summary>
        public VersionInfo(XmlNode node)
        {
            XmlAttribute attribute = null;

            attribute = node.Attributes["url"];
            if (attribute != null)
            {
                // Falls back to an empty string, so the field never takes a null value from the
                // attribute.
                this.url = (attribute.Value != null ?
                    attribute.Value : string.Empty);
            }
            attribute = node.Attributes["Version"];
            if (attribute != null)
            {
                this.version = (attribute.Value != null ?
                    attribute.Value : string.Empty);
            }
            attribute = node.Attributes["warning"];
            if (attribute != null)
            {
                this.warning = (attribute.Value != null ?
                    attribute.Value : string.Empty);
            }
            attribute = node.Attributes["updateDetails"];
            if (attribute != null)
            {
                this.updateDetails = (attribute.Value != null ?
                    attribute.Value : string.Empty);
            }
        }
        
        public string GetUrl()
        {
            return this.url;
        }
        
        public string GetVersion()
        {
            return this.version;
        }
        
        public string GetWarning()
        {
            return this.warning;
        }
        
        public string GetUpdateDetails()
        {
            return this.updateDetails;
        }
        
        /// <summary>
        /// Returns 1 when the stored version is newer than currentVersion, -1 when it is older, and
        /// 0 when the first three parts match. It also returns 0 when either string is null or
        /// empty. Parts are compared as integers, so "1.10.0" is newer than "1.9.0". For example,
        /// with current "2.3.5" and stored "2.4.0", the majors match, 4 &gt; 3, and the result is
        /// 1.
        /// </summary>
        public int CompareVersion(string currentVersion)
        {
            // Both strings are logged before any null check, so a null currentVersion is logged as
            // an empty piece of the message.
            UpdateCheckProgram.LogMessage(string.Concat("Comparing versions: ", currentVersion, " vs ", this.version));

            if (currentVersion != null)
            {
                if (currentVersion.Length > 0 &&
                    this.version != null)
                {
                    if (this.version.Length > 0)
                    {
                        string[] oldVersion = currentVersion.Split(new char[] { '.' });
                        string[] newVersion = this.version.Split(new char[] { '.' });

                        if (oldVersion != null && newVersion != null)
                        {
                            // int.Parse throws FormatException on a non-numeric part. Indexing [1]
                            // or [2] throws IndexOutOfRangeException when a string has too few
                            // parts, but only if an earlier part has not already decided the
                            // result. For example, stored "2" against current "1.5.0" returns 1
                            // before any minor part is read.
                            int newMajor = int.Parse(newVersion[0]);
                            int oldMajor = int.Parse(oldVersion[0]);
                            if (newMajor > oldMajor)
                            {
                                return 1;
                            }

                            if (newMajor < oldMajor)
                            {
                                return -1;
                            }

                            // Minor parts are read only when the majors are equal.
                            int newMinor = int.Parse(newVersion[1]);
                            int oldMinor = int.Parse(oldVersion[1]);
                            if (newMinor > oldMinor)
                            {
                                return 1;
                            }

                            if (newMinor < oldMinor)
                            {
                                return -1;
                            }

                            // Revisions are reached only when both major and minor parts are
                            // equal. A tie here falls through to 0.
                            int newRevision = int.Parse(newVersion[2]);
                            int oldRevision = int.Parse(oldVersion[2]);
                            if (newRevision > oldRevision)
                            {
                                return 1;
                            }

                            if (newRevision < oldRevision)
                            {
                                return -1;
                            }
                        }
                    }
                }
            }

            // Reached when all three parts are equal, or when either input is null or empty;
            // neither case throws.
            return 0;
        }
    }
}

namespace TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;

    /// <summary>
    /// Invoke, BeginInvoke and EndInvoke come from SoapHttpClientProtocol. They build each request
    /// from the SOAP attributes on the method they are told to call.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "SubscriptionsSoap", Namespace = "http://tempuri.org/")]
    public sealed class Subscriptions : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        public Subscriptions()
        {
            // Sets the default endpoint. A caller may assign Url again before making calls.
            this.Url = "https://ws.vendor.example/Subscriptions/Subscriptions.asmx";
        }
        
        /// <summary>
        /// Document/literal with wrapped parameters means the request body is one element named
        /// after the operation, with rawArray inside it. Invoke locates this method's attributes
        /// through the name string passed to it, so that string must stay equal to the C# method
        /// name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSubscriptionExpirationDate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSubscriptionExpirationDate([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] rawArray)
        {
            Subscriptions that = this;
            string name = "GetSubscriptionExpirationDate";
            object[] results;
            // The XmlElement DataType makes the serializer write the bytes as base64 text.
            // Parameter order in this array must match the method signature.
            object[] parameters = new object[] { rawArray };

            results = that.Invoke(name, parameters);

            // results[0] holds the deserialized return value. Faults from the service surface as
            // exceptions from Invoke before this cast runs.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Starts the call and returns without waiting. The callback runs when the call completes,
        /// and asyncState is handed back through the IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginGetSubscriptionExpirationDate(byte[] rawArray, System.AsyncCallback callback, object asyncState)
        {
            Subscriptions that = this;
            string method = "GetSubscriptionExpirationDate";

            object[] parameters = new object[] { rawArray };

            return that.BeginInvoke(method, parameters, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the call finishes and rethrows any error the call raised. The cast mirrors
        /// the blocking method's return type.
        /// </summary>
        public string EndGetSubscriptionExpirationDate(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Uses the same pattern as GetSubscriptionExpirationDate, under its own operation name and
        /// SOAP action.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckNewVersion", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckNewVersion([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] rawArray)
        {
            Subscriptions that = this;
            string name = "CheckNewVersion";
            
            object[] results;

            object[] parameters = new object[] { rawArray };

            results = that.Invoke(name, parameters);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckNewVersion(byte[] rawArray, System.AsyncCallback callback, object asyncState)
        {
            Subscriptions that = this;
            string method = "CheckNewVersion";

            object[] parameters = new object[] { rawArray };

            return that.BeginInvoke(method, parameters, callback, asyncState);
        }
        
        public string EndCheckNewVersion(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Uses the same request shape as the other string-returning operations; only the name and
        /// action differ.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckSubscription", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckSubscription([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] rawArray)
        {
            Subscriptions that = this;
            string name = "CheckSubscription";
            object[] results;
            object[] parameters = new object[] { rawArray };

            results = that.Invoke(name, parameters);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckSubscription(byte[] rawArray, System.AsyncCallback callback, object asyncState)
        {
            Subscriptions that = this;
            string method = "CheckSubscription";

            object[] parameters = new object[] { rawArray };

            return that.BeginInvoke(method, parameters, callback, asyncState);
        }
        
        public string EndCheckSubscription(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The response element is deserialized into an Update, so Update's shape has to match what
        /// the service returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckNewVersionUpdate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Update CheckNewVersionUpdate([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] rawArray)
        {
            Subscriptions that = this;
            string name = "CheckNewVersionUpdate";
            object[] results;
            object[] parameters = new object[] { rawArray };

            results = that.Invoke(name, parameters);
            // The cast succeeds only because the serializer built results[0] as an Update from
            // this method's return type.
            return ((Update)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckNewVersionUpdate(byte[] rawArray, System.AsyncCallback callback, object asyncState)
        {
            Subscriptions that = this;
            string method = "CheckNewVersionUpdate";

            object[] parameters = new object[] { rawArray };

            return that.BeginInvoke(method, parameters, callback, asyncState);
        }
        
        /// <summary>
        /// Pairs only with BeginCheckNewVersionUpdate. Passing the result of another Begin call
        /// yields results of the wrong shape.
        /// </summary>
        public Update EndCheckNewVersionUpdate(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((Update)(results[0]));
        }
        
        /// <summary>
        /// Returns an Update like CheckNewVersionUpdate, but targets a different operation name and
        /// SOAP action.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckRuleSubscriptionUpdate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Update CheckRuleSubscriptionUpdate([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] rawArray)
        {
            Subscriptions that = this;
            string name = "CheckRuleSubscriptionUpdate";
            object[] results;
            object[] parameters = new object[] { rawArray };

            results = that.Invoke(name, parameters);
            return ((Update)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckRuleSubscriptionUpdate(byte[] rawArray, System.AsyncCallback callback, object asyncState)
        {
            Subscriptions that = this;
            string method = "CheckRuleSubscriptionUpdate";

            object[] parameters = new object[] { rawArray };

            return that.BeginInvoke(method, parameters, callback, asyncState);
        }
        
        public Update EndCheckRuleSubscriptionUpdate(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((Update)(results[0]));
        }
    }
    
    /// <summary>
    /// The XmlType namespace has to match the response elements for the serializer to map them. The
    /// public parameterless constructor and read-write properties are what XmlSerializer uses to
    /// rebuild the object.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public sealed class Update
    {
        /// <summary>
        /// Holds XML text carried in the response. It stays null if the response has no such
        /// element.
        /// </summary>
        private string updateXml;

        /// <summary>
        /// Defaults to DateTime.MinValue until the serializer or a caller assigns it.
        /// </summary>
        private System.DateTime expirationDate;

        private System.DateTime currentDate;
        
        public Update()
        {
        }
        
        public string UpdateXml
        {
            get
            {
                return this.updateXml;
            }
            set
            {
                this.updateXml = value;
            }
        }
        
        public System.DateTime ExpirationDate
        {
            get
            {
                return this.expirationDate;
            }
            set
            {
                this.expirationDate = value;
            }
        }
        
        public System.DateTime CurrentDate
        {
            get
            {
                return this.currentDate;
            }
            set
            {
                this.currentDate = value;
            }
        }
    }
}
