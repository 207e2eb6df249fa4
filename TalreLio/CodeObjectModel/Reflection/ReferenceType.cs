using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// What a project reference points to.
    /// </summary>
    public enum ReferenceType
    {
        Project,
        Assembly,
        File,
        GAC,
        Com,
        Reference
    }
}
