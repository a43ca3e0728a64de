using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;

/// <summary>
/// View a MemoryMappedFile as a stream.
/// </summary>
public sealed class MemoryMappedStream
{
    MemoryMappedFile MMF;
    //View Streams
    private readonly MemoryMappedViewStream MMVStream;


    /// <summary>
    /// Another process must already have created the mapping. If it is missing, this waits one
    /// second and tries once more; a second miss throws out of the constructor.
    /// </summary>
    public MemoryMappedStream(String Kernelname, Int64 totalMapSize = 3686424L)
    {
        try
        {
            MMF = MemoryMappedFile.OpenExisting(Kernelname, MemoryMappedFileRights.ReadWrite);
        }
        catch (FileNotFoundException)
        {
            MMF = null;
        }
        if (MMF == null)
        {
            System.Threading.Thread.Sleep(1000);
            MMF = MemoryMappedFile.OpenExisting(Kernelname, MemoryMappedFileRights.ReadWrite);
        }
        // The view covers bytes 0 to totalMapSize, so the mapping must be at least that large.
        MMVStream = MMF.CreateViewStream(0, totalMapSize, MemoryMappedFileAccess.ReadWrite);
    }
    public MemoryMappedFile GetMappedFile()
    {
        return MMF;
    }

    /// <summary>
    /// Set the view position.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="Origin"></param>
    public void Seek(long x, SeekOrigin Origin)
    {
        MMVStream.Seek(x, Origin);
    }
    /// <summary>
    /// Read from a MemoryMappedStream
    /// </summary>
    /// <param name="Readbuffer"></param>
    /// <param name="Position"></param>
    /// <param name="Length"></param>
    /// <returns></returns>
    public int Read(byte[] Readbuffer, int Position, int Length)
    {
        return MMVStream.Read(Readbuffer, Position, Length);
    }
    //Close the stream, and dispose all elements.
    public void Release()
    {
        // The view is disposed before the mapping it came from. Do not call Seek or Read after
        // Release.
        MMVStream?.Dispose();
        MMF?.Dispose();
        MMF = null;
    }
}
