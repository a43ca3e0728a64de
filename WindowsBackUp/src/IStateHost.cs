internal interface IStateHost
{
	/// <summary>
	/// Hands out an IStateProvider; its Release is a separate call on the provider.
	/// </summary>
	IStateProvider GetStateProvider();
}
