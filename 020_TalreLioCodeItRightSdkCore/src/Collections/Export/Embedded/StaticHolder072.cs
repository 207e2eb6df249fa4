namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export.Embedded
{
   /// <summary>
   /// Stands for the plain call its callers make: the current local time.
   /// </summary>
   internal static class StaticHolder072
   {
      public static System.DateTime Invoke()
      {
         return System.DateTime.Now;
      }
   }
}
