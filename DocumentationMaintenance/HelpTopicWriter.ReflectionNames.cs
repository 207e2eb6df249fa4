using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Contains utilitiy functions for the CodeObjectModel.
	/// </summary>
	internal static partial class HelpTopicWriter
	{
		#region Methods

        // Public Methods

		/// <summary>
		/// Retrieves the reflection name of a given <see cref="CodeFunction"/> without the parameters.
		/// </summary>
		/// <param name="object">A <see cref="CodeFunction"/> object.</param>
		/// <param name="language">Language of the member.</param>
		/// <returns>
		/// The reflection name without parameters.
		/// </returns>
		public static string GetReflectionNameWithoutParameters(CodeFunction @object, CodeLanguage language)
		{
			var result = new StringBuilder();
			try
			{
				var tmp = new StringBuilder();
                // build name
				tmp = AppendCrefTarget(tmp, @object.Parent, language);
				// With an empty parent target only the prefix precedes the name, so no leading dot
				// is written.
				if(tmp.Length > 0)
				{
					result = tmp;
					result.Insert(0, PrefixByType[typeof(CodeFunction)]);
					result.Append('.');
				}
				else
					result.Append(PrefixByType[typeof(CodeFunction)]);
				
				// is constructor
				try
				{
					// FunctionKind is a flag set, so the constructor bit is tested on its own;
					// constructors are written as "#ctor" instead of their name.
					if(((int)@object.FunctionKind & (int)vsCMFunction.vsCMFunctionConstructor) == (int)vsCMFunction.vsCMFunctionConstructor)
						result.Append("#ctor");
                    else if (language == CodeLanguage.Basic)
					{
						// Generic VB names are cut at "(Of ", e.g. "Map(Of T)" becomes "Map"; C#
						// names are cut at '<'. A marker at index 0 leaves the name whole.
						result.Append((@object.Name.IndexOf("(Of ", StringComparison.Ordinal) > 0) 
						              ? @object.Name.Substring(0, @object.Name.IndexOf("(Of ", StringComparison.Ordinal)) 
						              : @object.Name);
					}
					else
						result.Append((@object.Name.IndexOf('<') > 0) 
						              ? @object.Name.Substring(0, @object.Name.IndexOf('<')) 
						              : @object.Name);
				}
				catch(Exception)
				{
                    //Ignore and append name of CodeFunction.
                    result.Append(@object.Name);
				}
			}
			catch(Exception e)
			{
				// On failure the partly built text is returned, possibly empty.
				UnhandledExceptionManager.LogExceptionHandler("ReflectionNameWithoutParameters error:", e);
			}
			return result.ToString();
		}

        /// <summary>
        /// Retrieves the reflection name of a given <see cref="CodeVariable"/>.
        /// </summary>
        /// <param name="object">A <see cref="CodeVariable"/> object.</param>
        /// <param name="language">Language of the member.</param>
        /// <returns>
        /// The reflection name.
        /// </returns>
        public static string GetReflectionName(CodeVariable @object, CodeLanguage language)
		{
			var result = new StringBuilder();
			AppendCrefTarget(result, @object.Parent, language);
			if(result.Length > 0)
				result.Append('.');
			// The prefix is inserted after the parent target is built, so it ends up in front of
			// the whole string.
			result.Insert(0, PrefixByType[typeof(IField)]);
			result.Append(@object.Name);
			return result.ToString();
		}

		/// <summary>
		/// Retrieves the reflection name of a given <see cref="CodeDelegate"/>.
		/// </summary>
		/// <param name="object">A <see cref="CodeDelegate"/> object.</param>
		/// <param name="language">Language of the member.</param>
		/// <returns>
		/// The reflection name.
		/// </returns>
		public static string GetReflectionName(CodeDelegate @object, CodeLanguage language)
		{
			var result = new StringBuilder();
			if(@object != null)
			{
				// A null element yields an empty string rather than an exception.
				AppendCrefTarget(result, @object, language).Insert(0, PrefixByType[typeof(IType)]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Retrieves the reflection name of a given <see cref="CodeEnum"/>.
		/// </summary>
		/// <param name="object">A <see cref="CodeEnum"/> object.</param>
		/// <param name="language">Language of the member.</param>
		/// <returns>
		/// The reflection name.
		/// </returns>
		public static string GetReflectionName(CodeEnum @object, CodeLanguage language)
		{
			var result = new StringBuilder();
			if(@object != null)
			{
				AppendCrefTarget(result, @object, language).Insert(0, PrefixByType[typeof(IType)]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Retrieves the reflection name of a given <see cref="CodeClass2"/>.
		/// </summary>
		/// <param name="object">A <see cref="CodeClass2"/> object.</param>
		/// <param name="language">Language of the member.</param>
		/// <returns>
		/// The reflection name.
		/// </returns>
		public static string GetReflectionName(CodeClass2 @object, CodeLanguage language)
		{
			var result = new StringBuilder();
			if(@object != null)
			{
				AppendCrefTarget(result, @object, language).Insert(0, PrefixByType[typeof(IType)]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Retrieves the reflection name of a given <see cref="CodeInterface2"/>.
		/// </summary>
		/// <param name="object">A <see cref="CodeInterface2"/> object.</param>
		/// <param name="language">Language of the member.</param>
		/// <returns>
		/// The reflection name.
		/// </returns>
		public static string GetReflectionName(CodeInterface2 @object, CodeLanguage language)
		{
			var result = new StringBuilder();
			if(@object != null)
			{
				AppendCrefTarget(result, @object, language).Insert(0, PrefixByType[typeof(IType)]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Retrieves the reflection name of a given <see cref="CodeStruct2"/>.
		/// </summary>
		/// <param name="object">A <see cref="CodeStruct2"/> object.</param>
		/// <param name="language">Language of the member.</param>
		/// <returns>
		/// The reflection name.
		/// </returns>
		public static string GetReflectionName(CodeStruct2 @object, CodeLanguage language)
		{
			var result = new StringBuilder();
			if(@object != null)
			{
				AppendCrefTarget(result, @object, language).Insert(0, PrefixByType[typeof(IType)]);
			}
			return result.ToString();
		}

        /// <summary>
        /// Retrieves the reflection name of the type declaring a given <see cref="ITypeDeclaration"/>.
        /// </summary>
        /// <param name="object">A <see cref="ITypeDeclaration"/> object.</param>
        /// <param name="language">Language of the member.</param>
        /// <returns>
        /// The reflection name.
        /// </returns>
        public static string GetReflectionName(ITypeDeclaration @object, CodeLanguage language)
        {
            var result = new StringBuilder();

            // Names the declaring type, not the declaration itself; empty when there is no parent.
            IType parentType = @object.Parent;
            if (parentType != null)
            {
                AppendCrefTarget(result, 
                                 parentType, 
                                 language).Insert(0, PrefixByType[typeof(IType)]);
            }
            
            return result.ToString();    
        }

        /// <summary>
        /// Retrieves the reflection name of a given <see cref="IField"/>.
        /// </summary>
        /// <param name="object">A <see cref="IField"/> object.</param>
        /// <param name="language">Language of the member.</param>
        /// <returns>
        /// The reflection name.
        /// </returns>
        public static string GetReflectionName(IField @object, CodeLanguage language)
		{
            var result = new StringBuilder();
            AppendCrefTarget(result,
                             @object.Parent,
                             language).Insert(0, PrefixByType[typeof(IField)])
                                      .Append('.').Append(@object.Name);
            
            return result.ToString();
		}

        /// <summary>
        /// Retrieves the reflection name of a given <see cref="IEvent"/>.
        /// </summary>
        /// <param name="object">A <see cref="IEvent"/> object.</param>
        /// <param name="language">Language of the member.</param>
        /// <returns>
        /// The reflection name.
        /// </returns>
        public static string GetReflectionName(IEvent @object, CodeLanguage language)
		{
            var result = new StringBuilder();
            AppendCrefTarget(result,
                             @object.Parent,
                             language).Insert(0, PrefixByType[typeof(IEvent)])
                                      .Append('.').Append(@object.Name);
            
            return result.ToString();
		}

		public static IReturnType ParseReturnTypeSafe(string typeName, 
                                                      ProjectLanguage language)
		{
            IReturnType retval = null;
		    string firstError = null;

		    try
		    {
		        // Makes parser failures surface as exceptions here so the retry below can run; the
		        // finally block resets the flag even when both attempts fail.
		        UnhandledExceptionManager.ThrowExceptionOut = true;
		        var parserService =
		            (IParserService) ServiceManager.Services.GetService(typeof (IParserService));
				try
				{
                    retval = parserService.ParseReturnType(typeName + " ", language);
				}
				catch (Exception e)
				{
		            firstError = e.ToString();
                    // Retries with the other language; any language other than CSharp is retried
                    // as CSharp.
                    retval = parserService.ParseReturnType(typeName + " ", 
                                                            language == ProjectLanguage.CSharp 
                                                                ? ProjectLanguage.VisualBasic 
                                                                : ProjectLanguage.CSharp);
				}
		    }
		    catch (Exception ex)
		    {
		        // When both attempts fail, the first attempt's error is logged, since it refers to
		        // the caller's own language.
		        if (firstError != null)
		            UnhandledExceptionManager.LogHandler("UpdateCRefs->ParseReturnType error: " + typeName + ", " + firstError);
                else
                    UnhandledExceptionManager.LogHandler("UpdateCRefs->ParseReturnType error: " + typeName + ", " + ex);
            }
            finally
            {
                UnhandledExceptionManager.ThrowExceptionOut = false;                
            }
            // Null whenever the service lookup or both parse attempts fail.
            return retval;
        }

        /// <summary>
        /// Retrieves the reflection name of a given <see cref="IMethod"/>.
        /// </summary>
        /// <param name="object">A <see cref="IMethod"/> object.</param>
        /// <param name="language">Language of the member.</param>
        /// <returns>
        /// The reflection name.
        /// </returns>
        public static string GetReflectionName(IMethod @object, CodeLanguage language)
        {
            var result = new StringBuilder();
			try
			{
                AppendCrefTarget(result, 
                                 @object.Parent, 
                                 language).Insert(0, PrefixByType[typeof(IMethod)])
                                          .Append('.').Append(@object.Name);
                ParameterCollection parameter = @object.Parameters;
                if (parameter != null)
                {
                    // Parentheses are added only when there are parameters, so a parameterless
                    // method ends with its bare name.
                    if (parameter.Count > 0)
                    {
                        result.Append('(');
                            // Type arguments of both the declaring type and the method are passed
                            // along for writing the parameter types.
                            string[] tmpTypeParameterDeclaration = GetTypeArguments(@object.Parent,
                                                                                    language);
                            string[] declaringMethodArguments = GetMethodTypeArguments(@object,
                                                                                       language);
                            
                            AppendParameterCollection(result, parameter, tmpTypeParameterDeclaration, declaringMethodArguments, language).Append(')');
                    }
                }
			}
			catch (Exception e)
			{
                // On failure the partly built name is returned, which may lack its parameter list.
                UnhandledExceptionManager.LogExceptionHandler("GetReflectionName error:", e);
			}                       			                                                     
			return result.ToString();    
        }

        // Internal Methods

		internal static void WriteNamespaceTopic(HelpFileNamingMethod helpFileNaming, string name, Collection<CodeNamespace> elements, XmlWriter writer, CodeLanguage language)
		{
			// The writer must already be inside an open element, since the id is written as an
			// attribute on it.
			writer.WriteAttributeString("id", name);
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			// WriteFullEndElement writes an explicit closing tag instead of a self-closing one.
			writer.WriteFullEndElement();
			writer.WriteStartElement("apidata");
			// Drops the first two characters of the id and turns "::" separators into "."; name
			// must have at least two characters or Substring throws.
			writer.WriteAttributeString("name", name.Substring(2).Replace("::", "."));
			writer.WriteAttributeString("group", "namespace");
			writer.WriteFullEndElement();
			writer.WriteStartElement("elements");
			foreach (CodeNamespace element in elements)
			{
				// Duplicates are filtered by FullName only within one CodeNamespace; a type seen
				// under another element of the collection is written again.
				var alreadySavedElements = new Dictionary<string, string>(element.Members.Count);
				foreach (CodeElement childElement in element.Members)
				{
					if (!alreadySavedElements.ContainsKey(childElement.FullName))
					{
						WriteTypeElement(childElement, writer);
						alreadySavedElements.Add(childElement.FullName, childElement.FullName);
					}
				}
				alreadySavedElements.Clear();
			}

			writer.WriteFullEndElement();
			writer.WriteStartElement("file");
			if (helpFileNaming == HelpFileNamingMethod.MemberName)
			{
				// The readable file name is used only while the full path under the temp folder
				// stays below 260 characters, the usual Windows path limit; longer paths fall back
				// to a hashed name.
				if (Path.Combine(Path.GetTempPath(), string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(name.Substring(2)))).Length >= 260)
				{
					// String.GetHashCode is not guaranteed stable across .NET versions or between
					// 32- and 64-bit processes, so the hashed file name can differ between them.
					int hash = Math.Abs(name.Substring(2).GetHashCode());
					writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(hash.ToString()));
				}
				else
				{
					writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(name.Substring(2)));
				}
			}
			else
			{
			    // Any naming method other than Collision always uses the hashed name, however
			    // short the namespace is.
			    int hash = Math.Abs(name.Substring(2).GetHashCode());
			    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(hash.ToString()));
			}
			writer.WriteFullEndElement();
		}

        // Private Methods

        private static void WriteTypeElement(CodeElement element, XmlWriter writer)
        {
            // Only type elements are written; nested classes, interfaces and structs are followed
            // recursively, but nested delegates and enums are not.
            if (element is CodeClass || element is CodeInterface || element is CodeStruct || element is CodeDelegate || element is CodeEnum)
            {
                writer.WriteStartElement("element");
                writer.WriteAttributeString("api", "T:" + (element.FullName.Replace("::", ".")));
                writer.WriteFullEndElement();

                if (element is CodeClass || element is CodeInterface || element is CodeStruct)
                {
                    // Members is read by reflection because CodeElement itself does not expose it;
                    // elements without it yield null and are skipped.
                    var members = ReflectionUtility.GetProperty("Members", element) as CodeElements;
                    if (members != null)
                    {
                        foreach (CodeElement member in members)
                        {
                            if (member is CodeClass || member is CodeInterface || member is CodeStruct)
                                WriteTypeElement(member, writer);
                        }
                    }
                }
            }
        }

		#endregion Methods
	}
}
