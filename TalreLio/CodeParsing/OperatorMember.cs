/*
 * Builds the documentation reflection names of an operator member and writes its reflection XML.
 * ReflectionName and GetInternalReflectionName both start from the parent type's fully qualified
 * name and OperatorIdentifier. The first adds the parameter list, and for implicit or explicit
 * conversions also the return type. The second stops at the operator name and is used only as the
 * base of an output file name. WriteReflectionInfo writes the full member record, including an
 * overload group, attribute data and a file name kept unique through a Hashtable shared by the
 * caller. WriteInheritedReflectionInfo writes a shorter form. Both add attributes to an element
 * the caller has opened, so they must run while its start tag is still open.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core;
using TalreLio.Core.Utils;

namespace CodeParsing
{
	/// <summary>
	/// Nothing here assigns CastKind or OperatorIdentifier, so subclasses must set both before any
	/// name is built or any XML is written.
	/// </summary>
	internal abstract class OperatorMember : MethodDeclaration2, IOperator 
	{
		/// <summary>
		/// Contains the reflection signature for an operator method.
		/// <br/>
		/// Parameter 1: Type name for the class
		/// <br/>
		/// Parameter 2: Operator name
		/// <br/>
		/// Parameter 3: List of comma seperated parameter types
		/// <br/>
		/// Parameter 4: Return type name
		/// </summary>
		const string RefOperator = "M:{0}.{1}({2})~{3}";
		
		/// <summary>
		/// Contains the reflection signature for an operator method, without parameters specified.
		/// <br/>
		/// Parameter 1: Type name for the class
		/// <br/>
		/// Parameter 2: Operator name	
		/// </summary>
		const string RefOperatorNonDisambiguated = "M:{0}.{1}";
		
		/// <summary>
		/// Only Implicit and Explicit change how names are built: they select the conversion form,
		/// which ends in a tilde and the return type. C# conversion operators can differ by return
		/// type alone, so that suffix keeps them apart.
		/// </summary>
		protected OperatorConversion CastKind;
		
		/// <summary>
		/// The writers derive the displayed name from this by dropping an op_ prefix and anything
		/// from the first parenthesis on.
		/// </summary>
		protected string OperatorIdentifier;
		
		protected OperatorMember()
		{
		}
		
		public string OperatorName {
			get {
				return OperatorIdentifier;
			}
		}
		
		public OperatorConversion Cast {
			get {
				return CastKind;
			}
		}
		
		/// <summary>
		/// Leaves out the parameter list, so every overload of one operator gives the same string,
		/// for example M:Ns.T.op_Addition. WriteReflectionInfo uses it as the file-name base and
		/// resolves the resulting collisions there.
		/// </summary>
		internal override string GetInternalReflectionName()
		{
			if ((this.Cast == OperatorConversion.Implicit) || (this.Cast == OperatorConversion.Explicit)) {
				string fnnop = String.Format(CultureInfo.InvariantCulture, RefOperatorNonDisambiguated, parentType.FullyQualifiedName, OperatorIdentifier);
				return DocReflectionUtility.EscapeReflectionTypeName(fnnop);
			}else{
				StringBuilder converter = new StringBuilder(50);
				
				converter.Append("M:");
				converter.Append(parentType.FullyQualifiedName);
				converter.Append(".");
				converter.Append(OperatorIdentifier);
				
				string fileName = converter.ToString();
				
				return DocReflectionUtility.EscapeReflectionTypeName(fileName);
			}		
		}
		
		/// <summary>
		/// Conversions use each parameter's ReturnType name plus the operator's return type, e.g.
		/// M:Ns.T.op_Implicit(System.Int32)~Ns.T. Other operators use each parameter's
		/// ReflectionName, and add parentheses only when there is at least one parameter. If both
		/// parameters report Ns.T this gives M:Ns.T.op_Addition(Ns.T,Ns.T), and with none just
		/// M:Ns.T.op_Addition.
		/// </summary>
		public override string ReflectionName { 
			get {
				if ((this.Cast == OperatorConversion.Implicit) || (this.Cast == OperatorConversion.Explicit)) {
					StringBuilder parameters = new StringBuilder(50);
					
					if(Parameters != null)
					{
						if(Parameters.Count > 0)
						{
							for(int i = 0, n = Parameters.Count; i < n; i++)
							{
								IParameter parameter = Parameters[i];
								if(parameter != null)
								{
									if(parameter.ReturnType != null)
									{
										parameters.Append(parameter.ReturnType.FullyQualifiedName);
										// A comma follows every index except the last, so a fully
										// populated list has no trailing separator.
										if(i < n - 1)
										{
											parameters.Append(',');
										}
									}
								}
							}
						}
					}
					// Unlike the branch below, an empty parameter list still yields (), as the
					// format string always holds the parentheses. Both parentType and
					// ReturnTypeStore are cast to IClassContent to reach FullyQualifiedName.
					string fqn = String.Format(CultureInfo.InvariantCulture, RefOperator, ((IClassContent)parentType).FullyQualifiedName, OperatorIdentifier, parameters.ToString(), ((IClassContent)ReturnTypeStore).FullyQualifiedName);
					return DocReflectionUtility.EscapeReflectionTypeName(fqn);
				}
				
				StringBuilder builder = new StringBuilder();
					
				builder.Append("M:");
				builder.Append(parentType.FullyQualifiedName);
				builder.Append(".");
				builder.Append(OperatorIdentifier);
				
				if(Parameters != null)
				{
					if(Parameters.Count > 0)
					{
						builder.Append('(');
						for(int i = 0, n = Parameters.Count; i < n; i++)
						{
							IParameter parameter = Parameters[i];
							if(parameter != null)
							{
								builder.Append(parameter.ReflectionName);
								if(i < n - 1)
								{
									builder.Append(',');
								}
							}
						}
						builder.Append(')');
					}
				}

				return DocReflectionUtility.EscapeReflectionTypeName(builder.ToString());
			}
		}
		
		/// <summary>
		/// Writes an api attribute instead of id, and no topicdata, overload group, attribute data
		/// or file element.
		/// </summary>
		public override void WriteInheritedReflectionInfo(HelpFileNamingMethod method, XmlWriter writer)
		{
			writer.WriteAttributeString("api", this.ReflectionName);
			
			// write <apidata parameter
			
			writer.WriteStartElement("apidata");
			
			// Gives the displayed name: op_Addition becomes Addition, and op_Implicit(x) becomes
			// Implicit. A null identifier, one of two characters or fewer, or one without the
			// prefix passes through unchanged.
			string strippedOperatorName = OperatorIdentifier;
			
			if(OperatorIdentifier != null)
			{
				if(OperatorIdentifier.Length > 2)
				{
					if(OperatorIdentifier.StartsWith("op_"))
					{
						strippedOperatorName = OperatorIdentifier.Substring(3);
			
						if(strippedOperatorName.IndexOf('(') > 0)
						{
							strippedOperatorName = strippedOperatorName.Substring(0, strippedOperatorName.IndexOf('('));
						}
					}
				}
			}
			
			writer.WriteAttributeString("name", strippedOperatorName);
			
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "method");
			writer.WriteAttributeString("subsubgroup", "operator");

			writer.WriteEndElement();
				
			// write <memberdata parameter
			
			writer.WriteStartElement("memberdata");
			
			// Visibility text is derived from the member's own modifiers.
			writer.WriteAttributeString("visibility", ClassCore.GetAccessText(this.modifiers));
			
			if(this.IsStatic)
			{
				writer.WriteAttributeString("static", "true");
			}
			
			writer.WriteAttributeString("special", "true");
			
			writer.WriteEndElement();
				
			// write <proceduredata parameter
			
			writer.WriteStartElement("proceduredata");
			
			// A member of an interface is always reported as abstract and virtual, whatever its
			// own modifiers say.
			if(this.IsAbstract || parentType is IInterface)
			{
				writer.WriteAttributeString("abstract", "true");
			}
			
			// bool.ToString yields True or False; lowering it gives the true/false form the other
			// attributes use.
			writer.WriteAttributeString("virtual", (this.IsVirtual || parentType is IInterface).ToString().ToLower(CultureInfo.InvariantCulture));
			
			writer.WriteEndElement();
			
			if(this.TypeParameters != null)
			{
				if(this.TypeParameters.Count > 0)
				{
					writer.WriteStartElement("templates");
					
					this.TypeParameters.WriteReflectionInfo(method, writer, false);
					
					writer.WriteEndElement();
				}
			}
			
			if(this.Parameters != null)
			{
				this.Parameters.WriteReflectionInfo(writer);
			}
			
			if(this.ReturnType != null)
			{
				// No returns element is written for void, detected by comparing the fully
				// qualified name as text.
				if(this.ReturnType.FullyQualifiedName != "System.Void")
				{
					writer.WriteStartElement("returns");
					this.ReturnType.WriteReflectionInfo(writer, this, parentType as ITypeParameters, true);
					writer.WriteEndElement();
				}
			}
			
			// write <containers parameter
				
			writer.WriteStartElement("containers");
			
			if(CompilationUnitStore != null)
			{
				if(CompilationUnitStore.Project != null)
				{
					// write <library parameter
					writer.WriteStartElement("library");
					// This form always writes empty assembly and module values and the library
					// kind, without reading the project's name or output type.
					writer.WriteAttributeString("assembly", "");
					writer.WriteAttributeString("module", "");
					writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
					writer.WriteEndElement();
				}
			}
			
			if(parentType != null)
			{
				if(parentType.TypeDeclarations != null)
				{
					if(parentType.TypeDeclarations.Count > 0)
					{
						// Only the first type declaration's namespace is written, as N:Ns for a
						// type in Ns.
						if(parentType.TypeDeclarations[0].NamespaceDeclaration != null)
						{
							// write <namespace parameter
							writer.WriteStartElement("namespace");
							
							writer.WriteAttributeString("api", "N:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.TypeDeclarations[0].NamespaceDeclaration.FullyQualifiedName));
							
							writer.WriteEndElement();
						}
					}
				}
			}
			
			// write <type parameter
			writer.WriteStartElement("type");
			
			if(this.Parent != null)
			{
				writer.WriteAttributeString("api", "T:" + this.Parent.FullyQualifiedName);
			}
			
			// Anything whose parent is not a struct is reported as a reference type, including
			// when Parent is null.
			writer.WriteAttributeString("ref", this.Parent is IStruct ? "false" : "true");
			
			writer.WriteEndElement();
			
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Writes the reflection info of this object to an xml stream.
		/// </summary>
		/// <param name="writer">The <see cref="System.Xml.XmlWriter"/>.</param>
		/// <param name="method">The <see cref="HelpFileNamingMethod"/>.</param>
		/// <param name="fileNameHashtable">
		/// A <see cref="Hashtable"/> with files in it. No two files with the same name can exist in this <see cref="Hashtable"/>.
		/// </param>
		public override void WriteReflectionInfo(Hashtable fileNameHashtable, HelpFileNamingMethod method, XmlWriter writer)
		{
			// Because fileNameHashtable is shared across members, each name added here is reserved
			// for every later call.
			writer.WriteAttributeString("id", this.ReflectionName);
			
			// write <topicdata parameter
			
			writer.WriteStartElement("topicdata");
			
			writer.WriteAttributeString("group", "api");
			
			writer.WriteEndElement();
			
			// write <apidata parameter
			
			writer.WriteStartElement("apidata");
			
			// Same stripping as in WriteInheritedReflectionInfo: op_Equality becomes Equality.
			string strippedOperatorName = OperatorIdentifier;
			
			if(OperatorIdentifier != null)
			{
				if(OperatorIdentifier.Length > 2)
				{
					if(OperatorIdentifier.StartsWith("op_"))
					{
						strippedOperatorName = OperatorIdentifier.Substring(3);
			
						if(strippedOperatorName.IndexOf('(') > 0)
						{
							strippedOperatorName = strippedOperatorName.Substring(0, strippedOperatorName.IndexOf('('));
						}
					}
				}
			}
			
			writer.WriteAttributeString("name", strippedOperatorName);		
			
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "method");
			writer.WriteAttributeString("subsubgroup", "operator");
			writer.WriteEndElement();
				
			// write <memberdata parameter
			
			writer.WriteStartElement("memberdata");
			
			writer.WriteAttributeString("visibility", ClassCore.GetAccessText(this.modifiers));
			
			if(this.IsStatic)
			{
				writer.WriteAttributeString("static", "true");
			}
			
			writer.WriteAttributeString("special", "true");
			
			// Counts operators in the parent whose name matches exactly, the current one included
			// if it is listed there. With two or more matches an overload group such as
			// Overload:Ns.T.op_Addition is written, with any text from a backtick on removed.
			if(parentType is IClassInterface)
			{
				MemberCollection overloads = new MemberCollection();
				OperatorCollection operators = ((IClassInterface)parentType).Operators;
				if(operators != null)
				{
					for(int i = 0, n = operators.Count; i < n; i++)
					{
						IOperator op = operators[i];
						
						if (op.OperatorName.Length != OperatorIdentifier.Length){
							// there's no way it's an overload
							continue;
						}
						
						if(String.Compare(op.OperatorName, OperatorIdentifier, StringComparison.InvariantCulture) == 0)
						{
							overloads.Add(op);
						}
					}
				}

				if(overloads != null)
				{
					if(overloads.Count > 1)
					{
						writer.WriteAttributeString("overload", "Overload:" + parentType.FullyQualifiedName + "." + (this.OperatorIdentifier.IndexOf('`') > 0 ? this.OperatorIdentifier.Substring(0, this.OperatorIdentifier.IndexOf('`')) : this.OperatorIdentifier));
					}
				}
			}
			
			writer.WriteEndElement();
			
			// write <proceduredata parameter
			
			writer.WriteStartElement("proceduredata");
			
			if(this.IsAbstract || parentType is IInterface)
			{
				writer.WriteAttributeString("abstract", "true");
			}
			
			writer.WriteAttributeString("virtual", (this.IsVirtual || parentType is IInterface).ToString().ToLower(CultureInfo.InvariantCulture));
			
			writer.WriteEndElement();
			
			if(this.TypeParameters != null)
			{
				if(this.TypeParameters.Count > 0)
				{
					writer.WriteStartElement("templates");
					
					this.TypeParameters.WriteReflectionInfo(method, writer, false);
					
					writer.WriteEndElement();
				}
			}
			
			if(this.Parameters != null)
			{
				this.Parameters.WriteReflectionInfo(writer);
			}
			
			if(this.ReturnType != null)
			{
				if(this.ReturnType.FullyQualifiedName != "System.Void")
				{
					writer.WriteStartElement("returns");
					this.ReturnType.WriteReflectionInfo(writer, this, parentType as ITypeParameters, true);
					writer.WriteEndElement();
				}
			}
		
			// write <containers parameter
				
			writer.WriteStartElement("containers");
			
			if(CompilationUnitStore != null)
			{
				if(CompilationUnitStore.Project != null)
				{
					// write <library parameter
					writer.WriteStartElement("library");
					writer.WriteAttributeString("assembly", CompilationUnitStore.Project.Name);
					writer.WriteAttributeString("module", CompilationUnitStore.Project.Name);
					// Any output type other than Library is reported as WindowsApplication.
					if(CompilationUnitStore.Project.OutputType == ProjectOutputType.Library) {
						writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
					} else {
						writer.WriteAttributeString("kind", "WindowsApplication");
					}
					writer.WriteEndElement();
				}
			}
			
			if(parentType != null)
			{
				if(parentType.TypeDeclarations != null)
				{
					if(parentType.TypeDeclarations.Count > 0)
					{
						if(parentType.TypeDeclarations[0].NamespaceDeclaration != null)
						{
							// write <namespace parameter
							writer.WriteStartElement("namespace");
							
							writer.WriteAttributeString("api", "N:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.TypeDeclarations[0].NamespaceDeclaration.FullyQualifiedName));
							
							writer.WriteEndElement();
						}
					}
				}
			}
			
			// write <type parameter
			writer.WriteStartElement("type");
			
			if(this.Parent != null)
			{
				writer.WriteAttributeString("api", "T:" + this.Parent.FullyQualifiedName);
			}
			
			writer.WriteAttributeString("ref", this.Parent is IStruct ? "false" : "true");
			
			writer.WriteEndElement();
			
			writer.WriteEndElement();
			
			// Attribute data goes after the closed memberdata and containers elements and before
			// the file element.
			ReflectionMemberBase.WriteAttributesInfo(writer, this);

			
			// write <file parameter
			writer.WriteStartElement("file");
			
			// MemberName builds a readable file name; every other naming method uses the absolute
			// hash of ReflectionName.
			if(method == HelpFileNamingMethod.MemberName)
			{
				// All overloads share this base, so a second op_Addition finds the first one's
				// entry. MakeUniqueFileName is then reapplied until the table holds no match.
				string fileName = GetInternalReflectionName();
	
				if(fileNameHashtable != null)
				{
					if(fileNameHashtable.ContainsKey(fileName))
					{
						while(fileNameHashtable.ContainsKey(fileName))
						{
							fileName = MakeUniqueFileName(fileName);
						}
						
						// The configured length limit is consulted only after a collision was
						// resolved. When the property is unset it falls back to a default
						// constant.
						IPropertyService property = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
						
						if(fileName.Length > property.GetProperty("UseHashedMethodNameIfExceeds", TalreLio.Core.Constants.Property.HashedMethodNameDefaultLength))
						{
							method = HelpFileNamingMethod.HashedMemberName;
						}
					}
				}
				
				if(fileNameHashtable != null)
				{
					// Reserves the name so later members collide with it. Hashtable.Add throws on
					// a duplicate key, and the loop above ensures the key is new.
					fileNameHashtable.Add(fileName, null);
				}
				
				// When this name under the temp folder would reach 260 characters or more, the
				// hash of ReflectionName is written instead of the readable name.
				if(Path.Combine(Path.GetTempPath(), String.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(fileName))).Length >= 260)
				{
					writer.WriteAttributeString("name", Math.Abs(this.ReflectionName.GetHashCode()).ToString());
				}
				else
				{
					writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(fileName));
				}
			}
			else
			{
				// Hashing the full ReflectionName, parameters included, gives overloads different
				// names without consulting the hashtable.
				writer.WriteAttributeString("name", Math.Abs(this.ReflectionName.GetHashCode()).ToString());
			}
			
			writer.WriteEndElement();
		}
	}
}
