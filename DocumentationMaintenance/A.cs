/*
 * Sets up a T4 syntax language that highlights template text and hands embedded code blocks to a
 * C# language. The language constructor follows several steps. It loads a language definition file
 * and creates a C# project assembly whose references are filled on a background worker. It
 * registers a classifying tagger fed by the classification provider, and it redirects three
 * lexical states of the T4 lexer into the C# lexer. Parse results are held in T4ParseData, which
 * pairs ranges of the template text with ranges of generated code so that offsets, and parse
 * errors reported against generated code, can be mapped between the two snapshots.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Parsing;

namespace DocumentationMaintenance {


/// <summary>
/// Supplies the two classification types this language uses, Keyword and TransitionDelimiter, each
/// created lazily and registered with a highlighting style registry on first request.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "14.2.610.0")]
internal class T4ClassificationProvider : IClassificationProvider {

      /// <summary>
      /// Registry read and written by both getters; it is never null after construction, because a
      /// null constructor argument falls back to the ambient registry instance.
      /// </summary>
      private ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry highlightingStyleRegistry = null;
      
      /// <summary>
      /// Both type fields start null and are filled on first request, after which the getters
      /// return the cached instance without consulting the registry again.
      /// </summary>
      private ActiproSoftware.Text.IClassificationType keywordClassificationType = null;
      
      private ActiproSoftware.Text.IClassificationType transitionDelimiterClassificationType = null;
      
      public T4ClassificationProvider() : 
              this(null) {
      }
      
      public T4ClassificationProvider(ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry registry) {

                if ((registry != null)) {
                    this.highlightingStyleRegistry=registry;
                }
                else {
                    this.highlightingStyleRegistry=ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.AmbientHighlightingStyleRegistry.Instance;
                }
            }
      
      [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
      public ActiproSoftware.Text.IClassificationType GetClassificationType() {

                // The key is looked up in the registry first, so a type already registered under
                // "Keyword" is reused with its existing style; only when none exists is a new type
                // created and registered with a blue foreground (ARGB 255, 0, 0, 255).
                if ((this.keywordClassificationType == null)) {
                    string key = "Keyword";
                    this.keywordClassificationType=this.highlightingStyleRegistry.GetClassificationType(key);
                    if ((this.keywordClassificationType == null)) {
                        this.keywordClassificationType=new ActiproSoftware.Text.Implementation.ClassificationType(key, "Keyword");
                        bool registered = this.highlightingStyleRegistry.Register(this.keywordClassificationType, new ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyle(new System.Nullable<System.Drawing.Color>(System.Drawing.Color.FromArgb(255, 0, 0, 255))));
                    }
                }
                return this.keywordClassificationType;
            }
      
      [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
      public ActiproSoftware.Text.IClassificationType GetFallbackClassificationType() {

                // Same lookup-then-create pattern as the keyword getter, keyed
                // "TransitionDelimiter"; a newly created type is registered with a style built
                // from two colours, black (255, 0, 0, 0) and yellow (255, 255, 255, 0).
                if ((this.transitionDelimiterClassificationType == null)) {
                    string key = "TransitionDelimiter";
                    this.transitionDelimiterClassificationType=this.highlightingStyleRegistry.GetClassificationType(key);
                    if ((this.transitionDelimiterClassificationType == null)) {
                        this.transitionDelimiterClassificationType=new ActiproSoftware.Text.Implementation.ClassificationType(key, "TransitionDelimiter");
                        bool registered = this.highlightingStyleRegistry.Register(this.transitionDelimiterClassificationType, new ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyle(new System.Nullable<System.Drawing.Color>(System.Drawing.Color.FromArgb(255, 0, 0, 0)), new System.Nullable<System.Drawing.Color>(System.Drawing.Color.FromArgb(255, 255, 255, 0))));
                    }
                }
                return this.transitionDelimiterClassificationType;
            }
      
      [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
      public ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry GetStyleRegistry() {
                return this.highlightingStyleRegistry;
            }
      
      /// <summary>
      /// Calling this forces both lazy getters, so both types exist in the registry afterwards; the
      /// array order is keyword first, then transition delimiter.
      /// </summary>
      public global::System.Collections.Generic.IEnumerable<ActiproSoftware.Text.IClassificationType> GetClassificationTypes() {
                return new ActiproSoftware.Text.IClassificationType[] {
                        this.GetClassificationType(),
                        this.GetFallbackClassificationType()};
            }
  }


/// <summary>
/// Connects the T4 lexer to an embedded language by giving selected child states of the T4 lexer's
/// default state a transition into the embedded lexer.
/// </summary>
internal class T4LexerMerger {

    public T4LexerMerger() {
    }

    /// <summary>
    /// Keys of the T4 lexical states whose content is lexed by the embedded language; a key with no
    /// matching state is simply never hit.
    /// </summary>
    private static readonly string[] EmbeddedStateKeys = new string[] {
            "T4Code",
            "T4Statements",
            "T4Expressions"};

    /// <summary>
    /// Expects both languages to return lexers implementing IMergableLexer, and the T4 language to
    /// be initialised from its definition already so that its default state has its child states.
    /// </summary>
    public static void MergeEmbeddedStates(ActiproSoftware.Text.Implementation.SyntaxLanguage language, ActiproSoftware.Text.ISyntaxLanguage embeddedLanguage) {

                ActiproSoftware.Text.Lexing.IMergableLexer parentLexer = (language.GetLexer() as ActiproSoftware.Text.Lexing.IMergableLexer);
                // Edits to the parent lexer are made inside a change batch, which ends when the
                // using block disposes it.
                using (System.IDisposable batch = parentLexer.CreateChangeBatch()) {
                    ActiproSoftware.Text.Lexing.IMergableLexer childLexer = (embeddedLanguage.GetLexer() as ActiproSoftware.Text.Lexing.IMergableLexer);
                    // Only the direct children of the default state are examined; deeper states
                    // with a matching key are not visited.
                    global::System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Lexing.ILexicalState> enumerator = parentLexer.DefaultLexicalState.ChildLexicalStates.GetEnumerator();
                    try {
                    while (enumerator.MoveNext()) {
                        ActiproSoftware.Text.Lexing.ILexicalState state = enumerator.Current;
                        // A state keyed "T4Statements" gives index 1 and is redirected, while any
                        // key outside the array gives -1 and is left alone.
                        if ((global::System.Array.IndexOf<string>(T4LexerMerger.EmbeddedStateKeys, state.Key) >= 0)) {
                            // Entering such a state switches lexing to the embedded language,
                            // starting at that language's default state.
                            state.Transition=new ActiproSoftware.Text.Lexing.Implementation.LexicalStateTransition(embeddedLanguage, childLexer.DefaultLexicalState, null);
                        }
                    }
                    }
                    finally {
                        if (enumerator != null) {
                            enumerator.Dispose();
                        }
                    }
                }
            }
}


/// <summary>
/// Parse result for a T4 document: wraps the LL parse data of generated code and maps its positions
/// back onto the template snapshot.
/// </summary>
internal class T4ParseData : ActiproSoftware.Text.Languages.DotNet.IDotNetParseData {

      /// <summary>
      /// Error list built on the first read of Errors and kept from then on.
      /// </summary>
      private global::System.Collections.Generic.List<ActiproSoftware.Text.Parsing.IParseError> errors = null;
      
      /// <summary>
      /// Result of parsing the generated code; its Snapshot is the generated text, not the template
      /// text.
      /// </summary>
      private ActiproSoftware.Text.Parsing.LLParser.ILLParseData llParseData = null;
      
      /// <summary>
      /// Template snapshot that the Item1 ranges and the reported error positions refer to.
      /// </summary>
      private ActiproSoftware.Text.ITextSnapshot snapshot = null;
      
      /// <summary>
      /// Each pair holds a range in the template snapshot (Item1) and the matching range in the
      /// generated-code snapshot (Item2); both translate methods treat the two ranges as laid out
      /// identically from their starts.
      /// </summary>
      private global::System.Collections.Generic.List<System.Tuple<ActiproSoftware.Text.TextRange, ActiproSoftware.Text.TextRange>> generatedRangePairs = new System.Collections.Generic.List<System.Tuple<ActiproSoftware.Text.TextRange, ActiproSoftware.Text.TextRange>>();
      
      public T4ParseData() {
        }
      
      /// <summary>
      /// Null until SetLLParseData supplies parse data.
      /// </summary>
      public ActiproSoftware.Text.Parsing.IAstNode Ast {
            get {
                if ((this.llParseData == null)) {
                    return null;
                }
                return this.llParseData.Ast;
            }
        }
      
      /// <summary>
      /// Built once, so later changes to the parse data or range pairs do not alter a list already
      /// built.
      /// </summary>
      public global::System.Collections.Generic.IEnumerable<ActiproSoftware.Text.Parsing.IParseError> Errors {
            get {
                if ((this.errors == null)) {
                    this.errors=new global::System.Collections.Generic.List<ActiproSoftware.Text.Parsing.IParseError>();
                    if ((this.llParseData != null)) {
                        if ((this.llParseData.Errors != null)) {
                            if ((this.llParseData.Snapshot != null)) {
                                global::System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IParseError> enumerator = this.llParseData.Errors.GetEnumerator();
                                try {
                                while (enumerator.MoveNext()) {
                                    ActiproSoftware.Text.Parsing.IParseError error = enumerator.Current;
                                    if ((error != null)) {
                                        // Error positions are line and character ranges in the
                                        // generated snapshot, so they are turned into offsets
                                        // there before translation.
                                        ActiproSoftware.Text.TextSnapshotRange errorRange = new ActiproSoftware.Text.TextSnapshotRange(this.llParseData.Snapshot, this.llParseData.Snapshot.PositionRangeToTextRange(error.PositionRange));
                                        // Only the start offset is mapped through the range pairs;
                                        // an error starting outside every generated range yields
                                        // null and is left out of the list.
                                        System.Nullable<ActiproSoftware.Text.TextSnapshotOffset> currentOffset = this.TranslateToCurrentOffset(new ActiproSoftware.Text.TextSnapshotOffset(this.llParseData.Snapshot, errorRange.StartOffset));
                                        if (currentOffset.HasValue) {
                                            // The span keeps the error's length but is at least
                                            // one character, so a zero-length error still gets a
                                            // visible range: a start mapped to 110 with length 0
                                            // becomes the template range 110 to 111.
                                            ActiproSoftware.Text.TextPositionRange positionRange = this.snapshot.TextRangeToPositionRange(ActiproSoftware.Text.TextRange.FromSpan(currentOffset.Value.Offset, System.Math.Max(1, errorRange.Length)));
                                            this.errors.Add(new ActiproSoftware.Text.Parsing.Implementation.ParseError(error.Level, error.Description, positionRange));
                                        }
                                    }
                                }
                                }
                                finally {
                                    if (enumerator != null) {
                                        enumerator.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
                return this.errors;
            }
        }
      
      [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
      public ActiproSoftware.Text.Parsing.LLParser.ILLParseData GetLLParseData() {
                return this.llParseData;
            }
      
      [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
      public void SetLLParseData(ActiproSoftware.Text.Parsing.LLParser.ILLParseData parseData) {
                this.llParseData=parseData;
            }
      
      /// <summary>
      /// Reports no preprocessor directives by returning null rather than an empty list, so callers
      /// must check for null.
      /// </summary>
      public global::System.Collections.Generic.IList<ActiproSoftware.Text.Languages.DotNet.Ast.Implementation.PreprocessorDirective> PreprocessorDirectives {
            get {
                return null;
            }
        }
      
      public ActiproSoftware.Text.ITextSnapshot Snapshot {
            get {
                return this.snapshot;
            }
        }
      
      /// <summary>
      /// Must be set before Errors is first read whenever an error maps into the template, because
      /// error positions are computed from this snapshot.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
      public void SetSnapshot(ActiproSoftware.Text.ITextSnapshot value) {
                this.snapshot=value;
            }
      
      /// <summary>
      /// Returns the field's own list, so pairs added through it are the ones the translate methods
      /// and Errors use.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
      public global::System.Collections.Generic.IList<System.Tuple<ActiproSoftware.Text.TextRange, ActiproSoftware.Text.TextRange>> GetGeneratedRangePairs() {
                return this.generatedRangePairs;
            }
      
      /// <summary>
      /// Maps a template offset to the generated-code snapshot. The offset is first moved to the
      /// current template snapshot, and then the first pair whose Item1 contains it decides the
      /// result. With Item1 starting at 100, Item2 starting at 20 and an offset of 110, the result
      /// is 20 + (110 - 100) = 30 in the generated snapshot.
      /// </summary>
      public System.Nullable<ActiproSoftware.Text.TextSnapshotOffset> TranslateToOriginalOffset(ActiproSoftware.Text.TextSnapshotOffset offset) {

                if ((this.llParseData != null)) {
                    if ((this.llParseData.Snapshot != null)) {
                        offset=offset.TranslateTo(this.snapshot, ActiproSoftware.Text.TextOffsetTrackingMode.Default);
                        global::System.Collections.Generic.List<System.Tuple<ActiproSoftware.Text.TextRange, ActiproSoftware.Text.TextRange>>.Enumerator enumerator = this.generatedRangePairs.GetEnumerator();
                        try {
                            while (enumerator.MoveNext()) {
                                System.Tuple<ActiproSoftware.Text.TextRange, ActiproSoftware.Text.TextRange> pair = enumerator.Current;
                                ActiproSoftware.Text.TextRange range = pair.Item1;
                                if (range.Contains(offset.Offset)) {
                                    ActiproSoftware.Text.ITextSnapshot targetSnapshot = this.llParseData.Snapshot;
                                    range=pair.Item2;
                                    int targetStart = range.StartOffset;
                                    int sourceOffset = offset.Offset;
                                    range=pair.Item1;
                                    return new System.Nullable<ActiproSoftware.Text.TextSnapshotOffset>(new ActiproSoftware.Text.TextSnapshotOffset(targetSnapshot, (targetStart + (sourceOffset - range.StartOffset))));
                                }
                            }
                        }
                        finally {
                            enumerator.Dispose();
                        }
                    }
                }
                // Null when there is no parse data or generated snapshot, or when no pair covers
                // the offset.
                return default(System.Nullable<ActiproSoftware.Text.TextSnapshotOffset>);
            }
      
      /// <summary>
      /// Reverse of TranslateToOriginalOffset: the offset is moved to the generated snapshot and
      /// looked up in Item2, and the result lands in the template snapshot; with the same pair,
      /// generated offset 30 maps back to 100 + (30 - 20) = 110.
      /// </summary>
      public System.Nullable<ActiproSoftware.Text.TextSnapshotOffset> TranslateToCurrentOffset(ActiproSoftware.Text.TextSnapshotOffset offset) {

                if ((this.llParseData != null)) {
                    if ((this.llParseData.Snapshot != null)) {
                        offset=offset.TranslateTo(this.llParseData.Snapshot, ActiproSoftware.Text.TextOffsetTrackingMode.Default);
                        global::System.Collections.Generic.List<System.Tuple<ActiproSoftware.Text.TextRange, ActiproSoftware.Text.TextRange>>.Enumerator enumerator = this.generatedRangePairs.GetEnumerator();
                        try {
                            while (enumerator.MoveNext()) {
                                System.Tuple<ActiproSoftware.Text.TextRange, ActiproSoftware.Text.TextRange> pair = enumerator.Current;
                                ActiproSoftware.Text.TextRange range = pair.Item2;
                                if (range.Contains(offset.Offset)) {
                                    ActiproSoftware.Text.ITextSnapshot targetSnapshot = this.snapshot;
                                    range=pair.Item1;
                                    int targetStart = range.StartOffset;
                                    int sourceOffset = offset.Offset;
                                    range=pair.Item2;
                                    return new System.Nullable<ActiproSoftware.Text.TextSnapshotOffset>(new ActiproSoftware.Text.TextSnapshotOffset(targetSnapshot, (targetStart + (sourceOffset - range.StartOffset))));
                                }
                            }
                        }
                        finally {
                            enumerator.Dispose();
                        }
                    }
                }
                return default(System.Nullable<ActiproSoftware.Text.TextSnapshotOffset>);
            }
  }


/// <summary>
/// A syntax language named "T4" whose features come from a language definition file, C# services,
/// and a parser working on the embedded code.
/// </summary>
internal class T4SyntaxLanguage : ActiproSoftware.Text.Implementation.SyntaxLanguage {

      /// <summary>
      /// C# project assembly registered both with this language and with the embedded C# language,
      /// so template code resolves against the same references.
      /// </summary>
      private ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssembly projectAssembly = null;
      
      public T4SyntaxLanguage() : 
              base("T4") {
            string fileName = "T4CSharp.langdef";
            ActiproSoftware.Text.Implementation.SyntaxLanguageDefinitionSerializer serializer = new ActiproSoftware.Text.Implementation.SyntaxLanguageDefinitionSerializer();
            // The definition file is expected in a "Languages" folder beside the executing
            // assembly: for bin/X.dll the path is bin/Languages/T4CSharp.langdef.
            string path = global::System.IO.Path.Combine(global::System.IO.Path.Combine(global::System.IO.Path.GetDirectoryName(global::System.Reflection.Assembly.GetExecutingAssembly().Location), "Languages"), fileName);
            serializer.InitializeFromFile(this, path);
            this.projectAssembly=new ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpProjectAssembly("T4");
            // Assembly references are added on a background worker so the constructor does not
            // wait for them; resolution against them is complete only once OnWorkerDoWork
            // finishes.
            global::System.ComponentModel.BackgroundWorker worker = new global::System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.OnWorkerDoWork);
            worker.RunWorkerAsync();
            this.RegisterProjectAssembly(this.projectAssembly);
            // This C# language lexes the embedded code through the merged states and shares the
            // project assembly registered on the next line.
            ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage csharpLanguage = new ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage();
            csharpLanguage.RegisterProjectAssembly(this.projectAssembly);
            this.RegisterProjectAssembly(this.projectAssembly);
            T4ClassificationProvider classificationProvider = new T4ClassificationProvider();
            // Calling GetClassificationTypes creates and registers both types in the ambient
            // registry before the classifying tagger provider is registered.
            global::System.Collections.Generic.IEnumerable<ActiproSoftware.Text.IClassificationType> classificationTypes = classificationProvider.GetClassificationTypes();
            // The default token tagger is removed so that classification comes from the
            // classifying tagger provider registered next.
            this.UnregisterService(typeof(ActiproSoftware.Text.Tagging.Implementation.TokenTaggerProvider<ActiproSoftware.Text.Tagging.Implementation.TokenTagger>));
            this.RegisterService<ClassifyingTaggerProvider>(new ClassifyingTaggerProvider(classificationProvider));
            // Runs after the definition is loaded and the C# language exists, since both lexers
            // must be in place for the transitions to be attached.
            T4LexerMerger.MergeEmbeddedStates(this, csharpLanguage);
            // The parser receives the C# language so it can work on the embedded code with it.
            this.RegisterParser(new T4Parser(csharpLanguage));
            this.RegisterService<CSharpCompletionContextProvider>(new CSharpCompletionContextProvider());
            this.RegisterService<ParameterInfoContextProvider>(new ParameterInfoContextProvider());
            this.RegisterService<QuickInfoContextProvider>(new QuickInfoContextProvider());
            // These two services turn parse errors into squiggle tags and show their text as quick
            // info.
            this.RegisterService<ActiproSoftware.Text.Tagging.Implementation.CodeDocumentTaggerProvider<ActiproSoftware.Text.Tagging.Implementation.ParseErrorTagger>>(new ActiproSoftware.Text.Tagging.Implementation.CodeDocumentTaggerProvider<ActiproSoftware.Text.Tagging.Implementation.ParseErrorTagger>(typeof(ActiproSoftware.Text.Tagging.Implementation.ParseErrorTagger)));
            this.RegisterService<ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.SquiggleTagQuickInfoProvider>(new ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.SquiggleTagQuickInfoProvider());
        }
      
      /// <summary>
      /// Runs on a thread-pool thread started by the constructor. It adds mscorlib, System, a
      /// text-templating assembly chosen by a version constant, and the assemblies that define the
      /// Words and Context types.
      /// </summary>
      private void OnWorkerDoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssemblyReference msCorLibReference = this.projectAssembly.AssemblyReferences.AddMsCorLib();
            ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssemblyReference systemReference = this.projectAssembly.AssemblyReferences.Add("System");
            ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssemblyReference textTemplatingReference = this.projectAssembly.AssemblyReferences.Add(EngineBridge.GetTextTemplatingAssembly(TalreLio.Core.Constants.Version));
            ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssemblyReference wordsReference = this.projectAssembly.AssemblyReferences.Add(typeof(global::TalreLio.GhostDoc.Words).Assembly);
            ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssemblyReference contextReference = this.projectAssembly.AssemblyReferences.Add(typeof(global::TalreLio.GhostDoc.T4.Context).Assembly);
        }
  }
}
