using System.Text;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// What the comment generators of one Document This run share: the project file of the active
    /// document and its text, and the generator for each kind of element.
    /// </summary>
    internal class CommentContext
    {
        private readonly IProjectFile projectFile;

        private readonly StringBuilder content;

        /// <summary>
        /// projectFile may be null (a file outside a project); the content then stays empty.
        /// </summary>
        public CommentContext(IProjectFile projectFile)
        {
            this.projectFile = projectFile;
            content = new StringBuilder();
            if (projectFile != null)
            {
                FileUtilityService.GetProjectItemContent(projectFile, content);
            }
        }

        public IProjectFile GetProjectFile()
        {
            return projectFile;
        }

        /// <summary>
        /// The current text of the file, read when the context was made.
        /// </summary>
        public StringBuilder GetUserContent()
        {
            return content;
        }

        /// <summary>
        /// The comment generator for an element of the parsed model or of the IDE's code model, by
        /// its kind; null for any other object. Type declarations stand for their type; a code
        /// variable of an enum is an enum member. Both flags go to the generator.
        /// </summary>
        public CodeCommentBase GetCommandProcessor(object element, object parent, CodeLanguage language, bool firstFlag, bool secondFlag)
        {
            if (element == null)
            {
                return null;
            }

            if (element is ITypeDeclaration)
            {
                element = ((ITypeDeclaration)element).Parent;
            }

            if (element is IClass || element is IModule)
            {
                return new ClassDocumentation(this, (IClassBase)element, firstFlag, secondFlag);
            }
            if (element is IInterface)
            {
                return new InterfaceCommentBuilder(this, (IInterface)element, firstFlag, secondFlag);
            }
            if (element is IStruct)
            {
                return new StructCommentBuilder(this, (IStruct)element, firstFlag, secondFlag);
            }
            if (element is IEnum)
            {
                return new EnumDocumentation(this, (IEnum)element, firstFlag, secondFlag);
            }
            if (element is IDelegate)
            {
                return new DelegateDocumentation(this, (IDelegate)element, firstFlag, secondFlag);
            }
            if (element is IEnumMember)
            {
                return new FieldComment(this, (IEnumMember)element, firstFlag, secondFlag);
            }
            if (element is IEvent)
            {
                return new EventComment(this, (IEvent)element, firstFlag, secondFlag);
            }
            if (element is IConstant)
            {
                return new FieldContent(this, (IConstant)element, firstFlag, secondFlag);
            }
            if (element is IField)
            {
                return new FieldContent(this, (IField)element, firstFlag, secondFlag);
            }
            if (element is IMethod)
            {
                return new MethodContent(this, (IMethod)element, firstFlag, secondFlag);
            }
            if (element is IPropertyBase)
            {
                return new PropertyCommentGenerator(this, (IPropertyBase)element, firstFlag, secondFlag);
            }
            if (element is CodeClass2)
            {
                return new ClassDocumentation(this, (CodeClass2)element, language, firstFlag, secondFlag);
            }
            if (element is CodeInterface2)
            {
                return new InterfaceCommentBuilder(this, (CodeInterface2)element, language, firstFlag, secondFlag);
            }
            if (element is CodeStruct2)
            {
                return new StructCommentBuilder(this, (CodeStruct2)element, language, firstFlag, secondFlag);
            }
            if (element is CodeEnum)
            {
                return new EnumDocumentation(this, (CodeEnum)element, language, firstFlag, secondFlag);
            }
            if (element is CodeDelegate)
            {
                return new DelegateDocumentation(this, (CodeDelegate)element, language, firstFlag, secondFlag);
            }
            if (element is CodeEvent)
            {
                return new EventComment(this, (CodeEvent)element, language, firstFlag, secondFlag);
            }
            if (element is CodeVariable2)
            {
                CodeVariable2 variable = (CodeVariable2)element;
                if (variable.Parent is CodeEnum)
                {
                    return new FieldComment(this, variable, language, firstFlag, secondFlag);
                }
                return new FieldContent(this, variable, language, firstFlag, secondFlag);
            }
            if (element is CodeFunction2)
            {
                return new MethodContent(this, (CodeFunction2)element, language, firstFlag, secondFlag);
            }
            if (element is CodeProperty)
            {
                return new PropertyCommentGenerator(this, (CodeProperty)element, language, firstFlag, secondFlag);
            }
            if (element is IScriptFunction)
            {
                return new ScriptFunctionCommentGenerator(this, (IScriptFunction)element, firstFlag, secondFlag);
            }
            if (element is IScriptVariable)
            {
                return new ScriptVariableCommentGenerator(this, (IScriptVariable)element, firstFlag, secondFlag);
            }
            return null;
        }
    }
}
