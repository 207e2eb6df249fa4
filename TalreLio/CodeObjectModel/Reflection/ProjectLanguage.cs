using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Programming language of a project or a source file.
    /// </summary>
    public enum ProjectLanguage
    {
        Unknown,
        CSharp,
        VisualBasic,
        CPlusPlus,
        FSharp,
        JavaScript,
        TypeScript,
        JSharp,
        Sql,
        IL,
        Xml,
        Xaml,
        Css,
        Java,
        Ruby,
        /// <summary>C# rules that apply whatever the language.</summary>
        CSharpIndependent,
        Unity,
        VisualBasicForApplications,
        CBinding,
        VB = VisualBasic
    }
}
