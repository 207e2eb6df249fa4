using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Parsing
{
    /// <summary>
    /// Base for operator members. It builds their reflection ids, writes the full and inherited
    /// reflection topics, and picks the help file name.
    /// </summary>
    internal abstract class OperatorBase : CodeMethodBase, IOperator
    {
        #region Constants
        /// <summary>
        /// The format arguments are parent type, operator name, parameter types and return type.
        /// </summary>
        const string OperatorFormatString = "M:{0}.{1}({2})~{3}";
        const string OperatorBasicFormatString = "M:{0}.{1}";
        #endregion
        #region Protected Fields
        /// <summary>
        /// Operator conversion.
        /// </summary>
        protected OperatorConversion castKind;
        /// <summary>
        /// Operator name.
        /// </summary>
        protected string operatorText;
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        protected OperatorBase()
        {
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the operator name.
        /// </summary>
        public string OperatorName
        {
            get { return this.operatorText; }
        }
        /// <summary>
        /// Gets the operator conversion.
        /// </summary>
        public OperatorConversion Cast
        {
            get { return this.castKind; }
        }
        #endregion
        #region Protected Properties
        /// <summary>
        /// Returns the hashtable file name.
        /// </summary>
        internal override string BuildReflectionId()
        {
            // Both branches give the same shape, "M:Parent.op_Name", with no parameter list. All
            // overloads of an operator therefore share one file id, and WriteReflectionInfo
            // resolves the clashes.
            if (this.castKind == OperatorConversion.Explicit || this.castKind == OperatorConversion.Implicit)
            {
                // format the operator name
                string formatString = string.Format(CultureInfo.InvariantCulture, OperatorBasicFormatString,
                    this.Parent.FullyQualifiedName, this.operatorText);
                return GetReflectionTopic(formatString);
            }
            else
            {
                // create a new string builder
                StringBuilder name = new StringBuilder();
                // append the operator name
                name.Append(string.Concat("M:", ((IClassContent)this.Parent).FullyQualifiedName, ".", this.operatorText));
                return GetReflectionTopic(name.ToString());
            }
        }
        /// <summary>
        /// Gets the uniform identifier string used for references to this member.
        /// </summary>
        public override string ReflectionName
        {
            get
            {
                // Conversion operators may differ only in return type, so their id carries the
                // return type after '~'. Example: "M:NS.T.op_Implicit(System.Int32)~NS.T".
                if (this.castKind == OperatorConversion.Explicit || this.castKind == OperatorConversion.Implicit)
                {
                    StringBuilder name = new StringBuilder(50);

                    // Only the parameter types are listed here, by their fully qualified names and
                    // separated by commas. A null parameter, or one with no ReturnType, is
                    // skipped.
                    ParameterCollection parameters = this.Parameters;
                    if (parameters != null)
                    {
                        if (parameters.Count > 0)
                        {
                            for (int i = 0, n = parameters.Count; i < n; ++i)
                            {
                                IParameter parameter = parameters[i];
                                if (parameter != null)
                                {
                                    if (parameter.ReturnType != null)
                                    {
                                        name.Append(parameter.ReturnType.FullyQualifiedName);

                                        if (i < n - 1)
                                        {
                                            name.Append(',');
                                        }
                                    }
                                }
                            }
                        }
                    }

                    string replace = string.Format(CultureInfo.InvariantCulture, OperatorFormatString,
                        this.Parent.FullyQualifiedName, this.operatorText, name.ToString(), this.ReturnType.FullyQualifiedName);

                    return GetReflectionTopic(replace);
                }
                else
                {
                    // Other operators are told apart by their parameters alone. Example:
                    // "M:NS.T.op_Addition(NS.T,NS.T)". With no parameters the parentheses are left
                    // out entirely.
                    StringBuilder name = new StringBuilder();
                    name.Append(string.Concat("M:", this.Parent.FullyQualifiedName, ".", this.operatorText));

                    ParameterCollection parameters = this.Parameters;
                    if (parameters != null)
                    {
                        if (parameters.Count > 0)
                        {
                            name.Append('(');

                            for (int i = 0, n = parameters.Count; i < n; ++i)
                            {
                                IParameter parameter = parameters[i];
                                if (parameter != null)
                                {
                                    name.Append(parameter.ReflectionName);

                                    if (i < n - 1)
                                    {
                                        name.Append(',');
                                    }
                                }
                            }

                            name.Append(')');
                        }
                    }

                    return GetReflectionTopic(name.ToString());
                }
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Writes reflection-friendly file and saves it to the provided writer stream.
        /// This version is used when we need to write the whole reflection file
        /// in the inherited topic manner. An inherited topic is basically just an
        /// overview of the basic memeber info without all the XML child elements
        /// (descriptions, parameters, etc.). It contains only information that can
        /// be retrived from the code - it doesn't contain any XML information.
        /// <remarks>This version is used when topic inheritance mode is switched on.</remarks>
        /// </summary>
        /// <param name="method">"Hash" or "fullname" naming method.</param>
        /// <param name="writer">The stream to which the file is written.</param>
        public override void WriteInheritedReflectionInfo(HelpFileNamingMethod method, XmlWriter writer)
        {
            #region API NODE
            // The inherited topic carries only what can be read from code. It writes no topicdata,
            // no overload group and no file node.
            writer.WriteAttributeString("api", this.ReflectionName);
            writer.WriteStartElement("apidata");

            // special iteration for operators that are overloaded in IParameterContent
            string opName = this.operatorText;
            // The "op_" prefix is stripped, along with any parameter list in the text, to give the
            // display name. Example: "op_Addition" becomes "Addition", and "op_Implicit(Int32)"
            // becomes "Implicit". The length check keeps Substring(3) within range.
            if (this.operatorText != null && this.operatorText.Length > 2 && this.operatorText.StartsWith("op_"))
            {
                opName = this.operatorText.Substring(3);
                if (opName.IndexOf('(') > 0)
                {
                    opName = opName.Substring(0, opName.IndexOf( '(' ));
                }
            }
            writer.WriteAttributeString("name", opName);

            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", "method");
            writer.WriteAttributeString("subsubgroup", "operator");
            writer.WriteEndElement();

            // API VISIBILITY
            writer.WriteStartElement("memberdata");
            writer.WriteAttributeString("visibility",
                ReflectionClassBase.GetTopicVisibility(this.Visibility));
            if (this.IsStatic == true)
            {
                writer.WriteAttributeString("static", "true");
            }
            // by default all the operators do have the special:true attribute
            writer.WriteAttributeString("special", "true");
            writer.WriteEndElement();

            // API PROCEDURE INFO
            writer.WriteStartElement("proceduredata");

            // Interface members are always reported as abstract and virtual, whatever their own
            // flags say.
            if (this.IsAbstract == true || this.Parent is IInterface)
            {
                writer.WriteAttributeString("abstract", "true");
            }
            bool isVirtual = this.IsVirtual == true || this.Parent is IInterface;
            // bool.ToString gives "True" or "False", so it is lower-cased to match the other
            // attribute values.
            writer.WriteAttributeString("virtual", isVirtual.ToString().ToLower(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            // API TYPE PARAMETERS
            if (this.TypeParameters != null)
            {
                if (this.TypeParameters.Count > 0)
                {
                    writer.WriteStartElement("templates");
                    this.TypeParameters.WriteReflectionInfo(method, writer, false);
                    writer.WriteEndElement();
                }
            }

            // API PARAMETER INFO
            if (this.Parameters != null)
            {
                this.Parameters.WriteReflectionInfo(writer);
            }

            // API RETURN TYPE
            if (this.ReturnType != null)
            {
                // do not write if a VOID
                if (this.ReturnType.FullyQualifiedName != "System.Void")
                {
                    writer.WriteStartElement("returns");
                    this.ReturnType.WriteReflectionInfo(writer, this, this.Parent as ITypeParameters, true);
                    writer.WriteEndElement();
                }
            }

            // API CONTAINERS INFO
            writer.WriteStartElement("containers");

            if (this.File != null)
            {
                if (this.File.Project != null)
                {
                    writer.WriteStartElement("library");
                    // The inherited topic leaves assembly and module empty and always reports a
                    // library kind. The full topic below fills in the project name and output type
                    // instead.
                    writer.WriteAttributeString("assembly", "");
                    writer.WriteAttributeString("module", "");
                    writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                    writer.WriteEndElement();
                }
            }

            if (this.Parent != null)
            {
                if (this.Parent.TypeDeclarations != null)
                {
                    if (this.Parent.TypeDeclarations.Count > 0)
                    {
                        // The namespace is taken from the parent's first type declaration only.
                        if (this.Parent.TypeDeclarations[ 0 ].NamespaceDeclaration != null)
                        {
                            writer.WriteStartElement("namespace");
                            writer.WriteAttributeString("api",
                                string.Concat("N:",
                                    GetReflectionTopic(this.Parent.TypeDeclarations[ 0 ].NamespaceDeclaration.FullyQualifiedName)));
                            writer.WriteEndElement();
                        }
                    }
                }
            }

            writer.WriteStartElement("type");
            
            if (this.Parent != null)
            {
                writer.WriteAttributeString("api",
                    string.Concat("T:",
                        this.Parent.FullyQualifiedName));
            }
            // Structs are value types, so ref is "false" for them; every other parent, including a
            // null one, gets "true".
            writer.WriteAttributeString("ref", (this.Parent is IStruct) ? "false" : "true");
            writer.WriteEndElement();

            writer.WriteEndElement();
            #endregion
        }
        /// <summary>
        /// Writes reflection-friendly file and saves it to the provided writer stream.
        /// </summary>
        /// <param name="fileNameHashtable">The hashtable of file names.</param>
        /// <param name="method">"Hash" or "fullname" naming method.</param>
        /// <param name="writer">The stream to which the file is written.</param>
        public override void WriteReflectionInfo(Hashtable fileNameHashtable,
            HelpFileNamingMethod method,
            XmlWriter writer)
        {
            #region TOPIC NODE
            writer.WriteAttributeString("id", this.ReflectionName);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();
            #endregion
            #region API NODE
            writer.WriteStartElement("apidata");

            // special iteration for operators that are overloaded in IParameterContent
            string opName = this.operatorText;
            // Same display-name rule as in WriteInheritedReflectionInfo: "op_Equality" becomes
            // "Equality".
            if (this.operatorText != null && this.operatorText.Length > 2 && this.operatorText.StartsWith("op_"))
            {
                opName = this.operatorText.Substring(3);
                if ( opName.IndexOf('(') > 0)
                {
                    opName = opName.Substring(0, opName.IndexOf( '(' ));
                }
            }

            writer.WriteAttributeString("name", opName);

            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", "method");
            writer.WriteAttributeString("subsubgroup", "operator");
            writer.WriteEndElement();

            // API VISIBILITY
            writer.WriteStartElement("memberdata");
            writer.WriteAttributeString("visibility",
                ReflectionClassBase.GetTopicVisibility(this.Visibility));
            if (this.IsStatic == true)
            {
                writer.WriteAttributeString("static", "true");
            }
            // by default all the operators do have the special:true attribute
            writer.WriteAttributeString("special", "true");

            // Overloads
            if (this.Parent is IClassInterface)
            {
                var operators = new MemberCollection();

                OperatorCollection classContentOps = (this.Parent as IClassInterface).Operators;
                if (classContentOps != null)
                {
                    for (int i = 0, n = classContentOps.Count; i < n; i++)
                    {
                        IOperator op = classContentOps[i];
                        // Comparing lengths first is a cheap filter before the full string
                        // comparison. The list built here includes this operator itself.
                        if (op.OperatorName.Length == this.operatorText.Length)
                        {
                            if (String.Compare(op.OperatorName, this.operatorText, StringComparison.InvariantCulture) == 0)
                            {
                                operators.Add(op);
                            }
                        }
                    }
                }

                if (operators != null)
                {
                    // The overload attribute is written only when two or more operators in the
                    // parent share this name. A single operator gets no overload group.
                    if (operators.Count > 1)
                    {
                        // Any generic-arity suffix after a backtick is dropped. Example:
                        // "op_Addition`1" becomes "Overload:NS.T.op_Addition". A backtick at index
                        // 0 leaves the text unchanged.
                        writer.WriteAttributeString("overload",
                            string.Concat("Overload:",
                            ((IClassContent) this.Parent).FullyQualifiedName,
                            ".",
                            (this.operatorText.IndexOf('`') <= 0 ? this.operatorText : this.operatorText.Substring(0, this.operatorText.IndexOf('`')))));
                    }
                }
            }

            writer.WriteEndElement();

            // API PROCEDURE INFO
            writer.WriteStartElement("proceduredata");

            // Same rule as in the inherited topic: a member of an interface counts as abstract and
            // virtual.
            if (this.IsAbstract == true || this.Parent is IInterface)
            {
                writer.WriteAttributeString("abstract", "true");
            }
            bool isVirtual = this.IsVirtual == true || this.Parent is IInterface;
            writer.WriteAttributeString("virtual", isVirtual.ToString().ToLower(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            // API TYPE PARAMETERS
            if (this.TypeParameters != null)
            {
                if (this.TypeParameters.Count > 0)
                {
                    writer.WriteStartElement("templates");
                    this.TypeParameters.WriteReflectionInfo(method, writer, false);
                    writer.WriteEndElement();
                }
            }

            // API PARAMETER INFO
            if (this.Parameters != null)
            {
                this.Parameters.WriteReflectionInfo(writer);
            }

            // API RETURN TYPE
            if (this.ReturnType != null)
            {
                // do not write if a VOID
                if (this.ReturnType.FullyQualifiedName != "System.Void")
                {
                    writer.WriteStartElement("returns");
                    this.ReturnType.WriteReflectionInfo(writer, this, this.Parent as ITypeParameters, true);
                    writer.WriteEndElement();
                }
            }

            // API CONTAINERS INFO
            writer.WriteStartElement("containers");

            if (this.File != null)
            {
                if (this.File.Project != null)
                {
                    writer.WriteStartElement("library");
                    writer.WriteAttributeString("assembly", this.File.Project.Name);
                    writer.WriteAttributeString("module", this.File.Project.Name);
                    // Any project output type other than Library is reported as
                    // "WindowsApplication".
                    if (this.File.Project.OutputType == ProjectOutputType.Library)
                        writer.WriteAttributeString("kind",
                            "DynamicallyLinkedLibrary");
                    else
                        writer.WriteAttributeString("kind",
                            "WindowsApplication");
                    writer.WriteEndElement();
                }
            }

            if (this.Parent != null)
            {
                if (this.Parent.TypeDeclarations != null)
                {
                    if (this.Parent.TypeDeclarations.Count > 0)
                    {
                        if (this.Parent.TypeDeclarations[ 0 ].NamespaceDeclaration != null)
                        {
                            writer.WriteStartElement("namespace");
                            writer.WriteAttributeString("api",
                                string.Concat("N:",
                                    GetReflectionTopic(this.Parent.TypeDeclarations[ 0 ].NamespaceDeclaration.FullyQualifiedName)));
                            writer.WriteEndElement();
                        }
                    }
                }
            }

            writer.WriteStartElement("type");

            if (this.Parent != null)
            {
                writer.WriteAttributeString("api",
                    string.Concat("T:",
                        this.Parent.FullyQualifiedName));
            }
            // Same value-type rule as above: ref is "false" only for a struct parent.
            writer.WriteAttributeString("ref", (this.Parent is IStruct) ? "false" : "true");
            writer.WriteEndElement();

            writer.WriteEndElement();
            #endregion
            #region FILE NODE
            // The model file data goes ahead of the file element, inside the same topic.
            ReflectionWriter.WriteModelFile(writer, this);
            writer.WriteStartElement("file");

            // Under the hash naming method the name is always derived from ReflectionName's hash
            // code, without using the table.
            if (method == HelpFileNamingMethod.MemberName)
            {
                // get file name
                String fileName = this.BuildReflectionId();

                // transform the file name as long as it exists in the hashtable
                // that means a collission already exists where a file name already
                // handled exists and is in the hashtable already
                if (fileNameHashtable != null)
                {
                    if ( fileNameHashtable.ContainsKey( fileName ) )
                    {
                        // BuildReflectionId gives every overload of one operator the same id, so
                        // collisions are expected here. The name is transformed again and again
                        // until it is no longer in the table.
                        while (fileNameHashtable.ContainsKey(fileName))
                        {
                            fileName = this.TransformFileName(fileName);
                        }

                        IPropertyService propertyService =
                            (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));

                        // The length limit is read from the "UseHashedMethodNameIfExceeds"
                        // property, with Constants.Property.HashedMethodNameDefaultLength as its
                        // default.
                        if (fileName.Length > propertyService.GetProperty("UseHashedMethodNameIfExceeds",
                                                                           Constants.Property.HashedMethodNameDefaultLength))
                        {
                            // switch to hashed method because the name is too long
                            method = HelpFileNamingMethod.HashedMemberName;
                        }
                    }
                }

                // if the file name handled has been transformed because a third
                // file already has the name as the original file, then by saving
                // the name handled we're simply asuring that later on the transformed
                // name will not collide with a possible file that has the same name
                // as the transformed one (translation: there can be a fourth file
                // that will create a collision with the transformed file later on;
                // if we don't handle this here, we'll end up overwriting the third
                // file with the fourth file, etc.)
                if (fileNameHashtable != null)
                {
                    // The final name is recorded even when it was transformed. A later member
                    // whose own name equals this transformed name then collides and is renamed
                    // too, so it cannot overwrite this page. The value is never read; only the key
                    // matters.
                    fileNameHashtable[ fileName ] = null;
                }

                // avoid a possible PathTooLongException
                if (Path.Combine(Path.GetTempPath(),
                    string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(fileName))).Length >= 260)
                {
                    writer.WriteAttributeString("name",
                        Math.Abs(this.ReflectionName.GetHashCode()).ToString());
                }
                else
                {
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(fileName));
                }
            }
            else
            {
                // hashed - serve the hashed name
                writer.WriteAttributeString("name",
                    Math.Abs(this.ReflectionName.GetHashCode()).ToString());
            }
            writer.WriteEndElement();
            #endregion
        }
        #endregion
    }
}
