namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export.Embedded
{
   /// <summary>
   /// Stands for the plain call its callers make: the current culture.
   /// </summary>
   internal static class SingletonHolder34
   {
      public static System.Globalization.CultureInfo Invoke()
      {
         return System.Globalization.CultureInfo.CurrentCulture;
      }
   }
}
