/// <summary>
/// These are plain fields with no locking, so shared use across threads needs outside
/// synchronisation.
/// </summary>
internal sealed class RunState
{
	private int _retryCount;

	private bool _isEnabled;

	public int RetryCount()
	{
		return _retryCount;
	}

	public void RetryCount(int n)
	{
		_retryCount = n;
	}

	public bool IsEnabled()
	{
		return _isEnabled;
	}

	public void IsEnabled(bool enabled)
	{
		_isEnabled = enabled;
	}
}
