/*
 * Disk query commands numbered 0–4, held in a signed byte.
 */
using System;

namespace WindowsBackUp.Service
{
    public enum DiskCmd : sbyte
    {
        Enum = 0,
        DiskExist = 1,
        PartitionExist = 2,
        GetPartitionInfo = 3,
        GetPartitionNumber = 4
    }
}
