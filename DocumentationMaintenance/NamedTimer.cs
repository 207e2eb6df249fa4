/*
 * A System.Timers.Timer tagged with the document filename given to its constructor, which Name
 * returns exactly as it was passed.
 */
using Timer = System.Timers.Timer;

namespace DocumentationMaintenance
{
	internal class NamedTimer : Timer
	{
		#region Fields (1) 

		private string documentFilename;

		#endregion Fields 

		#region Constructors (1) 

		public NamedTimer(string documentFilename)
		{
			this.documentFilename = documentFilename;
		}

		#endregion Constructors 

		#region Properties (1) 

		public string Name
		{
			get { return documentFilename; }
		}

		#endregion Properties 
	}
}
