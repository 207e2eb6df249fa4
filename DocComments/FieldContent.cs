namespace DocComments
{
    using System;
    using EnvDTE80;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.GhostDoc;
    using TalreLio.LorvoLor;

    /// <summary>
    /// Writes the doc comment for a field or constant, built either from a reflected member
    /// (IConstant, IField) or from a code-model CodeVariable2.
    /// </summary>
    internal class FieldContent : CodeMemberComment
    {
        /// <summary>
        ///		Initializes a new instance of the <see cref="FieldContent"/> class.
        /// </summary>
		/// <param name="namespaceName">The comment namespaceName.</param>
		/// <param name="constant">The constant.</param>
		public FieldContent(
			CommentContext namespaceName, 
			IConstant constant, 
            bool addOrIncreaseInheritdoc, 
            bool addParam) : 
			base(namespaceName, constant, addOrIncreaseInheritdoc, addParam)
		{
            // A constant adds both Static and Const to whatever filter the base set, so rules
            // keyed on either flag can match it.
            modifiers |= (int)MemberModifiers.Static;
            modifiers |= (int)MemberModifiers.Const;
		}

        /// <summary>
        ///		Initializes a new instance of the <see cref="FieldContent"/> class.
        /// </summary>
		/// <param name="namespaceName">The comment namespaceName.</param>
		/// <param name="constant">The field.</param>
		public FieldContent(
			CommentContext namespaceName, 
			IField constant, 
            bool addOrIncreaseInheritdoc, 
            bool addParam) : 
			base(namespaceName, constant, addOrIncreaseInheritdoc, addParam)
		{
		}

        /// <summary>
        ///		Initializes a new instance of the <see cref="FieldContent"/> class.
        /// </summary>
		/// <param name="namespaceName">The comment namespaceName.</param>
		/// <param name="constant">The code variable.</param>
        /// <param name="language">The language used.</param>
        public FieldContent(
            CommentContext namespaceName, 
            CodeVariable2 constant, 
            CodeLanguage language, 
            bool addOrIncreaseInheritdoc, 
            bool addParam) : 
            base(
                namespaceName, 
                constant, 
                language, 
                constant.Access, 
                constant.DocComment, 
                constant.Name, 
                constant.Type,
				addOrIncreaseInheritdoc, 
				addParam)
        {
            currentFileContent = namespaceName.GetProjectFile();

            // The filter is only replaced for shared or constant variables; otherwise the base
            // filter stays. Unlike the IConstant constructor, this assigns rather than ORs.
            if (constant.IsShared || constant.IsConstant)
            {
                MemberModifiers mods = CodeCommentBase.PrepareMemberModifiers(constant.Access);
                if (constant.IsShared)
                {
                    mods |= MemberModifiers.Static;
                }
                if (constant.IsConstant)
                {
                    mods |= MemberModifiers.Const;
                }

                modifiers = (int)mods;
            }

			ReturnNullable = CodeModelHelper.IsNullableType(constant.Type);
        }

        /// <summary>
        ///		Builds the comment text.
        /// </summary>
        /// <returns>
        ///		The comment text; otherwise, <c>null</c>.
        /// </returns>
        public override string BuildComment()
        {
            // A predefined comment always wins over rule-generated text.
            if (!string.IsNullOrEmpty(GetPresetComment()))
            {
                return GetPresetComment();
            }

            // With no display name nothing is built, so InsertComment inserts nothing and returns
            // null.
            if (_name == null)
            {
                return null;
            }

            FieldRuleArgs cachedFieldRuleArgs = new FieldRuleArgs(
                GetConfiguration(),
                ParentKind,
                ParentFullName,
                TypeParameters,
                modifiers,
                ReturnTypeName,
                ReturnNullable,
                _name,
                existingComment,
                string.Empty,
                language, 
                null);

            FieldRule rule = GetConfiguration().FieldRules.FindMatchingRule(cachedFieldRuleArgs);
            // A configuration without a matching field rule is an error rather than a silent null.
            if (rule == null)
            {
                throw new RuleException("No default rule for fields found.");
            }

            string signature = XmlDocBuilder.BuildForField(rule, cachedFieldRuleArgs);
            return signature;
        }

		/// <summary>
		/// Builds the comment and inserts it.
		/// </summary>
		/// <returns>The inserted comment; otherwise, <c>null</c>.</returns>
		public override string InsertComment(bool cleanupTypes)
		{
			string searchSignature = BuildComment();
			if (searchSignature == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(
				namespaceName,
				language,
				member,
				searchSignature,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
                cleanupTypes);

			return searchSignature;
		}

        /// <summary>
        /// Inserts the comment template.
        /// </summary>
        /// <returns>The inserted template.</returns>
        public override string InsertTemplate(bool cleanupTypes)
		{
			// The template is inserted even when BuildComment would return null.
			string searchSignature = CodeCommentBase.Template;

			DocCommentInserter.InsertDocComment(
				namespaceName,
				language,
				member,
				searchSignature,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
                cleanupTypes);

			return searchSignature;
		}
 
        /// <summary>
        /// Writes the comment at the element header.
        /// </summary>
        /// <param name="selection">The text selection.</param>
        public override void WriteCommentTo(EnvDTE.TextSelection selection)
        {
            // Reflected members have no code-model position, so they are written at the current
            // selection. Any other member must be a CodeVariable2 or the cast throws.
            if (member is IClassContent)
            {
                CommentWriter.SetActivePoint(selection, false);
                return;
            }

            CommentWriter.SetActivePoint(selection, false, ((CodeVariable2)member).GetStartPoint(EnvDTE.vsCMPart.vsCMPartHeader));
        }
    }
}
