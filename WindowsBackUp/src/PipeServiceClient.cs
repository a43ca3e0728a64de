using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;

using WindowsBackUp.Helper;
using WindowsBackUp.Service;

/// <summary>
/// Base for clients that start a hidden helper executable named after Name and exchange requests
/// with it over a separate request pipe and response pipe.
/// </summary>
public abstract class PipeServiceClient : IDisposable
{
	private string name;

	private string requestPipeName;

	private string responsePipeName;

	private string startArguments;

	protected Process serviceProcess;

	protected NamedPipeClientStream requestPipe;

	protected NamedPipeClientStream responsePipe;

	private int connectTimeout = 10000;

	/// <summary>
	/// Each response is decoded from a single read of at most 2097152 bytes (2 MiB).
	/// </summary>
	private byte[] readBuffer = new byte[2097152];

	protected readonly object syncLock = new object();

	public virtual string Name
	{
		get
		{
			return name;
		}
		private set
		{
			name = value;
		}
	}

	public virtual string RequestPipeName()
	{
		return requestPipeName;
	}

	private void SetRequestPipeName(string value)
	{
		requestPipeName = value;
	}

	public virtual string ResponsePipeName()
	{
		return responsePipeName;
	}

	private void SetResponsePipeName(string value)
	{
		responsePipeName = value;
	}

	public virtual string StartArguments()
	{
		return startArguments;
	}

	private void SetStartArguments(string value)
	{
		startArguments = value;
	}

	/// <summary>
	/// 最大等待数据大小
	/// </summary>
	public virtual uint MaxWaitDatasLength()
	{
		return 1024u;
	}

	public string ServiceExecutablePath()
	{
		// The helper is expected beside the entry assembly; for example, Name "Svc" resolves to
		// "<entry dir>\Svc.exe".
		string directoryName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
		return Path.Combine(directoryName, Name + ".exe");
	}

	public int ConnectTimeout()
	{
		return connectTimeout;
	}

	public void SetConnectTimeout(int value)
	{
		connectTimeout = value;
	}

	protected virtual void ConnectPipes()
	{
		// The pipes are reused only while the request pipe is still connected. Otherwise both are
		// created again, request first, and each Connect waits up to connectTimeout milliseconds
		// (10000 by default) before throwing.
		if (requestPipe != null && requestPipe.IsConnected)
		{
			return;
		}
		requestPipe = new NamedPipeClientStream(".", RequestPipeName(), PipeDirection.InOut);
		requestPipe.Connect(connectTimeout);
		responsePipe = new NamedPipeClientStream(".", ResponsePipeName(), PipeDirection.InOut);
		responsePipe.Connect(connectTimeout);
	}

	protected PipeReturnResult<T> SendRequest<T>(string request)
	{
		// The request is UTF-8 encoded and then Base64 converted, and the Base64 text is sent as
		// UTF-8; for example, "hi" goes out as "aGk=".
		byte[] requestBytes = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(request)));
		requestPipe.Write(requestBytes, 0, requestBytes.Length);
		// This blocks until the server has read every request byte, so the read below starts only
		// after the whole request is delivered.
		// Mono's named pipes on Linux are Unix sockets, which have no drain wait
		// (PlatformNotSupportedException); the read below still waits for the reply.
		try { requestPipe.WaitForPipeDrain(); } catch (PlatformNotSupportedException) { }
		string @string = Encoding.UTF8.GetString(readBuffer, 0, responsePipe.Read(readBuffer, 0, readBuffer.Length));
		if (@string == null)
		{
			return null;
		}
		return SerializableHelper.DerializeJson<PipeReturnResult<T>>(@string);
	}

	public bool IsServiceRunning()
	{
		try
		{
			Process[] processesByName = Process.GetProcessesByName(Name);
			if (processesByName != null && processesByName.Length != 0)
			{
				return processesByName.Any((Process process) => !process.HasExited);
			}
		}
		catch (Exception)
		{
		}
		return false;
	}

	protected bool StartService()
	{
		try
		{
			if (!File.Exists(ServiceExecutablePath()))
			{
				AppLogger3.LogError(Name + "执行命令不存在");
				return false;
			}
			// The handle of any earlier helper process is released before it is replaced.
			serviceProcess?.Dispose();
			serviceProcess = new Process();
			serviceProcess.StartInfo.FileName = ServiceExecutablePath();
			serviceProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(ServiceExecutablePath());
			serviceProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			// Verb is honoured only through the shell, so UseShellExecute must stay true for
			// "open" and the hidden window style to apply.
			serviceProcess.StartInfo.UseShellExecute = true;
			serviceProcess.StartInfo.Arguments = StartArguments();
			serviceProcess.StartInfo.Verb = "open";
			serviceProcess.Start();
			return true;
		}
		catch (Exception ex)
		{
			AppLogger3.LogError(ex);
		}
		return false;
	}

	protected bool EnsureServiceRunning()
	{
		if (IsServiceRunning())
		{
			return true;
		}
		if (!StartService())
		{
			serviceProcess = null;
			AppLogger3.LogError(Name + "后台进程未启动");
			return false;
		}
		if (!IsServiceRunning())
		{
			AppLogger3.LogError(Name + "后台进程未运行");
			return false;
		}
		AppLogger3.LogInfo(Name + " 后台进程已启动");
		return true;
	}

	/// <summary>
	/// This kills only a helper that this instance started. Errors are swallowed so that
	/// DelRunningFile and the field resets always run.
	/// </summary>
	public virtual void Dispose()
	{
		try
		{
			if (serviceProcess != null)
			{
				serviceProcess.Kill();
				serviceProcess.WaitForExit();
				serviceProcess = null;
			}
			requestPipe?.Dispose();
			responsePipe?.Dispose();
		}
		catch
		{
		}
		NativeMethods.DelRunningFile(Name, true);
		serviceProcess = null;
		requestPipe = null;
		responsePipe = null;
	}
}
