/*
 * Mirrors a native process startup structure in managed code, laid out sequentially so it can be
 * marshaled field by field, and closes the three handles it carries once they are no longer
 * needed.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

[StructLayout(LayoutKind.Sequential)]
public sealed class NativeBufferInfo
{
    public int byteSize;
    public IntPtr handleOne;
    public IntPtr handleTwo;
    public IntPtr handleThree;
    public int sizeOne;
    public int sizeTwo;
    public int sizeThree;
    public int sizeFour;
    public int countOne;
    public int countTwo;
    public int countThree;
    public int countFour;
    public short shortOne;
    public short shortTwo;
    public IntPtr reservedPointer = IntPtr.Zero;
    public IntPtr primaryHandle;
    public IntPtr secondaryHandle;
    public IntPtr tertiaryHandle;

    public NativeBufferInfo()
    {
        // The first field holds the marshaled size of the whole structure, computed from the field
        // layout above.
        byteSize = Marshal.SizeOf(this);
    }

    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    [HandleProcessCorruptedStateExceptions]
    public void ReleaseHandles()
    {
        try
        {
            // Each nonzero handle is closed and zeroed, so a repeat call skips it; any exception,
            // including the corrupted-state exceptions that the attribute above lets this catch
            // see, is swallowed.
            if (primaryHandle != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(primaryHandle);
                primaryHandle = IntPtr.Zero;
            }
            if (secondaryHandle != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(secondaryHandle);
                secondaryHandle = IntPtr.Zero;
            }
            if (tertiaryHandle != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(tertiaryHandle);
                tertiaryHandle = IntPtr.Zero;
            }
        }
        catch
        {
        }
    }
}
