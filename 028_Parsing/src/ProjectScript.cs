/*
 * Holds the script model for one project file: the owning file plus collections of variables,
 * functions and comments. The parser creates it, fills it through these properties and assigns it
 * to the file. Clear empties all three collections but keeps the owning file.
 */
namespace Parsing
{
    using TalreLio.CodeObjectModel.Reflection;

    #region ProjectScript

    internal sealed class ProjectScript : IScript
    {
        #region Instance variables

        private IProjectFile parentFile;
        private ScriptVariableCollection variables;
        private ScriptFunctionCollection functions;
        private CommentCollection comments;
        #endregion

        #region ProjectScript(parentFile)

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectScript"/> class.
        /// </summary>
        public ProjectScript(IProjectFile parentFile) :
            base()
        {
            // The owning file is stored as given, with no null check, and ProjectFile returns it
            // unchanged.
            this.parentFile = parentFile;
        }
        #endregion

        #region IScript Members
        #region ProjectFile

        public IProjectFile ProjectFile
        {
            get
            {
                return parentFile;
            }
        }
        #endregion
        #region Variables

        public ScriptVariableCollection Variables
        {
            get
            {
                // The collection is created on first access, so this getter never returns null;
                // Functions and ScriptComments follow the same pattern.
                if (null == variables)
                {
                    variables = new ScriptVariableCollection();
                }

                return variables;
            }
        }

        #endregion
        #region Functions

        /// <summary>
        /// Gets the functions.
        /// </summary>
        /// <value>The functions.</value>
        public ScriptFunctionCollection Functions
        {
            get
            {
                if (null == functions)
                {
                    functions = new ScriptFunctionCollection();
                }

                return functions;
            }
        }

        #endregion
        #region ScriptComments

        /// <summary>
        /// 腳本中的註釋
        /// </summary>
        public CommentCollection ScriptComments
        {
            get
            {
                if (null == comments)
                {
                    comments = new CommentCollection();
                }

                return comments;
            }
        }
        #endregion
        #region Clear

        /// <summary>
        /// Clear goes through the properties rather than the fields, so on a fresh instance it
        /// first creates the empty collections, then clears them, and never dereferences a null
        /// field.
        /// </summary>
        public void Clear()
        {
            Variables.Clear();
            Functions.Clear();
            ScriptComments.Clear();
        }
        #endregion
        #endregion
    }

    #endregion
}
