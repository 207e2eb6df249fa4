/*
 * Describes an event in serializable form. Parameter descriptions are built once at construction
 * and carried through serialization under the "_parameters" key. The accessor blocks and regions,
 * local constants and variables are fetched from the live event through CodeElementFactory on
 * every read. Each of these returns null when the event can't be found or lacks that part.
 * Comparison checks the parameter lists first and falls back to the inherited member comparison.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;
   using System.Runtime.Serialization;

   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeObjectModel.Reflection;

   [Serializable()]
   public class EventInfo : MemberInfo, IEventInfo
   {
      #region Private Instance Members
      /// <summary>
      /// Snapshot taken at construction. GetParameters returns this same array, so callers share it
      /// rather than receiving a copy.
      /// </summary>
      IParameterInfo[]            _parameters;
      #endregion    // Private Instance Members


      public EventInfo(IEvent ev) : base(ev)
      {
         // Passes this instance as the owner of the parameter descriptions it builds.
         _parameters = CodeElementInfoFactory.GetParameterInfoArray(ev.Parameters.GetArray(), this);
      }


      protected EventInfo(SerializationInfo info, StreamingContext context) : base(info, context)
      {
         // The key must match the one written in GetObjectData, or deserialization fails to find
         // the parameters.
         _parameters = (IParameterInfo[])info.GetValue("_parameters", typeof(IParameterInfo[]));
      }


      #region IEventInfo Implementation
      IBlockInfo IEventInfo.AddBlock
      {
         get
         {
            // This and the three accessor getters below repeat the event lookup on every read
            // instead of caching it, so results follow the current parse.
            IEvent ev = CodeElementFactory.GetEvent(this);

            if ((ev != null) && (ev.AddBlock != null))
            {
               return (CodeElementInfoFactory.GetBlockInfo(ev.AddBlock));
            }

            return (null);
         }
      }


      IBlockInfo IEventInfo.RemoveBlock
      {
         get
         {
            IEvent ev = CodeElementFactory.GetEvent(this);

            if ((ev != null) && (ev.RemoveBlock != null))
            {
               return (CodeElementInfoFactory.GetBlockInfo(ev.RemoveBlock));
            }

            return (null);
         }
      }


      IRegionInfo IEventInfo.AddRegion
      {
         get
         {
            IEvent ev = CodeElementFactory.GetEvent(this);

            if ((ev != null) && (ev.AddRegion != null))
            {
               return (CodeElementInfoFactory.GetRegionInfo(ev.AddRegion));
            }

            return (null);
         }
      }


      IRegionInfo IEventInfo.RemoveRegion
      {
         get
         {
            IEvent ev = CodeElementFactory.GetEvent(this);

            if ((ev != null) && (ev.RemoveRegion != null))
            {
               return (CodeElementInfoFactory.GetRegionInfo(ev.RemoveRegion));
            }

            return (null);
         }
      }


      IParameterInfo[] IEventInfo.GetParameters()
      {
         return (_parameters);
      }


      ILocalConstantInfo[] IEventInfo.GetConstants()
      {
         IEvent ev = CodeElementFactory.GetEvent(this);

         if ((ev != null) && (ev.Constants != null))
         {
            // Returns null, not an empty array, when the event or its constant list is missing;
            // GetVariables behaves the same way.
            return (CodeElementInfoFactory.GetLocalConstantInfoArray(ev.Constants.GetArray()));
         }

         return (null);
      }


      IVariableInfo[] IEventInfo.GetVariables()
      {
         IEvent ev = CodeElementFactory.GetEvent(this);

         if ((ev != null) && (ev.Variables != null))
         {
            return (CodeElementInfoFactory.GetVariableInfoArray(ev.Variables.GetArray()));
         }

         return (null);
      }
      #endregion IEventInfo Implementation


      #region ISerializable Implementation
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         // Base data is written first and the parameters are added under the key read back by the
         // serialization constructor.
         base.GetObjectData(info, context);

         info.AddValue("_parameters", _parameters, typeof(IParameterInfo[]));
      }
      #endregion ISerializable Implementation


      #region Protected Members
      /// <summary>
      /// Any value that is not an event gives -1. Otherwise a non-zero result from the inherited
      /// parameter-list comparison is returned as is, and only equal parameter lists fall through
      /// to the base comparison.
      /// </summary>
      protected override int CompareTo(IElementInfo value)
      {
         IEventInfo eventInfo = value as IEventInfo;

         if (eventInfo != null)
         {
            int compareValue = CompareTo(_parameters, eventInfo.GetParameters());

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
