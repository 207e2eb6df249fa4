namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export.Embedded
{
   /// <summary>
   /// Stands for the plain call its callers make: the text of a value.
   /// </summary>
   internal static class SingletonHolder16
   {
      public static string InvokeVirtual(object value)
      {
         return value.ToString();
      }
   }
}
