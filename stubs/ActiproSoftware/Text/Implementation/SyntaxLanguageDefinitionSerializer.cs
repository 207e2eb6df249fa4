// Stand-in for ActiproSoftware.Text.Implementation.SyntaxLanguageDefinitionSerializer (a code editor library; not served on NuGet for net48 here): loads a language
// definition file (.langdef, XML) into a language. The stand-in reads the dynamic lexer's states (State by Key, the
// states each can move into by StateRef) into a DynamicLexer, and registers it on the language with the token tagger
// provider that classifies its tokens, as the library does.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Lexing.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;

namespace ActiproSoftware.Text.Implementation
{
    public class SyntaxLanguageDefinitionSerializer
    {
        public void InitializeFromFile(SyntaxLanguage language, string path)
        {
            XDocument definition = XDocument.Load(path);
            DynamicLexer lexer = new DynamicLexer();
            Dictionary<string, ILexicalState> states = new Dictionary<string, ILexicalState>();
            List<XElement> stateElements = definition.Descendants().Where(e => e.Name.LocalName == "State").ToList();
            foreach (XElement element in stateElements)
            {
                string key = (string)element.Attribute("Key");
                states[key] = key == lexer.DefaultLexicalState.Key ? lexer.DefaultLexicalState : new DynamicLexicalState(key);
            }

            foreach (XElement element in stateElements)
            {
                ILexicalState state = states[(string)element.Attribute("Key")];
                foreach (XElement child in element.Descendants().Where(e => e.Name.LocalName == "StateRef"))
                {
                    state.ChildLexicalStates.Add(states[(string)child.Attribute("Key")]);
                }
            }

            language.RegisterService<ILexer>(lexer);
            language.RegisterService(new TokenTaggerProvider<TokenTagger>());
        }
    }
}
