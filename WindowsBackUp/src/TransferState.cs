/*
 * Sequential class tracking a transfer between startOffset and endOffset, with pointer-sized byte
 * counts, an error code, flags and a timeout.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public sealed class TransferState
{
    public long startOffset;
    public long endOffset;
    public jl mode;
    public UIntPtr bytesRead;
    public UIntPtr bytesWritten;
    public uint errorCode;
    public UIntPtr transferred;
    public uint transferFlags;
    public uint transferTimeout;
}
