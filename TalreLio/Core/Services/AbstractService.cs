/*
 * Base service whose calls can cross application domain boundaries by reference, with empty
 * overridable initialize and unload hooks.
 */
namespace TalreLio.Core.Services
{
   using TalreLio.CodeObjectModel.Reflection;
   using System;

   public class AbstractService : MarshalByRefObject, IService
   {
      public AbstractService()
      {
      }

      public virtual void InitializeService()
      {
      }

      public virtual void UnloadService()
      {
      }
   }
}
