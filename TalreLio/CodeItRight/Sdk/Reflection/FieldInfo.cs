/*
 * Describes a field in serializable form and drives two refactorings on it. Both resolve the live
 * field through CodeElementFactory and search its references with RefactoringWrapper. Both throw
 * CirCorrectException when any reference passes the field as ref or out, and otherwise run a save
 * command that rewrites the code. EncapsulateField also builds a virtual property through the
 * parser service and hands it, with the references, to the encapsulation command.
 * UpdateReferencesWithoutDeclaration passes the references to a rename command.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;
   using System.Globalization;
   using System.Runtime.Serialization;

   using TalreLio.CodeItRight.Sdk.Commands;
   using TalreLio.CodeItRight.Sdk.Core.Exceptions;
   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeItRight.Sdk.Core.Utils;
   using TalreLio.CodeObjectModel.Reflection;
   using TalreLio.Core.Services;

   [Serializable()]
   public class FieldInfo : MemberInfo, IFieldInfo
   {
      public FieldInfo(IField field) : base(field) {}


      protected FieldInfo(SerializationInfo info, StreamingContext context) : base(info, context) {}


      #region IFieldInfo Implementation
      IExpressionInfo IFieldInfo.InitExpression
      {
         get
         {
            IField @field = CodeElementFactory.GetField(this);

            // Null when the field can't be resolved or has no initializer.
            if ((@field != null) && (@field.InitExpression != null))
            {
               return (CodeElementInfoFactory.GetExpressionInfo(@field.InitExpression));
            }

            return (null);
         }
      }


      void IFieldInfo.EncapsulateField(string newFieldName, string propertyName, MemberInfoModifiers modifiers, bool isReadOnly, 
                                       bool updateLocalReferences)
      {
         // Nothing happens when the field can't be resolved.
         IField field = CodeElementFactory.GetField(this);

         if (field != null)
         {
            ProjectFileSortedRegionsDictionary references = null;
            bool hasReferencesPassedAsRefOrOut;

            // The search flags differ from the search in UpdateReferencesWithoutDeclaration only
            // in the fourth argument, true here and false there.
            references = RefactoringWrapper.RunSearchForMemberCommand(field, null, false, true, true, 
                                                                      out hasReferencesPassedAsRefOrOut);
            if (hasReferencesPassedAsRefOrOut)
            {
               // Thrown before any command runs, so no code has been changed when it escapes.
               throw (new CirCorrectException("The field has references passed as a ref or out param."));
            }

            // The found references are dropped when the new property name equals the field's
            // current name. Case is ignored when the member is not case-sensitive.
            if (String.Compare(Name, propertyName, !((IMemberInfo)this).CaseSensitive, CultureInfo.InvariantCulture) == 0)
            {
               // For example, encapsulating field Count as property count in a member that is not
               // case-sensitive counts as a match, so the command gets no references to update.
               references = null;
            }

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // The new property takes the field's project file, parent and return type. Its last
            // argument is 1 when isReadOnly is true and 4 otherwise, and the modifiers are cast
            // directly to MemberModifiers.
            IVirtualProperty virtualProperty = parserService.CreateVirtualProperty(field.ProjectFile, field.Parent, (MemberModifiers)modifiers, 
                                                                                   field.ReturnType, propertyName, 
                                                                                   isReadOnly ? 1 : 4);
            using (SaveEncapsulatedFieldCommand command = new SaveEncapsulatedFieldCommand(newFieldName, field, virtualProperty, 
                                                                                           updateLocalReferences, references))
            {
               command.Run();
            }
         }
      }


      void IFieldInfo.UpdateReferencesWithoutDeclaration(string methodName)
      {
         IField field = CodeElementFactory.GetField(this);

         if (field != null)
         {
            bool hasReferencesPassedAsRefOrOut;

            ProjectFileSortedRegionsDictionary references = RefactoringWrapper.RunSearchForMemberCommand(field, null, false, false, true, 
                                                                                                          out hasReferencesPassedAsRefOrOut);
            if (hasReferencesPassedAsRefOrOut)
            {
               throw (new CirCorrectException("The field has references passed as a ref or out param."));
            }

            // A null search result means nothing is rewritten, and no exception is raised for it.
            if (references != null)
            {
               using (SaveRenameFieldWithoutDeclarationCommand command = new SaveRenameFieldWithoutDeclarationCommand(field, methodName, references))
               {
                  command.Run();
               }
            }
         }
      }
      #endregion IFieldInfo Implementation
   }
}
