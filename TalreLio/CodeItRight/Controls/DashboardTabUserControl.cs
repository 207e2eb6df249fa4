/*
 * Renders an analysis summary as HTML inside an embedded browser tab. A Razor template,
 * Summary.cshtml, is read from a Summary folder under the application directory; if the file is
 * missing, it is first copied there from an embedded resource. The template is then compiled in
 * memory into a subclass of the nested TemplateBase. Generate collects the rules shown in the
 * violation grid, keeps those at or above the severity threshold, runs the template into dataUrl
 * and navigates to about:blank. The resulting DocumentComplete event writes that HTML into the
 * blank page, with theme colours filled in. Refresh and theme changes recompile the template from
 * disk, and Save As writes the same HTML to a chosen file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Razor;
using System.Windows.Forms;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Microsoft.CSharp;
using Singletons;

using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

using mshtml;
using BorderlessWebBrowser = Analysis.BorderlessWebBrowser;

namespace TalreLio.CodeItRight.Controls
{
    /// <summary>
    /// Dashboard user control.
    /// </summary>
    public sealed partial class DashboardTabUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Name of the subfolder of the application directory that holds the editable
        /// Summary.cshtml; LoadContent creates it on demand.
        /// </summary>
        private const string OutputFolder = "Summary";
        private UltraPanel panel;
        private UltraButton refreshButton;
        private UltraButton saveAsButton;
        private CheckBox showSummaryAfterAnalysesCheckBox;
        private BorderlessWebBrowser webBrowser;
        /// <summary>
        /// Assigned from webBrowser.Handle in the constructor; reading Handle makes WinForms create
        /// the browser's window handle at that point rather than later.
        /// </summary>
        private IntPtr browserHandle;
        /// <summary>
        /// Built once in the constructor and used by every InitTemplate call, so CreateEngine must
        /// run before the first compile.
        /// </summary>
        private RazorTemplateEngine engine;
        /// <summary>
        /// The compiled template instance; null means "not compiled", and InitTemplate does nothing
        /// while it is non-null, so callers set it to null to force a rebuild. If compilation fails
        /// it stays null, and Generate then ends in its catch block without navigating.
        /// </summary>
        private TemplateBase template;
        /// <summary>
        /// Holds the last HTML produced by Generate, including any {ForeColor} and {BackColor}
        /// placeholders; DocumentComplete and Save As substitute the current theme colours into a
        /// copy each time.
        /// </summary>
        private string dataUrl;
        /// <summary>
        /// Container created in InitializeComponent and disposed by Dispose in the designer part.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardTabUserControl"/> class.
        /// </summary>
        public DashboardTabUserControl()
        {
            // Must run first: every field used below, including webBrowser and the check box, is
            // created there.
            InitializeComponent();
            //////////////////////////////////////////////////////////////////////////
            webBrowser.DocumentComplete += webBrowser_DocumentComplete;
            //////////////////////////////////////////////////////////////////////////
            browserHandle = webBrowser.Handle;
            //////////////////////////////////////////////////////////////////////////
            engine = CreateEngine();
            Application.DoEvents();
            //////////////////////////////////////////////////////////////////////////
            InitTemplate(LoadTemplate());
            //////////////////////////////////////////////////////////////////////////
            IPropertyService propertyService = ServiceManager.Services.GetService(typeof(IPropertyService)) as IPropertyService;
            // The stored preference defaults to true. The designer has already attached
            // CheckedChanged and set Checked to true, so a stored false raises the handler here,
            // which writes the same value back.
            showSummaryAfterAnalysesCheckBox.Checked = propertyService.GetProperty("DisplaySummaryReportAfterAnalysis", true);
            //////////////////////////////////////////////////////////////////////////
            Analysis.ThemeService service = (Analysis.ThemeService)ServiceManager.Services.GetService(typeof(Analysis.ThemeService));
            // The theme service may be absent; in that case only the direct call below runs. That
            // call sets template to null and compiles it again, so construction compiles the
            // template twice.
            if (service != null)
                service.ThemeChanged += service_ThemeChanged;
            //////////////////////////////////////////////////////////////////////////
            service_ThemeChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Returns the path of the Summary folder under the application directory, not any file
        /// content, creating the folder first when it does not exist.
        /// </summary>
        private static string LoadContent()
        {
            string dir = TalreLio.Core.Constants.ApplicationDirectory;

            string filePath = Path.Combine(dir, DashboardTabUserControl.OutputFolder);

            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(filePath))
            {
                System.IO.DirectoryInfo dirInfo = Directory.CreateDirectory(filePath);
            }

            return (filePath);
        }
        /// <summary>
        /// Prefers the on-disk Summary.cshtml so users can edit it. When the file is absent, the
        /// embedded copy is read as UTF-8 and also saved to that path, so every later call, from
        /// Refresh or a theme change, picks up the disk file instead.
        /// </summary>
        private string LoadTemplate()
        {
            string content = null;

            string dirOutput = LoadContent();

            if (!string.IsNullOrEmpty(dirOutput))
            {
                string filePath = Path.Combine(dirOutput, @"Summary.cshtml");

                bool exits = File.Exists(filePath);
                if(exits)
                {
                    FileUtilityService.GetContentFromFile(filePath, out content);
                }
                else
                {
                    // The manifest name must match the embedded resource exactly; a null stream
                    // would make the StreamReader constructor throw.
                    using (Stream stream = GetType().Assembly.GetManifestResourceStream(@"TalreLio.CodeItRight.Resources.Summary.cshtml"))
                    {
                        using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            string streamContent = streamReader.ReadToEnd();
                            // Seeds the disk copy; from now on File.Exists above is true and edits
                            // to this file take effect on the next recompile.
                            FileUtilityService.SaveContentToFile(filePath, streamContent);
                            content = streamContent;
                        }
                    }
                }
            }

            return (content);
        }
        /// <summary>
        /// Compiles the template in three steps. Razor markup is parsed into a CodeDOM unit, that
        /// unit is compiled into an in-memory assembly, and RazorOutput.Template is instantiated
        /// from it. Each failure is logged and returns early, leaving template null; compile errors
        /// are also shown to the user.
        /// </summary>
        void InitTemplate(string content)
        {
            // Callers that want a fresh compile, such as Refresh and the theme handler, clear
            // template before calling.
            if (template != null)
                return;

            GeneratorResults results = null;
            using (TextReader reader = new StringReader(content))
            {
                // The engine's host settings make the generated code a class named Template in
                // namespace RazorOutput, deriving from TemplateBase.
                results = engine.GenerateCode(reader);
            }

            CSharpCodeProvider compiler = new CSharpCodeProvider();
            using (StringWriter sw = new StringWriter())
            {
                compiler.GenerateCodeFromCompileUnit(results.GeneratedCode, sw, new CodeGeneratorOptions());
            }

            CompilerParameters cp = new CompilerParameters();

            // Every assembly the template code touches must be listed here or compilation fails.
            // The executing assembly supplies TemplateBase and the other types declared in it.
            int idIndex = cp.ReferencedAssemblies.Add("System.dll");
            int idIndex1 = cp.ReferencedAssemblies.Add("System.Core.dll");
            int idIndex2 = cp.ReferencedAssemblies.Add("System.Windows.Forms.dll");
            string s = Assembly.GetExecutingAssembly().Location;
            int idIndex3 = cp.ReferencedAssemblies.Add(s);

            int idIndex4 = cp.ReferencedAssemblies.Add(typeof(FileCollection).Assembly.Location);

            // The compiled assembly is loaded into the running process without a DLL being written
            // to disk.
            cp.GenerateInMemory = true;

            CompilerResults cr = compiler.CompileAssemblyFromDom(cp, results.GeneratedCode);

            if (cr.Errors.HasErrors)
            {
                StringBuilder builder = new StringBuilder();

                foreach (CompilerError error in cr.Errors)
                {
                    StringBuilder error1 = builder.AppendLine(string.Format("Line: {0}\t Col: {1}\t Error: {2}", error.Line, error.Column, error.ErrorText));
                }

                UnhandledExceptionManager.LogHandler(string.Format("LoadTemplate->Error Compiling Summary Template: {0}", builder.ToString()));

                IMessageService messageService = ServiceManager.Services.GetService(typeof(IMessageService)) as IMessageService;
                // WinWrapper is passed to ShowDialog elsewhere in this class, so it serves as an
                // IWin32Window; here it makes the host application's window the owner of the error
                // message.
                WinWrapper win = new WinWrapper();
                IAmbienceAddInService service = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
                win.applicationObject = service.ApplicationObject;

                messageService.ShowError(win, builder.ToString(), "Summary Template");
                // Leaves template null; Generate then stops in its catch block until a later
                // recompile succeeds.
                return;
            }

            Assembly assembly = cr.CompiledAssembly;
            if (assembly == null)
            {
                UnhandledExceptionManager.LogHandler("LoadTemplate->Error loading template assembly");
                return;
            }

            // This name comes from host.DefaultNamespace and host.DefaultClassName in
            // CreateEngine; if either changes there, it must change here as well.
            Type type = assembly.GetType("RazorOutput.Template");
            if (type == null)
            {
                UnhandledExceptionManager.LogHandler(string.Format("LoadTemplate->Could not find type RazorOutput.Template in assembly {0}",
                    assembly.FullName));
                return;
            }

            // Activator.CreateInstance needs a public parameterless constructor; "as" yields null
            // when the generated class does not derive from TemplateBase.
            TemplateBase templateObj = Activator.CreateInstance(type) as TemplateBase;
            if (templateObj == null)
            {
                UnhandledExceptionManager.LogHandler(@"LoadTemplate->Could not construct RazorOutput. Template or it does not inherit from TemplateBase");
                return;
            }

            template = templateObj;
        }
        /// <summary>
        /// Creates the Razor template engine.
        /// </summary>
        /// <returns>The engine.</returns>
        RazorTemplateEngine CreateEngine()
        {
            // Configures the C# Razor host, which decides the namespace, class name and base class
            // of every compiled template.
            RazorEngineHost host = new RazorEngineHost(new CSharpRazorCodeLanguage());
            host.DefaultBaseClass = typeof(TemplateBase).FullName;
            host.DefaultNamespace = "RazorOutput";
            host.DefaultClassName = "Template";
            // Each import becomes a using directive in the generated code, so templates can use
            // those namespaces unqualified.
            bool a = host.NamespaceImports.Add("System");
            bool c = host.NamespaceImports.Add("System.Windows.Forms");

            return (new RazorTemplateEngine(host));
        }
        /// <summary>
        /// Lays out the panel and the browser over the control's area.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnResize(EventArgs e)
        {
            // Keeps the button panel at the top across the full width, with the browser filling
            // everything below it. For example, a 248×264 control with the 30-pixel panel puts the
            // browser at y=30 with size 248×234.
            base.OnResize(e);
            panel.Location = new Point(0, 0);
            panel.Width = Width;
            webBrowser.Location = new Point(0, panel.Height);
            webBrowser.Width = Width;
            webBrowser.Height = Height - panel.Height;
        }
        /// <summary>
        /// Applies the editor's colours to the current document.
        /// </summary>
        private void ApplyThemeColors()
        {
            // Sets the page's default text and background colours to the theme's plain-text
            // colours, converted to HTML colour strings. This only affects content that sets no
            // colours of its own.
            Analysis.ThemeService themeService = (Analysis.ThemeService)ServiceManager.Services.GetService(typeof(Analysis.ThemeService));
            IHTMLDocument2 document = webBrowser.Document as IHTMLDocument2;
            if (document != null)
            {
                document.fgColor = ColorTranslator.ToHtml(themeService.GetPlainTextForeColor());
                document.bgColor = ColorTranslator.ToHtml(themeService.GetPlainTextBackColor());
            }
        }
        //////////////////////////////////////////////////////////////////////////
        #region Base TemplateBase overrides
        /// <summary>
        /// Template base.
        /// </summary>
        public abstract class TemplateBase
        {
            #region Private fields
            /// <summary>
            /// Set by Generate just before Execute; the compiled template reads its data from the
            /// Summary property.
            /// </summary>
            private Summary fSummary = null;
            /// <summary>
            /// All template output collects here. Generate reads it after Execute and then clears
            /// it.
            /// </summary>
            private StringBuilder fBuffer;
            private StringWriter fWriter;
            #endregion
            #region Public properties
            /// <summary>
            /// Input for the template; replaced on every Generate call.
            /// </summary>
            public Summary Summary { get { return (fSummary); } set { fSummary = value; } }
            /// <summary>
            /// Gets or sets the buffer.
            /// </summary>
            /// <value>The buffer.</value>
            [Browsable(false)]
            public StringBuilder Buffer { get { return (fBuffer); } set { fBuffer = value; } }
            /// <summary>
            /// Gets or sets the writer.
            /// </summary>
            /// <value>The writer.</value>
            [Browsable(false)]
            public StringWriter Writer { get { return (fWriter); } set { fWriter = value; } }
            #endregion
            #region Public methods
            /// <summary>
            /// Execute this instance.
            /// </summary>
            public abstract void Execute();

            /// <summary>
            /// Writer wraps the same StringBuilder, so text written through Writer and text
            /// appended to Buffer end up in one string. If Buffer is later replaced, Writer still
            /// points at the original builder.
            /// </summary>
            public TemplateBase()
            {
                Buffer = new StringBuilder();
                Writer = new StringWriter(Buffer);
            }
            /// <summary>
            /// Write the specified value.
            /// </summary>
            /// <param name="value">Value.</param>
            public virtual void Write(object value)
            {
                // Expression values are HTML encoded before being written, unlike literal markup.
                WriteLiteral(value == null ? null : System.Net.WebUtility.HtmlEncode(value.ToString()));
            }
            /// <summary>
            /// Writes the literal.
            /// </summary>
            /// <param name="value">Value.</param>
            public virtual void WriteLiteral(object value)
            {
                // Appends the value as-is with no encoding; StringBuilder.Append(object) appends
                // nothing for null.
                StringBuilder builder = Buffer.Append(value);
            }
            /// <summary>
            /// Writes the attribute.
            /// </summary>
            /// <param name="name">Name.</param>
            /// <param name="prefix">Prefix.</param>
            /// <param name="suffix">Suffix.</param>
            /// <param name="values">Values.</param>
            public virtual void WriteAttribute(string name, PositionTagged<string> prefix, PositionTagged<string> suffix, params AttributeValue[] values)
            {
                // Builds an attribute from prefix, values and suffix, and drops the attribute
                // entirely when no value survives. "first" decides between the attribute prefix
                // and a value's own prefix, and "wroteSomething" decides whether the suffix is
                // written. For example, values "a", null, "b" with prefix ` class="` give `
                // class="a b"`: null is skipped, and the third value's own space prefix goes
                // before "b".
                bool first = true;
                bool wroteSomething = false;
                if (values.Length == 0)
                {
                    // Explicitly empty attribute, so write the prefix and suffix
                    WritePositionTaggedLiteral(prefix);
                    WritePositionTaggedLiteral(suffix);
                }
                else
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        AttributeValue attrVal = values[i];
                        PositionTagged<object> val = attrVal.Value;
                        PositionTagged<string> next = i == values.Length - 1 ? suffix : values[i + 1].Prefix;
                        // Determine if the value is non-null and not false
                        bool? boolVal = null;
                        // Boolean values are handled specially: false skips the value, and true
                        // writes the attribute's own name, so checked=true becomes
                        // checked="checked".
                        if (val.Value is bool)
                        {
                            boolVal = (bool)val.Value;
                        }
                        if (val.Value != null && (boolVal == null || boolVal.Value))
                        {
                            // Strings are used directly; any other value is turned into text with
                            // ToString.
                            string valStr = val.Value as string;
                            if (valStr == null)
                            {
                                valStr = val.Value.ToString();
                            }
                            if (boolVal != null)
                            {
                                valStr = name;
                            }
                            // The first surviving value follows the attribute prefix, which
                            // contains the name, for example ` class="`. The first value's own
                            // prefix is never written, and each later value is preceded by its own
                            // prefix, usually a space.
                            if (first)
                            {
                                WritePositionTaggedLiteral(prefix);
                                first = false;
                            }
                            else
                            {
                                WritePositionTaggedLiteral(attrVal.Prefix);
                            }
                            // Calculate length of the source span by the position of the next value (or suffix)                            
                            int sourceLength = next.Position - val.Position;
                            // Literal parts of the attribute go out raw, while expression values
                            // pass through Write and are HTML encoded.
                            if (attrVal.Literal)
                            {
                                WriteLiteral(valStr);
                            }
                            else
                            {
                                Write(valStr);
                            }
                            wroteSomething = true;
                        }
                    }
                    // The suffix is only written when something was written; without it, neither
                    // prefix nor suffix appears and the attribute is omitted.
                    if (wroteSomething)
                    {
                        WritePositionTaggedLiteral(suffix);
                    }
                }
            }
            /// <summary>
            /// Writes the position tagged literal.
            /// </summary>
            /// <param name="value">Value.</param>
            /// <param name="position">Position.</param>
            private void WritePositionTaggedLiteral(string value, int position)
            {
                // The position is not used for output, and a null text writes nothing.
                if (value == null)
                {
                    return;
                }
                WriteLiteral(value);
            }
            /// <summary>
            /// Writes the position tagged literal.
            /// </summary>
            /// <param name="value">Value.</param>
            private void WritePositionTaggedLiteral(PositionTagged<string> value)
            {
                // Unwraps the text and position so prefixes and suffixes share the null check
                // above.
                WritePositionTaggedLiteral(value.Value, value.Position);
            }
            /// <summary>
            /// Writes the attribute.
            /// </summary>
            /// <param name="value">Value.</param>
            public virtual void WriteAttribute(object value)
            {
                // Appends the value raw, with no encoding and no null or false handling.
                StringBuilder builder = Buffer.Append(value);
            }
            /// <summary>
            /// Writes the attribute.
            /// </summary>
            /// <param name="attr">Attribute.</param>
            /// <param name="token1">Token1.</param>
            /// <param name="token2">Token2.</param>
            /// <param name="token3">Token3.</param>
            public virtual void WriteAttribute(string attr, System.Tuple<string, int> token1, System.Tuple<string, int> token2, System.Tuple<System.Tuple<string, int>, System.Tuple<object, int>, bool> token3)
            {
                // Tuple-based form with a single value: writes prefix, value and suffix through
                // Writer into the same Buffer, with no encoding or skipping. For example, (`
                // href="`, …), (`"`, …) and a value "x.html" give ` href="x.html"`. The value's
                // own prefix in token3.Item1 is not written.
                object obj = null;

                if (token3 != null)
                    obj = token3.Item2.Item1;
                else
                    obj = string.Empty;

                string s = string.Concat(token1.Item1, obj.ToString(), token2.Item1);

                Writer.Write(s);
            }
            /// <summary>
            /// Writes the attribute.
            /// </summary>
            /// <param name="attr">Attribute.</param>
            /// <param name="token1">Token1.</param>
            /// <param name="token2">Token2.</param>
            /// <param name="token3">Token3.</param>
            /// <param name="token4">Token4.</param>
            public virtual void WriteAttribute(string attr, System.Tuple<string, int> token1, System.Tuple<string, int> token2, System.Tuple<System.Tuple<string, int>, System.Tuple<object, int>, bool> token3, System.Tuple<System.Tuple<string, int>, System.Tuple<string, int>, bool> token4)
            {
                // Two-value form: both values are joined with no separator between them, so "a"
                // and "b" give prefix + "ab" + suffix. The value prefixes in token3.Item1 and
                // token4.Item1 are not written; a missing token contributes an empty string.
                object item1 = null;
                object item2 = null;

                if (token3 != null)
                    item1 = token3.Item2.Item1;
                else
                    item1 = string.Empty;

                if (token4 != null)
                    item2 = token4.Item2.Item1;
                else
                    item2 = string.Empty;

                string toWrite = string.Concat(token1.Item1, item1.ToString(), item2.ToString(), token2.Item1);

                Writer.Write(toWrite);
            }

            /// <summary>
            /// Immutable record of one attribute part: the text written before it, its value with
            /// source position, and whether it is literal markup or an expression.
            /// </summary>
            public sealed class AttributeValue
            {
                public AttributeValue(PositionTagged<string> prefix, PositionTagged<object> value, bool literal)
                {
                    Prefix = prefix;
                    Value = value;
                    Literal = literal;
                }
                /// <summary>
                /// Gets the prefix.
                /// </summary>
                /// <value>The prefix.</value>
                public PositionTagged<string> Prefix { get; private set; }
                /// <summary>
                /// Gets the value.
                /// </summary>
                /// <value>The value.</value>
                public PositionTagged<object> Value { get; private set; }
                /// <summary>
                /// Gets the literal.
                /// </summary>
                /// <value>The literal.</value>
                public bool Literal { get; private set; }
                /// <summary>
                /// Froms the tuple.
                /// </summary>
                /// <returns>The tuple.</returns>
                /// <param name="value">Value.</param>
                public static AttributeValue FromTuple(System.Tuple<System.Tuple<string, int>, System.Tuple<object, int>, bool> value)
                {
                    // Item1 and Item2 are converted by PositionTagged's implicit conversion from
                    // Tuple<T, int>.
                    return (new AttributeValue(value.Item1, value.Item2, value.Item3));
                }
                /// <summary>
                /// Froms the tuple.
                /// </summary>
                /// <returns>The tuple.</returns>
                /// <param name="value">Value.</param>
                public static AttributeValue FromTuple(System.Tuple<System.Tuple<string, int>, System.Tuple<string, int>, bool> value)
                {
                    // A string value has to be wrapped explicitly as PositionTagged<object>,
                    // because the implicit tuple conversion only applies when the element type
                    // already matches.
                    return (new AttributeValue(value.Item1, new PositionTagged<object>(value.Item2.Item1, value.Item2.Item2), value.Item3));
                }
                /// <summary>
                /// These conversions let generated code pass tuples directly to
                /// WriteAttribute(string, prefix, suffix, params AttributeValue[]).
                /// </summary>
                public static implicit operator AttributeValue(System.Tuple<System.Tuple<string, int>, System.Tuple<object, int>, bool> value)
                {
                    return FromTuple(value);
                }

                public static implicit operator AttributeValue(System.Tuple<System.Tuple<string, int>, System.Tuple<string, int>, bool> value)
                {
                    return FromTuple(value);
                }
            }
            /// <summary>
            /// Hash code combiner.
            /// </summary>
            public sealed class HashCodeCombiner
            {
                #region Private fields
                /// <summary>
                /// Seed of a djb2-style hash; each Add computes hash*33 XOR value. For example,
                /// Add(1) from the seed gives 5381*33 = 177573, and 177573 ^ 1 = 177572.
                /// </summary>
                private long fCombinedHash = 5381L;
                #endregion
                #region Public constructors
                /// <summary>
                /// Initializes a new instance of the <see cref="HashCodeCombiner"/> class.
                /// </summary>
                public HashCodeCombiner()
                {
                }
                #endregion
                #region Public properties
                /// <summary>
                /// Gets the combined hash.
                /// </summary>
                /// <value>The combined hash.</value>
                public int CombinedHash { get { return (fCombinedHash.GetHashCode()); } }
                #endregion
                #region Public methods
                /// <summary>
                /// Add the specified e.
                /// </summary>
                /// <returns>The add.</returns>
                /// <param name="e">E.</param>
                public HashCodeCombiner Add(System.Collections.IEnumerable e)
                {
                    // Adds each element's hash, then the element count. A null sequence and an
                    // empty one both add a single 0, so they hash alike; ["x"] adds hash("x") and
                    // then 1.
                    if (e == null)
                        Add(0);
                    else
                    {
                        int i = 0;
                        foreach (object o in e)
                        {
                            Add(o);
                            i++;
                        }
                        Add(i);
                    }

                    return (this);
                }
                /// <summary>
                /// Add the specified i.
                /// </summary>
                /// <returns>The add.</returns>
                /// <param name="i">The index.</param>
                public HashCodeCombiner Add(int i)
                {
                    // (h << 5) + h equals h*33. In the default unchecked context, overflow of the
                    // long simply wraps.
                    fCombinedHash = ((fCombinedHash << 5) + fCombinedHash) ^ i;

                    return (this);
                }
                /// <summary>
                /// Add the specified o.
                /// </summary>
                /// <returns>The add.</returns>
                /// <param name="o">O.</param>
                public HashCodeCombiner Add(object o)
                {
                    // Null counts as 0. Arguments whose static type is object or an unconstrained
                    // T bind here; a static string argument would bind to the IEnumerable overload
                    // instead and be hashed per character.
                    int i = (o != null) ? o.GetHashCode() : 0;
                    Add(i);
                    return (this);
                }
                /// <summary>
                /// Start this instance.
                /// </summary>
                public static HashCodeCombiner Start()
                {
                    // Entry point for fluent chains such as Start().Add(a).Add(b).CombinedHash.
                    return new HashCodeCombiner();
                }
                #endregion
            }
            /// <summary>
            /// Position tagged.
            /// </summary>
            public sealed class PositionTagged<T>
            {
                #region Private constructors
                /// <summary>
                /// Initializes a new instance of the <see cref="PositionTagged{T}"/> class.
                /// </summary>
                private PositionTagged() 
                {
                    Position = 0;
                    Value = default(T);
                }
                #endregion
                #region Public constructors
                /// <summary>
                /// Initializes a new instance of the <see cref="PositionTagged{T}"/> class.
                /// </summary>
                /// <param name="value">Value.</param>
                /// <param name="offset">Offset.</param>
                public PositionTagged(T value, int offset)
                {
                    // Keeps the value together with its offset in the template source.
                    Position = offset;
                    Value = value;
                }
                #endregion
                #region Public properties
                /// <summary>
                /// Gets the position.
                /// </summary>
                /// <value>The position.</value>
                public int Position { get; private set; }
                /// <summary>
                /// Gets the value.
                /// </summary>
                /// <value>The value.</value>
                public T Value { get; private set; }
                #endregion
                #region Public methods
                /// <summary>
                /// Equals the specified obj.
                /// </summary>
                /// <returns>The equals.</returns>
                /// <param name="obj">Object.</param>
                public override bool Equals(object obj)
                {
                    // Two instances are equal only when both position and value match;
                    // object.Equals also accepts two null values.
                    PositionTagged<T> other = obj as PositionTagged<T>;
                    return other != null
                    && other.Position == Position
                    && object.Equals(other.Value, Value);
                }
                /// <summary>
                /// Gets the hash code.
                /// </summary>
                /// <returns>The hash code.</returns>
                public override int GetHashCode()
                {
                    // Uses the same two fields as Equals, so equal instances give equal hash
                    // codes.
                    return HashCodeCombiner.Start()
                        .Add(Position)
                        .Add(Value)
                        .CombinedHash;
                }
                /// <summary>
                /// Convert this instance to string.
                /// </summary>
                public override string ToString()
                {
                    return Value.ToString();
                }

                public static implicit operator T(PositionTagged<T> value)
                {
                    return (value.Value);
                }

                /// <summary>
                /// Razor-generated code passes (value, offset) tuples, and this conversion turns
                /// them into PositionTagged instances.
                /// </summary>
                public static implicit operator PositionTagged<T>(System.Tuple<T, int> value)
                {
                    return new PositionTagged<T>(value.Item1, value.Item2);
                }
                /// <summary>
                /// object.Equals checks reference equality, then null, then calls the overridden
                /// Equals, so two nulls compare equal and the operator never calls itself.
                /// </summary>
                public static bool operator ==(PositionTagged<T> left, PositionTagged<T> right)
                {
                    return object.Equals(left, right);
                }

                public static bool operator !=(PositionTagged<T> left, PositionTagged<T> right)
                {
                    return !object.Equals(left, right);
                }
                #endregion
            }
            #endregion
        }
        #endregion
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Compares rules by title, ignoring case.
        /// </summary>
        private sealed class TitleComparer : IComparer<IRule>
        {
            private string xTitle;
            private string yTitle;
            /// <summary>
            /// CaseInsensitiveComparer created with its default constructor uses the current
            /// thread's culture.
            /// </summary>
            private CaseInsensitiveComparer comparer = new CaseInsensitiveComparer();

            public TitleComparer()
            {
            }

            /// <summary>
            /// Orders rules by Title ignoring case, so "Naming" and "naming" compare as 0. Title is
            /// read from both arguments on every call.
            /// </summary>
            public int Compare(IRule x, IRule y)
            {
                xTitle = x.Title;
                yTitle = y.Title;
                int result = comparer.Compare(xTitle, yTitle);
                if (result != 0)
                    return result;
                return 0;
            }
        }
        //////////////////////////////////////////////////////////////////////////
        #region Event Handlers
        /// <summary>
        /// Handles the CheckedChanged event of the showSummaryAfterAnalysesCheckBox control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Empty event args.</param>
        void showSummaryAfterAnalysesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The preference is stored as the text "True" or "False"; the constructor reads it
            // back with a bool default of true.
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            bool isChecked = showSummaryAfterAnalysesCheckBox.Checked;
            propertyService.SetProperty("DisplaySummaryReportAfterAnalysis", isChecked.ToString());
        }
        /// <summary>
        /// Handles the Click event of the refreshButton control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Empty event args.</param>
        void button1_Click(object sender, EventArgs e)
        {
            // Refresh handler. It walks three levels up from the solution grid to find the
            // AnalyzeFilesPanel, recompiles the template from disk so edits to Summary.cshtml take
            // effect, and then asks the panel to reload the dashboard. If the parent chain holds a
            // different control type, nothing happens; exceptions are only logged.
            Analysis.AnalyzeFilesPanel definition = null;
            Analysis.ViolationViewGridService svc = (Analysis.ViolationViewGridService)ServiceManager.Services.GetService(typeof(Analysis.ViolationViewGridService));
            if (svc != null)
            {
                if (svc.SolutionView() != null)
                {
                    try
                    {
                        definition = svc.SolutionView().Parent.Parent.Parent as Analysis.AnalyzeFilesPanel;
                        if (definition != null)
                        {
                            // Clearing the field lets InitTemplate get past its early return.
                            template = null;
                            InitTemplate(LoadTemplate());
                            definition.LoadDashboard();
                        }
                    }
                    catch (Exception exc)
                    {
                        IHandledExceptionService logSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        if (logSvc != null)
                            logSvc.LogExceptionHandler(exc);
                    }
                }
            }
        }
        /// <summary>
        /// Handles the Click event of the saveAsButton control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Empty event args.</param>
        void btnSaveAs_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            try
            {
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                // The default file name is "<solution name>_Summary.html", or just "_Summary.html"
                // when no solution is open.
                string defaultFileName = string.Concat(projectService.CurrentOpenSolution != null ? projectService.CurrentOpenSolution.Name : null, "_Summary.html");
                saveDlg.AddExtension = true;
                saveDlg.Filter = "Html Files (*.html) | *.html";
                saveDlg.RestoreDirectory = false;
                saveDlg.FileName = defaultFileName;

                if (projectService.CurrentOpenSolution != null)
                {
                    if (projectService.CurrentOpenSolution.Location != null)
                    {
                        // The dialog only starts in the solution's folder when that folder still
                        // exists; otherwise it keeps its own default.
                        if (Directory.Exists(Path.GetDirectoryName(projectService.CurrentOpenSolution.Location)))
                        {
                            saveDlg.InitialDirectory = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
                        }
                    }
                }
                saveDlg.CheckPathExists = true;

                WinWrapper win = new WinWrapper();
                IAmbienceAddInService service = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
                win.applicationObject = service.ApplicationObject;

                // The host application's window, wrapped by WinWrapper, owns the dialog.
                DialogResult dres = saveDlg.ShowDialog(win);
                if (dres == DialogResult.OK)
                {
                    // Writes the last generated HTML with the current theme colours, the same
                    // substitution DocumentComplete applies, so the saved file looks like the tab.
                    string content = this.dataUrl;
                    if (!string.IsNullOrEmpty(this.dataUrl))
                    {
                        Analysis.ThemeService themeService = (Analysis.ThemeService)ServiceManager.Services.GetService(typeof(Analysis.ThemeService));

                        content = content.Replace("{ForeColor}", ColorTranslator.ToHtml(themeService.GetPlainTextForeColor()));
                        content = content.Replace("{BackColor}", ColorTranslator.ToHtml(themeService.GetPlainTextBackColor()));
                    }
                    File.WriteAllText(saveDlg.FileName, content);
                }
            }
            finally
            {
                if (saveDlg != null)
                    saveDlg.Dispose();
            }
        }
        /// <summary>
        /// Handles the DocumentComplete event of the webBrowser control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void webBrowser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            // Runs after each navigation completes. Generate and the theme handler navigate to
            // about:blank, and this handler then writes the stored HTML into that blank document.
            // Exceptions are swallowed, so a failure leaves the page as it was.
            try
            {
                IHTMLDocument2 document = webBrowser.Document as IHTMLDocument2;
                if (document != null)
                {
                    // Before the first Generate, dataUrl is empty and only the default colours are
                    // applied.
                    if (!string.IsNullOrEmpty(dataUrl))
                    {
                        string content = dataUrl;
                        Analysis.ThemeService themeService = (Analysis.ThemeService)ServiceManager.Services.GetService(typeof(Analysis.ThemeService));
                        content = content.Replace("{ForeColor}", ColorTranslator.ToHtml(themeService.GetPlainTextForeColor()));
                        content = content.Replace("{BackColor}", ColorTranslator.ToHtml(themeService.GetPlainTextBackColor()));

                        // mshtml's write takes its content as an object array.
                        object[] parts = new object[1];
                        parts[0] = content;
                        document.write(parts);
                    }
                }
                // Runs after the write so the document's default colours are set on the page that
                // is now loaded.
                ApplyThemeColors();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Handles the ThemeChanged event of the theme service.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Empty event args.</param>
        void service_ThemeChanged(object sender, EventArgs e)
        {
            // The template is always recompiled, so theme-dependent markup is rebuilt. The button
            // style, blank navigation and regeneration only happen when Constants.Version equals
            // one of the four listed strings.
            template = null;
            InitTemplate(LoadTemplate());
            if (TalreLio.Core.Constants.Version == "11.0" ||
                TalreLio.Core.Constants.Version == "12.0" ||
                TalreLio.Core.Constants.Version == "14.0" ||
                TalreLio.Core.Constants.Version == "15.0")
            {
                refreshButton.StyleSetName = "TalreLio";
                saveAsButton.StyleSetName = "TalreLio";
                // The ActiveX Navigate method takes its optional arguments as ref object, so
                // locals are required.
                object flags = 0;
                object empty = string.Empty;
                webBrowser.Navigate("about:blank", ref flags, ref empty, ref empty, ref empty);
                // Generate navigates to about:blank again once the new HTML is ready, and that
                // second load is the one that shows it.
                Generate();
            }
        }
        #endregion
        //////////////////////////////////////////////////////////////////////////
        #region Public methods
        /// <summary>
        /// Generate this instance.
        /// </summary>
        public void Generate()
        {
            // Optional Navigate arguments passed by reference as null.
            object flags = null;
            object targetFrameName = null;
            object postData = null;
            object headers = null;
            try
            {
                IProjectService projSvc = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // Rules below this severity are left out; when no threshold is stored, the enum's
                // default value is used.
                SeverityLevel level = properties.GetProperty("SeverityThreshold", default(SeverityLevel));
                Analysis.ViolationViewGridService reviewService = (Analysis.ViolationViewGridService)ServiceManager.Services.GetService(typeof(Analysis.ViolationViewGridService));

                RulesCollection collection = null;
                UltraGridRow[] rows = null;
                // Only the grid's data rows are collected, not group-by header rows, and only
                // those whose bound object is an IRule.
                if (reviewService.SolutionView().Rows != null)
                {
                    rows = reviewService.SolutionView().Rows.GetAllNonGroupByRows();
                    if (rows != null && rows.Length > 0)
                    {
                        collection = new RulesCollection(rows.Length);

                        for (int i = 0; i < rows.Length; i++)
                        {
                            IRule rule = rows[i].ListObject as IRule;
                            if (rule != null)
                            {
                                collection.Add(rule);
                            }
                        }
                    }
                }

                // With nothing in the grid, the method returns before navigating, so the browser
                // keeps showing the previous summary.
                if (collection == null)
                    return;

                // Compares severities as integers, so a rule is kept when its enum value is
                // greater than or equal to the threshold's.
                var resultsRule = collection.GetArray().ToList()
                    .Where(c => c != null && (int)c.Severity >= (int)level)
                    .ToList();

                // Needs an open solution; otherwise the exception ends in the catch below and
                // nothing is rendered.
                string source = projSvc.CurrentOpenSolution.Name;
                DateTime date = DateTime.Now;

                Summary summary = new Summary(source, date.ToString("G"), resultsRule);
                template.Summary = summary;
                template.Execute();
                // Captures the rendered page and then clears the shared builder, so the next
                // Execute starts from an empty buffer. Writer shares the same builder, so its
                // output is cleared too.
                dataUrl = template.Buffer.ToString();

                template.Buffer.Clear();

                // Loading the blank page raises DocumentComplete, which writes dataUrl into it.
                webBrowser.Navigate("about:blank", ref flags, ref targetFrameName, ref postData, ref headers);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
