namespace Analysis
{
	/// <summary>
	/// Work queued off the calling thread with BeginInvokeFast.
	/// </summary>
	internal delegate void FastInvokeDelegate();
}
