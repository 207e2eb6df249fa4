namespace TalreLio.GhostDoc.Package
{
  using System;
  using System.Diagnostics;
  using System.ComponentModel;

  /// <remarks/>
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
  public partial class GetSubscriptionExpirationDateExCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
  {

    private object[] results;

    internal GetSubscriptionExpirationDateExCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
    {
      this.results = results;
    }

    /// <remarks/>
    public SubscriptionData Result
    {
      get
      {
        this.RaiseExceptionIfNecessary();
        return ((SubscriptionData)(this.results[0]));
      }
    }
  }

  /// <remarks/>
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
  public partial class CheckNewVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
  {

    private object[] results;

    internal CheckNewVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
    {
      this.results = results;
    }

    /// <remarks/>
    public string Result
    {
      get
      {
        this.RaiseExceptionIfNecessary();
        return ((string)(this.results[0]));
      }
    }
  }

  /// <remarks/>
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
  public partial class CheckSubscriptionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
  {

    private object[] results;

    internal CheckSubscriptionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
    {
      this.results = results;
    }

    /// <remarks/>
    public string Result
    {
      get
      {
        this.RaiseExceptionIfNecessary();
        return ((string)(this.results[0]));
      }
    }
  }

  /// <remarks/>
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
  public partial class CheckNewVersionUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
  {

    private object[] results;

    internal CheckNewVersionUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
    {
      this.results = results;
    }

    /// <remarks/>
    public Update Result
    {
      get
      {
        this.RaiseExceptionIfNecessary();
        return ((Update)(this.results[0]));
      }
    }
  }

  /// <remarks/>
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
  public partial class CheckRuleSubscriptionUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
  {

    private object[] results;

    internal CheckRuleSubscriptionUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
    {
      this.results = results;
    }

    /// <remarks/>
    public Update Result
    {
      get
      {
        this.RaiseExceptionIfNecessary();
        return ((Update)(this.results[0]));
      }
    }
  }
}
