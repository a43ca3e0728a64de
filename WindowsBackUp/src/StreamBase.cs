using System;

internal abstract partial class StreamBase : IDisposable
{
    public abstract bool IsOpen();
    public abstract void SetPosition(long value);
    public abstract long Seek(long offset, int whence);
    public abstract void SetLength(long value);

    #region IDisposable Members

    /// <summary>
    /// Dispose routes through Close, so an override of Close affects both paths.
    /// </summary>
    public virtual void Close()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Dispose()
    {
        this.Close();
    }

    #endregion

    protected virtual void Dispose(bool disposing)
    {
    }

    public virtual int ReadByte()
    {
        byte[] one = new byte[1];
        // Returns -1 at end of data, otherwise a value from 0 to 255.
        if (Read(one, 0, 1) == 0) return -1;
        return one[0];
    }

    public virtual void WriteByte(byte value)
    {
        byte[] one = new byte[1];
        one[0] = value;
        Write(one, 0, 1);
    }
}
