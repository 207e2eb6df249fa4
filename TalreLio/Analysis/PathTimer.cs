/*
 * A System.Timers.Timer that carries the path it was created for, which can be read back through
 * FilePath.
 */
using System;

namespace Analysis
{
	internal sealed class PathTimer : System.Timers.Timer
	{
		String fileName;

		public PathTimer(String fileName)
		{
			this.fileName = fileName;
		}

		public String FilePath
		{
			get
			{
				return this.fileName;
			}
		}
	}
}
