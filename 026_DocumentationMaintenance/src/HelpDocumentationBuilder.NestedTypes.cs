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

namespace DocumentationMaintenance
{
	internal partial class HelpDocumentationBuilder : AbstractService
	{
		/// <summary>
		/// Returns false after logging and showing the message for any exception; nothing is
		/// rethrown to the caller.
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
				UnhandledExceptionManager.LogExceptionHandler(e);
				IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowExclamation(SingletonHolder0653.GetMessage(e), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
			}
			return false;
		}

		/// <summary>
		/// Copies only the node the reader is positioned on; the caller advances the reader. Node
		/// types not listed write nothing.
		/// </summary>
		private static void CopyXmlNode(XmlReader reader, XmlWriter writer)
		{
			if (reader == null)
			{
				throw ArgumentExceptionFactory.Create("reader");
			}
			if (writer == null)
			{
				throw ArgumentExceptionFactory.Create("writer");
			}
			XmlNodeType nodeType = FlintNozzle.GetNodeType(reader);
			switch (nodeType)
			{
				default:
				{
					break;
				}
				case XmlNodeType.Element:
				{
					StaticHolder127.WriteStartElement(writer, Marker062.GetPrefix(reader), InstanceHolder018.GetLocalName(reader), Holder140.GetNamespaceUri(reader));
					AttributeCopier.WriteAttributes(writer, reader, true);
					// A self-closing element produces no separate EndElement node from the reader,
					// so it is closed here right after its attributes.
					if (EmptyElementCheck.IsEmptyElement(reader))
					{
						XmlEndElementWriter.WriteEndElement(writer);
					}
					break;
				}
				case XmlNodeType.Text:
				{
					InstanceHolder003.WriteString(writer, Holder003.GetValue(reader));
					break;
				}
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
				{
					SelfInstanceHolder125.WriteWhitespace(writer, Holder003.GetValue(reader));
					break;
				}
				case XmlNodeType.CDATA:
				{
					InstanceHolder1113.WriteCData(writer, Holder003.GetValue(reader));
					break;
				}
				case XmlNodeType.EntityReference:
				{
					EntityRefWriter.WriteEntityRef(writer, NodeNameReader.GetName(reader));
					break;
				}
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.XmlDeclaration:
				{
					Holder101.WriteProcessingInstruction(writer, NodeNameReader.GetName(reader), Holder003.GetValue(reader));
					break;
				}
				case XmlNodeType.DocumentType:
				{
					Holder0172.WriteDocType(writer, NodeNameReader.GetName(reader), Holder030.GetAttribute(reader, "PUBLIC"), Holder030.GetAttribute(reader, "SYSTEM"), Holder003.GetValue(reader));
					break;
				}
				case XmlNodeType.Comment:
				{
					RedoStack.WriteComment(writer, Holder003.GetValue(reader));
					break;
				}
				case XmlNodeType.EndElement:
				{
					HarborGauge.WriteFullEndElement(writer);
					break;
				}
			}
		}

		/// <summary>
		/// Builds a comma-separated list in a fixed order, with no leading comma. For example,
		/// intelliSense and website give "VSIntelliSenseFile,Website"; all false gives an empty
		/// string.
		/// </summary>
		private static string BuildHelpFormatList(bool htmlHelp1, bool intelliSense, bool helpViewer, bool website)
		{
			StringBuilder formats = Holder0702.CreateBuilder(20);
			if (htmlHelp1)
			{
				StringBuilder htmlHelpResult = Holder1042.Append2(formats, "HtmlHelp1");
			}
			if (intelliSense)
			{
				if (SingletonHolder0373.GetLength(formats) > 0)
				{
					StringBuilder firstSeparatorResult = Holder1042.Append2(formats, ",");
				}
				StringBuilder intelliSenseResult = Holder1042.Append2(formats, "VSIntelliSenseFile");
			}
			if (helpViewer)
			{
				if (SingletonHolder0373.GetLength(formats) > 0)
				{
					StringBuilder secondSeparatorResult = Holder1042.Append2(formats, ",");
				}
				StringBuilder helpViewerResult = Holder1042.Append2(formats, "MSHelpViewer");
			}
			if (website)
			{
				if (SingletonHolder0373.GetLength(formats) > 0)
				{
					StringBuilder thirdSeparatorResult = Holder1042.Append2(formats, ",");
				}
				StringBuilder websiteResult = Holder1042.Append2(formats, "Website");
			}
			return InstanceHolder0463.ToText(formats);
		}

		/// <summary>
		/// Picks the first declared public instance method that takes parameters; of this loader's
		/// methods only Run2 does.
		/// </summary>
		private MethodInfo FindRunMethod()
		{
			MethodInfo[] methods = MethodEnumerator.GetMethods(typeof(RemoteLoader2), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
			foreach (MethodInfo method in methods)
			{
				ParameterInfo[] parameters = OptionGroup74.ReadParameters(method);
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
			/// Compares text lengths with y first, so the order is reversed from the argument
			/// order, and texts of equal length compare as equal whatever their content.
			/// </summary>
			public int Compare(object x, object y)
			{
				int length = LumenMarker.GetLength(InstanceHolder0463.ToText(y));
				return GlyphMarker68.CompareTo(ref length, LumenMarker.GetLength(InstanceHolder0463.ToText(x)));
			}
		}

		private class RemoteLoader2 : MarshalByRefObject
		{
			public RemoteLoader2()
			{
			}

			public override object InitializeLifetimeService()
			{
				// Returning null gives this remote object an unlimited lease, so its proxy does
				// not expire while a long build runs in the other domain.
				return null;
			}

			public void Run2(string tempFolder, string manifestFile, CodeLanguage language, string[] projects, string helpOutputFormat, string firstPreviewOption, string secondPreviewOption, bool useDefaultAssembler, bool firstBuildFlag, bool secondBuildFlag, bool thirdBuildFlag, string version)
			{
				// Set before the try so the version is in place even when the build below fails.
				Constants.Version = version;
				try
				{
					UnhandledExceptionManager.LogHandler(OptionGroup122.Format("SCRemoteLoader->Run: temp folder \"{0}\", manifestFile \"{1}\", language \"{2}\", projects \"{3}\", helpOutputFormat \"{4}\"", new object[] { tempFolder, manifestFile, ValueHolder16.GetName(typeof(CodeLanguage), language), projects == null ? 0 : projects.Length, helpOutputFormat }));
					Assembly builderAssembly = ReflectionUtility.GetAssembly(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob109));
					// A missing assembly is only logged; the calls below then fail and are caught
					// by the handler at the end.
					if (builderAssembly == null)
					{
						UnhandledExceptionManager.LogHandler("SCRemoteLoader->Run: buildAssemblerLibraryAssembly is null");
					}
					object buildAssembler = null;
					// In this branch the constructor argument passed is always true.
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
					// A manifest named ConceptualManifest.xml, in any letter case, takes the
					// conceptual configuration and the preview options; any other name takes the
					// reference configuration and the three build flags.
					if (Holder1052.Compare(SingletonHolder0963.GetFileName(manifestFile), "ConceptualManifest.xml", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						UnhandledExceptionManager.LogHandler(StringConcatenator.Concat("SCRemoteLoader->get ConceptualConfig from: ", PathCombiner.Combine(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob113))));
						configuration = HelpDocumentationBuilder.LoadXmlDocument(PathCombiner.Combine(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob113)));
						HelpDocumentationBuilder.ApplyPreviewConfiguration(tempFolder, configuration, projects, language, helpOutputFormat, firstPreviewOption, secondPreviewOption);
					}
					else
					{
						configuration = HelpDocumentationBuilder.LoadXmlDocument(PathCombiner.Combine(tempFolder, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob114)));
						HelpDocumentationBuilder.ApplyBuildConfiguration(tempFolder, configuration, projects, language, helpOutputFormat, firstBuildFlag, secondBuildFlag, thirdBuildFlag);
					}
					XPathNavigator componentsNode = XPathNodeSelector.SelectSingleNode(SingletonHolder0622.CreateNavigator(configuration), BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob115));
					// The components step is optional and runs only when the configuration has
					// that node.
					if (componentsNode != null)
					{
						UnhandledExceptionManager.LogHandler("SCRemoteLoader->run AddComponents");
						object addComponentsResult = ReflectionUtility.RunMethod(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob116), buildAssembler, new object[1]{
						componentsNode
						});
						Singleton103.Cleanup();
					}
					UnhandledExceptionManager.LogHandler("SCRemoteLoader->run Apply");
					object applyResult = ReflectionUtility.RunMethod(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob117), buildAssembler, new object[1]{
						manifestFile
					});
					Singleton103.Cleanup();
					// The final call runs only when an instance was created, though the apply call
					// above runs either way.
					if (buildAssembler != null)
					{
						object finalResult = ReflectionUtility.RunMethod(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob118), buildAssembler);
						Singleton103.Cleanup();
					}
				}
				catch (Exception exception)
				{
					UnhandledExceptionManager.LogExceptionHandler("SCRemoteLoader->Run ", exception);
				}
			}
		}

		private class NamespaceComparer<T> : IComparer<T> where T : INamespace
		{
			public NamespaceComparer()
			{
			}

			/// <summary>
			/// The global namespace is swapped for the configured alias, "global" by default, so it
			/// sorts by that text among the named namespaces. The services are fetched again on
			/// each comparison.
			/// </summary>
			public int Compare(T x, T y)
			{
				string firstName = x.FullyQualifiedName;
				string secondName = y.FullyQualifiedName;
				IParserService parserService = (IParserService)(ServiceManager.Services.GetService(typeof(IParserService)));
				IPropertyService propertyService = (IPropertyService)(ServiceManager.Services.GetService(typeof(IPropertyService)));
				if (HarborPulley.Equals2(firstName, parserService.GlobalNamespace))
				{
					firstName = propertyService.GetProperty("GlobalNamespaceAlias", "global");
				}
				if (HarborPulley.Equals2(secondName, parserService.GlobalNamespace))
				{
					secondName = propertyService.GetProperty("GlobalNamespaceAlias", "global");
				}
				return TextComparer.Compare(firstName, secondName);
			}
		}

		private class CodeNamespaceComparer<T> : IComparer<T> where T : EnvDTE.CodeNamespace
		{
			public CodeNamespaceComparer()
			{
			}

			public int Compare(T x, T y)
			{
				string firstName = x.FullName;
				string secondName = y.FullName;
				return TextComparer.Compare(firstName, secondName);
			}
		}
	}
}
