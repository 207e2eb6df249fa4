namespace Analysis
{
	/// <summary>
	/// What a violations grid reports a clicked row to: the presenter of the row's details.
	/// </summary>
	internal sealed class GridResultsHost
	{
		private readonly RuleDetailsPresenter presenter = new RuleDetailsPresenter();

		public RuleDetailsPresenter Presenter
		{
			get { return presenter; }
		}
	}
}
