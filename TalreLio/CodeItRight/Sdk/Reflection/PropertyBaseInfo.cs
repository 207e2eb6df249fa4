/*
 * Shared description for properties and indexers. Parameters are captured once at construction and
 * serialized. Accessor flags, getter and setter regions and blocks, local constants and variables
 * are fetched from the live property through CodeElementFactory on every read. The four
 * InsertCodeBlock shortcuts all funnel into InsertCodeBlockAt, which resolves the target
 * statements and runs SaveAddMemberCodeCommand to add code to the property. Comparison checks the
 * parameter lists first and then defers to the inherited member comparison.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;
   using System.Runtime.Serialization;

   using TalreLio.CodeItRight.Sdk.Commands;
   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeObjectModel.Reflection;

   [Serializable()]
   public class PropertyBaseInfo : MemberInfo, IPropertyBaseInfo
   {
      #region Private Instance Members
      /// <summary>
      /// Snapshot taken at construction. GetParameters hands out this same array.
      /// </summary>
      IParameterInfo[]   _parameters;
      #endregion    // Private Instance Members


      public PropertyBaseInfo(IPropertyBase propertyBase) : base(propertyBase)
      {
         // Passes this instance as the owner of the parameter descriptions.
         _parameters = CodeElementInfoFactory.GetParameterInfoArray(propertyBase.Parameters.GetArray(), this);
      }


      protected PropertyBaseInfo(SerializationInfo info, StreamingContext context) : base(info, context)
      {
         _parameters = (IParameterInfo[])info.GetValue("_parameters", typeof(IParameterInfo[]));
      }


      #region IPropertyBaseInfo implementation
      public bool CanGet
      {
         get
         {
            IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

            // False both when the property can't be resolved and when it has no getter, so callers
            // can't tell the two apart; CanSet behaves the same way.
            return ((propertyBase != null) && propertyBase.CanGet);
         }
      }


      public bool CanSet
      {
         get
         {
            IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

            return ((propertyBase != null) && propertyBase.CanSet);
         }
      }


      /// <summary>
      /// A property despite its name. It returns the getter's region, or null when the property is
      /// unresolved or has no getter region.
      /// </summary>
      public IRegionInfo GetRegion
      {
         get
         {
            IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

            if ((propertyBase != null) && (propertyBase.GetterRegion != null))
            {
               return (CodeElementInfoFactory.GetRegionInfo(propertyBase.GetterRegion));
            }

            return (null);
         }
      }


      public IRegionInfo SetRegion
      {
         get
         {
            IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

            if ((propertyBase != null) && (propertyBase.SetterRegion != null))
            {
               return (CodeElementInfoFactory.GetRegionInfo(propertyBase.SetterRegion));
            }

            return (null);
         }
      }


      /// <summary>
      /// Returns the getter's block, with the same null cases as the region properties.
      /// </summary>
      public IBlockInfo GetBlock
      {
         get
         {
            IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

            if ((propertyBase != null) && (propertyBase.GetBlock != null))
            {
               return (CodeElementInfoFactory.GetBlockInfo(propertyBase.GetBlock));
            }

            return (null);
         }
      }


      public IBlockInfo SetBlock
      {
         get
         {
            IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

            if ((propertyBase != null) && (propertyBase.SetBlock != null))
            {
               return (CodeElementInfoFactory.GetBlockInfo(propertyBase.SetBlock));
            }

            return (null);
         }
      }


      public IParameterInfo[] GetParameters()
      {
         return (_parameters);
      }


      public ILocalConstantInfo[] GetConstants()
      {
         IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

         if ((propertyBase != null) && (propertyBase.Constants != null))
         {
            // Returns null, not an empty array, when the property or its list is missing;
            // GetVariables behaves the same way.
            return (CodeElementInfoFactory.GetLocalConstantInfoArray(propertyBase.Constants.GetArray()));
         }

         return (null);
      }


      public IVariableInfo[] GetVariables()
      {
         IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

         if ((propertyBase != null) && (propertyBase.Variables != null))
         {
            return (CodeElementInfoFactory.GetVariableInfoArray(propertyBase.Variables.GetArray()));
         }

         return (null);
      }


      public void InsertCodeBlockAtStart(string code, IStatementInfo parentStatementInfo)
      {
         // Only the parent statement and insertAtStart are set. InsertCodeBlockAtEnd differs only
         // in setting insertAtEnd instead.
         InsertCodeBlockAt(code, parentStatementInfo, null, null, true, false);
      }


      public void InsertCodeBlockAtEnd(string code, IStatementInfo parentStatementInfo)
      {
         InsertCodeBlockAt(code, parentStatementInfo, null, null, false, true);
      }


      public void InsertCodeBlockBeforeStatement(string code, IStatementInfo statementInfoToInsertBefore)
      {
         // Both flags are false, so placement comes from the given statement alone;
         // InsertCodeBlockAfterStatement does the same with the after-statement.
         InsertCodeBlockAt(code, null, statementInfoToInsertBefore, null, false, false);
      }


      public void InsertCodeBlockAfterStatement(string code, IStatementInfo statementInfoToInsertAfter)
      {
         InsertCodeBlockAt(code, null, null, statementInfoToInsertAfter, false, false);
      }


      public void InsertCodeBlockAt(string code, IStatementInfo parentStatementInfo, IStatementInfo statementInfoToInsertBefore,
                                    IStatementInfo statementInfoToInsertAfter, bool insertAtStart, bool insertAtEnd)
      {
         // Does nothing when the property can't be resolved. For example,
         // InsertCodeBlockAtEnd(code, s) arrives here as (code, s, null, null, false, true).
         IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(this);

         if (propertyBase != null)
         {
            // Every statement info, including null ones, is converted through
            // CodeElementFactory.GetStatement before it reaches the command.
            IStatement parentStatement = CodeElementFactory.GetStatement(parentStatementInfo);
            IStatement statementBefore = CodeElementFactory.GetStatement(statementInfoToInsertBefore);
            IStatement statementAfter = CodeElementFactory.GetStatement(statementInfoToInsertAfter);

            // The argument after statementAfter is fixed at false for every call. The command is
            // disposed right after Run.
            using (SaveAddMemberCodeCommand command = new SaveAddMemberCodeCommand(propertyBase, code, parentStatement, statementBefore,
                                                                                   statementAfter, false, insertAtStart, insertAtEnd))
            {
               command.Run();
            }
         }
      }
      #endregion IPropertyBaseInfo implementation


      #region ISerializable Implementation
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         // Base data is written first. The "_parameters" key matches the one read by the
         // serialization constructor.
         base.GetObjectData(info, context);

         info.AddValue("_parameters", _parameters, typeof(IParameterInfo[]));
      }
      #endregion ISerializable Implementation


      #region Protected Members
      /// <summary>
      /// Any value that is not a property or indexer gives -1. A non-zero result from the
      /// parameter-list comparison is returned as is, and only equal lists reach the base
      /// comparison.
      /// </summary>
      protected override int CompareTo(IElementInfo value)
      {
         IPropertyBaseInfo propertyBaseInfo = value as IPropertyBaseInfo;

         if (propertyBaseInfo != null)
         {
            int compareValue = CompareTo(_parameters, propertyBaseInfo.GetParameters());

            if (compareValue != 0)
            {
               return (compareValue);
            }

            return (base.CompareTo(value));
         }

         return (-1);
      }
      #endregion Protected Members
   }
}
