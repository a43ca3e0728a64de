internal interface IStateProvider
{
	bool IsAvailable();

	/// <summary>
	/// Returns object, so callers must cast to the expected type.
	/// </summary>
	object GetValue();

	void Release();
}
