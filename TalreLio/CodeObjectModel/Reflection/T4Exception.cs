using System;
using System.CodeDom.Compiler;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// An exception thrown in the case of a code generation exception.
	/// </summary>
	public sealed class T4Exception : Exception
	{
		CompilerErrorCollection errorCollection;
		
		public T4Exception()
		{
		}
		
		public T4Exception(string message) : base(message)
		{
		}
		
		public T4Exception(string message, CompilerErrorCollection t4Errors) : base(message)
		{
			errorCollection = t4Errors;
		}
		
		/// <summary>
		/// Null unless the message-and-errors constructor was used.
		/// </summary>
		public CompilerErrorCollection T4Errors {
			get {
				return errorCollection;
			}
		}
	}
}
