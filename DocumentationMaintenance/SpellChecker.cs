using System;
using System.CodeDom.Compiler;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Runs the rules' T4 templates through EngineBridge: CheckText gives a template's output,
    /// Check also fails with the template's compiler errors.
    /// </summary>
    internal class SpellChecker
    {
        private static SpellChecker instance;

        public static SpellChecker GetInstance()
        {
            if (instance == null)
            {
                instance = new SpellChecker();
            }
            return instance;
        }

        public string CheckText(string template)
        {
            EngineBridge.EnsureHostLoaded();
            EngineBridge.EnsureEngineLoaded();
            EngineBridge.RaiseErrors(null);
            return EngineBridge.ProcessTemplate(template ?? string.Empty);
        }

        public void Check(string template)
        {
            CheckText(template);
            CompilerErrorCollection errors = EngineBridge.GetErrors();
            if (errors != null && errors.Count > 0)
            {
                StringBuilder message = new StringBuilder();
                foreach (CompilerError error in errors)
                {
                    message.AppendLine(error.ToString());
                }
                throw new T4Exception(message.ToString(), errors);
            }
        }
    }
}
