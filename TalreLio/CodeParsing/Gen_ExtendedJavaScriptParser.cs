/*
 * Parses a script file into a ProjectScript and, when bit 16 of the requested languages is set,
 * collects markup tags into the project file. Parse runs the preprocessor, has a TokenCursor build
 * the node chain along with directives and a symbol table, then feeds each node to a
 * ScriptStatementBuilder that shares one ParseContext. Comment spans gathered in that context
 * become SpanComments on the script, cursor errors are logged, and the new script replaces the
 * file's previous one. Both Parse overloads return null, so the results live only on
 * projectFile.Script and projectFile.Tags.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System.Globalization;

namespace CodeParsing
{
	internal sealed class JavaScriptParser : TalreLio.CodeObjectModel.Reflection.IParser
	{
		public JavaScriptParser()
		{
		}
		
		/// <summary>
		/// Reads the project item's text through FileUtilityService and passes it to the
		/// two-argument overload.
		/// </summary>
		TalreLio.CodeObjectModel.Reflection.ICompilationUnit TalreLio.CodeObjectModel.Reflection.IParser.Parse(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
		{
			string content = null;
			
			TalreLio.Core.Services.FileUtilityService.GetProjectItemContent(projectFile, out content);
			
			return (this.Parse(projectFile, content));
		}
		
		public TalreLio.CodeObjectModel.Reflection.ICompilationUnit Parse(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, string fileContent)
		{
			// Uses the language flags value 31 by default; 31 has bit 16 set, so tag parsing runs
			// on this path.
			return (this.Parse(projectFile, fileContent, ((TalreLio.CodeObjectModel.Reflection.Languages) 31)));
		}
		
		public TalreLio.CodeObjectModel.Reflection.ICompilationUnit Parse(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, string fileContent, TalreLio.CodeObjectModel.Reflection.Languages languages)
		{
			// The preprocessor may rewrite the content by reference. If the result is null or
			// empty, no script is built and projectFile.Script keeps its old value, but tags may
			// still be read from the file on disk.
			ScriptPreprocessor.Preprocess(projectFile, ref fileContent);
			
			if ((string.IsNullOrEmpty(fileContent)))
			{
				this.ParseTags(projectFile, languages);
				return (null);
			}
			
			TokenCursor cursor;
			
			cursor = new TokenCursor(ScriptStreamFactory.Create(fileContent), true);
			
			System.Collections.Generic.List<ScriptDirective> directives;
			SymbolTable symbols;
			
			directives = new List<ScriptDirective>();
			symbols = new SymbolTable();
			
			LinkedChain<Node, RootNode> nodes;
			
			// The cursor fills directives and symbols; the directives are then handed to the
			// ParseContext so the builders can see them.
			nodes = cursor.ParseProgram(ref directives, ref symbols);
			
			string text;
			string[] lines;
			ParseContext context;
			TalreLio.CodeObjectModel.Reflection.IScript script;
			Node node;
			ScriptStatementBuilder builder;
			int count;
			TalreLio.CodeObjectModel.Reflection.CommentCollection comments;
			int index;
			ScriptParseError error;
			
			text = fileContent;
			
			// Lines are split on Environment.NewLine as well as on a bare CR and a bare LF.
			// With StringSplitOptions.None, empty entries stay in the array, so line indexes keep
			// matching the source.
			string[] separators = new string[3];
			separators[0] = Environment.NewLine;
			separators[1] = "\r";
			separators[2] = "\n";
			lines = text.Split(separators, System.StringSplitOptions.None);
			
			// Every builder in the loop below shares this one context, so comment spans it records
			// build up across all nodes.
			context = new ParseContext(directives, lines, true);
			script = new ProjectScript(projectFile);
			
			System.Collections.Generic.IEnumerator<Node> nodeEnumerator;
			
			nodeEnumerator = EnumeratorProvider.GetEnumerator2(nodes.Enumerate());
			try
			{
				while ((nodeEnumerator.MoveNext()))
				{
					node = EnumeratorCurrent.GetCurrent(nodeEnumerator);
					
					// Each top-level node gets a new builder, and every builder writes into the
					// same script.
					builder = new ScriptStatementBuilder(script, null, null);
					builder.Build<Node>(node, context);
				}

			}
			
			finally
			{
				if ((nodeEnumerator is object))
				{
					nodeEnumerator.Dispose();
				}
			}
			
			// When GetSpans is null, no comments are added. For example, three spans produce a
			// CommentCollection with capacity three, which is appended to ScriptComments.
			if ((context.GetSpans() is object))
			{
				count = context.GetSpans().Count;
				
				comments = new TalreLio.CodeObjectModel.Reflection.CommentCollection(count);
				
				for (index = 0; index < count; index += 1)
				{
					TextSpan span = context.GetSpans()[index];
					comments.Add(new SpanComment(span));
				}
				
				script.ScriptComments.AddRange(comments);
			}
			
			System.Collections.Generic.List<ScriptParseError>.Enumerator errorEnumerator;
			
			// Errors are only logged, one line each with the message, line, column and file path.
			// They do not stop the script from being stored.
			errorEnumerator = cursor.GetErrors().GetEnumerator();
			try
			{
				for (;errorEnumerator.MoveNext();)
				{
					error = errorEnumerator.Current;
					
					TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(string.Format(CultureInfo.InvariantCulture, "JS parser error: {0} at ({1},{2}); file: \"{3}\"", new object[] { error.Message.ToString(), error.Symbol.Line, error.Symbol.Column, projectFile.FullName }));
				}

			}
			
			finally
			{
				errorEnumerator.Dispose();
			}
			
			// The old script's variables, functions and comments are emptied before the new script
			// takes its place.
			if ((projectFile.Script is object))
			
			{
			projectFile.Script.Clear();
			}
			
			projectFile.Script = script;
			this.ParseTags(projectFile, languages);
			return (null);
		}
		
		private void ParseTags(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.Languages languages)
		{
			// Runs only when bit 16 of languages is set: 31 & 16 = 16 passes, while 15 & 16 = 0
			// skips. Tags are replaced with a new collection and read from the file at FullName,
			// not from the preprocessed content.
			if ((16 == (((int) languages) & 16)))
			
			{
				projectFile.Tags = new TalreLio.CodeObjectModel.Reflection.TagCollection();
				
				FileTextReader reader = new FileTextReader(projectFile.FullName);
				MarkupParser parser = new MarkupParser(projectFile, reader);
				
				this.AddTags(projectFile, parser);
			}
			
		}
		
		public TalreLio.CodeObjectModel.Reflection.ICompilationUnit ParseMembers(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, string fileContent, TalreLio.CodeObjectModel.Reflection.IClass inheritedClass)
		{
			return (null);
		}
		
		private void AddTags(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, MarkupParser parser)
		{
			TalreLio.CodeObjectModel.Reflection.ITag tag = null;
			
			// Reads tags until one of type 17 arrives. The type values listed below are dropped
			// and every other tag is added to projectFile.Tags.
			while ((17 != (tag = parser.ReadNextTag()).Type))
			{
				if ((6 == tag.Type))
				{
					continue;
				}
				
				if ((7 == tag.Type))
				{
					continue;
				}
				
				if ((0 == tag.Type))
				{
					continue;
				}
				
				if ((2 == tag.Type))
				{
					continue;
				}
				
				if ((4 == tag.Type))
				{
					continue;
				}
				
				if ((13 == tag.Type))
				{
					continue;
				}
				
				if ((14 == tag.Type))
				{
					continue;
				}
				
				if ((17 == tag.Type))
				{
					continue;
				}
				
				if ((20 == tag.Type))
				{
					continue;
				}
				
				// A type-1 tag is dropped only when its attribute list is non-null and empty; a
				// type-1 tag whose Attributes is null is kept.
				if (((1 == tag.Type) && (tag.Attributes is object) && (0 == tag.Attributes.Count)))
				{
					continue;
				}
				
				projectFile.Tags.Add(tag);
			}

		}
		
	} // END CLASS JavaScriptParser
	
	
	/// <summary>
	/// Holds the variables, functions and comments built for one project file.
	/// </summary>
	internal sealed class ProjectScript : TalreLio.CodeObjectModel.Reflection.IScript
	{
		private TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile;
		private TalreLio.CodeObjectModel.Reflection.ScriptVariableCollection variableCollection;
		private TalreLio.CodeObjectModel.Reflection.ScriptFunctionCollection functionCollection;
		private TalreLio.CodeObjectModel.Reflection.CommentCollection commentCollection;
		
		public ProjectScript(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
		{
			this.projectFile = projectFile;
		}
		
		public TalreLio.CodeObjectModel.Reflection.IProjectFile ProjectFile
		{
			get
			{
				return (this.projectFile);
			}
		}
		
		public TalreLio.CodeObjectModel.Reflection.ScriptVariableCollection Variables
		{
			get
			{
				// Each collection is created on first access, so these getters never return null.
				if ((this.variableCollection is null))
				{
					this.variableCollection = new TalreLio.CodeObjectModel.Reflection.ScriptVariableCollection();
				}
				
				return (this.variableCollection);
			}
		}
		
		public TalreLio.CodeObjectModel.Reflection.ScriptFunctionCollection Functions
		{
			get
			{
				if ((this.functionCollection is null))
				{
					this.functionCollection = new TalreLio.CodeObjectModel.Reflection.ScriptFunctionCollection();
				}
				
				return (this.functionCollection);
			}
		}
		
		public TalreLio.CodeObjectModel.Reflection.CommentCollection ScriptComments
		{
			get
			{
				if ((this.commentCollection is null))
				{
					this.commentCollection = new TalreLio.CodeObjectModel.Reflection.CommentCollection();
				}
				
				return (this.commentCollection);
			}
		}
		
		public void Clear()
		{
			// Because Clear goes through the getters, it may create empty collections just to
			// clear them.
			this.Variables.Clear();
			this.Functions.Clear();
			this.ScriptComments.Clear();
		}
		
	} // END CLASS ProjectScript
	
}
