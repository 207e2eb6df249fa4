/*
 * Exception for a failed property file load; its only constructor sets one fixed message.
 */
using System;

namespace App.PropertyFiles
{
	internal sealed class PropertyFileLoadException : Exception
	{
		private const string ExceptionMessage = "Cannot load a property file";
		
		public PropertyFileLoadException() : base(ExceptionMessage)
		{
		}
	}
}
