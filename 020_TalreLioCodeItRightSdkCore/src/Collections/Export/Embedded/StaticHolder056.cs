namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export.Embedded
{
   /// <summary>
   /// Stands for the plain call its callers make: a date in the given format and culture.
   /// </summary>
   internal static class StaticHolder056
   {
      public static string Invoke(ref System.DateTime value, string format, System.IFormatProvider provider)
      {
         return value.ToString(format, provider);
      }
   }
}
