/*
 * Releases, serializes and renders return-type references. PartialCleanup and Cleanup release
 * child collections, and Serialize writes the Identifiers, ArgumentList and generic arguments to a
 * binary stream. WriteReflectionInfo writes XML, BuildParameterReflectionName writes a
 * documentation-ID string, and GetFullReflectionName writes a readable C# or Visual Basic string.
 * All three writers nest their output the same way: array wrappers outermost, then Nullable, then
 * either a generic-parameter reference by position or the type name with each generic argument
 * written by recursion. The position is looked up first against the owner, then against the type
 * that holds the owning member.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal abstract partial class ReturnTypeBase : IReturnType
	{
		/// <summary>
		/// Each non-null child collection gets its own PartialCleanup, but unlike Cleanup the
		/// fields keep their collections.
		/// </summary>
		public void PartialCleanup()
		{
			if (this.Identifiers != null)
			{
				this.Identifiers.PartialCleanup();
			}

			if (this.ArgumentList != null)
			{
				this.ArgumentList.PartialCleanup();
			}

			if (this.genericArguments != null)
			{
				this.genericArguments.PartialCleanup();
			}
		}

		public void Cleanup()
		{
			if (this.Identifiers != null)
			{
				this.Identifiers.Cleanup();
				// Identifiers is swapped for an empty collection, so it stays non-null if it was
				// non-null before; ArgumentList and the generic arguments become null instead.
				this.Identifiers = new IdentifierCollection();
			}

			if (this.ArgumentList != null)
			{
				this.ArgumentList.Cleanup();
				this.ArgumentList = null;
			}

			if (this.genericArguments != null)
			{
				this.genericArguments.Cleanup();
				this.genericArguments = null;
			}
			
			// These two are cleared whether or not the collections above existed.
			this.ParentType = null;
			this.ArrayDimensions = null;
		}

		/// <summary>
		/// Identifiers and ArgumentList are written and then released; generic arguments are
		/// written but kept.
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			// The parts are written in the order Identifiers, ArgumentList, generic arguments, and
			// a reader must read them in that order; nothing is written here for a part that is
			// null.
			if (this.Identifiers != null)
			{
				this.Identifiers.Serialize(writer);
				this.Identifiers = null;
			}

			if (this.ArgumentList != null)
			{
				this.ArgumentList.Serialize(writer);
				this.ArgumentList = null;
			}

			if (this.genericArguments != null)
			{
				this.genericArguments.Serialize(writer);				
			}
		}

		/// <summary>
		/// Writes nested XML: one arrayOf element per dimension, with rank 1 when the rank is not
		/// positive, then Nullable`1 as a wrapper, then a template or type element. The closing
		/// elements at the end must match these openings one for one.
		/// </summary>
		public void WriteReflectionInfo(XmlWriter writer, IReturnTypeContent returnTypeOwner, ITypeParameters parentTypeParameters, bool includeTypeParameters)
		{
			// ArrayCount only gates the loop; one arrayOf is opened per ArrayDimensions entry, so
			// dimensions {2, 0} give an arrayOf with rank 2 wrapping an arrayOf with rank 1.
			if (this.ArrayCount > 0)
			{
				int acount = this.ArrayDimensions.Length;
				for (int i = 0; i < acount; i++)
				{
					writer.WriteStartElement("arrayOf");
					int rank = this.ArrayDimensions[i];
					if (rank > 0)
					{
						writer.WriteAttributeString("rank", rank.ToString());
					}
					else
					{
						writer.WriteAttributeString("rank", "1");
					}
				}
			}

			if (this.IsNullable)
			{
				// The wrapper opens two elements, type and specialization, which the pair of
				// WriteEndElement calls after the body closes.
				writer.WriteStartElement("type");
				writer.WriteAttributeString("api", "T:System.Nullable`1");
				writer.WriteAttributeString("ref", "false");
				writer.WriteStartElement("specialization");
			}

			ITypeParameters ownerTypeParameters = null;

			int position = -1;

			if (returnTypeOwner != null)
			{
				// With an owner, the instance overload supplies both the position and the type
				// parameters that matched.
				position = this.GetGenericParameterPosition(returnTypeOwner, out ownerTypeParameters);
			}
			else
			{
				// With no owner, only the given type's own parameters are searched, and the match
				// is case-sensitive.
				position = GetGenericParameterPosition(parentTypeParameters, null, this, true);
				// ownerTypeParameters is set only on a match, so the template below gets an api
				// attribute only when the matching list is known.
				ownerTypeParameters = (position >= 0 ? parentTypeParameters : null);
			}

			if (position >= 0)
			{
				// A generic parameter is written as a template with its name and index instead of
				// a type.
				writer.WriteStartElement("template");
				
				writer.WriteAttributeString("name", this.Name);
				writer.WriteAttributeString("index", position.ToString());

				if (ownerTypeParameters != null)
				{
					if (ownerTypeParameters is IMethod)
					{					
						// When the method belongs to a delegate, the api is the delegate type's
						// reflection name rather than the method's.
						if (((IMethod)ownerTypeParameters).Parent is IDelegate)
						{
							writer.WriteAttributeString("api", ((IClassBase)((IMethod)ownerTypeParameters).Parent).ReflectionName);
						}
						else if (ownerTypeParameters is IMethod)
						{
							writer.WriteAttributeString("api", ((IMethod)ownerTypeParameters).ReflectionName);
						}
					}
					else if (ownerTypeParameters is IClassBase)
					{
						writer.WriteAttributeString("api", ((IClassBase)ownerTypeParameters).ReflectionName);
					}
				}

				writer.WriteEndElement();
			}
			else
			{
				writer.WriteStartElement("type");

				IClassBase existingType = this.FindType(returnTypeOwner, parentTypeParameters);

				// Array references always write their own reflection name instead of the resolved
				// type's.
				if (existingType != null && this.ArrayCount == 0)
				{
					writer.WriteAttributeString("api", existingType.ReflectionName);
				}
				else
				{
					writer.WriteAttributeString("api", this.ReflectionName);
				}

				// Resolved types are written with ref true, while the Nullable wrapper above uses
				// ref false.
				writer.WriteAttributeString("ref", "true");
				
				// Each non-null argument is written inside one specialization element by recursion
				// with the same owner and parent parameters, so an argument that is a type
				// parameter becomes a template.
				if (includeTypeParameters && this.genericArguments != null)
				{
					if (this.genericArguments.Count > 0)
					{
						IClassInterface parentClassInterface = parentTypeParameters as IClassInterface;
						IMember member = returnTypeOwner as IMember;

						writer.WriteStartElement("specialization");

						for (int i = this.genericArguments.Count, j = 0; j < i; j++)
						{
							IReturnType rt = this.genericArguments[j];
							if (rt != null)
							{
								rt.WriteReflectionInfo(writer, returnTypeOwner, parentTypeParameters, includeTypeParameters);
							}
						}

						writer.WriteEndElement();
					}
				}

				writer.WriteEndElement();
			}

			if (this.IsNullable)
			{
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			if (this.ArrayCount > 0)
			{
				int acount = this.ArrayDimensions.Length;
				for (int i = 0; i < acount; i++)
				{
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Builds a documentation-ID parameter type: "`n" for a type parameter, "``n" for a method
		/// parameter, otherwise the name with its backtick arity removed and the arguments in
		/// braces. For example, a nullable Dictionary`2 of int and string gives
		/// "System.Nullable{System.Collections.Generic.Dictionary{System.Int32, System.String}}".
		/// </summary>
		internal string BuildParameterReflectionName(IParameter parameter)
		{
			StringBuilder refName = new StringBuilder();

			if (this.IsNullable)
			{
				refName.Append("System.Nullable{");
			}

			ITypeParameters argumentsTypeParameters = null;

			// A match against a type's parameters gives a single backtick and any other match
			// gives two: T at index 0 of a class gives "`0", and U at index 1 of a method gives
			// "``1".
			int position = this.GetGenericParameterPosition(parameter, out argumentsTypeParameters);

			if (position >= 0)
			{
				refName.Append((argumentsTypeParameters is IType ? "`" : "``") + position.ToString());				
			}
			else if (position < 0) // maybe it it a generic argument of a nested class
			{
				// With no parent member and no match, no name is appended, and only the Nullable
				// and array parts are written.
				if (parameter.Parent != null)
				{
					// The second lookup checks the type that holds the member, matches
					// case-sensitively, and always uses the single-backtick form.
					position = GetGenericParameterPosition(parameter.Parent.Parent as IClassInterface, null, this, true);

					if (position >= 0)
					{
						refName.Append("`" + position.ToString());
					}
					else
					{
						string fqn = this.FullyQualifiedName;

						if (fqn != null)
						{
							int bctState = fqn.LastIndexOf('`');
							int dotState = fqn.LastIndexOf('.');
							// The arity is removed only when the backtick follows the last dot, so
							// "N.List`1" becomes "N.List".
							if (bctState > 0 && bctState > dotState)
							{
								fqn = fqn.Substring(0, bctState);
							}
							
							refName.Append(fqn);
						}

						if (this.genericArguments != null)
						{
							if (this.genericArguments.Count > 0)
							{								
								IMember genMember = parameter.Parent;
								if (genMember != null)
								{
									if (genMember.Unit != null)
									{
										if (genMember.Unit.Project != null)
										{
											bool isCaseSensitive = genMember.Unit.Project.CaseSensitive;
										}
									}
								}


								// Each argument is built from the same parameter, so an argument
								// that is a type parameter becomes "`n" or "``n" inside the
								// braces.
								refName.Append("{");								
								
								for (int i = this.genericArguments.Count, j = 0; j < i; j++)
								{
									IReturnType rt = this.genericArguments[j];
									if (rt != null)
									{
										refName.Append(((ReturnTypeBase)rt).BuildParameterReflectionName(parameter));

										if (j != i - 1)
										{
											refName.Append(", ");
										}
									}
								}
								
								refName.Append("}");
							}
						}
					}
				}
			}

			if (this.IsNullable)
			{
				refName.Append("}");
			}

			// Only the number of dimensions is written; a rank-2 entry still gives one "[]".
			if (this.ArrayCount > 0)
			{
				for (int i = this.ArrayDimensions.Length, j = 0; j < i; j++)
				{
					refName.Append("[]");
				}
			}

			return refName.ToString();
		}

		/// <summary>
		/// Same as above, but uses the readable parameter names and language syntax: "&lt;...&gt;"
		/// and "[]" for C#, "(Of ...)" and "()" for Visual Basic.
		/// </summary>
		public string GetFullReflectionName(IMember parentMember)
		{
			StringBuilder refName = new StringBuilder();

			if (this.IsNullable)
			{
				refName.Append("System.Nullable");

				if (!IsVBProject(parentMember))
				{
					refName.Append("<");
				}
				else
				{
					refName.Append("(Of ");
				}
			}

			ITypeParameters argumentsTypeParameters = null;

			// Type-parameter names are preferred here, and the backtick forms are used only when
			// GetGenericParameterName finds no name.
			int position = this.GetGenericParameterPosition(parentMember, out argumentsTypeParameters);

			if (position >= 0)
			{
				string genArgName = GetGenericParameterName(argumentsTypeParameters, position);
				if (genArgName != null)
				{
					refName.Append(genArgName);
				}
				else if (argumentsTypeParameters is IType)
				{
					refName.Append("`" + position.ToString());
				}
				else
				{
					refName.Append("``" + position.ToString());
				}
			}
			else if (position < 0 && parentMember != null) // maybe it it a generic argument of a nested class
			{
				// This fallback needs a non-null parentMember; when it is null and nothing
				// matched, no type name is appended.
				position = GetGenericParameterPosition(parentMember.Parent as IClassInterface, null, this, true);

				if (position >= 0)
				{
					string genArgName = GetGenericParameterName(parentMember.Parent as IClassInterface, position);
					if (genArgName != null)
					{
						refName.Append(genArgName);
					}
					else
					{
						refName.Append("`" + position.ToString());
					}
				}
				else
				{
					string fqn = this.FullyQualifiedName;

					if (fqn != null)
					{
						int bctState = fqn.LastIndexOf('`');
						int dotState = fqn.LastIndexOf('.');
						// A backtick at index 0 is kept, so only an arity after the last dot is
						// stripped.
						if (bctState > 0 && bctState > dotState)
						{
							fqn = fqn.Substring(0, bctState);
						}
						refName.Append(fqn);
					}

					if (this.genericArguments != null)
					{
						if (this.genericArguments.Count > 0)
						{
							if (parentMember.Unit != null)
							{
								if (parentMember.Unit.Project != null)
								{
									bool isCaseSensitive = parentMember.Unit.Project.CaseSensitive;
								}
							}

							// If position 0 is resolved to a parameter named T, a List`1 with that
							// argument gives "List<T>" in C# and "List(Of T)" in Visual Basic.
							if (!IsVBProject(parentMember))
							{
								refName.Append("<");
							}
							else
							{
								refName.Append("(Of ");
							}							
													
							for (int i = this.genericArguments.Count, j = 0; j < i; j++)
							{
								IReturnType rt = this.genericArguments[j];
								if (rt != null)
								{
									refName.Append(rt.GetFullReflectionName(parentMember));

									if (j != i - 1)
									{
										refName.Append(", ");
									}
								}
							}

							if (!IsVBProject(parentMember))
							{
								refName.Append(">");
							}
							else
							{
								refName.Append(")");
							}	
						}
					}
				}
			}

			if (this.IsNullable)
			{
				if (!IsVBProject(parentMember))
				{
					refName.Append(">");
				}
				else
				{
					refName.Append(")");
				}
			}

			if (this.ArrayCount > 0)
			{
				for (int i = this.ArrayDimensions.Length, j = 0; j < i; j++)
				{
					// Visual Basic writes "()" for each dimension where C# writes "[]".
					if (!IsVBProject(parentMember))
					{
						refName.Append("[]");
					}
					else
					{
						refName.Append("()");
					}
				}
			}

			return refName.ToString();
		}

		/// <summary>
		/// Any null along the member, project file and project chain gives false, so C# syntax is
		/// the default.
		/// </summary>
		private bool IsVBProject(IMember member)
		{
			if (member != null && member.ProjectFile != null)
			{
				if (member.ProjectFile.Project != null)
				{
					if (member.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns null when the position is out of range, and the caller then falls back to the
		/// "`n" form.
		/// </summary>
		private string GetGenericParameterName(ITypeParameters ownerTypeParameters, int position)
		{
			if (position >= 0)
			{
				if (ownerTypeParameters.TypeParameters != null)
				{
					// A position past the end of the list gives null rather than an exception.
					if (ownerTypeParameters.TypeParameters.Count > position)
					{
						return ownerTypeParameters.TypeParameters[position].Name;
					}
				}
			}

			return null;
		}
	}
}
