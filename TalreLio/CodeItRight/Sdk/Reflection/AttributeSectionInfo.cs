/*
 * Snapshot of one attribute section: its target, its project file, its attribute infos and its
 * parent element, all converted through CodeElementInfoFactory at construction. Commenting the
 * section out and moving it to the assembly info file both look the live section up again with
 * CodeElementFactory.GetAttibuteSection. Each then runs a save command on it, and does nothing if
 * that lookup returns null.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;


namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class AttributeSectionInfo : TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo
	{
		private AttributeTargets _targets;
		private TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo _projectFile;
		private TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo[] _attributes;
		private TalreLio.CodeItRight.Sdk.Core.Reflection.ICodeElementInfo _parent;
		
		public AttributeSectionInfo(IAttributeSection attributeSection)
		{
			_targets = attributeSection.AttributeTarget;
			_projectFile = CodeElementInfoFactory.GetProjectFileInfo(attributeSection.ProjectFile);
			// This section is passed along as the parent, and AttributeInfo's constructor stores a
			// supplied non-null parent rather than asking the factory for one.
			_attributes = CodeElementInfoFactory.GetAttributeInfoArray(attributeSection.Attributes.GetArray(), this);
			_parent = CodeElementInfoFactory.GetCodeElement(attributeSection.Parent);
		}
		
		#region IAttributeSection Members

		AttributeTargets TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo.AttributeTarget
		{
			get
			{
				return _targets;
			}
		}

		TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo.ProjectFile
		{
			get
			{
				return _projectFile;
			}
		}

		TalreLio.CodeItRight.Sdk.Core.Reflection.ICodeElementInfo TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo.Parent
		{
			get
			{
				return _parent;
			}
		}

		TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo[] TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo.GetAttributes()
		{
			return _attributes;
		}

		void TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo.MoveToAssemblyInfo()
		{
			IAttributeSection attributeSection = CodeElementFactory.GetAttibuteSection(this);
			if (attributeSection != null)
			{
				using (SaveMoveAttributeSectionToAssemblyInfoCommand command = new SaveMoveAttributeSectionToAssemblyInfoCommand(attributeSection))
				{
					command.Run();
				}
			}
		}

		/// <summary>
		/// Unlike AttributeInfo's Comment, this comments out the section however many attributes it
		/// holds.
		/// </summary>
		void TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo.Comment() 
		{
			IAttributeSection attributeSection = CodeElementFactory.GetAttibuteSection(this);
			if (attributeSection != null)
			{
				using (TalreLio.CodeItRight.Sdk.Commands.SaveCommentedCodeCommand command = new TalreLio.CodeItRight.Sdk.Commands.SaveCommentedCodeCommand(attributeSection, attributeSection.ProjectFile)) 
				{
					command.Run();
				}
			}
		}
		#endregion

		#region IComparable Member
		int IComparable.CompareTo(object value) 
		{
			return CompareTo(value as TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo);
		}

		/// <summary>
		/// Returns 0 for a match, and -1 or a nested non-zero result for a difference. Targets must
		/// be equal first. The attribute lists must then have the same length and match pairwise in
		/// order, so [A, B] against [B, A] differs. Finally, the project files decide when this
		/// section has one. A null own attribute list skips the list check.
		/// </summary>
		protected virtual int CompareTo(TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo compValue)
		{
			if (compValue != null)
			{
				if (_targets != compValue.AttributeTarget)
				{
					return -1;
				}

				if (_attributes != null)
				{
					int length = _attributes.Length;
					TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo[] attributes = compValue.GetAttributes();
					if (attributes == null || attributes.Length != length)
					{
						return -1;
					}

					for(int i=0; i < length; i++)
					{
						int value = _attributes[i].CompareTo(attributes[i]);
						if (value != 0)
						{
							return value;
						}
					}
				}
				
				if (_projectFile != null)
				{
					return _projectFile.CompareTo(compValue.ProjectFile);
				}

				return 0;
			}

			return -1;
		}
		#endregion
	}
}
