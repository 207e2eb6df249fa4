namespace ErrorReporting
{
   /// <summary>
   /// What a backup history record did to its file; stored in the backup as a short.
   /// </summary>
   internal enum FileBackupAction
   {
      Backup = 0,
      Update = 1
   }
}
