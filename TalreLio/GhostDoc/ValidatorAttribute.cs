/*
 * Declares an attribute, allowed once per property and not inherited, that stores a validator type
 * name as a string for other code to read through ValidatorTypeName.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc {
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class ValidatorAttribute : Attribute {
		string m_strValidatorTypeName;
		public string ValidatorTypeName {
			get {
				return m_strValidatorTypeName;
			}
		}
		public ValidatorAttribute(string validatorTypeName) {
			m_strValidatorTypeName = validatorTypeName;
		}
	}// class ValidatorAttribute
}// namespace
