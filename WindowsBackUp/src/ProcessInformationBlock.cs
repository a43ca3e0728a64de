/*
 * Plain value record of a process: handles, flags, buffer pointer, IDs and status.
 */
using System;

public struct ProcessInformationBlock
{
    public IntPtr handle;
    public int flags;
    public IntPtr buffer;
    public IntPtr threadHandle;
    public int processId;
    public int threadId;
    public int status;
}
