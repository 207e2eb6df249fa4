/*
 * Wraps the EnvDTE automation code model with helpers for a documentation tool. They locate
 * projects, open documents and the code element at a cursor or region, build type names and
 * documentation IDs, and read parameter kinds, property accessors, access levels and generic
 * parameters. They also walk base types and implemented interfaces to find the member that a
 * constructor or member inherits from. Tree lookups over project folders, namespaces, nested
 * types, partial-class parts and base types are recursive and return the first match in visiting
 * order. Most code-model property reads are wrapped so that a throwing read counts as absent, and
 * many failures are logged through UnhandledExceptionManager. The IDE object is fetched from the
 * ambience add-in service on each call, and late-bound reflection with a strict nested binder
 * reaches the C++ code model for doc comments and header start points.
 */
using System;
using System.Collections.Generic;
using EnvDTE80;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using System.Collections;
using System.Runtime.InteropServices;
using TalreLio.Core;
using TalreLio.GhostDoc;
using TalreLio.Parser.Services;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Holds no state apart from the readonly separator array, so its methods can be called in any
	/// order.
	/// </summary>
	internal static class CodeDomHelper
	{
		/// <summary>
		/// Used with RemoveEmptyEntries when splitting generic argument text, so "T, U" yields "T"
		/// and "U" and the space after the comma leaves no empty entry.
		/// </summary>
		private static readonly char[] GenericArgumentSeparators = new char[]{',', ' '};
		
		#region [ Shared methods ]

		/// <summary>
		/// Returns an empty string for a null reference. Array types recurse on the element type
		/// and append "[]", so an array of int gives "int" + "[]" = "int[]". Other kinds use the
		/// code model's AsString text.
		/// </summary>
		internal static string GetTypeName(EnvDTE.CodeTypeRef typeRef)
		{
			if (typeRef == null)
			{
				return string.Empty;
			}

			string typeName = null;
			if (typeRef.TypeKind != vsCMTypeRef.vsCMTypeRefArray)
			{
				typeName = typeRef.AsString;

				if (!string.IsNullOrEmpty(typeName))
				{
					// A trailing reference marker is escaped for XML. With "int &", the last two
					// characters are dropped and "&amp;" is appended, giving "int&amp;".
					if (typeName.Trim().EndsWith("&"))
					{
						typeName = typeName.Trim().Substring(0, typeName.Trim().Length - 2) + "&amp;";
					}
				}

				return typeName;
			}

			return GetTypeName(typeRef.ElementType) + "[]";
		}

		/// <summary>
		/// Only functions, variables, properties and events are handled; any other kind, or any
		/// failure, yields null. A failing Parent read on a property is swallowed silently, while
		/// failures for the other kinds are logged.
		/// </summary>
		internal static CodeElement GetDeclaringType(CodeElement element)
		{
			object parent = null;
			
			try
			{
				switch (element.Kind)
				{
					case vsCMElement.vsCMElementFunction:
						parent = (element as CodeFunction).Parent;
						break;
					case vsCMElement.vsCMElementVariable:
						parent = (element as CodeVariable).Parent;
						break;
					case vsCMElement.vsCMElementProperty:
						try
						{
							parent = (element as CodeProperty).Parent;
						}
						catch (Exception)
						{
						}
						break;
					case vsCMElement.vsCMElementEvent:
						parent = (element as CodeEvent).Parent;
						break;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("GetDeclaringType",
					ex);
			}
			
			if (parent == null)
			{
				return null;
			}

			// The parent is returned only when it is itself a CodeElement; a parent that is some
			// other object gives null.
			CodeElement declaringType = null;
			
			try
			{
				declaringType = parent as CodeElement;
			}
			catch
			{
			}

			return declaringType;
		}

		/// <summary>
		/// Walks the top-level projects of the open solution and returns the first whose FullName
		/// equals projectFullName, compared case-insensitively in the current culture. Null is
		/// returned when there is no IDE object, no solution, no projects or no match.
		/// </summary>
		internal static EnvDTE.Project FindProjectByName(string projectFullName)
		{
			_DTE dte =
				((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).ApplicationObject;

			if (dte != null)
			{
				Solution solution = DTEWrapper.GetSolution(dte);

				if (solution != null)
				{
					EnvDTE.Projects projects = solution.Projects;
					
					if (projects != null)
					{
						if (projects.Count > 0)
						{
							IEnumerator enumerator = null;
							
							// If the enumerator cannot be created, it stays null and nothing is
							// searched.
							try
							{
								enumerator = projects.GetEnumerator();
							}
							catch (NullReferenceException)
							{
							}
							
							if (enumerator != null)
							{
								try
								{
									while (enumerator.MoveNext())
									{
										EnvDTE.Project project = enumerator.Current as EnvDTE.Project;

										if (project != null)
										{
											string projectKind = string.Empty;

											try
											{
												projectKind = project.Kind;
											}
											catch (Exception)
											{
											}

											// Projects of this kind are never matched themselves.
											// Their items are searched through the private
											// overload, and if nothing is found there the loop
											// moves on to the next top-level project.
											if (projectKind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
											{
												EnvDTE.Project foundProject = FindProjectByName(project,
													projectFullName);

												if (foundProject != null)
												{
													return foundProject;
												}

												continue;
											}
											
											if (project.FullName != null)
											{
												if (project.FullName.Equals(projectFullName,
													StringComparison.CurrentCultureIgnoreCase))
												{
													return project;
												}
											}
										}
									}
								}
								catch (Exception exception)
								{
									// Any failure during enumeration is logged and ends the
									// search, so the method then returns null even if a later
									// project would have matched.
									UnhandledExceptionManager.LogExceptionHandler(exception);
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Searches the items of a container project for a matching sub-project and descends into
		/// nested containers of the same kind. A failure on one item is logged, and the loop
		/// continues with the next index.
		/// </summary>
		private static EnvDTE.Project FindProjectByName(EnvDTE.Project solutionFolder,
			string projectFullName)
		{
			ProjectItems projectItems = solutionFolder.ProjectItems;
			
			if (projectItems != null)
			{
				// Automation collections are indexed from 1. The count is read once before the
				// loop, so the loop covers only the items present when it starts.
				for (int count = projectItems.Count, index = 1;
					index <= count;
					index++)
				{
					try
					{
						EnvDTE.ProjectItem projectItem = projectItems.Item(index);
						
						if (projectItem != null)
						{
							EnvDTE.Project subProject = projectItem.SubProject;

							if (subProject != null)
							{
								string projectKind = string.Empty;

								try
								{
									projectKind = subProject.Kind;
								}
								catch (Exception)
								{
								}
								
								if (projectKind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
								{
									EnvDTE.Project foundProject = FindProjectByName(subProject,
										projectFullName);
									
									if (foundProject != null)
									{
										return foundProject;
									}

									continue;
								}
								
								if (subProject.FullName != null)
								{
									if (subProject.FullName.Equals(projectFullName,
										StringComparison.CurrentCultureIgnoreCase))
									{
										return subProject;
									}
								}
							}
						}
					}
					catch (Exception exception)
					{
						UnhandledExceptionManager.LogExceptionHandler(exception);
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the ParameterModifier flags as an int with at most one flag set. The kind starts
		/// as In and stays In when the parameter is not a CodeParameter2, when the language is C++,
		/// or when ParameterKind throws NotImplementedException. Otherwise a ref parameter, for
		/// example, yields ParameterModifier.Ref.
		/// </summary>
		internal static int GetParameterModifiers(EnvDTE.CodeParameter parameter,
			CodeLanguage language)
		{
			EnvDTE80.vsCMParameterKind parameterKind = vsCMParameterKind.vsCMParameterKindIn;
			EnvDTE80.CodeParameter2 parameter2 = parameter as EnvDTE80.CodeParameter2;
			
			if (parameter2 != null)
			{
				parameterKind = vsCMParameterKind.vsCMParameterKindIn;

				try
				{
					if (language != CodeLanguage.CPlusPlus)
					{
						parameterKind = parameter2.ParameterKind;
					}
				}
				catch (NotImplementedException)
				{
				}
			}

			ParameterModifier modifiers = ParameterModifier.None;
			
			if (parameterKind == vsCMParameterKind.vsCMParameterKindIn)
			{
				modifiers |= ParameterModifier.In;
			}
			
			if (parameterKind == vsCMParameterKind.vsCMParameterKindOut)
			{
				modifiers |= ParameterModifier.Out;
			}

			if (parameterKind == vsCMParameterKind.vsCMParameterKindRef)
			{
				modifiers |= ParameterModifier.Ref;
			}
			
			if (parameterKind == vsCMParameterKind.vsCMParameterKindOptional)
			{
				modifiers |= ParameterModifier.Optional;
			}

			if (parameterKind == vsCMParameterKind.vsCMParameterKindParamArray)
			{
				modifiers |= ParameterModifier.Params;
			}

			return (int) modifiers;
		}

		/// <summary>
		/// Casts member to CodeFunction, so a non-function argument throws InvalidCastException
		/// here. The search starts with no base type, which makes the private overload begin from
		/// the function's declaring type.
		/// </summary>
		internal static EnvDTE.CodeElement FindBaseConstructor(object member,
			CodeLanguage language)
		{
			return FindBaseConstructor((CodeFunction) member, null,
				language);
		}

		/// <summary>
		/// Lists the full names of the class's base classes, skipping System.Object, followed by
		/// its implemented interfaces. Each name passes through FormatGenericBrackets, so a generic
		/// base such as "Ns.Base&lt;T&gt;" comes back as "Ns.Base{T}" under the default setting. A
		/// null class gives an empty array.
		/// </summary>
		internal static string[] GetBaseTypeFullNames(CodeClass2 codeClass)
		{
			EnvDTE.CodeElements bases = null;
			EnvDTE.CodeElements implementedInterfaces = null;
			
			List<string> names = new List<string>();

			if (codeClass != null)
			{
				bases = codeClass.Bases;
				implementedInterfaces = codeClass.ImplementedInterfaces;
			}

			if (bases != null)
			{
				IEnumerator enumerator = bases.GetEnumerator();
				
				try
				{
					while (enumerator.MoveNext())
					{
						CodeElement element = (CodeElement) enumerator.Current;

						if (element.FullName != "System.Object")
						{
							string typeName = element.FullName;
							FormatGenericBrackets(ref typeName);
							names.Add(typeName);
						}
					}
				}
				finally
				{
					// A non-generic IEnumerator need not be disposable, so it is disposed only
					// when it supports IDisposable.
					IDisposable disposable = enumerator as IDisposable;
					
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}

			if (implementedInterfaces != null)
			{
				IEnumerator enumerator = implementedInterfaces.GetEnumerator();
				
				try
				{
					while (enumerator.MoveNext())
					{
						string typeName = ((CodeElement) enumerator.Current).FullName;
						FormatGenericBrackets(ref typeName);
						names.Add(typeName);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}

			return names.ToArray();
		}

		/// <summary>
		/// Works like the class overload but reads only Bases, because no implemented-interface
		/// list is read for an interface; System.Object is still filtered out.
		/// </summary>
		internal static string[] GetBaseTypeFullNames(CodeInterface2 codeInterface)
		{
			EnvDTE.CodeElements bases = null;

			List<string> names = new List<string>();

			if (codeInterface != null)
			{
				bases = codeInterface.Bases;
			}

			if (bases != null)
			{
				IEnumerator enumerator = bases.GetEnumerator();
				
				try
				{
					while (enumerator.MoveNext())
					{
						CodeElement element = (CodeElement) enumerator.Current;

						if (element.FullName != "System.Object")
						{
							string typeName = element.FullName;
							FormatGenericBrackets(ref typeName);
							names.Add(typeName);
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}

			return names.ToArray();
		}

		/// <summary>
		/// Struct bases are listed without the System.Object filter that the class and interface
		/// overloads apply.
		/// </summary>
		internal static string[] GetBaseTypeFullNames(CodeStruct2 codeStruct)
		{
			EnvDTE.CodeElements bases = null;

			List<string> names = new List<string>();

			if (codeStruct != null)
			{
				bases = codeStruct.Bases;
			}

			if (bases != null)
			{
				IEnumerator enumerator = bases.GetEnumerator();
				
				try
				{
					while (enumerator.MoveNext())
					{
						string typeName = ((CodeElement) enumerator.Current).FullName;
						FormatGenericBrackets(ref typeName);
						names.Add(typeName);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}

			return names.ToArray();
		}

		/// <summary>
		/// Finds the file in the solution, finds the named type in it (generic names allowed) and
		/// dispatches to the overload for its kind. Returns null rather than an empty array when
		/// the file name is empty, when the file or type is not found, when the type is not a
		/// class, interface or struct, or when a step throws (the failure is logged).
		/// </summary>
		internal static string[] GetBaseTypeFullNames(string fileName, string typeName)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					EnvDTE80.DTE2 dte =
						((AmbienceAddInService) ServiceManager.Services.GetService(typeof (AmbienceAddInService))).ApplicationObject;

					EnvDTE.Solution solution = null;
					EnvDTE.ProjectItem projectItem = null;

					solution = DTEWrapper.GetSolution(dte);
					
					try
					{
						// A failing FindProjectItem is treated the same as file-not-found.
						projectItem = solution.FindProjectItem(fileName);
					}
					catch (Exception)
					{
					}
					
					if (projectItem != null)
					{
						object codeType = FindCodeTypeByName(projectItem,
							typeName, true);
						
						if (codeType != null)
						{
							if (codeType is CodeClass2)
							{
								return GetBaseTypeFullNames(codeType as CodeClass2);
							}

							if (codeType is CodeInterface2)
							{
								return GetBaseTypeFullNames(codeType as CodeInterface2);
							}

							if (codeType is CodeStruct2)
							{
								return GetBaseTypeFullNames(codeType as CodeStruct2);
							}
						}
					}
				}
				catch (Exception exception)
				{
					UnhandledExceptionManager.LogExceptionHandler("GetBaseTypeFullNames: ", exception);
				}
			}
			
			return null;
		}

		/// <summary>
		/// Recursive worker. With baseType null it only resolves the declaring type and goes
		/// straight to that type's bases, so the constructor never matches itself. With a base type
		/// it scans that type's members for a non-static function named after the type whose
		/// parameters match the constructor's. Failing that, it recurses depth-first into the base
		/// type's own bases and returns the first hit.
		/// </summary>
		private static EnvDTE.CodeElement FindBaseConstructor(EnvDTE.CodeFunction function,
			EnvDTE.CodeElement baseType, CodeLanguage language)
		{
			EnvDTE.CodeElement type;
			if (baseType == null)
			{
				type = GetDeclaringType((CodeElement) function);
				if (type == null)
				{
					return null;
				}
			}
			else
			{
				type = baseType;
				List<EnvDTE.CodeElement> members = GetMembers(type);
				if (members == null || members.Count == 0)
				{
					return null;
				}

				// With no dot, IndexOf returns -1 and Substring(0) keeps the whole name, so a type
				// named "Base" is searched for functions named "Base".
				int dotIndex = type.Name.IndexOf('.');
				string constructorName =
					type.Name.Substring(dotIndex + 1);
				
				foreach (EnvDTE.CodeElement candidate in members)
				{
					try
					{
						if (candidate.Kind != vsCMElement.vsCMElementFunction ||
						    candidate.Name != constructorName)
						{
							continue;
						}

						// Static members are excluded except in interfaces, where IsStaticMember
						// is not consulted.
						if (type.Kind != vsCMElement.vsCMElementInterface)
						{
							if (IsStaticMember(candidate))
							{
								continue;
							}
						}
					}
					catch (Exception exception)
					{
						UnhandledExceptionManager.LogExceptionHandler("FindBaseConstructor: ", exception);
					}

					if (HaveSameParameters((CodeFunction) candidate,
						function, language))
					{
						return candidate;
					}
				}
			}

			// Bases from every part of a partial class are flattened into one list, the type's own
			// part first, and searched in that order.
			List<EnvDTE.CodeElement> baseElements = new List<EnvDTE.CodeElement>();
			List<EnvDTE.CodeElements> baseTypes = GetBaseTypes(type);

			if (baseTypes != null)
			{
				foreach (EnvDTE.CodeElements elements in baseTypes)
				{
					foreach (EnvDTE.CodeElement element in elements)
					{
						baseElements.Add(element);
					}
				}
			}

			EnvDTE.CodeElement result = null;

			foreach (EnvDTE.CodeElement baseElement in baseElements)
			{
				result = FindBaseConstructor(function,
					baseElement, language);
				
				if (result != null)
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Copies the collection into a list and sorts it by source position through
		/// ElementOrderComparer, so callers see elements in textual order. In a .h file, functions
		/// are positioned by their header-with-attributes start point.
		/// </summary>
		internal static List<EnvDTE.CodeElement> GetCodeElementList(IProjectFile projectFile,
			EnvDTE.CodeElements codeElements)
		{
			List<CodeElement> elements = new List<CodeElement>();

			foreach (CodeElement element in codeElements)
			{
				elements.Add(element);
			}

			elements.Sort(new ElementOrderComparer<CodeElement>(projectFile));
			return elements;
		}

		/// <summary>
		/// Moves a fresh EditPoint to the given line and column of the active document and finds
		/// the type member that encloses it. The EditPoint is created from the selection only to
		/// get a point in the active document; the selection itself is not moved. Returns null when
		/// there is no selection. The active document must have a project item with a file code
		/// model.
		/// </summary>
		internal static EnvDTE.CodeElement GetCodeElementAtCursor(int line, int column)
		{
			_DTE dte =
				((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).ApplicationObject;

			TextSelection selection = GetCurrentTextSelection();
			if (selection == null)
			{
				return null;
			}
			
			EditPoint editPoint = selection.ActivePoint.CreateEditPoint();

			editPoint.MoveToLineAndOffset(line, column);

			Document document = dte.ActiveDocument;

			return FindElementAtPoint(document.ProjectItem,
				document.ProjectItem.FileCodeModel.CodeElements, editPoint);
		}

		/// <summary>
		/// Finds the open document whose full path equals the project file's, ignoring case in the
		/// current culture. Returns null when the file is not open or enumeration fails.
		/// </summary>
		internal static EnvDTE.Document GetDocumentByFile(IProjectFile projectFile)
		{
			EnvDTE.Document result = null;

			_DTE dte =
				((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).ApplicationObject;
			
			try
			{
				foreach (Document document in DTEWrapper.GetDocuments(dte))
				{
					if (projectFile.FullName.Equals(document.FullName,
						StringComparison.CurrentCultureIgnoreCase))
					{
						result = document;
						break;
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Resolves the code element at a line and column of an open project file. Properties are
		/// tried first and kept only if the result really is a CodeProperty. Member kinds
		/// (function, variable, events declaration, event) come next, and only then the type kinds,
		/// ending with class, so a member at the point wins over the type that contains it. A
		/// lookup that throws is skipped and the next kind is tried; null means the file is not
		/// open, has no FileCodeModel2, or nothing was found.
		/// </summary>
		internal static EnvDTE.CodeElement GetCodeElementAtSelection(IProjectFile projectFile, int line, int column)
		{
			EnvDTE.Document document;
			EnvDTE.TextSelection selection =
				GetProjectFileTextSelection(projectFile, out document);
				
			if (selection == null)
			{
				return null;
			}

			// A separate EditPoint is moved, so the caret and selection stay where they are.
			EditPoint editPoint = selection.ActivePoint.CreateEditPoint();
			editPoint.MoveToLineAndOffset(line, column);
			EnvDTE.CodeElement element = null;

			EnvDTE80.FileCodeModel2 fileCodeModel = document.ProjectItem.FileCodeModel as FileCodeModel2;
			
			if (fileCodeModel == null)
			{
				return null;
			}
			
			try
			{
				element = fileCodeModel.CodeElementFromPoint(editPoint,
					vsCMElement.vsCMElementProperty);
				
				if (element != null)
				{
					if (element is CodeProperty)
					{
						return element;
					}
				}
			}
			catch (Exception)
			{
			}

			foreach (EnvDTE.vsCMElement elementKind in new EnvDTE.vsCMElement[]
			{
				EnvDTE.vsCMElement.vsCMElementFunction,
				EnvDTE.vsCMElement.vsCMElementVariable,
				EnvDTE.vsCMElement.vsCMElementEventsDeclaration,
				EnvDTE.vsCMElement.vsCMElementEvent
			})
			{
				try
				{
					element = fileCodeModel.CodeElementFromPoint(editPoint, elementKind);
					
					if (element != null)
					{
						break;
					}
				}
				catch
				{
				}
			}

			if (element != null)
			{
				return element;
			}

			foreach (EnvDTE.vsCMElement elementKind in new EnvDTE.vsCMElement[]
			{
				EnvDTE.vsCMElement.vsCMElementEnum,
				EnvDTE.vsCMElement.vsCMElementDelegate,
				EnvDTE.vsCMElement.vsCMElementInterface,
				EnvDTE.vsCMElement.vsCMElementStruct,
				EnvDTE.vsCMElement.vsCMElementClass
			})
			{
				try
				{
					element = fileCodeModel.CodeElementFromPoint(editPoint, elementKind);

					if (element != null)
					{
						break;
					}
				}
				catch
				{
				}
			}
			
			if (element != null)
			{
				return element;
			}

			return null;
		}

		/// <summary>
		/// Moves the document's selection to the region's start without extending it and returns
		/// that same selection object, so calling this changes the caret position in the editor.
		/// </summary>
		internal static TextSelection GetTextSelectionForRegion(IProjectFile projectFile,
			IRegion region)
		{
			EnvDTE.TextDocument textDocument =
				((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).GetTextDocument(projectFile);

			textDocument.Selection.MoveToLineAndOffset(region.StartLine,
				region.StartColumn, false);

			return textDocument.Selection;
		}

		/// <summary>
		/// Uses the same search order as GetCodeElementAtSelection, but the point comes from the
		/// region's start, and the document's selection is moved there as a side effect of
		/// GetTextSelectionForRegion. The document is then located by path, so a file that is not
		/// open returns null.
		/// </summary>
		internal static EnvDTE.CodeElement GetCodeElementForRegion(IProjectFile projectFile, IRegion region)
		{
			EnvDTE80.DTE2 dte =
				((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).ApplicationObject;
			
			EnvDTE.TextSelection selection = GetTextSelectionForRegion(projectFile,
				region);

			if (selection == null)
			{
				return null;
			}
			
			EnvDTE.EditPoint editPoint = selection.ActivePoint.CreateEditPoint();

			editPoint.MoveToLineAndOffset(region.StartLine,
				region.StartColumn);

			EnvDTE.Document document = GetDocumentByFile(projectFile);

			if (document == null)
			{
				return null;
			}
			
			EnvDTE.CodeElement element = null;
			EnvDTE80.FileCodeModel2 fileCodeModel = document.ProjectItem.FileCodeModel as FileCodeModel2;
			
			if (fileCodeModel == null)
			{
				return null;
			}
			
			try
			{
				element = fileCodeModel.CodeElementFromPoint(editPoint,
					vsCMElement.vsCMElementProperty);
				
				if (element != null)
				{
					if (element is CodeProperty)
					{
						return element;
					}
				}
			}
			catch (Exception)
			{
			}

			foreach (EnvDTE.vsCMElement elementKind in new EnvDTE.vsCMElement[]
			{
				EnvDTE.vsCMElement.vsCMElementFunction,
				EnvDTE.vsCMElement.vsCMElementVariable,
				EnvDTE.vsCMElement.vsCMElementEventsDeclaration,
				EnvDTE.vsCMElement.vsCMElementEvent
			})
			{
				try
				{
					element = fileCodeModel.CodeElementFromPoint(editPoint,
						elementKind);

					if (element != null)
					{
						break;
					}
				}
				catch
				{
				}
			}

			if (element != null)
			{
				return element;
			}

			foreach (EnvDTE.vsCMElement elementKind in new EnvDTE.vsCMElement[]
			{
				EnvDTE.vsCMElement.vsCMElementEnum,
				EnvDTE.vsCMElement.vsCMElementDelegate,
				EnvDTE.vsCMElement.vsCMElementInterface,
				EnvDTE.vsCMElement.vsCMElementStruct,
				EnvDTE.vsCMElement.vsCMElementClass
			})
			{
				try
				{
					element = fileCodeModel.CodeElementFromPoint(editPoint,
						elementKind);

					if (element != null)
					{
						break;
					}
				}
				catch
				{
				}
			}
			
			if (element != null)
			{
				return element;
			}

			return null;
		}

		/// <summary>
		/// Returns the active document's text selection. It logs and returns null when there is no
		/// active document or it is not a text document, and a throwing Selection getter is logged
		/// and gives null as well.
		/// </summary>
		internal static TextSelection GetCurrentTextSelection()
		{
			TextSelection selection = null;
			
			Document activeDocument =
				DTEWrapper.GetActiveDocument(((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).ApplicationObject);
			
			if (activeDocument == null)
			{
				UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetCurrentTextSelection, activeDocument is null.");
				return null;
			}
			
			TextDocument currentTextDocument = activeDocument.Object("TextDocument") as TextDocument;

			if (currentTextDocument == null)
			{
				UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetCurrentTextSelection, currentTextDocument is null.");
				return null;
			}

			try
			{
				selection = currentTextDocument.Selection;
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler(
					"CodeDOMHelper->GetCurrentTextSelection, getting selection error: ", exception);
			}

			return selection;
		}

		/// <summary>
		/// Works like GetCurrentTextSelection but for a given project file instead of the active
		/// document. The out document is the open document matched by path, or null; it can be
		/// non-null while the returned selection is null.
		/// </summary>
		internal static TextSelection GetProjectFileTextSelection(IProjectFile projectFile,
			out EnvDTE.Document document)
		{
			document = null;
			
			TextSelection selection = null;
			IAmbienceAddInService ambienceService =
				(IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService));
			
			if (ambienceService == null)
			{
				return null;
			}
			
			_DTE dte = ambienceService.ApplicationObject;

			try
			{
				foreach (Document openDocument in DTEWrapper.GetDocuments(dte))
				{
					if (projectFile.FullName.Equals(openDocument.FullName, 
						StringComparison.CurrentCultureIgnoreCase))
					{
						document = openDocument;
						break;
					}
				}
			}
			catch
			{
			}
			
			if (document == null)
			{
				UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetProjectFileTextSelection, activeDocument is null.");
				return null;
			}

			TextDocument currentTextDocument =
				document.Object("TextDocument") as TextDocument;
			
			if (currentTextDocument == null)
			{
				UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetProjectFileTextSelection, currentTextDocument is null.");
				return null;
			}
			
			try
			{
				selection = currentTextDocument.Selection;
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler(
					"CodeDOMHelper->GetProjectFileTextSelection, getting selection error: ", exception);
			}
			
			return selection;
		}

		/// <summary>
		/// DebuggerStepThrough keeps the debugger from stepping into this method. Only the
		/// unqualified name is compared, so any code type named exactly "Nullable" counts, and a
		/// reference whose CodeType cannot be read gives false.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		internal static bool IsNullableType(EnvDTE.CodeTypeRef typeRef)
		{
			CodeType codeType = null;

			try
			{
				codeType = typeRef.CodeType;
			}
			catch (Exception)
			{
			}

			if (codeType != null)
			{
				if (codeType.Name.Equals("Nullable"))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Works out which accessors of a property to report. The starting set comes from
		/// CodeProperty2.ReadWrite, or from which of Getter and Setter exist. When both accessors
		/// exist with different access, an accessor that is less visible than the property's
		/// effective access (the property's own access combined with its enclosing classes) is
		/// dropped, and only the other flag is returned.
		/// </summary>
		internal static Accessors GetPropertyAccessors(EnvDTE.CodeProperty property)
		{
			EnvDTE.CodeFunction getter = null;
			EnvDTE.CodeFunction setter = null;
			
			try
			{
				getter = property.Getter;
			}
			catch
			{
			}
			
			try
			{
				setter = property.Setter;
			}
			catch
			{
			}

			// Starts empty, so a ReadWrite value outside the three handled kinds leaves no
			// accessors.
			Accessors accessors = Accessors.None;

			EnvDTE80.CodeProperty2 property2 = property as EnvDTE80.CodeProperty2;
			
			if (property2 != null)
			{
				try
				{
					// ReadWrite (the property kind) is preferred. If it throws, or the object is not a
					// CodeProperty2, the accessors are inferred from which of Getter and Setter
					// are present.
					switch (property2.ReadWrite)
					{
						case vsCMPropertyKind.vsCMPropertyKindReadOnly:
							accessors = Accessors.Get;
							break;
						case vsCMPropertyKind.vsCMPropertyKindReadWrite:
							accessors = Accessors.Get | Accessors.Set;
							break;
						case vsCMPropertyKind.vsCMPropertyKindWriteOnly:
							accessors = Accessors.Set;
							break;
					}
				}
				catch (Exception)
				{
					if (setter != null)
					{
						accessors |= Accessors.Set;
					}
		
					if (getter != null)
					{
						accessors |= Accessors.Get;
					}
				}
			}
			else
			{
				if (setter != null)
				{
					accessors |= Accessors.Set;
				}

				if (getter != null)
				{
					accessors |= Accessors.Get;
				}
			}
			
			try
			{
				if (getter != null && setter != null)
				{
					// Example: a public property in a public class with a private setter has
					// effective access public, so the first test returns Accessors.Get. A
					// protected setter passes the public, protected and protected-internal checks
					// below, so both flags survive, while an internal setter fails them and Get
					// alone is returned.
					if (getter.Access != setter.Access)
					{
						vsCMAccess propertyAccess = property.Access;
						vsCMAccess parentAccess = GetEffectiveAccess(property.Parent);
						vsCMAccess effectiveAccess = CombineAccess(propertyAccess, parentAccess);

						if (setter.Access == vsCMAccess.vsCMAccessPrivate && effectiveAccess !=
							vsCMAccess.vsCMAccessPrivate)
						{
							return Accessors.Get;
						}
						if (getter.Access == vsCMAccess.vsCMAccessPrivate && effectiveAccess !=
							vsCMAccess.vsCMAccessPrivate)
						{
							return Accessors.Set;
						}
						if (effectiveAccess == vsCMAccess.vsCMAccessPublic || effectiveAccess ==
							vsCMAccess.vsCMAccessProtected || effectiveAccess == vsCMAccess.vsCMAccessProjectOrProtected)
						{
							if (setter.Access != vsCMAccess.vsCMAccessPublic)
							{
								if (setter.Access != vsCMAccess.vsCMAccessProtected)
								{
									if (setter.Access != vsCMAccess.vsCMAccessProjectOrProtected)
									{
										return Accessors.Get;
									}
								}
							}

							if (getter.Access != vsCMAccess.vsCMAccessPublic &&
								getter.Access != vsCMAccess.vsCMAccessProtected
								&& getter.Access != vsCMAccess.vsCMAccessProjectOrProtected)
							{
								return Accessors.Set;
							}
						}
						else if (effectiveAccess == vsCMAccess.vsCMAccessProject ||
						         effectiveAccess == vsCMAccess.vsCMAccessAssemblyOrFamily)
						{
							// When the property is effectively internal, only a private accessor
							// is dropped; other differing access levels keep both flags.
							if (setter.Access == vsCMAccess.vsCMAccessPrivate)
							{
								return Accessors.Get;
							}

							if (getter.Access == vsCMAccess.vsCMAccessPrivate)
							{
								return Accessors.Set;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				// A failure while comparing access is logged, and the flags computed above are
				// returned unchanged.
				UnhandledExceptionManager.LogExceptionHandler(
					"DocumentThisCommandImplementation -> FilterAccessors exception", 
					exception);
			}
			return accessors;
		}

		/// <summary>
		/// Returns true only when the element is a CodeFunction whose FunctionKind is the
		/// constructor kind; any other element, or a throwing FunctionKind, gives false.
		/// FindBaseMember relies on this to skip name matching when both sides are constructors.
		/// </summary>
		internal static bool IsOrdinaryFunction(EnvDTE.CodeElement element)
		{
			try
			{
				EnvDTE.CodeFunction function = element as EnvDTE.CodeFunction;
				if (function != null)
				{
					if (function.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Returns true only for a CodeFunction whose FunctionKind is the destructor kind; anything
		/// else, or a failure, gives false.
		/// </summary>
		internal static bool IsOverrideFunction(EnvDTE.CodeElement element)
		{
			try
			{
				EnvDTE.CodeFunction function = element as EnvDTE.CodeFunction;
				if (function != null)
				{
					if (function.FunctionKind == vsCMFunction.vsCMFunctionDestructor)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Returns true only for a CodeFunction whose FunctionKind is the operator kind; anything
		/// else, or a failure, gives false.
		/// </summary>
		internal static bool IsSealedFunction(EnvDTE.CodeElement element)
		{
			try
			{
				EnvDTE.CodeFunction function = element as EnvDTE.CodeFunction;
				if (function != null)
				{
					if (function.FunctionKind == vsCMFunction.vsCMFunctionOperator)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Checks static C# functions only. It reads the source text of the first parameter, from
		/// its start point to its end point, and reports true when that text begins with "this "
		/// and has more after it. For "this string value" the text is 17 characters, longer than
		/// the 5 of "this ", so the result is true; other languages always give false.
		/// </summary>
		internal static bool IsExtensionMethod(EnvDTE.CodeFunction function,
			CodeLanguage language)
		{
			if (language == CodeLanguage.CSharp)
			{
				if (function.IsShared)
				{
					if (function.Parameters != null)
					{
						if (function.Parameters.Count > 0)
						{
							// Code-model parameter collections are indexed from 1.
							EnvDTE.CodeParameter firstParameter =
								function.Parameters.Item(1) as EnvDTE.CodeParameter;
							
							if (firstParameter != null)
							{
								try
								{
									if (firstParameter.StartPoint != null)
									{
										if (firstParameter.EndPoint != null)
										{
											EnvDTE.TextDocument textDocument =
												firstParameter.StartPoint.Parent;
											
											if (textDocument != null)
											{
												EnvDTE.EditPoint editPoint = textDocument.StartPoint.CreateEditPoint();

												editPoint.MoveToLineAndOffset(firstParameter.StartPoint.Line,
													firstParameter.StartPoint.LineCharOffset);

												string parameterText = editPoint.GetText(firstParameter.EndPoint);
												
												if (parameterText != null)
												{
													if (parameterText.Length > "this ".Length)
													{
														if (parameterText.StartsWith("this ", StringComparison.Ordinal))
														{
															return true;
														}
													}
												}
											}
										}
									}
								}
								catch (Exception exception)
								{
									UnhandledExceptionManager.LogExceptionHandler("Error in IsExtensionMethod: ", exception);
								}
							}
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Searches the item's own file code model first and falls back to the whole code model of
		/// the containing project, so a type in the file wins over a same-named type elsewhere.
		/// Returns the found class, interface or struct as object, or null when nothing is found or
		/// a logged failure occurs.
		/// </summary>
		internal static object FindCodeTypeByName(EnvDTE.ProjectItem projectItem, string typeName,
			bool matchGeneric)
		{
			try
			{
				object codeType = null;
				
				if (projectItem != null)
				{
					if (projectItem.FileCodeModel != null)
					{
						codeType = FindCodeTypeInElements(projectItem.FileCodeModel.CodeElements,
							typeName, matchGeneric);
					}
				}

				if (codeType == null && projectItem != null)
				{
					if (projectItem.ContainingProject != null)
					{
						if (projectItem.ContainingProject.CodeModel != null)
						{
							codeType = FindCodeTypeInElements(
								projectItem.ContainingProject.CodeModel.CodeElements,
								typeName, matchGeneric);
						}
					}
				}

				return codeType;
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(
					"DefaultXDRWritePolicy->FindCodeTypeByName: ", ex);
			}
			
			return null;
		}

		/// <summary>
		/// Returns true when the object can be used as a class, interface, struct or any other code
		/// type.
		/// </summary>
		internal static bool IsCodeType(object member)
		{
			if (member is CodeClass2)
			{
				return true;
			}

			if (member is CodeInterface2)
			{
				return true;
			}
			
			if (member is CodeStruct2)
			{
				return true;
			}
			
			if (member is CodeType)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the full name with "::" turned into ".", so a C++ "Ns::Widget" gives
		/// "Ns.Widget". Only classes have a generic suffix cut, so "Ns.List&lt;T&gt;" gives
		/// "Ns.List", while interfaces and structs keep theirs. An object of none of these kinds
		/// gives an empty string.
		/// </summary>
		internal static string GetTypeFullName(object type)
		{
			string typeName = string.Empty;
			
			CodeClass2 codeClass = type as CodeClass2;
			if (codeClass != null)
			{
				typeName = codeClass.FullName;
				
				// The test requires a positive index, so a '<' at index 0 is not cut.
				if (typeName.IndexOf('<') > 0)
				{
					typeName = typeName.Substring(0, typeName.IndexOf('<'));
				}
			}
			else
			{
				CodeInterface2 codeInterface = type as CodeInterface2;
				if (codeInterface != null)
				{
					typeName = codeInterface.FullName;
				}
				else
				{
					CodeStruct2 codeStruct = type as CodeStruct2;
					if (codeStruct != null)
					{
						typeName = codeStruct.FullName;
					}
					else
					{
						CodeType codeType = type as CodeType;
						if (codeType != null)
						{
							typeName = codeType.FullName;
						}
					}
				}
			}

			if (typeName != null)
			{
				typeName = typeName.Replace("::",
					".");
				
				return typeName;
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Builds a documentation ID for a type reference: "::" becomes ".", every "^" is removed
		/// and "T:" is prefixed, so "Ns::Widget ^" gives "T:Ns.Widget". Arrays recurse on the
		/// element type and append "[]", so an array of that type gives "T:Ns.Widget[]".
		/// </summary>
		internal static string GetDocIdTypeName(EnvDTE.CodeTypeRef typeRef)
		{
			if (typeRef.TypeKind != vsCMTypeRef.vsCMTypeRefArray)
			{
				string typeName = typeRef.AsString;
				typeName = typeName.Replace("::", ".");
				typeName = typeName.Replace("^", "");
				typeName = typeName.Trim();
				return "T:" + typeName;
			}

			return GetDocIdTypeName(typeRef.ElementType) + "[]";
		}

		/// <summary>
		/// Tries each code-type interface in turn and keeps the last namespace read. When the
		/// object supports several of these interfaces, later reads overwrite earlier ones, so the
		/// CodeType value wins. A failure leaves the last value obtained, possibly null.
		/// </summary>
		internal static EnvDTE.CodeNamespace GetContainingNamespace(object member)
		{
			EnvDTE.CodeNamespace codeNamespace = null;
			
			try
			{
				CodeClass2 codeClass = member as CodeClass2;
				if (codeClass != null)
				{
					try
					{
						codeNamespace = codeClass.Namespace;
					}
					catch (Exception)
					{
					}
				}
				
				CodeInterface2 codeInterface = member as CodeInterface2;
				if (codeInterface != null)
				{
					codeNamespace = codeInterface.Namespace;
				}
				
				CodeStruct2 codeStruct = member as CodeStruct2;
				if (codeStruct != null)
				{
					codeNamespace = codeStruct.Namespace;
				}
				
				CodeType codeType = member as CodeType;
				if (codeType != null)
				{
					codeNamespace = codeType.Namespace;
				}
			}
			catch (Exception)
			{
			}
			
			return codeNamespace;
		}

		/// <summary>
		/// Default access maps to Private, and both protected-internal kinds map to
		/// ProtectedInternal; any access value not listed yields None.
		/// </summary>
		internal static MemberModifiers ToMemberModifiers(vsCMAccess access)
		{
			MemberModifiers modifiers = MemberModifiers.None;
			
			switch(access)
			{
				case vsCMAccess.vsCMAccessPublic:
					modifiers = MemberModifiers.Public;
					break;
				case vsCMAccess.vsCMAccessPrivate:
				case vsCMAccess.vsCMAccessDefault:
					modifiers = MemberModifiers.Private;
					break;
				case vsCMAccess.vsCMAccessProject:
					modifiers = MemberModifiers.Internal;
					break;
				case vsCMAccess.vsCMAccessProtected:
					modifiers = MemberModifiers.Protected;
					break;
				case vsCMAccess.vsCMAccessProjectOrProtected:
				case vsCMAccess.vsCMAccessAssemblyOrFamily:
					modifiers = MemberModifiers.ProtectedInternal;
					break;
			}

			return modifiers;
		}

		/// <summary>
		/// Prefers the parser model: a type declaration's region, or else a member's region, gives
		/// a point at its start line and column in the file's text document. Without a region,
		/// code-model functions, classes, interfaces and structs start at their first attribute, or
		/// at the declaration if there is none, moved to the start of that line. Any other object,
		/// or a missing text document, gives null.
		/// </summary>
		internal static EnvDTE.EditPoint GetEditPointForMember(object member, IProjectFile projectFile)
		{
			EnvDTE.EditPoint editPoint = null;
			IRegion region = null;

			ITypeDeclaration typeDeclaration = member as ITypeDeclaration;
			
			if (typeDeclaration != null)
			{
				region = typeDeclaration.Region;
			}
			else
			{
				IMember memberDeclaration = member as IMember;
				if (memberDeclaration != null)
				{
					region = memberDeclaration.Region;
				}
			}

			if (region != null)
			{
				EnvDTE.TextDocument textDocument =
					((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).GetTextDocument(
						projectFile);
				
				if (textDocument != null)
				{
					editPoint = textDocument.CreateEditPoint(textDocument.StartPoint);
					editPoint.MoveToLineAndOffset(
						region.StartLine, region.StartColumn);
				}
			}
			else if (member is CodeFunction2 || member is CodeClass2 ||
			         member is CodeInterface2 || member is CodeStruct2)
			{
				editPoint = GetStartPointWithAttributes(member).CreateEditPoint();
				editPoint.StartOfLine();
			}

			return editPoint;
		}

		/// <summary>
		/// Returns null for a non-generic property; otherwise returns the parameter names parsed
		/// from its full name.
		/// </summary>
		internal static string[] GetGenericParameters(EnvDTE80.CodeProperty2 property, CodeLanguage language)
		{
			if (!property.IsGeneric)
			{
				return null;
			}

			return GetGenericParameters(property.FullName, language);
		}

		internal static string[] GetGenericParameters(EnvDTE80.CodeFunction2 function, CodeLanguage language)
		{
			if (!function.IsGeneric)
			{
				return null;
			}

			return GetGenericParameters(function.FullName, language);
		}

		/// <summary>
		/// Only a CodeDelegate2 can report IsGeneric. An older delegate object skips that check,
		/// and the name parsing then returns null if it finds no bracket.
		/// </summary>
		internal static string[] GetGenericParameters(EnvDTE.CodeDelegate codeDelegate, CodeLanguage language)
		{
			EnvDTE80.CodeDelegate2 codeDelegate2 = codeDelegate as EnvDTE80.CodeDelegate2;
			
			if (codeDelegate2 != null)
			{
				if (!codeDelegate2.IsGeneric)
				{
					return null;
				}
			}

			return GetGenericParameters(codeDelegate.FullName, language);
		}

		internal static string[] GetGenericParameters(EnvDTE80.CodeClass2 codeClass, CodeLanguage language)
		{
			if (!codeClass.IsGeneric)
			{
				return null;
			}

			return GetGenericParameters(codeClass.FullName, language);
		}

		internal static string[] GetGenericParameters(EnvDTE80.CodeStruct2 codeStruct, CodeLanguage language)
		{
			if (!codeStruct.IsGeneric)
			{
				return null;
			}

			return GetGenericParameters(codeStruct.FullName, language);
		}

		internal static string[] GetGenericParameters(EnvDTE80.CodeInterface2 codeInterface, CodeLanguage language)
		{
			if (!codeInterface.IsGeneric)
			{
				return null;
			}

			return GetGenericParameters(codeInterface.FullName, language);
		}

		/// <summary>
		/// Extracts the text between the first opening bracket and the next closing one and splits
		/// it on commas and spaces. C# uses angle brackets and every other language uses
		/// parentheses; for Basic, a leading "Of" followed by white space is also stripped.
		/// Examples: "Ns.Map&lt;K, V&gt;" gives K and V, while "Ns.Map(Of K, V)" gives "Of K, V",
		/// then " K, V", then K and V. A name with no bracket pair gives null.
		/// </summary>
		private static string[] GetGenericParameters(string fullName, CodeLanguage language)
		{
			char openBracket = language == CodeLanguage.CSharp ? '<' : '(';
			char closeBracket = language == CodeLanguage.CSharp ? '>' : ')';

			int openIndex = fullName.IndexOf(openBracket);
			if (openIndex == -1)
			{
				return null;
			}

			int closeIndex = fullName.IndexOf(closeBracket, openIndex);
			if (closeIndex == -1)
			{
				return null;
			}

			string parameters =
				fullName.Substring(openIndex + 1, closeIndex - openIndex - 1);

			if (language == CodeLanguage.Basic)
			{
				parameters = parameters.Trim();

				if (parameters.StartsWith("Of", StringComparison.OrdinalIgnoreCase))
				{
					// The length and white-space checks stop a parameter whose name merely starts
					// with "Of", such as "Offset", from being cut.
					if (parameters.Length > 2)
					{
						if (char.IsWhiteSpace(parameters[2]))
						{
							parameters =
								parameters.Substring(2);
						}
					}
				}
			}

			return parameters.Split(GenericArgumentSeparators,
				StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Casts member to CodeElement and starts with no base type, so the search begins from the
		/// member's declaring type.
		/// </summary>
		internal static EnvDTE.CodeElement FindBaseMember(object member, CodeLanguage language)
		{
			return FindBaseMember((EnvDTE.CodeElement) member, null,
				language);
		}

		/// <summary>
		/// Recursive worker. With baseType null it resolves the declaring type and looks only in
		/// that type's bases and, unless the type is an interface, its implemented interfaces, so
		/// the member never matches itself. With a base type it scans the base's members for one of
		/// the same kind and name that passes a kind-specific check. Otherwise it recurses
		/// depth-first through the base's own bases and interfaces and returns the first hit.
		/// </summary>
		internal static EnvDTE.CodeElement FindBaseMember(EnvDTE.CodeElement member,
			EnvDTE.CodeElement baseType, CodeLanguage language)
		{
			EnvDTE.CodeElement type;
			if (baseType == null)
			{
				type = GetDeclaringType(member);
				if (type == null)
				{
					return null;
				}
			}
			else
			{
				type = baseType;

				List<EnvDTE.CodeElement> members = GetMembers(type);
				if (members == null || members.Count == 0)
				{
					return null;
				}

				string memberName = string.Empty;

				try
				{
					memberName = member.Name;
				}
				catch (COMException)
				{
					return null;
				}
				
				// Only the text after the first dot is kept, so an explicit implementation named
				// "IFoo.Bar" is looked up as "Bar"; a name without a dot is kept whole.
				int dotIndex = member.Name.IndexOf('.');
				memberName = member.Name.Substring(dotIndex + 1);

				if (memberName.Equals("this") && language
				    == CodeLanguage.CSharp)
				{
					memberName = "@" + memberName;
				}

				try
				{
					for (int index = 0;
						index < members.Count;
						index++)
					{
						EnvDTE.CodeElement candidate = members[index];
						
						try
						{
							if (candidate.Kind != member.Kind)
							{
								continue;
							}

							// The name test is skipped only when both candidate and member are
							// constructors, so constructors match on parameters alone. Candidate
							// names lose any generic suffix first, so "Convert<T>" is compared as
							// "Convert".
							if (!IsOrdinaryFunction(candidate) ||
							    !IsOrdinaryFunction(member))
							{
								string candidateName = candidate.Name;
								
								if (candidateName.IndexOf('<') > 0)
								{
									candidateName = candidateName.Substring(0, candidateName.IndexOf('<'));
								}
								if (candidateName != memberName)
								{
									continue;
								}
							}

							if (type.Kind != vsCMElement.vsCMElementInterface)
							{
								if (IsStaticMember(candidate))
								{
									continue;
								}
							}
						}
						catch (Exception exception)
						{
							UnhandledExceptionManager.LogExceptionHandler("FindBaseMember: ",
								exception);
						}
						
						// Fields match on kind and name alone. Properties other than indexers also
						// match on name. Functions need equal parameters, equal generic parameter
						// lists and the same return type name, and events need the same type name.
						switch (candidate.Kind)
						{
							case vsCMElement.vsCMElementVariable:
								return candidate;
							case vsCMElement.vsCMElementProperty:
								// Several indexers can share the name, so their first available
								// accessors must have matching parameters. An indexer whose
								// accessor is unavailable on either side is not matched.
								if (candidate.Name.Equals("@this") || candidate.Name.Equals("this"))
								{
									EnvDTE.CodeFunction candidateAccessor =
										GetPropertyAccessor(candidate);

									EnvDTE.CodeFunction memberAccessor =
										GetPropertyAccessor(member);
									
									if (candidateAccessor == null || memberAccessor == null)
									{
										break;
									}
									
									if (!HaveSameParameters(candidateAccessor,
										memberAccessor, language))
									{
										break;
									}
								}
								
								return candidate;
							
							case vsCMElement.vsCMElementFunction:
								
								EnvDTE80.CodeFunction2 candidateFunction = (EnvDTE80.CodeFunction2) candidate;
								EnvDTE80.CodeFunction2 memberFunction = (EnvDTE80.CodeFunction2) member;
								
								if (HaveSameParameters(candidateFunction,
									memberFunction, language))
								{
									if (HaveSameGenericParameters(
										candidateFunction,
										memberFunction, language))
									{
										// Return types are compared as GetTypeName strings, so two
										// functions with equal parameters but different return
										// types do not match.
										string candidateReturnType = GetTypeName(candidateFunction.Type);
										string memberReturnType = GetTypeName(memberFunction.Type);
										if (candidateReturnType == memberReturnType)
										{
											return candidate;
										}
									}
								}

								break;
							case vsCMElement.vsCMElementEvent:
								
								EnvDTE80.CodeEvent candidateEvent = (EnvDTE80.CodeEvent) candidate;
								EnvDTE80.CodeEvent memberEvent = (EnvDTE80.CodeEvent) member;
								
								if (GetTypeName(candidateEvent.Type) == GetTypeName(memberEvent.Type))
								{
									return candidate;
								}
								
								break;
						}
					}
				}
				catch (Exception exception)
				{
					UnhandledExceptionManager.LogExceptionHandler("FindBaseMember", exception);
				}
			}

			// Bases are gathered from every partial part, then implemented interfaces are
			// appended. Each is searched in that order, and the first non-null result ends the
			// loop.
			ArrayList baseElements = new System.Collections.ArrayList();
			
			List<EnvDTE.CodeElements> baseTypes = GetBaseTypes(type);

			if (baseTypes != null)
			{
				for (int typeIndex = 0;
					typeIndex < baseTypes.Count;
					typeIndex++)
				{
					EnvDTE.CodeElements elements = baseTypes[typeIndex];
					
					for (int elementIndex = 0; elementIndex < elements.Count; elementIndex++)
					{
						EnvDTE.CodeElement element =
							elements.Item(elementIndex + 1);
						baseElements.Add(element);
					}
				}
			}

			try
			{
				// Interfaces are appended only when the searched type is not an interface; an
				// interface's base interfaces were already gathered as its bases.
				if (type.Kind != vsCMElement.vsCMElementInterface)
				{
					List<EnvDTE.CodeElements>
						interfaces = GetImplementedInterfaces(type);
					
					if (interfaces != null)
					{
						for (int interfaceIndex = 0;
							interfaceIndex < interfaces.Count;
							interfaceIndex++)
						{
							EnvDTE.CodeElements elements = interfaces[interfaceIndex];
							
							for (int elementIndex = 0;
								elementIndex < elements.Count;
								elementIndex++)
							{
								EnvDTE.CodeElement element = elements.Item(elementIndex + 1);
								baseElements.Add(element);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler("FindBaseMember: ", exception);
			}

			EnvDTE.CodeElement result = null;
			
			for (int index = 0; index < baseElements.Count; index++)
			{
				EnvDTE.CodeElement baseElement = baseElements[index] as EnvDTE.CodeElement;
				result = FindBaseMember(
					member, baseElement, language);
				
				if (result != null)
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the first element found among the bases of the type, all partial parts included,
		/// or null when the type is null or has no bases.
		/// </summary>
		internal static EnvDTE.CodeElement GetAllMemberElements(EnvDTE.CodeElement type, CodeLanguage language)
		{
			if (type == null)
			{
				return null;
			}

			ArrayList baseElements = new ArrayList();

			List<EnvDTE.CodeElements> baseTypes = GetBaseTypes(type);
			
			if (baseTypes != null)
			{
				for (int typeIndex = 0;
					typeIndex < baseTypes.Count;
					typeIndex++)
				{
					EnvDTE.CodeElements elements = baseTypes[typeIndex];
					
					for (int elementIndex = 0; elementIndex < elements.Count; elementIndex++)
					{
						EnvDTE.CodeElement element = elements.Item(elementIndex + 1);
						baseElements.Add(element);
					}
				}
			}
			
			EnvDTE.CodeElement result = null;
			
			for (int index = 0;
				index < baseElements.Count;
				index++)
			{
				result =
					baseElements[index] as EnvDTE.CodeElement;
				if (result != null)
				{
					break;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Reads StartPoint and Attributes by late-bound reflection, so it works for any code-model
		/// object that exposes both. When the element has attributes, the first attribute's start
		/// is returned instead, so the point covers the attribute lines above the declaration.
		/// </summary>
		private static EnvDTE.TextPoint GetStartPointWithAttributes(object element)
		{
			Type type = element.GetType();
			EnvDTE.TextPoint startPoint = type.InvokeMember("StartPoint",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
				null, element, null) as EnvDTE.TextPoint;
			EnvDTE.CodeElements attributes = type.InvokeMember("Attributes",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
				null, element, null) as EnvDTE.CodeElements;

			if (attributes != null)
			{
				if (attributes.Count > 0)
				{
					startPoint = attributes.Item(1).StartPoint;
				}
			}

			return startPoint;
		}

		/// <summary>
		/// Depth-first search that descends into namespaces and into the members of classes,
		/// interfaces and structs, so nested types are found. A type is returned as soon as its
		/// full name matches, before its own nested types are examined, and other element kinds are
		/// skipped.
		/// </summary>
		private static object FindCodeTypeInElements(EnvDTE.CodeElements elements, string typeName, bool matchGeneric)
		{
			foreach (CodeElement element in elements)
			{
				if (!(element is CodeNamespace) && !(element is CodeClass) &&
				    !(element is CodeInterface) && !(element is CodeStruct))
				{
					continue;
				}

				CodeClass codeClass = element as CodeClass;
				if (codeClass != null)
				{
					if (IsMatchingTypeName(codeClass.FullName, typeName, matchGeneric))
					{
						return codeClass;
					}

					object found = FindCodeTypeInElements(codeClass.Members, typeName, matchGeneric);
					if (found != null)
					{
						return found;
					}
				}

				CodeInterface codeInterface = element as CodeInterface;
				if (codeInterface != null)
				{
					if (IsMatchingTypeName(codeInterface.FullName, typeName, matchGeneric))
					{
						return codeInterface;
					}

					object found = FindCodeTypeInElements(codeInterface.Members, typeName, matchGeneric);
					if (found != null)
					{
						return found;
					}
				}

				CodeStruct codeStruct = element as CodeStruct;
				if (codeStruct != null)
				{
					if (IsMatchingTypeName(codeStruct.FullName, typeName, matchGeneric))
					{
						return codeStruct;
					}

					object found = FindCodeTypeInElements(codeStruct.Members, typeName, matchGeneric);
					if (found != null)
					{
						return found;
					}
				}

				CodeNamespace codeNamespace = element as CodeNamespace;
				if (codeNamespace != null)
				{
					object found = FindCodeTypeInElements(codeNamespace.Members, typeName, matchGeneric);
					if (found != null)
					{
						return found;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Exact equality always matches. With matchGeneric, a name made of typeName followed by
		/// '&lt;' or '(' also matches, so "Ns.List" matches "Ns.List&lt;T&gt;" and "Ns.List(Of T)".
		/// A typeName containing a backtick, such as "Ns.List`1", is compared with the fully
		/// qualified name that HelpTopicWriter parses from fullName, using C# or Basic rules
		/// according to the bracket style found.
		/// </summary>
		private static bool IsMatchingTypeName(string fullName, string typeName, bool matchGeneric)
		{
			if (fullName == typeName)
			{
				return true;
			}

			if (!matchGeneric)
			{
				return false;
			}

			if (fullName.Length > typeName.Length && fullName.StartsWith(typeName))
			{
				// The character right after the prefix must be a bracket, so "Ns.List" does not
				// match "Ns.ListView".
				char nextChar = fullName[typeName.Length];
				if (nextChar == '<' || nextChar == '(')
				{
					return true;
				}
			}

			if (typeName.IndexOf('`') > 0)
			{
				IReturnType returnType = null;

				if (fullName.IndexOf('<') > 0)
				{
					returnType = HelpTopicWriter.ParseReturnTypeSafe(fullName, ProjectLanguage.CSharp);
				}
				else if (fullName.IndexOf("(Of") > 0)
				{
					returnType = HelpTopicWriter.ParseReturnTypeSafe(fullName, ProjectLanguage.VisualBasic);
				}

				if (returnType != null)
				{
					if (returnType.FullyQualifiedName == typeName)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Folds a class's access with that of each enclosing class, innermost first, using
		/// CombineAccess. The walk stops at the first parent that is not a class, such as a
		/// namespace.
		/// </summary>
		private static vsCMAccess GetEffectiveAccess(CodeClass codeClass)
		{
			vsCMAccess access = codeClass.Access;

			if (codeClass.Parent != null)
			{
				CodeClass parentClass = codeClass.Parent as CodeClass;
				if (parentClass != null)
				{
					vsCMAccess parentAccess = GetEffectiveAccess(parentClass);
					return CombineAccess(access, parentAccess);
				}
			}

			return access;
		}

		/// <summary>
		/// Returns the more restrictive of a member's access and its container's access for the
		/// pairs handled. Examples: public inside protected gives protected, protected inside
		/// internal (Project) gives internal, and internal inside private gives private. Equal
		/// values, private members and pairs that are not listed return access unchanged.
		/// </summary>
		private static vsCMAccess CombineAccess(vsCMAccess access, vsCMAccess parentAccess)
		{
			if (parentAccess != access)
			{
				if (access == vsCMAccess.vsCMAccessPublic)
				{
					if (parentAccess == vsCMAccess.vsCMAccessPrivate)
					{
						return vsCMAccess.vsCMAccessPrivate;
					}
					if (parentAccess == vsCMAccess.vsCMAccessProjectOrProtected)
					{
						return vsCMAccess.vsCMAccessProjectOrProtected;
					}
					if (parentAccess == vsCMAccess.vsCMAccessProtected)
					{
						return vsCMAccess.vsCMAccessProtected;
					}
					if (parentAccess == vsCMAccess.vsCMAccessAssemblyOrFamily)
					{
						return vsCMAccess.vsCMAccessAssemblyOrFamily;
					}
					if (parentAccess == vsCMAccess.vsCMAccessProject)
					{
						return vsCMAccess.vsCMAccessProject;
					}
				}
				else if (access == vsCMAccess.vsCMAccessProjectOrProtected || access == vsCMAccess.vsCMAccessAssemblyOrFamily)
				{
					if (parentAccess == vsCMAccess.vsCMAccessPrivate)
					{
						return vsCMAccess.vsCMAccessPrivate;
					}
					if (parentAccess == vsCMAccess.vsCMAccessProject)
					{
						return vsCMAccess.vsCMAccessProject;
					}
				}
				else if (access == vsCMAccess.vsCMAccessProject && parentAccess == vsCMAccess.vsCMAccessPrivate)
				{
					return vsCMAccess.vsCMAccessPrivate;
				}

				if (access == vsCMAccess.vsCMAccessProtected)
				{
					if (parentAccess == vsCMAccess.vsCMAccessPrivate)
					{
						return vsCMAccess.vsCMAccessPrivate;
					}
					if (parentAccess == vsCMAccess.vsCMAccessProjectOrProtected)
					{
						return vsCMAccess.vsCMAccessProjectOrProtected;
					}
					if (parentAccess == vsCMAccess.vsCMAccessAssemblyOrFamily)
					{
						return vsCMAccess.vsCMAccessAssemblyOrFamily;
					}
					if (parentAccess == vsCMAccess.vsCMAccessProject)
					{
						return vsCMAccess.vsCMAccessProject;
					}
				}
			}

			return access;
		}

		/// <summary>
		/// Returns one CodeElements collection per declaration part: a class's own Bases first,
		/// then those of its other partial parts; interfaces and structs give a single collection.
		/// Other kinds, or a failure, give the list built so far, possibly empty.
		/// </summary>
		private static List<EnvDTE.CodeElements> GetBaseTypes(EnvDTE.CodeElement type)
		{
			List<EnvDTE.CodeElements> result = new List<EnvDTE.CodeElements>();

			try
			{
				switch (type.Kind)
				{
					case vsCMElement.vsCMElementClass:
					{
						result.Add(((CodeClass) type).Bases);

						CodeClass2 codeClass = type as CodeClass2;
						// Only partial classes have other parts to visit.
						if (codeClass != null && codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass &&
						    codeClass.Parts != null)
						{
							foreach (CodeElement part in codeClass.Parts)
							{
								// The type's own Bases were added above, so its part is skipped
								// here by reference.
								if ((object) part != (object) type)
								{
									result.Add(((CodeClass) part).Bases);
								}
							}
						}
						break;
					}
					case vsCMElement.vsCMElementInterface:
						result.Add(((CodeInterface) type).Bases);
						break;
					case vsCMElement.vsCMElementStruct:
						result.Add(((CodeStruct) type).Bases);
						break;
				}
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Works like GetBaseTypes but collects implemented interfaces. Interfaces and other kinds
		/// give an empty list, and failures are logged.
		/// </summary>
		private static List<EnvDTE.CodeElements> GetImplementedInterfaces(EnvDTE.CodeElement type)
		{
			List<EnvDTE.CodeElements> result = new List<EnvDTE.CodeElements>();

			try
			{
				switch (type.Kind)
				{
					case vsCMElement.vsCMElementClass:
					{
						result.Add(((CodeClass) type).ImplementedInterfaces);

						CodeClass2 codeClass = type as CodeClass2;
						if (codeClass != null && codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass &&
						    codeClass.Parts != null)
						{
							foreach (CodeElement part in codeClass.Parts)
							{
								if ((object) part != (object) type)
								{
									result.Add(((CodeClass) part).ImplementedInterfaces);
								}
							}
						}
						break;
					}
					case vsCMElement.vsCMElementStruct:
						result.Add(((CodeStruct) type).ImplementedInterfaces);
						break;
				}
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler("GetImplementedInterfaces: ", exception);
			}

			return result;
		}

		/// <summary>
		/// Collects the direct members of a class, struct, interface or C++ base-class reference.
		/// Interfaces gather members from all their parts, and a C++ base is resolved through the
		/// VC code model's Class property by reflection. Unknown kinds give an empty list.
		/// </summary>
		private static List<EnvDTE.CodeElement> GetMembers(EnvDTE.CodeElement type)
		{
			List<EnvDTE.CodeElement> members = new List<EnvDTE.CodeElement>();
			EnvDTE.CodeElements elements = null;

			try
			{
				switch (type.Kind)
				{
					case vsCMElement.vsCMElementClass:
						elements = ((CodeClass) type).Members;
						break;
					case vsCMElement.vsCMElementStruct:
						elements = ((CodeStruct) type).Members;
						break;
					case vsCMElement.vsCMElementInterface:
					{
						CodeInterface2 codeInterface = type as CodeInterface2;
						if (codeInterface != null)
						{
							try
							{
								CollectInterfaceMembers(codeInterface, members);
								return members;
							}
							catch (Exception)
							{
								// If gathering interface parts throws, the switch is left with
								// elements still null, so the list holds whatever members were
								// added before the failure.
								break;
							}
						}

						elements = ((CodeInterface) type).Members;
						break;
					}
					case vsCMElement.vsCMElementVCBase:
						try
						{
							// The VC base type is resolved by reflection and its Class property
							// read with the strict binder; a failure is logged and leaves no
							// members.
							Type vcBaseType = VcCodeModelBinder.GetVcBaseType(type);
							VcCodeModelBinder binder = new VcCodeModelBinder();
							EnvDTE.CodeType baseClass = vcBaseType.InvokeMember("Class",
								System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
								binder, type, null) as EnvDTE.CodeType;

							if (baseClass != null)
							{
								elements = baseClass.Members;
							}
						}
						catch (Exception exception)
						{
							UnhandledExceptionManager.LogExceptionHandler("GetMembers,vsCMElementVCBase: ", exception);
						}
						break;
				}
			}
			catch
			{
			}

			if (elements != null)
			{
				foreach (EnvDTE.CodeElement element in elements)
				{
					members.Add(element);
				}
			}

			return members;
		}

		private static EnvDTE.CodeFunction GetPropertyAccessor(EnvDTE.CodeElement element)
		{
			try
			{
				if (element.Kind != vsCMElement.vsCMElementProperty)
				{
					return null;
				}
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler("GetCodeFunctionForProperty: ", exception);
			}

			return GetPropertyAccessor((EnvDTE.CodeProperty) element);
		}

		/// <summary>
		/// Prefers the getter and reads the setter only when there is no getter. A throwing read
		/// counts as absent, so a property where neither accessor can be read gives null.
		/// </summary>
		private static EnvDTE.CodeFunction GetPropertyAccessor(EnvDTE.CodeProperty property)
		{
			EnvDTE.CodeFunction getter = null;
			EnvDTE.CodeFunction setter = null;

			try
			{
				getter = property.Getter;
			}
			catch
			{
			}

			if (getter != null)
			{
				return getter;
			}

			try
			{
				setter = property.Setter;
			}
			catch
			{
			}

			return setter;
		}

		/// <summary>
		/// Two functions match when they have the same parameter count and, position by position,
		/// the same parameter name and the same AsFullName type. A failure reading either count
		/// gives false.
		/// </summary>
		private static bool HaveSameParameters(EnvDTE.CodeFunction first, EnvDTE.CodeFunction second, CodeLanguage language)
		{
			int firstCount = 0;
			int secondCount = 0;

			try
			{
				firstCount = first.Parameters.Count;
				secondCount = second.Parameters.Count;
			}
			catch (Exception)
			{
				return false;
			}

			if (firstCount != secondCount)
			{
				return false;
			}

			for (int index = 1; index <= firstCount; index++)
			{
				EnvDTE.CodeParameter firstParameter = first.Parameters.Item(index) as EnvDTE.CodeParameter;
				EnvDTE.CodeParameter secondParameter = second.Parameters.Item(index) as EnvDTE.CodeParameter;

				if (firstParameter.Name != secondParameter.Name)
				{
					return false;
				}

				string firstTypeName = firstParameter.Type.AsFullName;
				string secondTypeName = secondParameter.Type.AsFullName;

				if (firstTypeName != secondTypeName)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Two non-generic functions match, while a generic and a non-generic one do not. Otherwise
		/// the parameter names are compared position by position with a case-sensitive culture
		/// comparison, so &lt;T&gt; and &lt;TKey&gt; differ.
		/// </summary>
		private static bool HaveSameGenericParameters(EnvDTE80.CodeFunction2 first, EnvDTE80.CodeFunction2 second, CodeLanguage language)
		{
			string[] firstParameters = GetGenericParameters(first, language);
			string[] secondParameters = GetGenericParameters(second, language);

			if (firstParameters == null && secondParameters == null)
			{
				return true;
			}

			if (firstParameters == null || secondParameters == null || firstParameters.Length != secondParameters.Length)
			{
				return false;
			}

			for (int index = 0; index < firstParameters.Length; index++)
			{
				if (string.Compare(firstParameters[index], secondParameters[index]) != 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Functions and fields report IsShared directly. A property counts as static when its
		/// getter, or failing that its setter, does. Other kinds and failures count as instance
		/// members.
		/// </summary>
		private static bool IsStaticMember(EnvDTE.CodeElement element)
		{
			try
			{
				switch (element.Kind)
				{
					case vsCMElement.vsCMElementFunction:
						return ((EnvDTE.CodeFunction) element).IsShared;
					case vsCMElement.vsCMElementVariable:
						return ((EnvDTE.CodeVariable) element).IsShared;
					case vsCMElement.vsCMElementProperty:
						EnvDTE.CodeFunction accessor = GetPropertyAccessor((EnvDTE.CodeProperty) element);
						if (accessor != null)
						{
							return accessor.IsShared;
						}
						break;
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Recursively collects the members whose span overlaps the given range. Namespaces,
		/// interfaces, enums, classes and structs are descended into but never added themselves;
		/// delegates, events, fields, functions and properties are added when IsInRange holds.
		/// Elements at each level are visited in source order through GetCodeElementList.
		/// </summary>
		public static void CollectElementsInRange(IProjectFile projectFile, EnvDTE.TextSelection selection,
			EnvDTE.CodeElements codeElements, EnvDTE.TextPoint rangeStart, EnvDTE.TextPoint rangeEnd, List<object> result)
		{
			if (codeElements == null)
			{
				return;
			}

			List<EnvDTE.CodeElement> elements = GetCodeElementList(projectFile, codeElements);
			if (elements == null)
			{
				return;
			}

			for (int count = elements.Count, index = 0; index < count; index++)
			{
				EnvDTE.CodeElement element = elements[index];

				EnvDTE.CodeNamespace codeNamespace = element as EnvDTE.CodeNamespace;
				if (codeNamespace != null)
				{
					CollectElementsInRange(projectFile, selection, codeNamespace.Members, rangeStart, rangeEnd, result);
				}

				EnvDTE80.CodeInterface2 codeInterface = element as EnvDTE80.CodeInterface2;
				if (codeInterface != null)
				{
					CollectElementsInRange(projectFile, selection, codeInterface.Members, rangeStart, rangeEnd, result);
				}

				EnvDTE.CodeEnum codeEnum = element as EnvDTE.CodeEnum;
				if (codeEnum != null)
				{
					CollectElementsInRange(projectFile, selection, codeEnum.Members, rangeStart, rangeEnd, result);
				}

				EnvDTE80.CodeClass2 codeClass = element as EnvDTE80.CodeClass2;
				if (codeClass != null)
				{
					CollectElementsInRange(projectFile, selection, codeClass.Members, rangeStart, rangeEnd, result);
				}

				EnvDTE80.CodeStruct2 codeStruct = element as EnvDTE80.CodeStruct2;
				if (codeStruct != null)
				{
					CollectElementsInRange(projectFile, selection, codeStruct.Members, rangeStart, rangeEnd, result);
				}

				EnvDTE.CodeDelegate codeDelegate = element as EnvDTE.CodeDelegate;
				if (codeDelegate != null && IsInRange(codeDelegate, rangeStart, rangeEnd))
				{
					result.Add(codeDelegate);
				}

				EnvDTE80.CodeEvent codeEvent = element as EnvDTE80.CodeEvent;
				if (codeEvent != null && IsInRange(codeEvent, rangeStart, rangeEnd))
				{
					result.Add(codeEvent);
				}

				EnvDTE80.CodeVariable2 codeVariable = element as EnvDTE80.CodeVariable2;
				if (codeVariable != null && IsInRange(codeVariable, rangeStart, rangeEnd))
				{
					result.Add(codeVariable);
				}

				EnvDTE80.CodeFunction2 codeFunction = element as EnvDTE80.CodeFunction2;
				if (codeFunction != null && IsInRange(codeFunction, rangeStart, rangeEnd))
				{
					result.Add(codeFunction);
				}

				EnvDTE.CodeProperty codeProperty = element as EnvDTE.CodeProperty;
				if (codeProperty != null && IsInRange(codeProperty, rangeStart, rangeEnd))
				{
					result.Add(codeProperty);
				}
			}
		}

		/// <summary>
		/// Reads StartPoint through reflection on the given type. Except for namespaces, the point
		/// is moved back to the first attribute when the element has any, so range tests include
		/// attribute lines.
		/// </summary>
		internal static EnvDTE.TextPoint GetStartPoint(Type type, object element)
		{
			EnvDTE.TextPoint startPoint = type.InvokeMember("StartPoint",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
				null, element, null) as EnvDTE.TextPoint;

			if (!(element is EnvDTE.CodeNamespace))
			{
				EnvDTE.CodeElements attributes = type.InvokeMember("Attributes",
					System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
					null, element, null) as EnvDTE.CodeElements;

				if (attributes != null && attributes.Count > 0)
				{
					startPoint = attributes.Item(1).StartPoint;
				}
			}

			return startPoint;
		}

		/// <summary>
		/// Reads EndPoint late-bound on the given type; the result is null if the value is not a
		/// TextPoint.
		/// </summary>
		internal static EnvDTE.TextPoint GetEndPoint(Type type, object element)
		{
			return type.InvokeMember("EndPoint",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
				null, element, null) as EnvDTE.TextPoint;
		}

		private static bool IsInRange(object element, EnvDTE.TextPoint rangeStart, EnvDTE.TextPoint rangeEnd)
		{
			Type type = element.GetType();
			EnvDTE.TextPoint startPoint = GetStartPoint(type, element);
			EnvDTE.TextPoint endPoint = GetEndPoint(type, element);

			try
			{
				if (startPoint != null && endPoint != null)
				{
					if (startPoint.GreaterThan(rangeStart) && startPoint.LessThan(rangeEnd))
					{
						return true;
					}

					if (endPoint.GreaterThan(rangeStart) && endPoint.LessThan(rangeEnd))
					{
						return true;
					}

					if (startPoint.LessThan(rangeStart) && endPoint.GreaterThan(rangeEnd))
					{
						return true;
					}

					if (startPoint.GreaterThan(rangeStart) && endPoint.LessThan(rangeEnd))
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// Searches the project's own files for the member first. If that fails and the
		/// SearchInheritedCommentsOnlyWithinProject setting is not on, each direct reference that
		/// has a source project is searched in reference order, and the first hit wins. Failures
		/// are logged and give null.
		/// </summary>
		public static EnvDTE.CodeElement FindMemberInSolution(EnvDTE.Project project, string typeFullName,
			string typeName, string memberName, ProjectLanguage language)
		{
			EnvDTE.CodeElement element = null;

			try
			{
				element = FindMemberInProjectItems(project.ProjectItems, typeFullName, typeName, memberName, language);

				if (element == null)
				{
					SolutionPropertyService propertyService =
						(SolutionPropertyService) ServiceManager.Services.GetService(typeof (SolutionPropertyService));

					if (propertyService != null)
					{
						// When the setting is on, nothing outside the project is searched.
						if (propertyService.GetGeneralProperty("SearchInheritedCommentsOnlyWithinProject", false))
						{
							return null;
						}
					}

					object projectObject = project.Object;
					if (projectObject != null)
					{
						object references = ReflectionUtility.GetProperty("References", projectObject);
						if (references != null)
						{
							// Count and Item are reached by reflection because project.Object is
							// untyped here; Item is 1-based, hence index + 1.
							for (int count = (int) ReflectionUtility.GetProperty("Count", references), index = 0; index < count; index++)
							{
								object reference = ReflectionUtility.RunMethod("Item", references, new object[] { index + 1 });
								if (reference != null)
								{
									EnvDTE.Project sourceProject = ReflectionUtility.GetProperty("SourceProject", reference) as EnvDTE.Project;
									if (sourceProject != null)
									{
										element = FindMemberInProjectItems(sourceProject.ProjectItems, typeFullName, typeName, memberName, language);
										if (element != null)
										{
											return element;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler("FindMemberInSolution: ", exception);
			}

			return element;
		}

		/// <summary>
		/// Reads the DocComment property by reflection. For functions and variables, the VC code
		/// model type is used when the member is an instance of it; otherwise the member's own
		/// runtime type is used. Any failure, including a type without DocComment, gives null.
		/// </summary>
		public static string GetDocComment(object member)
		{
			try
			{
				Type type = member.GetType();

				if (member is EnvDTE.CodeFunction)
				{
					Type vcType = VcCodeModelBinder.GetVcFunctionType(member);
					if (vcType != null && vcType.IsInstanceOfType(member))
					{
						type = vcType;
					}
				}
				else if (member is EnvDTE.CodeVariable)
				{
					Type vcType = VcCodeModelBinder.GetVcVariableType(member);
					if (vcType != null && vcType.IsInstanceOfType(member))
					{
						type = vcType;
					}
				}

				VcCodeModelBinder binder = new VcCodeModelBinder();
				return type.InvokeMember("DocComment",
					System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
					binder, member, null) as string;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Asks the C++ code model for the start of a function's header with attributes;
		/// ElementOrderComparer uses this for functions in .h files.
		/// </summary>
		internal static EnvDTE.TextPoint GetStartPointOf(object member)
		{
			Type type = VcCodeModelBinder.GetVcFunctionType(member);
			VcCodeModelBinder binder = new VcCodeModelBinder();
			return type.InvokeMember("StartPointOf",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
				binder, member, new object[] { vsCMPart.vsCMPartHeaderWithAttributes, 1 }) as EnvDTE.TextPoint;
		}

		/// <summary>
		/// Writes DocComment through the VC function type with the strict binder. Failures are
		/// swallowed, so the caller gets no signal when the write did not happen.
		/// </summary>
		public static void SetDocComment(object member, string comment)
		{
			try
			{
				Type type = VcCodeModelBinder.GetVcFunctionType(member);
				VcCodeModelBinder binder = new VcCodeModelBinder();
				type.InvokeMember("DocComment",
					System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.SetProperty,
					binder, member, new object[] { comment });
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Depth-first over project items: each item's file code model is searched before its
		/// nested items, and the first member found is returned. Items are indexed from 1.
		/// </summary>
		private static EnvDTE.CodeElement FindMemberInProjectItems(EnvDTE.ProjectItems projectItems, string typeFullName,
			string typeName, string memberName, ProjectLanguage language)
		{
			EnvDTE.CodeElement element = null;

			for (int index = 0; index < projectItems.Count; index++)
			{
				EnvDTE.ProjectItem projectItem = projectItems.Item(index + 1);

				if (projectItem.FileCodeModel != null && projectItem.FileCodeModel.CodeElements != null)
				{
					element = FindMemberInCodeElements(projectItem.FileCodeModel.CodeElements, typeFullName, typeName, memberName, language);
					if (element != null)
					{
						return element;
					}
				}

				if (projectItem.ProjectItems != null)
				{
					element = FindMemberInProjectItems(projectItem.ProjectItems, typeFullName, typeName, memberName, language);
					if (element != null)
					{
						return element;
					}
				}
			}

			return element;
		}

		/// <summary>
		/// Descends into namespaces and tries every interface, class and struct through
		/// FindMemberInType; other element kinds at this level are not searched.
		/// </summary>
		private static EnvDTE.CodeElement FindMemberInCodeElements(EnvDTE.CodeElements elements, string typeFullName,
			string typeName, string memberName, ProjectLanguage language)
		{
			EnvDTE.CodeElement element = null;

			for (int index = 0; index < elements.Count; index++)
			{
				EnvDTE.CodeElement current = elements.Item(index + 1);

				EnvDTE.CodeNamespace codeNamespace = current as EnvDTE.CodeNamespace;
				if (codeNamespace != null)
				{
					element = FindMemberInCodeElements(codeNamespace.Members, typeFullName, typeName, memberName, language);
					if (element != null)
					{
						return element;
					}
				}

				EnvDTE80.CodeInterface2 codeInterface = current as EnvDTE80.CodeInterface2;
				if (codeInterface != null)
				{
					element = FindMemberInType(codeInterface.Name, codeInterface.FullName, codeInterface.Members,
						typeFullName, typeName, memberName, language);
					if (element != null)
					{
						return element;
					}
				}

				EnvDTE80.CodeClass2 codeClass = current as EnvDTE80.CodeClass2;
				if (codeClass != null)
				{
					element = FindMemberInType(codeClass.Name, codeClass.FullName, codeClass.Members,
						typeFullName, typeName, memberName, language);
					if (element != null)
					{
						return element;
					}
				}

				EnvDTE80.CodeStruct2 codeStruct = current as EnvDTE80.CodeStruct2;
				if (codeStruct != null)
				{
					element = FindMemberInType(codeStruct.Name, codeStruct.FullName, codeStruct.Members,
						typeFullName, typeName, memberName, language);
					if (element != null)
					{
						return element;
					}
				}
			}

			return element;
		}

		/// <summary>
		/// A type matches when its short name equals typeName and the parser's fully qualified form
		/// of its full name equals typeFullName, both compared exactly; the member is then looked
		/// up by name. If no member is found that way, the type's members are searched for a nested
		/// type that does match.
		/// </summary>
		private static EnvDTE.CodeElement FindMemberInType(string name, string fullName, EnvDTE.CodeElements members,
			string typeFullName, string typeName, string memberName, ProjectLanguage language)
		{
			EnvDTE.CodeElement element = null;

			// Lengths are compared first as a cheap rejection before the string comparison.
			if (name.Length == typeName.Length)
			{
				if (string.Compare(name, typeName, StringComparison.InvariantCulture) == 0)
				{
					IReturnType returnType =
						((SolutionLoader) ServiceManager.Services.GetService(typeof (ParserService))).ParseReturnType(fullName + " ", language);

					if (returnType != null)
					{
						string qualifiedName = returnType.FullyQualifiedName;

						if (qualifiedName.Length == typeFullName.Length)
						{
							if (string.Compare(qualifiedName, typeFullName, StringComparison.InvariantCulture) == 0)
							{
								element = FindMemberByName(members, memberName, language);
								if (element != null)
								{
									return element;
								}
							}
						}
					}
				}
			}

			element = FindMemberInCodeElements(members, typeFullName, typeName, memberName, language);
			return element;
		}

		/// <summary>
		/// Returns the first member whose name equals memberName exactly and case-sensitively, so
		/// for overloads the first one in collection order is returned.
		/// </summary>
		private static EnvDTE.CodeElement FindMemberByName(EnvDTE.CodeElements members, string memberName, ProjectLanguage language)
		{
			for (int index = 0; index < members.Count; index++)
			{
				EnvDTE.CodeElement member = members.Item(index + 1);

				if (member != null)
				{
					if (member.Name.Length == memberName.Length)
					{
						if (string.Compare(member.Name, memberName, StringComparison.InvariantCulture) == 0)
						{
							return member;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Finds the type member that contains the point. Namespaces are searched recursively, and
		/// each interface, class or struct hands its members to FindMemberAtPoint; the first
		/// non-null result wins.
		/// </summary>
		private static EnvDTE.CodeElement FindElementAtPoint(EnvDTE.ProjectItem projectItem, EnvDTE.CodeElements elements,
			EnvDTE.EditPoint editPoint)
		{
			EnvDTE.CodeElement result = null;

			foreach (EnvDTE.CodeElement element in elements)
			{
				EnvDTE.CodeNamespace codeNamespace = element as EnvDTE.CodeNamespace;
				if (codeNamespace != null)
				{
					result = FindElementAtPoint(projectItem, codeNamespace.Members, editPoint);
					if (result != null)
					{
						return result;
					}
				}

				EnvDTE80.CodeInterface2 codeInterface = element as EnvDTE80.CodeInterface2;
				if (codeInterface != null)
				{
					result = FindMemberAtPoint(projectItem, codeInterface.Members, editPoint);
					if (result != null)
					{
						return result;
					}
				}

				EnvDTE80.CodeClass2 codeClass = element as EnvDTE80.CodeClass2;
				if (codeClass != null)
				{
					result = FindMemberAtPoint(projectItem, codeClass.Members, editPoint);
					if (result != null)
					{
						return result;
					}
				}

				EnvDTE80.CodeStruct2 codeStruct = element as EnvDTE80.CodeStruct2;
				if (codeStruct != null)
				{
					result = FindMemberAtPoint(projectItem, codeStruct.Members, editPoint);
					if (result != null)
					{
						return result;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the first member from this project item whose span strictly contains the point,
		/// which may be a nested type rather than one of its members. Members in other files, such
		/// as other parts of a partial class, are skipped. If no member contains the point, the
		/// members are passed back to FindElementAtPoint so nested namespaces and types are
		/// searched.
		/// </summary>
		private static EnvDTE.CodeElement FindMemberAtPoint(EnvDTE.ProjectItem projectItem, EnvDTE.CodeElements members,
			EnvDTE.EditPoint editPoint)
		{
			foreach (EnvDTE.CodeElement member in members)
			{
				try
				{
					if (member != null && member.ProjectItem == projectItem)
					{
						if (member.StartPoint != null && member.EndPoint != null)
						{
							// Because the comparisons are strict, a point exactly at a member's
							// start or end is not treated as inside it.
							if (editPoint.GreaterThan(member.StartPoint) && editPoint.LessThan(member.EndPoint))
							{
								return member;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}

			return FindElementAtPoint(projectItem, members, editPoint);
		}

		private static void FormatGenericBrackets(ref string typeName)
		{
			// Brackets are rewritten only when a '>' appears after the first character. With
			// UseCurlyForGenerics, the default, "List<T>" becomes "List{T}"; otherwise it becomes
			// "List&lt;T&gt;" for XML.
			if (typeName.IndexOf('>') > 0)
			{
				if (((XmlUserSettingsService) ServiceManager.Services.GetService(typeof (XmlUserSettingsService))).GetProperty("UseCurlyForGenerics", true))
				{
					typeName = typeName.Replace("<", "{");
					typeName = typeName.Replace(">", "}");
					return;
				}

				typeName = typeName.Replace("<", "&lt;");
				typeName = typeName.Replace(">", "&gt;");
			}
		}

		/// <summary>
		/// Collects the members of every part of the interface, accepting class parts as well. When
		/// Parts cannot be read or is empty, the interface's own Members are used instead.
		/// </summary>
		private static void CollectInterfaceMembers(EnvDTE80.CodeInterface2 codeInterface, List<EnvDTE.CodeElement> members)
		{
			EnvDTE.CodeElements parts = null;

			try
			{
				parts = codeInterface.Parts;
			}
			catch (Exception)
			{
			}

			if (parts != null && parts.Count > 0)
			{
				foreach (EnvDTE.CodeElement part in parts)
				{
					EnvDTE80.CodeInterface2 interfacePart = part as EnvDTE80.CodeInterface2;
					if (interfacePart != null)
					{
						foreach (EnvDTE.CodeElement member in interfacePart.Members)
						{
							members.Add(member);
						}
					}

					EnvDTE80.CodeClass2 classPart = part as EnvDTE80.CodeClass2;
					if (classPart != null)
					{
						foreach (EnvDTE.CodeElement member in classPart.Members)
						{
							members.Add(member);
						}
					}
				}

				return;
			}

			foreach (EnvDTE.CodeElement member in codeInterface.Members)
			{
				members.Add(member);
			}
		}

		#endregion

		/// <summary>
		/// Reflection binder for the C++ code model that selects a method only when the parameter
		/// types equal the argument types exactly, with no conversions. Its static helpers load VC
		/// code model types so late-bound calls bind against those types.
		/// </summary>
		private class VcCodeModelBinder : System.Reflection.Binder
		{
			public static Type GetVcFunctionType(object element)
			{
				return LoadVcType(element,
					"Microsoft.VisualStudio.VCCodeModel.VCCodeFunction");
			}

			public static Type GetVcVariableType(object element)
			{
				return LoadVcType(element,
					"Microsoft.VisualStudio.VCCodeModel.VCCodeVariable");
			}

			public static Type GetVcBaseType(object element)
			{
				return LoadVcType(element,
					"Microsoft.VisualStudio.VCCodeModel.VCCodeBase");
			}

			/// <summary>
			/// Loads the VC code model assembly from PublicAssemblies beside the running host
			/// executable and returns the named type from it, which is null if the assembly has no
			/// such type. When the file does not exist, the element's own runtime type is returned
			/// instead.
			/// </summary>
			private static Type LoadVcType(object element, string typeName)
			{
				string assemblyPath = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName),
					"PublicAssemblies\\Microsoft.VisualStudio.VCCodeModel.dll");
				if (System.IO.File.Exists(assemblyPath))
				{
					System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(System.Reflection.AssemblyName.GetAssemblyName(assemblyPath));
					if (assembly != null)
					{
						return assembly.GetType(typeName);
					}
				}
				return element.GetType();
			}
			
			/// <summary>
			/// Picks the first candidate whose parameter types equal the argument runtime types
			/// exactly. No state is produced, so ReorderArgumentArray has nothing to undo.
			/// </summary>
			public override System.Reflection.MethodBase BindToMethod(System.Reflection.BindingFlags bindingAttr, System.Reflection.MethodBase[] match, ref object[] args, System.Reflection.ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, string[] names, out object state)
			{
				if (match == null)
				{
					throw new ArgumentNullException("match");
				}
				state = null;
				foreach (System.Reflection.MethodBase method in match)
				{
					System.Reflection.ParameterInfo[] parameters = method.GetParameters();
					if (ParametersMatch(parameters, args))
					{
						return method;
					}
				}
				return null;
			}
			
			public override System.Reflection.FieldInfo BindToField(System.Reflection.BindingFlags bindingAttr, System.Reflection.FieldInfo[] match, object value, System.Globalization.CultureInfo culture)
			{
				if (match == null)
				{
					throw new ArgumentNullException("match");
				}
				foreach (System.Reflection.FieldInfo field in match)
				{
					if (field.GetType() == value.GetType())
					{
						return field;
					}
				}
				return null;
			}
			
			/// <summary>
			/// Applies the same exact-type rule as BindToMethod, but to the declared Type array.
			/// </summary>
			public override System.Reflection.MethodBase SelectMethod(System.Reflection.BindingFlags bindingAttr, System.Reflection.MethodBase[] match, Type[] types, System.Reflection.ParameterModifier[] modifiers)
			{
				if (match == null)
				{
					throw new ArgumentNullException("match");
				}
				foreach (System.Reflection.MethodBase method in match)
				{
					System.Reflection.ParameterInfo[] parameters = method.GetParameters();
					if (ParametersMatch(parameters, types))
					{
						return method;
					}
				}
				return null;
			}
			
			public override System.Reflection.PropertyInfo SelectProperty(System.Reflection.BindingFlags bindingAttr, System.Reflection.PropertyInfo[] match, Type returnType, Type[] indexes, System.Reflection.ParameterModifier[] modifiers)
			{
				if (match == null)
				{
					throw new ArgumentNullException("match");
				}
				foreach (System.Reflection.PropertyInfo property in match)
				{
					if (property.GetType() == returnType && ParametersMatch(property.GetIndexParameters(), indexes))
					{
						return property;
					}
				}
				return null;
			}
			
			/// <summary>
			/// Converts with Convert.ChangeType and returns null only for InvalidCastException;
			/// other conversion errors propagate.
			/// </summary>
			public override object ChangeType(object value, Type myChangeType, System.Globalization.CultureInfo culture)
			{
				try
				{
					return Convert.ChangeType(value, myChangeType);
				}
				catch (InvalidCastException)
				{
					return null;
				}
			}
			
			public override void ReorderArgumentArray(ref object[] args, object state)
			{
			}
			
			/// <summary>
			/// Both arrays must have the same length, so an empty argument list matches only a
			/// parameterless method.
			/// </summary>
			private bool ParametersMatch(System.Reflection.ParameterInfo[] parameters, object[] args)
			{
				if (parameters.Length != args.Length)
				{
					return false;
				}
				for (int index = 0; index <
					parameters.Length; index++)
				{
					if (parameters[index].ParameterType != args[index].GetType())
					{
						return false;
					}
				}
				return true;
			}
			
			private bool ParametersMatch(System.Reflection.ParameterInfo[] parameters, Type[] types)
			{
				if (parameters.Length != types.Length)
				{
					return false;
				}
				for (int index = 0; index <
					parameters.Length; index++)
				{
					if (parameters[index].ParameterType != types[index])
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Orders code elements by position, line first and then column within the line. Example:
		/// points at (12, 5) and (12, 9) differ by 12 - 12 = 0 lines, then 5 - 9 = -4 columns, so
		/// the first sorts earlier.
		/// </summary>
		private class ElementOrderComparer<TElement> : IComparer<TElement> where TElement : CodeElement
		{
			private IProjectFile projectFile;
			public ElementOrderComparer(IProjectFile projectFile)
			{
				this.projectFile = projectFile;
			}
			
			public int Compare(TElement codeElement1, TElement codeElement2)
			{
				EnvDTE.TextPoint point1 = GetPosition(codeElement1);
				EnvDTE.TextPoint point2 = GetPosition(codeElement2);
				int lineDifference = point1.Line - point2.Line;
				
				if (lineDifference != 0)
				{
					return lineDifference;
				}

				if (point1.Line == point2.Line)
				{
					return point1.LineCharOffset - point2.LineCharOffset;
				}

				return 0;
			}

			/// <summary>
			/// Functions in a .h file are positioned by GetStartPointOf from the C++ code model,
			/// and everything else uses its StartPoint. The extension is lowercased before the
			/// check, so ".H" counts too.
			/// </summary>
			private EnvDTE.TextPoint GetPosition(TElement codeElement)
			{
				if (projectFile != null)
				{
					if (System.IO.Path.GetExtension(projectFile.Name).ToLower() == ".h" && (codeElement is EnvDTE.CodeFunction))
					{
						return GetStartPointOf(codeElement);
					}			
				}
				
				return codeElement.StartPoint;
			}	
		}
	}
}
