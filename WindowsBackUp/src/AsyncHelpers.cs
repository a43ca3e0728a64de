using System;
using System.Threading;

internal static class AsyncHelpers
{
	/// <summary>
	/// Nullable bool, so null is a third state distinct from false.
	/// </summary>
	private sealed class CompletionFlag
	{
		public bool? IsCompleted;
	}

	private sealed class ThreadFailure
	{
		public ThreadStart Worker;

		public Exception Failure;
	}
}
