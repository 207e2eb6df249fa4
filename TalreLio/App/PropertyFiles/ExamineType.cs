namespace App.PropertyFiles
{
    /// <summary>
    /// The kind of an element of a compound file (STATSTG.type).
    /// </summary>
    internal enum ExamineType
    {
        Storage = 1,
        Stream = 2,
    }
}
