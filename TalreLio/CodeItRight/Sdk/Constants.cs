/*
 * Gathers, as compile-time string constants, the fully qualified names of framework types and
 * attributes, a few method names and the base names of string resource sets, so other code can
 * match reflected or parsed metadata against one fixed spelling of each. A const value is copied
 * into every assembly that reads it at build time. Changing a value here therefore takes effect
 * elsewhere only after those assemblies are rebuilt.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Security.Permissions;
using TalreLio.CodeItRight.Sdk.Core;

namespace TalreLio.CodeItRight.Sdk {
  /// <summary>
  /// A private constructor and no instance members make this a holder of constants only; because
  /// that constructor is private, no class outside this one can derive from it either.
  /// </summary>
  public class Constants {

    //general types
    public const string AspNetWebControlFullName = "System.Web.UI.Control";
    /// <summary>
    /// Namespace names are stored without a trailing dot, so testing whether a type full name lies
    /// inside one needs the dot appended, or "System" would also match a prefix such as "SystemX".
    /// </summary>
    public const string SystemNamespaceFullName = "System";
    public const string SystemGlobalizationNamespaceFullName = "System.Globalization";
    public const string XmlNamespaceFullName = "System.Xml";
    public const string XmlSerializationNamespaceFullName = "System.Xml.Serialization";
    public const string SerializationNamespaceFullName = "System.Runtime.Serialization";
    /// <summary>
    /// Type names here follow the Type.FullName form, namespace plus name, which for a non-generic
    /// top-level type is exactly the stored string.
    /// </summary>
    public const string ISerializableInterfaceFullName = "System.Runtime.Serialization.ISerializable";
    public const string IEnumeratorInterfaceFullName = "System.Collections.IEnumerator";
    public const string DataSetFullName = "System.Data.DataSet";
    public const string IDisposableInterfaceFullName = "System.IDisposable";
    public const string IComparableInterfaceFullName = "System.IComparable";
    /// <summary>
    /// Held as a string, this name can be compared without referencing the assembly that defines
    /// the type.
    /// </summary>
    public const string ITaskInterfaceFullName = "Microsoft.Build.Framework.ITask";
    /// <summary>
    /// Windows Forms and ASP.NET each have a type named Control; only the namespace in the full
    /// name tells the two apart.
    /// </summary>
    public const string ControlTypeFullName = "System.Windows.Forms.Control"; 
    public const string ComponentTypeFullName = "System.ComponentModel.Component";
    
    //serialization
    public const string SerializationInfoTypeFullName = "System.Runtime.Serialization.SerializationInfo";
    public const string StreamingContextTypeFullName = "System.Runtime.Serialization.StreamingContext";
    /// <summary>
    /// The short form drops the namespace, for comparing against a name written without
    /// qualification.
    /// </summary>
    public const string StreamingContextTypeShortName = "StreamingContext";
    public const string SerializableAttributeTypeFullName = "System.SerializableAttribute";
    /// <summary>
    /// The value is the full name of System.NonSerializedAttribute, which keeps a field out of
    /// runtime serialization.
    /// </summary>
    public const string NotSerializedAttributeTypeFullName = "System.NonSerializedAttribute";

    //AspNet Mvc
    public const string ValidateAntiForgeryTokenAttributeTypeFullName = "System.Web.Mvc.ValidateAntiForgeryTokenAttribute";
    public const string HttpGetAttributeTypeFullName = "System.Web.Mvc.HttpGetAttribute";
    public const string HttpPostAttributeTypeFullName = "System.Web.Mvc.HttpPostAttribute";
    public const string HttpPutAttributeTypeFullName = "System.Web.Mvc.HttpPutAttribute";
    public const string AcceptVerbsAttributeTypeFullName = "System.Web.Mvc.AcceptVerbsAttribute";
    /// <summary>
    /// HttpVerbs is a flags enum rather than an attribute, which is why this name has no Attribute
    /// suffix.
    /// </summary>
    public const string HttpVerbsTypeFullName = "System.Web.Mvc.HttpVerbs";
    public const string ComVisibleAttributeTypeFullName = "System.Runtime.InteropServices.ComVisibleAttribute";

    //allPartiallyTrustedCallers
    public const string AptcaAttributeTypeFullName = "System.Security.AllowPartiallyTrustedCallersAttribute";

    //AspNetMvc
    public const string MVCValidateInputAttributeTypeFullName = "System.Web.Mvc.ValidateInputAttribute";

    //AspNetHostingPermission
    public const string AspNetHostingPermissionAttributeTypeFullName = "System.Web.AspNetHostingPermissionAttribute";

    //SuppressUnmanagedCodeSecurity
    public const string SuppressUnmanagedCodeSecurityAttributeTypeFullName = "System.Security.SuppressUnmanagedCodeSecurityAttribute";

    //SecurityTransparent
    public const string SecurityTransparentAttributeTypeFullName = "System.Security.SecurityTransparentAttribute";

    //SecurityCritical
    public const string SecurityCriticalAttributeTypeFullName = "System.Security.SecurityCriticalAttribute";

    //AllowPartiallyTrustedCaller
    public const string PermissionSetAttributeTypeFullName = "System.Security.Permissions.PermissionSetAttribute";
    /// <summary>
    /// Attribute full names keep the Attribute suffix that C# source may leave off, so a source
    /// spelling such as Serializable must be extended before it is compared with these values.
    /// </summary>
    public const string AttributeTypeFullName = "System.Attribute";

    //HostSecurity
    public const string ServicedComponentFullName = "System.EnterpriseServices.ServicedComponent";
    public const string HostProtectionAttributeTypeFullName = "System.Security.Permissions.HostProtectionAttribute";

    //InvalidKeySignedAssembly
    public const string AssemblyKeyFileAttributeTypeFullName = "System.Reflection.AssemblyKeyFileAttribute";
    public const string AssemblyKeyNameAttributeTypeFullName = "System.Reflection.AssemblyKeyNameAttribute";

    //AspNetAntiForgeryToken
    public const string ComRegisterFunctionAttributeTypeFullName = "System.Runtime.InteropServices.ComRegisterFunctionAttribute";
    public const string ComUnregisterFunctionAttributeTypeFullName = "System.Runtime.InteropServices.ComUnregisterFunctionAttribute";

    //AspNetAntiForgeryToken
    public const string WebMethodAttributeTypeFullName = "System.Web.Services.WebMethodAttribute";

    //AssertOnSecurityPermission
    public const string SecurityPermissionAttributeTypeFullName = "System.Security.Permissions.SecurityPermissionAttribute";
    public const string SecurityAttributeTypeFullName = "System.Security.Permissions.SecurityAttribute";

    //PublishSensitiveInformation
    public const string WindowsImpersonationContextTypeFullName = "System.Security.Principal.WindowsImpersonationContext";

    //InvalidDeclarationOfInternalMembersVisibleToFriendAssemblies
    public const string InternalsVisibleToAttributeTypeFullName = "System.Runtime.CompilerServices.InternalsVisibleToAttribute";
    public const string MVCActionResultTypeFullName = "System.Web.Mvc.ActionResult";
    public const string MVCControllerTypeFullName = "System.Web.Mvc.Controller";

    //EventHandlerSignatureShouldNotIncludeNonEventArgs
    public const string EventArgsTypeFullName = "System.EventArgs";

    //WebServiceUsageWithoutCachingDuration, AspNetTouchingSensitiveInfoInLoggerMethod, WritingConstXmlFieldOrPropertyAccessorNotLocalized
    public const string LocalizableAttributeTypeFullName = "System.ComponentModel.LocalizableAttribute";

    //DoNotUseWideReturnOrParameterType
    public const string ExceptionTypeFullName = "System.Exception";

    //Method Name
    public const string GetObjectDataMethodName = "GetObjectData";
    /// <summary>
    /// Method names carry no declaring type or parameter list, so a match on one of them alone also
    /// hits overloads and same-named methods of other types.
    /// </summary>
    public const string FinalizeMethodName = "Finalize";
    public const string DisposeMethodName = "Dispose";
    /// <summary>
    /// SuppressFinalize is a static method of System.GC, not of the type being finalized.
    /// </summary>
    public const string SuppressFinalizeMethodName = "SuppressFinalize";

    //Primary Types
    public const string BooleanTypeFullName = "System.Boolean";
    /// <summary>
    /// Primitive types use their runtime names, such as System.Int32 rather than the C# keyword
    /// int, since reflection reports the runtime form.
    /// </summary>
    public const string IntTypeFullName = "System.Int32";
    public const string LongTypeFullName = "System.Int64";
    /// <summary>
    /// Reflection reports System.Void as the return type of a method declared void.
    /// </summary>
    public const string VoidTypeFullName = "System.Void";
    /// <summary>
    /// System.ValueType is a base type of every struct and, through System.Enum, of every enum.
    /// </summary>
    public const string ValueTypeFullName = "System.ValueType";

    //string resources for rules
    public const string AspNetRulesResources = "TalreLio.CodeItRight.Rules.AspNet.Resources.Strings";
    public const string DesignRulesResources = "TalreLio.CodeItRight.Rules.Design.Resources.Strings";
    public const string UsageRulesResources = "TalreLio.CodeItRight.Rules.Usage.Resources.Strings";
    public const string SecurityRulesResources = "TalreLio.CodeItRight.Rules.Security.Resources.Strings";
    public const string PerformanceRulesResources = "TalreLio.CodeItRight.Rules.Performance.Resources.Strings";
    public const string InteroperabilityRulesResources = "TalreLio.CodeItRight.Rules.Interoperability.Resources.Strings";

    //SerializationRules
    public const string OnSerializingAttributeTypeFullName = "System.Runtime.Serialization.OnSerializingAttribute";
    public const string OnSerializedAttributeTypeFullName = "System.Runtime.Serialization.OnSerializedAttribute";
    public const string OnDeserializingAttributeTypeFullName = "System.Runtime.Serialization.OnDeserializingAttribute";
    public const string OnDeserializedAttributeTypeFullName = "System.Runtime.Serialization.OnDeserializedAttribute";

    //InvalidProtectedDuplicationInSealedType
    public const string DllImportAttributeTypeFullName = "System.Runtime.InteropServices.DllImportAttribute";

    //FieldsSerializationNeedsOptionalFieldAttribute
    public const string OptionalFieldAttributeTypeFullName = "System.Runtime.Serialization.OptionalFieldAttribute";

    /// <summary>
    /// Declaring the constructor private removes the public parameterless constructor a class gets
    /// by default.
    /// </summary>
    private Constants() {
      // do not instanciate this class
    }
  }
}
