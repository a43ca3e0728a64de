/*
 * Runs async delegates one at a time across the process through a single static semaphore slot;
 * the slot is freed even when a delegate throws. A delegate that calls RunExclusive again waits
 * forever.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public static class ExclusiveRunner
{
    private static readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
    public static async Task RunExclusive(Func<Task> action)
    {
        if (action == null)
            throw new ArgumentNullException("action is null.");

        // ConfigureAwait(false) means the continuation doesn't need to return to the caller's
        // context.
        await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

        try
        {
            await action().ConfigureAwait(false);
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }
}
