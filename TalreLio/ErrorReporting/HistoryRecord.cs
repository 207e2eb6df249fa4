/*
 * Plain holder of a name, value, label and backup action target.
 */
namespace ErrorReporting
{
   internal sealed class HistoryRecord
   {
      public string Name;
      public string Value;
      public FileBackupAction Target;
      public string Label;
   }
}
