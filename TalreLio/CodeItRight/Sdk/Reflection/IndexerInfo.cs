/*
 * Describes an indexer. All behaviour, including parameters, accessors and comparison, comes from
 * PropertyBaseInfo, and the constructors only forward to it.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;
   using System.Runtime.Serialization;

   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeObjectModel.Reflection;

   [Serializable()]
   public class IndexerInfo : PropertyBaseInfo, IIndexerInfo
   {
      public IndexerInfo(IIndexer indexer) : base(indexer) {}


      protected IndexerInfo(SerializationInfo info, StreamingContext context) : base(info, context) {}
   }
}
