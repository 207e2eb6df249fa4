/*
 * Generates stub members that implement a given interface on a given type and writes them into the
 * IDE text document for one project file. ProcessCommand converts the interface's events,
 * properties, indexers and methods, in that order, into source text through the project's
 * ambience, and gathers the namespaces those members need into a StringDictionary. If any text was
 * produced, it is wrapped in a region named after the interface and added to the type. If the type
 * has a declaration in this file, the interface name is then inserted into its base-type list at
 * the spot chosen by GetInterfaceImplementationStringRegion, and the gathered usings are added
 * last. The type, interface and project file are set by the constructor and released in Dispose.
 */
using System;
using System.Collections.Specialized;
using System.Text;

using EnvDTE;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
   internal class SaveImplementInterfaceCommand : SaveSingleFileAbstractCommand
   {
      #region Vars

      /// <summary>
      /// The type that receives the generated members and the implements clause.
      /// </summary>
      private IType           _type;
      /// <summary>
      /// The interface whose events, properties, indexers and methods are turned into stubs.
      /// </summary>
      private IClassInterface _interfaceType;

      #endregion



      #region CTOR

      public SaveImplementInterfaceCommand(IType type,
                                           IClassInterface interfaceType,
                                           IProjectFile projectFile)
      {
         // _projectFile and the three message strings are fields inherited from
         // SaveSingleFileAbstractCommand; only the type and interface are declared here.
         _projectFile   = projectFile;
         _type          = type;
         _interfaceType = interfaceType;

         _startOutputMessage     = "\n  ------ Implement interface operation started: ------\n\n";
         _succeedOutputMessage   = "\n  ---------------------- Done ----------------------\n  Implement interface operation was done successfully.\n";
         _failedOutputMessage    = "\n  ---------------------- Done ----------------------\n  Implement interface operation failed\n\n";
      }

      #endregion

      #region Process command

      protected internal override void ProcessCommand(TextDocument textDocument, ref Boolean documentWasChanged)
      {
         // Get current ambience
         IAmbience ambience = AmbienceService.CurrentAmbience(_projectFile);

         // Collects the text of every generated member, each followed by a newline; its length
         // decides later whether a region is added at all.
         StringBuilder buffer = new StringBuilder();

         // Every generated member is public. Virtual is added only when _type is an
         // IClassInterface that is not sealed; any other type gets plain Public.
         MemberModifiers tmpModifiers = MemberModifiers.Public;

         // If type is not sealed insert keyword virtual
         IClassInterface classType = _type as IClassInterface;

         if (classType != null &&
             !classType.IsSealed)
            tmpModifiers |= MemberModifiers.Virtual;

         // Get string to be inserted in implemented members so that it explicit implements
         // the members of the interface
         String explicitInterfaceInheritanceType = _interfaceType.ShortName;

         // Update document
         StringDictionary requiredUsing = new StringDictionary();

         // The interface's own namespace is recorded first, so a using for it is requested even if
         // no member is generated.
         SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _interfaceType.Namespace.FullyQualifiedName);

         try
         {
            // Member signatures are rendered with fully qualified type names while this try block
            // runs; the finally block takes the flag off again.
            ambience.Conversions |= Conversions.UseFullyQualifiedNames;

            // Implement events
            EventCollection interfaceEvents = _interfaceType.Events;

            for (Int32 counter = 0; counter < interfaceEvents.Count; counter++)
            {
               IEvent evnt = interfaceEvents[counter];

               // Both the return type and the parameter types of each member are checked for
               // namespaces, so the usings cover every type that appears in a signature.
               SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _type, _projectFile, evnt.ReturnType);
               SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _type, _projectFile, evnt.Parameters);

               buffer.Append(ambience.ConvertToEvent(evnt,
                                                    tmpModifiers,
                                                    explicitInterfaceInheritanceType));
               buffer.Append(Environment.NewLine);
            }

            // Implement properties
            PropertyCollection interfaceProperties = _interfaceType.Properties;

            for (Int32 counter = 0; counter < interfaceProperties.Count; counter++)
            {
               IProperty property = interfaceProperties[counter];

               // Only the return type is checked for properties, because a property has no
               // parameter list here.
               SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _type, _projectFile, property.ReturnType);

               buffer.Append(ambience.ConvertToProperty(property,
                                                       tmpModifiers,
                                                       String.Empty,
                                                       String.Empty,
                                                       String.Empty,
                                                       explicitInterfaceInheritanceType));
               buffer.Append(Environment.NewLine);
            }

            // Implement indexers
            IndexerCollection interfaceIndexers = _interfaceType.Indexers;

            for (Int32 counter = 0; counter < interfaceIndexers.Count; counter++)
            {
               IIndexer indexer = interfaceIndexers[counter];

               SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _type, _projectFile, indexer.ReturnType);
               SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _type, _projectFile, indexer.Parameters);

               // Indexers are converted without the interface name argument, unlike events,
               // properties and methods.
               buffer.Append(ambience.ConvertToIndexer(indexer,
                                                      tmpModifiers,
                                                      String.Empty,
                                                      String.Empty,
                                                      String.Empty));
               buffer.Append(Environment.NewLine);
            }

            MethodCollection interfaceMethods = _interfaceType.Methods;

            // Implement methods
            for (Int32 counter = 0; counter < interfaceMethods.Count; counter++)
            {
               IMethod method = interfaceMethods[counter];

               SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _type, _projectFile, method.ReturnType);
               SaveCommandUtilities.PopulateNamespaceDictionary(requiredUsing, _type, _projectFile, method.Parameters);

               // The modifiers are copied for each method so that an Overloads flag added for one
               // method does not carry over to the next.
               MemberModifiers methodModifiers = tmpModifiers;

               // Visual Basic only: if the target type already has a member of the same name
               // marked Overloads, the generated method gets Overloads too. This is checked
               // only when classType is non-null.
               if (_projectFile.Project.Language.Equals(ProjectLanguage.VisualBasic) &&
                   classType != null)
               {
                  // Looks up the target type's existing members with the same name; a null result
                  // skips the check and leaves the method without Overloads.
                  MemberCollection members = classType.SearchMembers(method.Name);

                  if (members != null)
                  {
                     // Stops at the first existing member that is a method marked Overloads;
                     // members that are not methods are ignored.
                     for (Int32 count = members.Count, i = 0; i < count; i++)
                     {
                        IMethod tempMethod = members[i] as IMethod;

                        if (tempMethod != null && tempMethod.IsOverloads)
                        {
                           methodModifiers |= MemberModifiers.Overloads;
                           break;
                        }
                     }
                  }
               }

               buffer.Append(ambience.ConvertToMethod(method,
                                                     methodModifiers,
                                                     String.Empty,
                                                     String.Empty,
                                                     explicitInterfaceInheritanceType));
               buffer.Append(Environment.NewLine);
            }
         }
         finally
         {
            // XOR clears the flag set by the |= above, and because it sits in finally it does so
            // even when a conversion throws. The region template and implements clause built later
            // are therefore not rendered with this flag set by this method.
            ambience.Conversions ^= Conversions.UseFullyQualifiedNames;
         }

         // If there is something to implement create a region with implementation of the interface
         if (buffer.Length > 0)
         {
            String implementation = buffer.ToString();

            // Drops the single newline left after the last member, because the region content is
            // wrapped in its own leading and trailing newline below.
            if (implementation.EndsWith(Environment.NewLine))
               implementation = implementation.Substring(0, implementation.Length - Environment.NewLine.Length);

            String regionTemplate = ambience.ConvertToRegionWithContent(_interfaceType.Name + " Implementation",
                                                                        Environment.NewLine + implementation + Environment.NewLine);

            // Adds the region text to the type in the document; the result is recorded in the
            // shared _outputStrings list.
            SaveAddMemberCommand.AddMemberInIDEDocument(_type,
                                                        null,
                                                        regionTemplate,
                                                        _projectFile,
                                                        _outputStrings,
                                                        textDocument,
                                                        ref documentWasChanged);
         }


         // Insert type implements
         ITypeDeclaration typeDeclaration = _type.TypeDeclarations[_projectFile.FullName];
         // Without a declaration of _type in this project file, the implements clause and the
         // usings are skipped, even if the member region was already added above.
         if (typeDeclaration != null)
         {
            String tmp = ambience.ConvertTypeImplements(typeDeclaration,
                                                        _type as IClassInterface,
                                                        explicitInterfaceInheritanceType,
                                                        null);

            // Chooses where the interface name goes in the declaration header, so that it lands
            // after the name or after the existing base types.
            IRegion region = GetInterfaceImplementationStringRegion(typeDeclaration);

            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument,
                                                                   tmp,
                                                                   region.StartLine,
                                                                   region.StartColumn,
                                                                   true,
                                                                   ref documentWasChanged);

            // Reports the insertion in the output view at the line and column where the implements
            // text was inserted.
            _outputStrings.Add(OutputViewService.PrepareOutputText("  Implementing interface members...\n",
                                                                  _projectFile.FullName,
                                                                  region.StartLine,
                                                                  region.StartColumn));

            // The usings are inserted last, after the member region and the implements text have
            // been placed in the document.
            SaveCommandUtilities.InsertUsings(requiredUsing,
                                              typeDeclaration,
                                              ambience,
                                              textDocument,
                                              ref documentWasChanged);
         }
      }

      #endregion

      #region GetInterfaceImplementationStringRegion

      /// <summary>
      /// Returns a region whose start marks where the implements text is inserted. Only StartLine
      /// and StartColumn are changed; the other fields come from the Clone of the identifier's
      /// region.
      /// </summary>
      private IRegion GetInterfaceImplementationStringRegion(ITypeDeclaration typeDeclaration)
      {
         IRegion returnValue = typeDeclaration.DeclarationIdentifier.Region.Clone();

         // If there aren't base types add implementation to the end of the type declaration
         if (typeDeclaration.BaseIdentifiers.Count == 0)
         {
            // With no base types, the insertion point is the end of the type name, for example
            // right after Foo in class Foo.
            returnValue.StartLine   = typeDeclaration.DeclarationIdentifier.Region.EndLine;
            returnValue.StartColumn = typeDeclaration.DeclarationIdentifier.Region.EndColumn;

            // Find if type has type parameters
            IClassInterface classInterface = _type as IClassInterface;

            if (classInterface != null)
            {
               if (classInterface.TypeParameters != null && classInterface.TypeParameters.Count > 0)
               {
                  // Add implementation after the last type parameter declaration
                  IClassBase tempBase = classInterface.TypeParameters[classInterface.TypeParameters.Count - 1];

                  if (tempBase.TypeDeclarations != null && tempBase.TypeDeclarations.Count > 0)
                  {
                     ITypeDeclaration typeParameterDeclaration = tempBase.TypeDeclarations[typeDeclaration.ProjectFile.FullName];

                     if (typeParameterDeclaration != null)
                     {
                        returnValue.StartLine = typeParameterDeclaration.DeclarationIdentifier.Region.EndLine;
                        returnValue.StartColumn = typeParameterDeclaration.DeclarationIdentifier.Region.EndColumn;
                     }
                  }
               }
            }
         }
         else
         {
            // With existing base types, as in class Foo : Bar, the point is the end of the
            // base-type list, just after Bar.
            returnValue.StartLine   = typeDeclaration.BaseTypesDeclarationRegion.EndLine;
            returnValue.StartColumn = typeDeclaration.BaseTypesDeclarationRegion.EndColumn;
         }

         return returnValue;
      }

      #endregion

      #region Dispose

      /// <summary>
      /// When disposing is true, the base cleanup runs and the type and interface references are
      /// set to null. When it is false, nothing is done here and the base Dispose is not called.
      /// </summary>
      protected override void Dispose(Boolean disposing)
      {
         if (disposing)
         {
            base.Dispose(disposing);

            _type          = null;
            _interfaceType = null;
         }
      }
      #endregion
   }
}
