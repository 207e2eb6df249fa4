/*
 * Appends enum types to a caller-supplied ClassBaseCollection from one of three sources: every
 * enum the parser service knows, only the enums that belong to a given project, or the nested
 * enums of one class or interface. Each method walks its source by index and adds the entries in
 * that order.
 */
namespace ExpressionEvaluation {
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal sealed class EnumCollector {
		public EnumCollector ( ) {
		}
		public static void AddEnumsFromParser(ClassBaseCollection types) {
			IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
			EnumListDictionary enums = parserService.Enums;
			int count = enums.Count;
			int index = 0;
			while (index < count) {
				IEnum codeEnum = enums[index];
				types.Add(codeEnum);
				index++;
			}
		}
		public static void AddProjectEnums(IProject project, ClassBaseCollection types) {
			IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
			EnumListDictionary enums = parserService.Enums;
			int count = enums.Count;
			int index = 0;
			while (index < count) {
				IEnum codeEnum = enums[index];
				// An enum counts as part of the project when the file holding its first
				// declaration belongs to that project.
				if (codeEnum.TypeDeclarations.FirstDeclaration.ProjectFile.Project == project)
				{
					types.Add(codeEnum);
				}
				index++;
			}
		}
		public static void AddInnerEnums(IClassInterface classInterface, ClassBaseCollection types) {
			// A null class or interface adds nothing to the collection.
			if (classInterface != null)
			{
				EnumCollection innerEnums = classInterface.InnerEnums;
				int count = innerEnums.Count;
				int index = 0;
				while (index < count) {
					IEnum codeEnum = innerEnums[index];
					types.Add(codeEnum);
					index++;
				}
			}
		}
	}
}
