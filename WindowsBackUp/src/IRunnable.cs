internal interface IRunnable
{
	/// <summary>
	/// Has no return value, so failures can only surface as exceptions.
	/// </summary>
	void Execute();
}
