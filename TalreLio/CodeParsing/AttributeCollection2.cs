/*
 * Builds a list of attribute wrappers, either from reflection's custom attribute objects or from a
 * binary stream, and writes the list back out in the same layout that the reader constructor
 * reads: a uint32 count followed by each wrapper's own record.
 */
using System;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	internal sealed class AttributeCollection2 : AttributeSectionBase
	{
		public AttributeCollection2(object[] customAttributes)
		{
			if (customAttributes != null && customAttributes.Length > 0)
			{
				int count = customAttributes.Length;
				for (int index = 0; index < count; index++)
				{
					// Items that are not System.Attribute instances are skipped, so the list can
					// be shorter than the input array.
					System.Attribute attribute = customAttributes[index] as System.Attribute;
					if (attribute != null)
					{
						attributes.Add(new AttributeWrapper(attribute));
					}
				}
			}
		}

		public AttributeCollection2(BinaryReader reader)
		{
			if (reader != null)
			{
				// The project service must be registered before this constructor runs.
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				projectFile = projectService.CreateProjectFile();
				uint count = reader.ReadUInt32();
				for (uint index = 0; index < count; index++)
				{
					attributes.Add(new AttributeWrapper(reader));
				}
			}
		}

		public void Serialize4(BinaryWriter writer)
		{
			if (writer != null)
			{
				int count = attributes.Count;
				// The count is written first, because the reader constructor reads it to know how
				// many records follow.
				writer.Write((uint)count);
				for (int index = 0; index < count; index++)
				{
					AttributeWrapper wrapper = attributes[index] as AttributeWrapper;
					if (wrapper != null)
					{
						wrapper.Serialize9(writer);
					}
				}
			}
		}
	}
}
