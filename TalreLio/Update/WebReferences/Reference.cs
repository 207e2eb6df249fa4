namespace TalreLio.Update.WebReferences
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public sealed class Update
    {
        private string updateXmlField;

        private System.DateTime currentDateField;

        /// <remarks/>
        public string UpdateXml
        {
            get {
                return this.updateXmlField;
            }
            set {
                this.updateXmlField = value;
            }
        }

        /// <remarks/>
        public System.DateTime CurrentDate
        {
            get {
                return this.currentDateField;
            }
            set {
                this.currentDateField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public sealed class CheckVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal CheckVersionCompletedEventArgs(object[] results,
            System.Exception exception, bool cancelled, object userState) :
            base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public TalreLio.Update.WebReferences.Update Result
        {
            get
            {
                global::App.Singletons.AsyncCompletionCheck.RaiseExceptionIfNecessary(this);
                return ((TalreLio.Update.WebReferences.Update)(this.results[0]));
            }
        }
    }
}
