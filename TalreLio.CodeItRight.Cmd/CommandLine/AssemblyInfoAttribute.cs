/*
 * Attribute whose constructor takes one string and ignores it, storing nothing.
 */
using System;

namespace CommandLine
{

		public class AssemblyInfoAttribute : System.Attribute
		{
			// Methods
			public AssemblyInfoAttribute (string str)
			{
			}
			
		}

}
