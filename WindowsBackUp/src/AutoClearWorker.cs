using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupDataBase;

public sealed partial class AutoClearWorker : IDisposable
{
	private readonly ConcurrentQueue<Func<bool>> _queue = new ConcurrentQueue<Func<bool>>();

	private CancellationTokenSource _cancellation = new CancellationTokenSource();

	public AutoClearWorker()
	{
		StartWorker();
	}

	/// <summary>
	/// Lazy is thread-safe by default, so racing callers still get one worker and one background
	/// loop.
	/// </summary>
	private static readonly Lazy<AutoClearWorker> _instance = new Lazy<AutoClearWorker>(() => new AutoClearWorker());

	public static AutoClearWorker GetInstance()
	{
		return _instance.Value;
	}

	public void StartWorker()
	{
		try
		{
			// The catch only covers failure to schedule the task. Errors inside the loop are
			// handled in ProcessQueue.
			Task.Run(new Action(RunWorker));
		}
		catch (Exception)
		{
			string p = ExecutionGuard.GetString(249354267);
			AppLogger3.LogInfo(p);
		}
	}

	/// <summary>
	/// Null actions are logged and dropped, so the queue never holds one from here.
	/// </summary>
	public void Enqueue(Func<bool> action)
	{
		if (action == null)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249311851));
			return;
		}
		_queue.Enqueue(action);
	}

	private void ProcessQueue(CancellationToken cancelToken)
	{
		try
		{
			while (!cancelToken.IsCancellationRequested)
			{
				Func<bool> result;
				while (_queue.TryDequeue(out result))
				{
					try
					{
						if (result == null)
						{
							continue;
						}
						// The bool result is ignored, so a failed clean is not requeued. Each
						// item's exception is logged so later items still run.
						result();
					}
					catch (Exception ex)
					{
						AppLogger3.LogInfo(ExecutionGuard.GetString(249354483) + ex.Message);
					}
				}
				if (_queue.IsEmpty)
				{
					try
					{
						// When idle, the queue is polled every 20 seconds. Cancellation ends the
						// wait with OperationCanceledException, which exits the loop.
						Task.Delay(20000, cancelToken).Wait(cancelToken);
					}
					catch (AggregateException ex4)
					{
						AppLogger3.LogInfo(ExecutionGuard.GetString(249354450) + ex4.Message);
					}
				}
			}
		}
		catch (OperationCanceledException ex2)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249311962) + ex2.Message);
		}
		catch (Exception ex3)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249311931) + ex3.Message);
		}
	}

	/// <summary>
	/// A second call reaches an already disposed source. The exception is caught and written to the
	/// console.
	/// </summary>
	public void CancelAndDispose()
	{
		try
		{
			_cancellation?.Cancel();
			_cancellation?.Dispose();
		}
		catch (Exception ex)
		{
			string arg = ExecutionGuard.GetString(249354408) + ex.Message;
			Console.WriteLine(arg);
		}
	}

	public void ScheduleAutoClear(List<AutoClearPathInfo> pathInfos)
	{
		foreach (AutoClearPathInfo pathInfo in pathInfos)
		{
			ClearContext context = new ClearContext();
			context.Owner = this;
			context.PathInfo = pathInfo;
			Enqueue(new Func<bool>(context.ClearPath));
		}
	}

	/// <summary>
	/// Returns true after deleting, for a missing folder, or for a blank path. It returns false
	/// after three failed attempts 6 seconds apart, so the worst case waits about 12 seconds.
	/// </summary>
	public bool ClearDirectory(string path, long id)
	{
		bool result = false;
		try
		{
			if (string.IsNullOrWhiteSpace(path))
			{
				string text = ExecutionGuard.GetString(249354370);
				AppLogger3.LogInfo(text);
				return true;
			}
			int num = 3;
			int num2 = 0;
			while (num2 < num)
			{
				try
				{
					if (Directory.Exists(path))
					{
						Directory.Delete(path, recursive: true);
						AppLogger3.LogInfo(ExecutionGuard.GetString(249354597) + path);
					}
					else
					{
						AppLogger3.LogInfo(ExecutionGuard.GetString(249354570) + path);
					}
					// The database update is awaited, so its failure is seen here. A folder already
					// gone is still recorded as cleared.
					BackupDataAccessHelper.Instance.UpdateAutoClearSuccessDataAsync(id).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter().GetResult();
					result = true;
					break;
				}
				catch (Exception ex)
				{
					num2++;
					AppLogger3.LogInfo(ExecutionGuard.GetString(249354542) + path + ExecutionGuard.GetString(249354513) + ex.Message);
					if (num2 < num)
					{
						try
						{
							Task.Delay(6000).Wait();
						}
						catch (AggregateException ex2)
						{
							AppLogger3.LogInfo(ExecutionGuard.GetString(249354745) + ex2.Message);
						}
					}
				}
			}
		}
		catch (Exception ex3)
		{
			string p = ExecutionGuard.GetString(249354542) + ex3.Message;
			AppLogger3.LogInfo(p);
		}
		return result;
	}

	public void Dispose()
	{
		CancelAndDispose();
	}

	private void RunWorker()
	{
		ProcessQueue(_cancellation.Token);
	}

	private sealed partial class ClearContext
	{
		public AutoClearPathInfo PathInfo;

		public AutoClearWorker Owner;

		internal bool ClearPath()
		{
			Owner.ClearDirectory(PathInfo.Deleted_Dir_Path, PathInfo.Id);
			return true;
		}
	}
}
