using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Defines the class <see cref="HttpRuntimeEnableHeaderCheckingShouldBeTrue" />
    /// </summary>
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("08/23/2011")]
    [FxCopMapping("ASP.NET.Security.Configuration", "CA5416:HttpRuntimeEnableHeaderCheckingShouldBeTrue")]
    [Serializable]
    public class HttpRuntimeEnableHeaderCheckingShouldBeTrue : PropertyIsSetInWebConfig
    {
        private const string TITLE = "HttpRuntime enableHeaderChecking should be True in web.config";

        /// <summary>
        /// Gets the ID
        /// </summary>
        public override string ID
        {
            // The rule ID must stay unique among these web.config rules.
            get { return "AN00033"; }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRuntimeEnableHeaderCheckingShouldBeTrue" /> class
        /// </summary>
        public HttpRuntimeEnableHeaderCheckingShouldBeTrue()
            : base()
        {
            Title = TITLE;
        }        
    }
}
