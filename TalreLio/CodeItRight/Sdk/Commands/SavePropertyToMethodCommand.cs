/*
 * Turns one property into a get method and a set method inside the documents that are already open
 * in the IDE, and rewrites each usage of the property to call those methods. The constructor
 * stores the property, its existing or missing accessor methods, the identifier regions grouped
 * per project file and a table from each region to its identifier, and it fixes both method names
 * at that point. ProcessCommand visits each file and edits its open document through
 * ReplacePropertyIdentifiersInIDEDocument, then reparses the file. The declaration region is
 * handed to ReplacePropertyWithMethods, which builds the method text with GetMethodsText.
 * Assignments become set calls and other uses become get calls. Every change is reported to the
 * output view and the task list, and every EnvDTE point is released in a finally block.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using EnvDTE;
using TalreLio.Core.Win32;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Command that relates to Save-->Property To Methods
	/// </summary>
	internal class SavePropertyToMethodCommand : SaveAbstractCommand
	{
		#region Private Members

		/// <summary>
		/// These names are the text written into the document for calls and reported in messages.
		/// They are set once in the constructor and are used even when the matching method object
		/// is null.
		/// </summary>
		string _getMethodName = string.Empty;
		string _setMethodName = string.Empty;

		/// <summary>
		/// Either method may be null. The constructor then generates a unique name for that
		/// accessor instead of reading one.
		/// </summary>
		IMethod			   _getMethod;
		IMethod			   _setMethod;
		IProperty		   _property;
		IProjectFile  _projectFile;
		
		/// <summary>
		/// Each entry pairs a project file with its identifier regions. The rewrite loop relies on
		/// the regions being in ascending document order.
		/// </summary>
		ProjectFileSortedRegionsDictionary	_projectFileIdentifierRegions;
		/// <summary>
		/// Keys are IRegion objects from _projectFileIdentifierRegions and values are the
		/// IIdentifier found at that region. A region with no entry gets no identifier-specific
		/// rewrite.
		/// </summary>
		Hashtable						    _memberIdentifierTable;

		#endregion
		#region Constructors

		/// <summary>
		/// Command that relates to Save-->Property To Methods
		/// </summary>
		public SavePropertyToMethodCommand(
			IMethod						                getMethod,   
			IMethod						                setMethod,   
			IProperty					                property, 
			ProjectFileSortedRegionsDictionary		    projectFileIdentifierList,
			Hashtable									memberIdentifierTable): base()
		{
			_getMethod							= getMethod;
			_setMethod							= setMethod;
			_property							= property;
			// property is dereferenced here and again in the name fallbacks below, so it must not
			// be null.
			_projectFile				        = property.ProjectFile;
			_projectFileIdentifierRegions		= projectFileIdentifierList;
			_memberIdentifierTable				= memberIdentifierTable;
			_ambienceAddInService				= (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			_outputViewService					= (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));

            // With an existing method its own name is used. Otherwise
            // SuggestCorrectedSnippetHelper supplies a unique name for that accessor of the
            // property.
            if (_getMethod != null)
            {
                _getMethodName = _getMethod.Name;
            }
            else
            {
                _getMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForGetAccessor(property);
            }
			
            if (_setMethod != null)
            {
                _setMethodName = _setMethod.Name;
            }
            else
            {
                _setMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForSetAccessor(property);
            }

            _startOutputMessage		= "\n  ------ Property To Method operation started: ------\n\n";
            _succeedOutputMessage		= "\n  ---------------------- Done ----------------------\n  Property To Method operation was done successfully.\n";
            _failedOutputMessage		= "\n  ---------------------- Done ----------------------\n  Property To Method operation failed\n";
		}
		#endregion

		#region Protected

		/// <summary>
		/// Creates and executes the command
		/// </summary>
		/// <param name="documentWasChanged"></param>
		protected internal override void ProcessCommand(ref bool documentWasChanged)
		{
			// The variable is declared outside the loop so the finally block can release whichever
			// document the current iteration opened.
			TextDocument			textDocument			= null;
			if (_projectFileIdentifierRegions != null && _projectFileIdentifierRegions.Count > 0)

			{
				for (int i = 0, count = _projectFileIdentifierRegions.Count; i < count; i++)
				{
					ProjectFileSortedRegions projectFileSortedRegions = _projectFileIdentifierRegions[i];
					IProjectFile             projectFile              = projectFileSortedRegions.ProjectFile;
					RegionCollection         identifierRegions        = projectFileSortedRegions.SortedRegions;
					
					// Files without regions are skipped, so no document is requested for them.
					if (identifierRegions != null && identifierRegions.Count > 0)
					{
						try
						{
							// Only documents that are already open are edited. When the lookup
							// returns null, that file is skipped without any message.
							textDocument	= SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(projectFile);
							if (textDocument != null)
							{
                                // ParseFile runs only after every region in this file has been
                                // rewritten, because the regions used for editing come from the
                                // parse made before the edit.
                                this.ReplacePropertyIdentifiersInIDEDocument(projectFile, textDocument, identifierRegions, ref documentWasChanged);
                                this.ParseFile(projectFile);
							}
						}
						catch(ParserException ex)
						{
							IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							handledExceptionService.LogExceptionHandler(ex);
						}
						finally
						{
							MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);

						}
					}
					
				}
			}
		}
		#endregion

		#region Private Methods
		private void ReplacePropertyIdentifiersInIDEDocument(
			IProjectFile	projectFile, 
			TextDocument	textDocument, 
			RegionCollection	identifierRegions, 
			ref bool documentWasChanged)
		{
			// All three COM points start at the document start. The two edit points are then moved
			// to each region in turn rather than being recreated.
			TextPoint  noneMovedTextPoint	= null;
			EditPoint  startEditPoint		= null;
			EditPoint  endEditPoint			= null;
		
			try
			{
				noneMovedTextPoint		    = textDocument.StartPoint;
                startEditPoint              = noneMovedTextPoint.CreateEditPoint();
                endEditPoint                = noneMovedTextPoint.CreateEditPoint();

				int idCount = identifierRegions.Count;
                // Regions are processed from last to first. An edit only shifts text after it, so
                // the line and column of every earlier region stay valid. For example, with usages
                // at columns 5 and 20 of one line, rewriting column 20 first leaves column 5 where
                // it was.
                for (int i = (idCount - 1); i >= 0; i--)
				{
					IRegion identifierRegion = identifierRegions[i];
					if (identifierRegion != null)
					{
						int methodHeightOffset = 0;
						
						// htmlLink is the text written over the identifier and named in the
						// messages. If the region has no identifier in the table it stays empty,
						// so the region is deleted and nothing is inserted in its place.
						string htmlLink = string.Empty;
						IIdentifier memberIdentifier = null;
						if (_memberIdentifierTable.ContainsKey(identifierRegion))
						{
							memberIdentifier = (IIdentifier)_memberIdentifierTable[identifierRegion];
						}
						if (memberIdentifier != null)
						{
							IMethod getIdentifierHolderMethod = null;
							IMethod setIdentifierHolderMethod = null;
							// A definition identifier whose parent is a property marks a property
							// declaration. That declaration is replaced by methods, and the
							// continue skips the per-usage message and replacement below.
							if (memberIdentifier.Parent is IProperty && memberIdentifier.Type == IdentifierType.Definition)
							{
								IProperty property = null;
								// Only the command's own property reuses the stored get and set
								// methods. Any other property declared in the regions gets new
								// virtual methods built with the same two names.
								if (memberIdentifier.Parent.Equals(_property))
								{
									property = _property;
									getIdentifierHolderMethod = _getMethod;
									setIdentifierHolderMethod = _setMethod;
								}
								else
								{
                                    property = memberIdentifier.Parent as IProperty;
									CreateMethodsFromProperty(property, _getMethodName, _setMethodName, out getIdentifierHolderMethod, out setIdentifierHolderMethod);
								}
                                methodHeightOffset = this.ReplacePropertyWithMethods(projectFile, property, getIdentifierHolderMethod, setIdentifierHolderMethod, textDocument, ref documentWasChanged);
                                continue;
							}
							// A non-null result means the identifier is the left side of an
							// assignment, so this is a write. Null means the identifier is read.
							IExpression expression = GetAssignmentExpressionFromIdentifier(memberIdentifier);
							if (expression != null)
							{
                                if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
								{
									// In VB, assigning to a property's own name inside its body
									// sets its return value. When such an assignment sits inside a
									// property with the same name (compared case-insensitively),
									// the identifier is renamed to the get method name and the
									// setter rewrite is skipped.
									IExpression memberIdentifierParentExpression = memberIdentifier.Parent as IExpression;
									if (memberIdentifierParentExpression != null && memberIdentifierParentExpression.ExpressionType == ExpressionType.Invocation)
									{
										IMember expressionMember = GetExpressionMember(expression);
										if (expressionMember != null && expressionMember is IProperty && string.Compare(expressionMember.Name, _property.Name, true, CultureInfo.InvariantCulture) == 0)
										{
											startEditPoint.MoveToLineAndOffset(memberIdentifier.Region.StartLine, memberIdentifier.Region.StartColumn);
											endEditPoint.MoveToLineAndOffset(memberIdentifier.Region.EndLine, memberIdentifier.Region.EndColumn);
											_ambienceAddInService.DeleteRegionInTextDocument(startEditPoint, endEditPoint);
											_ambienceAddInService.InsertTextInTextDocument(startEditPoint, _getMethodName);
											continue;
										}
									}	
								}
								// The setter rewrite turns the assignment into a call. For `Count
								// = n + 1;` with set name SetCount, the text from the end of
								// `Count` to the end of `n + 1` becomes `(n + 1)`. The identifier
								// is then replaced further down, giving `SetCount(n + 1);`.
								htmlLink = _setMethodName;
								IRegion region		= null;
								IRegion valueRegion = null;
								
								string templateValue = string.Empty;
								if (expression.ExpressionType == ExpressionType.Assignment)
								{
									if (expression.InnerExpressions != null && expression.InnerExpressions.Count > 1)
									{
										region			= expression.InnerExpressions[0].Region;
										valueRegion		= expression.InnerExpressions[1].Region;
										
										// Later usages on the same line have already been
										// rewritten as get calls, and each one lengthened the
										// line. With property Count and get name GetCount, each
										// rewrite adds 8 - 5 + 2 = 5 characters, so two such
										// usages widen the value end by 10 columns. Every later
										// region on the same line is counted, whether or not it
										// lies inside the value.
										for (int j = i; j < idCount - 1; j++)
										{
											if (identifierRegions[j + 1].StartLine != identifierRegion.StartLine)
											{
												break;
											}
											valueRegion.EndColumn += _getMethodName.Length - _property.Name.Length + "()".Length;
										}
									}
								}
								if (region != null && valueRegion != null)
								{
									// The value text is read before the deletion below removes it.
									// It is then written back wrapped in parentheses at the end of
									// the left side.
									templateValue	= FileUtilityService.GetProjectItemIDERegionContent(projectFile, valueRegion);

									startEditPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
									endEditPoint.MoveToLineAndOffset(valueRegion.EndLine, valueRegion.EndColumn);

									_ambienceAddInService.DeleteRegionInTextDocument(startEditPoint, endEditPoint);

									_ambienceAddInService.InsertTextInTextDocument(startEditPoint, "(" + templateValue + ")");
								}
							}
							else
							{
								// A read becomes a get call, or a set-name reference when no get
								// method exists. "()" is appended only when the property has no
								// declaration parameters, so indexer-style usages get no empty
								// argument list. For example, `x = Count;` becomes `x =
								// GetCount();`.
								if (_getMethod != null)
								{
									htmlLink = _getMethodName;
								}
								else
								{
									htmlLink = _setMethodName;
								}
								if (_property.DeclarationParameters == null || _property.DeclarationParameters.Count == 0)
								{
									if (_getMethod != null)
									{ 
										htmlLink += "()"; 
									}
									else
									{
										htmlLink += "()";
									}
								}
							}
						}
						// Both messages use the region's position from before the edit.
						// methodHeightOffset is added to the reported line.
						string outputString = string.Format(CultureInfo.CurrentCulture, "  Replaced property '{0}' access with method '{1}' invocation ...\n", _property.Name, htmlLink);
						string taskListMessage = string.Format(CultureInfo.CurrentCulture, "  Replaced property '{0}' access with method '{1}' invocation in file '{2}' at line {3}, col {4} ...", _property.Name, htmlLink, projectFile.FullName, (identifierRegion.StartLine + methodHeightOffset).ToString(), identifierRegion.StartColumn.ToString());
						_outputStrings.Add(OutputViewService.PrepareOutputText(outputString, projectFile.FullName, identifierRegion.StartLine + methodHeightOffset, identifierRegion.StartColumn));
						_outputViewService.AddRowWithForceTaskList(taskListMessage, projectFile.FullName, identifierRegion.StartLine + methodHeightOffset);
						// For assignments the edits made above all lie to the right of the
						// identifier, so its original start and end are still correct here.
						startEditPoint.MoveToLineAndOffset(identifierRegion.StartLine, identifierRegion.StartColumn);
						endEditPoint.MoveToLineAndOffset(identifierRegion.EndLine, identifierRegion.EndColumn);
						_ambienceAddInService.DeleteRegionInTextDocument(startEditPoint, endEditPoint);
						if (!documentWasChanged)
						{
							documentWasChanged = true;
						}
						_ambienceAddInService.InsertTextInTextDocument(startEditPoint, htmlLink);
					}
				
				}
            }
            finally
            {
                // The edit points are released even when an edit throws, because they hold COM
                // references into the IDE.
                MemoryUtil.ReleaseComObject(ref startEditPoint);
                MemoryUtil.ReleaseComObject(ref endEditPoint);
                MemoryUtil.ReleaseComObject(ref noneMovedTextPoint);
            }
		}
		/// <summary>
		/// Adds get/set methods to document
		/// </summary>
		/// <param name="textDocument">opened document which is added methods to it</param>
		/// <param name="property">IProperty which is using it's methods</param>
		/// <param name="getMethod">Get property method</param>
		/// <param name="setMethod">Set property method</param>
		/// <returns>vertical ofset for methods block</returns>
        private int ReplacePropertyWithMethods(IProjectFile projectFile, IProperty property, IMethod getMethod, IMethod setMethod, TextDocument textDocument, ref bool documentWasChanged)
		{
			int methodsHeightOffset = 0;
			TextPoint  noneMovedTextPoint		 = null;
			EditPoint  startEditPoint			 = null;
			EditPoint  endEditPoint				 = null;
		
			try
			{
				noneMovedTextPoint				= textDocument.StartPoint;
				startEditPoint					= noneMovedTextPoint.CreateEditPoint();
				endEditPoint					= noneMovedTextPoint.CreateEditPoint();
				// The insertion point is the end of the property, captured before any edit changes
				// the document.
				int methodsInsertLine			= property.Region.EndLine;
				int methodsInsertColumn			= property.Region.EndColumn;

				//Building methods text
				string methodsText = GetMethodsText(textDocument, string.Empty, projectFile, property, getMethod, setMethod, out methodsHeightOffset);
				if (getMethod != null)
				{
					string outputString		= string.Format(CultureInfo.CurrentCulture, "  Inserted new method '{0}' ...\n", _getMethodName);
					string taskListMessage	= string.Format(CultureInfo.CurrentCulture, "  Inserted new method '{0}' in file '{1}' at line {2} ...", _getMethodName, projectFile.FullName, (property.Region.StartLine).ToString(), 1.ToString());
					_outputStrings.Add(OutputViewService.PrepareOutputText(outputString, projectFile.FullName, property.Region.StartLine, 1));
					_outputViewService.AddRowWithForceTaskList(taskListMessage, projectFile.FullName, property.Region.StartLine);
				}
				if (setMethod != null)
				{
					string outputString		= string.Format(CultureInfo.CurrentCulture, "  Inserted new method '{0}' ...\n", _setMethodName);
					string taskListMessage	= string.Format(CultureInfo.CurrentCulture, "  Inserted new method '{0}' in file '{1}' at line {2} ...", _setMethodName, projectFile.FullName, (property.Region.StartLine + methodsHeightOffset).ToString(), 1.ToString());
					_outputStrings.Add(OutputViewService.PrepareOutputText(outputString, projectFile.FullName, property.Region.StartLine + methodsHeightOffset, 1));
					_outputViewService.AddRowWithForceTaskList(taskListMessage, projectFile.FullName, property.Region.StartLine + methodsHeightOffset);
				}
				// Both edit points start at the property's end, so new methods are inserted
				// directly after the property. The property is deleted only afterwards, so that
				// deletion cannot shift the insertion point.
				startEditPoint.MoveToLineAndOffset(methodsInsertLine, methodsInsertColumn);
				endEditPoint.MoveToLineAndOffset(methodsInsertLine, methodsInsertColumn);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}
				_ambienceAddInService.InsertTextInTextDocument(endEditPoint, methodsText);
				//update formatting line count because of added property methods
				startEditPoint.StartOfLine();
				// startEditPoint has been moved back to the start of the insertion line.
				// heightDiff is the line distance between that line and wherever endEditPoint sits
				// after the insert, and it is used to reach the end of the inserted block.
				int heightDiff = endEditPoint.Line - startEditPoint.Line;
				// The region is cloned so the model's region object is not changed. The deletion
				// runs from column 1 of the declaration identifier's line to the property's end,
				// removing the property text and leaving the inserted methods.
				IRegion region = property.DeclarationIdentifier.Region.Clone();
				methodsInsertLine = region.StartLine;
				methodsInsertColumn = 1;
				
				int endLine = property.Region.EndLine;
				int endColumn = property.Region.EndColumn;
				startEditPoint.MoveToLineAndOffset(methodsInsertLine, methodsInsertColumn);
				endEditPoint.MoveToLineAndOffset(endLine, endColumn);
				_ambienceAddInService.DeleteRegionInTextDocument(startEditPoint, endEditPoint);
				// After the deletion, endEditPoint is moved down heightDiff lines to the end of
				// that line, so the formatted range covers the inserted methods.
				endEditPoint.LineDown(heightDiff);
				endEditPoint.EndOfLine();
				_ambienceAddInService.FormatRegionInTextDocument(startEditPoint, endEditPoint);
			}
            finally                                                                                   
            {                                                                                         
                MemoryUtil.ReleaseComObject(ref startEditPoint);                                      
                MemoryUtil.ReleaseComObject(ref endEditPoint);                                        
                MemoryUtil.ReleaseComObject(ref noneMovedTextPoint);                                  
            }                                                                                         
			// The offset is returned even when an exception is thrown and caught above in the call
			// chain. The finally block releases the points first.
			return methodsHeightOffset;
		}
		/// <returns>Textual representation of the methods for the specified property.</returns>
        private string GetMethodsText(TextDocument textDocument, string indentText, IProjectFile projectFile, IProperty property, IMethod getMethod, IMethod setMethod, out int methodsHeightOffset)
		{
			methodsHeightOffset = 0;
			//If the language is C# and any of the accessors is missing
			//we need to create a field to store the value
			string methodsText = string.Empty;
			EditPoint ep = null;
			try
			{
				ep					= textDocument.StartPoint.CreateEditPoint();
                AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
				// A backing field is needed in C# when a method is generated for an accessor whose
				// body is missing, as in `public int Count { get; set; }`. That example produces
				// `private int __count;`, a getter returning `__count` and a setter assigning
				// `__count = value;`.
				bool createField			= projectFile.Project.Language == ProjectLanguage.CSharp 
					&& ((getMethod != null && property.GetBlock == null)
					|| (setMethod != null && property.SetBlock == null));
				string fieldName			= string.Empty;
                if (createField)
                {
                    // The field name is "__" followed by the property name with its first
                    // character lowercased, so Count becomes __count.
                    StringBuilder newFieldName = new StringBuilder(property.Name);
                    newFieldName[0] = Char.ToLower(newFieldName[0]);
                    fieldName = "__" + newFieldName.ToString();
                    string fieldType = ambience.Convert(property.ReturnType, property.Unit);
                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        methodsText = string.Format(CultureInfo.InvariantCulture, "private {0} {1};{2}", fieldType, fieldName, Environment.NewLine + Environment.NewLine);
                    }
                    else if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                    {
                        methodsText = string.Format(CultureInfo.InvariantCulture, "Private {1} As {0}{2}", fieldType, fieldName, Environment.NewLine + Environment.NewLine);
                    }
                }
				if (getMethod != null)
				{
					//Adding get property method conversion
					string innetText = string.Empty;
					// The getter body is taken from the property's get block. In C#, when that
					// block ends on a line other than the property's last line, its end is
					// extended to the end of that line before the text is read.
					if (property.GetBlock != null)
					{
						IRegion region = property.GetBlock.Region.Clone();
						if (projectFile.Project.Language == ProjectLanguage.CSharp)
						{
							ep.MoveToLineAndOffset(region.EndLine, region.EndColumn);
							if (region.EndLine != property.Region.EndLine)
							{
								ep.EndOfLine();
								region.EndColumn = ep.LineCharOffset;
							}
						}
						innetText = FileUtilityService.GetProjectItemIDERegionContent(projectFile, region);
						// A braced body has its braces and the surrounding spaces and line breaks
						// stripped, leaving only the statements for ConvertToMethod.
						if (innetText.StartsWith("{") && innetText.EndsWith("}"))
						{
							innetText = PrepareCSharpMethodText(innetText);
						}
					}
					if (projectFile.Project.Language == ProjectLanguage.CSharp)
					{
                        // With a backing field, any existing getter text is replaced by a return
                        // of that field.
                        if (createField)
                        {
                            innetText = "return " + fieldName + ";";
                        }
                        methodsText += ambience.ConvertToMethod(getMethod, innetText, indentText);
					}
					else
					{
                        // For VB, the property's Implements target without its last segment is
                        // passed on, so the generated method carries an Implements clause when the
                        // property has one.
                        string implementsCut = this.PrepareImplementsString(property, getMethod);
                        if (implementsCut != null && implementsCut.Length > 0)
                        {
                            methodsText += ambience.ConvertToMethod(getMethod, property.Modifiers, innetText, indentText, implementsCut);
                        }
                        else
                        {
                            methodsText += ambience.ConvertToMethod(getMethod, innetText, indentText);
                        }
					}

					// The offset counts the NewLine sequences in the field and getter text. It
					// then adds 2 for C# or 1 for VB to point at the set method's line in the
					// messages.
					methodsHeightOffset = GetTextHeight(methodsText);
					if(projectFile.Project.Language == ProjectLanguage.CSharp)
					{
						methodsHeightOffset = methodsHeightOffset + 2;
					}
					else
					{					
						methodsHeightOffset = methodsHeightOffset + 1;
					}
				}
				if (setMethod != null)
				{
					// When text already exists and the property is not interface content, a line
					// break is added in either language. When the text is empty it starts with a
					// line break. The NewLine prepended to the set method below adds one more.
					if (methodsText.Length > 0)
					{
						if (projectFile.Project.Language == ProjectLanguage.VisualBasic && !property.InterfaceContent)
						{
							methodsText += Environment.NewLine;
						}
						else if(!property.InterfaceContent)
						{
							methodsText += Environment.NewLine;
						}
					}
					else
					{
						methodsText = Environment.NewLine;
					}
					//Adding set property method conversion
					string innetText = string.Empty;
					if (property.SetBlock != null)
					{
						// The setter body is read from the set block's region and, when braced,
						// stripped the same way as the getter body.
						IRegion region = property.SetBlock.Region.Clone();
						ep.MoveToLineAndOffset(region.EndLine, region.EndColumn);
						ep.EndOfLine();
						region.EndColumn = region.EndColumn;

						innetText = FileUtilityService.GetProjectItemIDERegionContent(projectFile, region);
						if (innetText.StartsWith("{") && innetText.EndsWith("}"))
						{
							innetText = PrepareCSharpMethodText(innetText);
						}
					}
					if (projectFile.Project.Language == ProjectLanguage.CSharp)
					{
                        if (createField)
                        {
                            // The field assignment uses `value`, the parameter name
                            // CreateMethodsFromProperty gives the set method of a property without
                            // parameters.
                            innetText = fieldName + " = value;";
                        }
                        methodsText = methodsText + Environment.NewLine + ambience.ConvertToMethod(setMethod, innetText, indentText);
					}
					else
					{
                        string implementsCut = this.PrepareImplementsString(property, setMethod);
                        if (implementsCut != null && implementsCut.Length > 0)
                        {
                            methodsText = methodsText + Environment.NewLine + ambience.ConvertToMethod(setMethod, property.Modifiers, innetText, indentText, implementsCut);
                        }
                        else
                        {
                            methodsText = methodsText + Environment.NewLine + ambience.ConvertToMethod(setMethod, innetText, indentText);
                        }
					}
				}
				// VB text always ends with an extra line break after the last method.
				if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
				{
					methodsText += Environment.NewLine;
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref ep);
			}
			return methodsText;
		}
		/// <summary>
		/// Counts new lines in text
		/// </summary>
		/// <param name="text"></param>
		/// <returns>new lines count, where text has been started from 0</returns>
		private static int GetTextHeight(string text)
		{
			int newlineCount = 0;
			int offset = 0;
			// Each occurrence of Environment.NewLine is counted, and the search resumes one
			// character after each match. For example, "a\r\nb\r\n" gives 2, and an empty string
			// gives 0.
			int newline = text.IndexOf(Environment.NewLine, offset);
			while (newline >= 0) 
			{
				newline++;
				newline = text.IndexOf(Environment.NewLine, newline);
				newlineCount++;
			}
			return newlineCount;
		}
		/// <summary>
		/// Cleanup {, }, space, \n characters from rawMethodText, but not from result text
		/// </summary>
		/// <param name="rawMethodText"></param>
		/// <returns></returns>
		private string PrepareCSharpMethodText(string rawMethodText)
		{
			StringBuilder sb		= new StringBuilder(rawMethodText);
			// Scanning starts inside the outer braces, at index 1 and at Length - 2. The method
			// expects text that begins with "{" and ends with "}".
			int beginIndex			= 1;
			int endIndex			= sb.Length - 2;

			//find begin index
			for (; beginIndex < endIndex; beginIndex++)
			{
				// Only spaces, carriage returns and line feeds are skipped, so tabs stay in the
				// result.
				if (sb[beginIndex] != ' ' && sb[beginIndex] != '\r' && sb[beginIndex] != '\n')
				{
					break;
				}
			}
			//find end index
			for (; endIndex > beginIndex; endIndex--)
			{
				if (sb[endIndex] != ' ' && sb[endIndex] != '\r' && sb[endIndex] != '\n')
				{
					// endIndex is moved one past the last kept character so it can serve as an
					// exclusive end for Substring.
					endIndex++;
					break;
				}
			}
			// For example, "{ return x; }" gives beginIndex 2 and endIndex 11, so the result is
			// "return x;". For "{}", endIndex starts below beginIndex, Math.Max gives length 0 and
			// the result is empty.
			return rawMethodText.Substring(beginIndex, Math.Max(0, endIndex - beginIndex));
		}
		#endregion

		#region Public static methods

        public static void CreateMethodsFromProperty(IProperty property, out IMethod getMethod, out IMethod setMethod)
        {
            // Passing null names makes the private overload generate a unique name for each
            // accessor.
            CreateMethodsFromProperty(property, null, null, out getMethod, out setMethod);
        }

		private static void CreateMethodsFromProperty(IProperty property, string suggestedGetMethodName, string suggestedSetMethodName, out IMethod getMethod, out IMethod setMethod)
		{
			getMethod							= null;
			setMethod							= null;
			IParserService         projectParserService		        = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			// A method is created only for each accessor the property can perform. An out
			// parameter stays null when its accessor is absent.
			if (property.CanGet == true)
			{
                MemberModifiers modifiers = property.Modifiers;

                // remove the readonly modifier for the 'get' accessor
                if (property.IsReadonly)
                {
                    // XOR clears ReadOnly here because the flag is present whenever IsReadonly is
                    // true.
                    modifiers ^= MemberModifiers.ReadOnly;
                }

                // if this is a VB.NET project and we have different modifiers for the 'get' accessor, use them instead
                if (property.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic) 
					&& property.GetModifiers != MemberModifiers.None)
				{
					modifiers = property.GetModifiers;
				}
                if (suggestedGetMethodName == null)
                {
                    suggestedGetMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForGetAccessor(property);
                }

                // The getter returns the property's type and takes the property's declaration
                // parameters. It is created as a virtual method owned by the property's parent.
                getMethod = projectParserService.CreateVirtualMethod(property.ProjectFile, null, property.Parent, modifiers, property.ReturnType, suggestedGetMethodName, property.DeclarationParameters);
			}
			if (property.CanSet == true)
			{
				IParameter valueParameter			= null;
				// For a property with parameters, the setter's single parameter is copied from the
				// first parameter's type, modifier and name. Otherwise it is a parameter named
				// "value" of the property's type.
				if (property.Parameters.Count > 0)
				{
					IParameter indexerParameter		= property.Parameters[0];
					valueParameter					= projectParserService.CreateVirtualParameter(null, indexerParameter.ReturnType, indexerParameter.Modifier, indexerParameter.FullyQualifiedName);
				}
				else
				{
					valueParameter					= projectParserService.CreateVirtualParameter(null, property.ReturnType, ParameterModifier.None, "value");
				}
				IReturnType voidType				= projectParserService.CreateVirtualReturnType("System.Void", new int[0], 0);
				ParameterCollection parameters		= new ParameterCollection(1);
				parameters.Add(valueParameter);

				MemberModifiers modifiers			= property.Modifiers;
				
				// if the property is abstract remove the abstract flag.
				if((modifiers & MemberModifiers.Abstract) == MemberModifiers.Abstract)
				{
					modifiers ^= MemberModifiers.Abstract;
				}

                // if this is a VB.NET project and we have different modifiers for the 'set' accessor, use them instead
                if (property.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic)
                    && property.SetModifiers != MemberModifiers.None)
                {
                    modifiers = property.SetModifiers;
                }

                if (suggestedSetMethodName == null)
                {
                    suggestedSetMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForSetAccessor(property);
                }

				setMethod							= projectParserService.CreateVirtualMethod(property.ProjectFile, null, property.Parent, modifiers, voidType, suggestedSetMethodName, parameters);
			}
		}
		private static IExpression GetAssignmentExpressionFromIdentifier(IIdentifier identifier)
		{
			IExpression propertyParentExpressio = identifier.Parent as IExpression;
			if (propertyParentExpressio != null)
			{
				// A property used inside a member initializer expression cannot be turned into
				// method calls. The throw aborts the conversion with a message shown to the user.
				if (propertyParentExpressio.ExpressionType == ExpressionType.AnonymousType)
				{
					throw new CirCorrectException("Can’t convert to methods because the property is used in a member initializer expression.");
				}
			}
			// When the identifier's definition is an IMemberChild, this- and base-access forms are
			// not accepted as the left side of an assignment.
			if (identifier.Definition != null && identifier.Definition is IMemberChild)
			{
				propertyParentExpressio = GetAssignmentExpressionFromLeft(propertyParentExpressio, false);
			}
			else
			{
				propertyParentExpressio = GetAssignmentExpressionFromLeft(propertyParentExpressio, true);
			}
			
			if (propertyParentExpressio != null)
			{
				IMember expressionMember = GetExpressionMember(propertyParentExpressio);
				// VB uses "=" for both assignment and equality. An assignment found in a VB member
				// inside If, Return or a similar statement is therefore treated as a read and null
				// is returned.
				if (expressionMember != null && expressionMember.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
				{
					if (!IsConditionOrReturnStatement(propertyParentExpressio))
					{
						return propertyParentExpressio;
					}
				}
				else
				{
					return propertyParentExpressio;
				}
			}
			return null;
		}
		private static IExpression GetAssignmentExpressionFromLeft(IExpression parentExpression, bool checkForThisOrBaseAccess)
		{
			if (parentExpression != null)
			{
				// An Argument wrapper is unwrapped to its first inner expression before the left
				// side is examined.
				if (parentExpression != null && parentExpression.ExpressionType.Equals(ExpressionType.Argument) && parentExpression.InnerExpressions != null && parentExpression.InnerExpressions.Count > 0)
				{
					//C# specific
					parentExpression = parentExpression.InnerExpressions[0];
				}
				// Only a simple name or an invocation, or a this/base access when allowed, can be
				// the target of an assignment.
				if (parentExpression.ExpressionType.Equals(ExpressionType.SimpleName) ||
					parentExpression.ExpressionType.Equals(ExpressionType.Invocation) ||
					(checkForThisOrBaseAccess && (parentExpression.ExpressionType.Equals(ExpressionType.BaseAccess) || parentExpression.ExpressionType.Equals(ExpressionType.ThisAccess))))
				{
					parentExpression = parentExpression.Parent as IExpression;
					if (parentExpression != null && parentExpression.ExpressionType.Equals(ExpressionType.Argument))
					{
						//C# specific
						IExpression newParentExpression = null;

						// In C#, a second Argument level may wrap the first one, and it is climbed
						// over as well.
						if (parentExpression.Unit.Project.Language == ProjectLanguage.CSharp)
						{
							newParentExpression = parentExpression.Parent as IExpression;
							if (newParentExpression != null && newParentExpression.ExpressionType.Equals(ExpressionType.Argument))
							{
								parentExpression = newParentExpression;
								newParentExpression = parentExpression.Parent as IExpression;
							}
						}
						newParentExpression = parentExpression.Parent as IExpression;
						// The chain may then pass through one parenthesized expression and then
						// one expression accepted by UsageRuleUtilities before reaching the
						// assignment.
						if (newParentExpression != null && newParentExpression.ExpressionType.Equals(ExpressionType.Parenthesized))
						{
							parentExpression = newParentExpression;
							newParentExpression = parentExpression.Parent as IExpression;
							
						}
						if (newParentExpression != null && UsageRuleUtilities.IsExpressionHasExpressionType(newParentExpression))
						{
							parentExpression = newParentExpression;
							newParentExpression = parentExpression.Parent as IExpression;
						}
						// The climbed node must be the assignment's first inner expression, its
						// left side. A property that appears only on the right side yields null.
						if (newParentExpression != null && newParentExpression.ExpressionType.Equals(ExpressionType.Assignment) && newParentExpression.InnerExpressions[0].Equals(parentExpression))
						{
							return newParentExpression;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// check expression is part of Condition statement or Return statement
		/// </summary>
		/// <param name="expression"></param>
		/// <returns></returns>
		private static bool IsConditionOrReturnStatement(IExpression expression)
		{
			// The walk climbs through expression parents only. It decides on the first statement
			// it meets, and returns false as soon as a parent is neither a statement nor an
			// expression.
			object parent = expression.Parent;
			while (parent != null)
			{
				IStatement statement = parent as IStatement;
				if (statement != null)
				{
					if (statement.StatementType.Equals(StatementType.Return) ||
						statement.StatementType.Equals(StatementType.If) ||
						statement.StatementType.Equals(StatementType.ElseIf) ||
						statement.StatementType.Equals(StatementType.ForEach) ||
						statement.StatementType.Equals(StatementType.Lock) ||
						statement.StatementType.Equals(StatementType.Yield))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				IExpression expr = parent as IExpression;
				if (expr == null)
					break;

				parent = expr.Parent;
			}
			return false;
		}
		private static IMember GetExpressionMember(IExpression expression)
		{
			IExpression parentExpression = expression;
			// The walk stops at the first parent that is a statement, a local variable or a
			// member. It returns the member that owns that parent, or the member itself, and null
			// if the chain ends before reaching any of them.
			while (parentExpression != null && parentExpression.Parent != null)
			{
				if (parentExpression.Parent is IStatement)
				{
					return ((IStatement)parentExpression.Parent).Member;
				}
				else if(parentExpression.Parent is ILocalVariable)
				{
					return ((ILocalVariable)parentExpression.Parent).Parent;
				}
				else if (parentExpression.Parent is IMember)
				{
					return parentExpression.Parent as IMember;
				}
				parentExpression = parentExpression.Parent as IExpression;
			}
			return null;
		}
		private static IRegion GetAssignedStringRegion(IProjectFile projectFile, IExpression	expression)
		{
			IRegion region = null;
			// This returns the right-hand side region of an assignment with at least two inner
			// expressions, and null otherwise.
			if (expression.ExpressionType == ExpressionType.Assignment)
			{
				if (expression.InnerExpressions != null && expression.InnerExpressions.Count > 1)
				{
					region = expression.InnerExpressions[1].Region;
				}
			}
			return region;
		}
        private string PrepareImplementsString(IProperty property, IMethod method)
        {
            string implementsCut = string.Empty;
            if (property.ImplementsIdentifiers != null)
            {
                implementsCut = property.ImplementsIdentifiers.ToString();
                if (implementsCut != null && implementsCut.Length > 0)
                {
                    // The last dot-separated segment is dropped, so "IFoo.Count" becomes "IFoo". A
                    // name without a dot is returned whole, and a null ImplementsIdentifiers gives
                    // an empty string.
                    string[] idParts = implementsCut.Split('.');
                    if (idParts != null && idParts.Length > 1)
                    {
                        implementsCut = string.Join(".", idParts, 0, idParts.Length - 1);
                    }
                }
            }
            return implementsCut;
        }
		#endregion
		#region AbstractCommand Overrides
		protected override void Dispose(bool disposing)
		{
			// The base class is disposed first, then the model references are cleared. Nothing is
			// done when disposing is false.
			if (disposing)
			{
				base.Dispose (disposing);
				_getMethod						    = null;	
				_setMethod						    = null;	
				_property						    = null;							
				_projectFile				        = null;							
				_projectFileIdentifierRegions		= null;
			}
		}
		#endregion
	}
}
