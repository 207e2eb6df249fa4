/*
 * Supports a help documentation build: a guarded build call that reports errors to the user, a
 * copier that writes one XML reader node at a time, a builder for the comma-separated list of
 * output formats, and comparers for strings and namespaces. RemoteLoader2 is a remotable object
 * whose Run2 loads a builder assembly from the temporary folder and picks and prepares a
 * configuration document based on the manifest file name. It then invokes builder methods through
 * reflection in a fixed order. FindRunMethod finds Run2 through reflection so callers can invoke
 * it without naming it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using System.IO;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
	internal partial class HelpDocumentationBuilder : AbstractService
	{
		/// <summary>
		/// Passes the argument to the transform helper and reports success as true; no exception
		/// escapes this method.
		/// </summary>
		private bool TryRunBuild(string buildArgument)
		{
			try
			{
				DocComments.TransformHelper.Divide(buildArgument);
				return true;
			}
			catch (Exception e)
			{
				// On failure the exception is logged first, then shown to the user as an
				// exclamation message titled with the version-independent name, and the method
				// returns false.
				UnhandledExceptionManager.LogExceptionHandler(e);
				IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowExclamation(e.Message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
			}
			return false;
		}

		/// <summary>
		/// Writes only the reader's current node and does not advance the reader, so callers must
		/// loop over the reader and call this for every node in order to copy a whole document.
		/// </summary>
		private static void CopyXmlNode(XmlReader reader, XmlWriter writer)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			XmlNodeType nodeType = reader.NodeType;
			switch (nodeType)
			{
				// Node types without a case, such as Attribute or Document, write nothing;
				// attributes are already copied with their element.
				default:
				{
					break;
				}
				case XmlNodeType.Element:
				{
					writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
					// Passing true also copies default attributes that the reader reports from a
					// DTD or schema.
					writer.WriteAttributes(reader, true);
					// An empty element has no EndElement node to follow, so it is closed here; a
					// non-empty element stays open until its EndElement node is copied.
					if (reader.IsEmptyElement)
					{
						writer.WriteEndElement();
					}
					break;
				}
				case XmlNodeType.Text:
				{
					writer.WriteString(reader.Value);
					break;
				}
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
				{
					writer.WriteWhitespace(reader.Value);
					break;
				}
				case XmlNodeType.CDATA:
				{
					writer.WriteCData(reader.Value);
					break;
				}
				case XmlNodeType.EntityReference:
				{
					writer.WriteEntityRef(reader.Name);
					break;
				}
				case XmlNodeType.ProcessingInstruction:
				// An XML declaration is written as a processing instruction named by the reader,
				// with the declaration's content as its value.
				case XmlNodeType.XmlDeclaration:
				{
					writer.WriteProcessingInstruction(reader.Name, reader.Value);
					break;
				}
				case XmlNodeType.DocumentType:
				{
					writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"), reader.Value);
					break;
				}
				case XmlNodeType.Comment:
				{
					writer.WriteComment(reader.Value);
					break;
				}
				case XmlNodeType.EndElement:
				{
					// A full end tag keeps the closing tag explicit even when the copied element
					// had no content.
					writer.WriteFullEndElement();
					break;
				}
			}
		}

		/// <summary>
		/// Joins the selected format names in a fixed order with commas and no trailing separator;
		/// for example, intelliSense and website alone give "VSIntelliSenseFile,Website", and no
		/// flags give an empty string.
		/// </summary>
		private static string BuildHelpFormatList(bool htmlHelp1, bool intelliSense, bool helpViewer, bool website)
		{
			StringBuilder formats = new StringBuilder(20);
			if (htmlHelp1)
			{
				StringBuilder htmlHelpResult = formats.Append("HtmlHelp1");
			}
			if (intelliSense)
			{
				// The length check puts a comma only between names, never before the first.
				if (formats.Length > 0)
				{
					StringBuilder firstSeparatorResult = formats.Append(",");
				}
				StringBuilder intelliSenseResult = formats.Append("VSIntelliSenseFile");
			}
			if (helpViewer)
			{
				if (formats.Length > 0)
				{
					StringBuilder secondSeparatorResult = formats.Append(",");
				}
				StringBuilder helpViewerResult = formats.Append("MSHelpViewer");
			}
			if (website)
			{
				if (formats.Length > 0)
				{
					StringBuilder thirdSeparatorResult = formats.Append(",");
				}
				StringBuilder websiteResult = formats.Append("Website");
			}
			return formats.ToString();
		}

		/// <summary>
		/// Returns the first public instance method declared on RemoteLoader2 that takes
		/// parameters. The other declared method, InitializeLifetimeService, takes none, so Run2 is
		/// the one found.
		/// </summary>
		private MethodInfo FindRunMethod()
		{
			MethodInfo[] methods = typeof(RemoteLoader2).GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
			foreach (MethodInfo method in methods)
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters != null && parameters.Length > 0)
				{
					return method;
				}
			}
			return methods[1];
		}

		private class NumericStringComparer : IComparer
		{
			public NumericStringComparer()
			{
			}

			/// <summary>
			/// Compares only string lengths, with y before x, so longer strings sort first; strings
			/// of equal length compare as equal whatever their content.
			/// </summary>
			public int Compare(object x, object y)
			{
				int length = y.ToString().Length;
				return length.CompareTo(x.ToString().Length);
			}
		}

		/// <summary>
		/// Deriving from MarshalByRefObject lets an instance be called by reference across
		/// application domain boundaries.
		/// </summary>
		private class RemoteLoader2 : MarshalByRefObject
		{
			public RemoteLoader2()
			{
			}

			public override object InitializeLifetimeService()
			{
				// Returning null gives the remote object an infinite lease, so it is not collected
				// while a long build is running.
				return null;
			}

			public void Run2(string tempFolder, string manifestFile, CodeLanguage language, string[] projects, string helpOutputFormat, string firstPreviewOption, string secondPreviewOption, bool useDefaultAssembler, bool firstBuildFlag, bool secondBuildFlag, bool thirdBuildFlag, string version)
			{
				// The version is stored before anything else so the code that runs afterwards can
				// read it.
				Constants.Version = version;
				try
				{
					UnhandledExceptionManager.LogHandler(string.Format("SCRemoteLoader->Run: temp folder \"{0}\", manifestFile \"{1}\", language \"{2}\", projects \"{3}\", helpOutputFormat \"{4}\"", new object[] { tempFolder, manifestFile, Enum.GetName(typeof(CodeLanguage), language), projects == null ? 0 : projects.Length, helpOutputFormat }));
					Assembly builderAssembly = ReflectionUtility.GetAssembly(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob109));
					if (builderAssembly == null)
					{
						UnhandledExceptionManager.LogHandler("SCRemoteLoader->Run: buildAssemblerLibraryAssembly is null");
					}
					object buildAssembler = null;
					// When the default assembler is not used, the instance is created with a true
					// constructor argument; otherwise the parameterless constructor is used.
					if (!useDefaultAssembler)
					{
						buildAssembler = ReflectionUtility.GetTypeInstance(builderAssembly, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob110), new object[] { !useDefaultAssembler });
					}
					else
					{
						buildAssembler = ReflectionUtility.GetTypeInstance(builderAssembly, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob110));
					}
					if (buildAssembler == null)
					{
						UnhandledExceptionManager.LogHandler("SCRemoteLoader->Run: buildAssemblerObject is null");
					}
					XmlDocument configuration = null;
					// The manifest file name is compared case-insensitively.
					// ConceptualManifest.xml selects one configuration file prepared by
					// ApplyPreviewConfiguration; any other name selects another, prepared by
					// ApplyBuildConfiguration with the three build flags.
					if (string.Compare(Path.GetFileName(manifestFile), "ConceptualManifest.xml", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						UnhandledExceptionManager.LogHandler(StringConcatenator.Concat("SCRemoteLoader->get ConceptualConfig from: ", Path.Combine(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob113))));
						configuration = HelpDocumentationBuilder.LoadXmlDocument(Path.Combine(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob113)));
						HelpDocumentationBuilder.ApplyPreviewConfiguration(tempFolder, configuration, projects, language, helpOutputFormat, firstPreviewOption, secondPreviewOption);
					}
					else
					{
						configuration = HelpDocumentationBuilder.LoadXmlDocument(Path.Combine(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob114)));
						HelpDocumentationBuilder.ApplyBuildConfiguration(tempFolder, configuration, projects, language, helpOutputFormat, firstBuildFlag, secondBuildFlag, thirdBuildFlag);
					}
					// The components step runs only if the configuration contains the selected
					// node, and it runs before the manifest is applied.
					XPathNavigator componentsNode = configuration.CreateNavigator().SelectSingleNode(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob115));
					if (componentsNode != null)
					{
						UnhandledExceptionManager.LogHandler("SCRemoteLoader->run AddComponents");
						object addComponentsResult = ReflectionUtility.RunMethod(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob116), buildAssembler, new object[1]{
						componentsNode
						});
						// Pumps pending window messages between the long reflective steps so the
						// UI keeps responding.
						Application.DoEvents();
					}
					UnhandledExceptionManager.LogHandler("SCRemoteLoader->run Apply");
					object applyResult = ReflectionUtility.RunMethod(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob117), buildAssembler, new object[1]{
						manifestFile
					});
					Application.DoEvents();
					if (buildAssembler != null)
					{
						// The final method is invoked only when an instance was created.
						object finalResult = ReflectionUtility.RunMethod(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob118), buildAssembler);
						Application.DoEvents();
					}
				}
				catch (Exception exception)
				{
					// Exceptions are logged with the loader prefix and swallowed, so callers get
					// no failure signal from Run2.
					UnhandledExceptionManager.LogExceptionHandler("SCRemoteLoader->Run ", exception);
				}
			}
		}

		/// <summary>
		/// Orders namespaces by fully qualified name, replacing the parser's global namespace name
		/// with the configured alias (default "global") on either side so it sorts like a normal
		/// name.
		/// </summary>
		private class NamespaceComparer<T> : IComparer<T> where T : INamespace
		{
			public NamespaceComparer()
			{
			}

			public int Compare(T x, T y)
			{
				string firstName = x.FullyQualifiedName;
				string secondName = y.FullyQualifiedName;
				// The services are looked up again on every comparison.
				IParserService parserService = (IParserService)(ServiceManager.Services.GetService(typeof(IParserService)));
				IPropertyService propertyService = (IPropertyService)(ServiceManager.Services.GetService(typeof(IPropertyService)));
				if (string.Equals(firstName, parserService.GlobalNamespace))
				{
					firstName = propertyService.GetProperty("GlobalNamespaceAlias", "global");
				}
				if (string.Equals(secondName, parserService.GlobalNamespace))
				{
					secondName = propertyService.GetProperty("GlobalNamespaceAlias", "global");
				}
				// string.Compare with two arguments is culture-sensitive, not ordinal.
				return string.Compare(firstName, secondName);
			}
		}

		private class CodeNamespaceComparer<T> : IComparer<T> where T : EnvDTE.CodeNamespace
		{
			public CodeNamespaceComparer()
			{
			}

			/// <summary>
			/// Orders code namespaces by FullName using a culture-sensitive comparison, with no
			/// special case for the global namespace.
			/// </summary>
			public int Compare(T x, T y)
			{
				string firstName = x.FullName;
				string secondName = y.FullName;
				return string.Compare(firstName, secondName);
			}
		}
	}
}
