// Stand-in for the maker's TS.Common.Helper.DiskDrive.DiskDevice: a handle on a disk device that
// the client asks for its serial number and GUIDs, plus the list of drive letters. The stand-in
// opens no device, so each disk query answers an empty string; the drive list is the system's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TS.Common.Helper.DiskDrive
{
    public sealed class DiskDevice : IDisposable
    {
        public DiskDevice(string devicePath, bool readOnly)
        {
        }

        public static List<string> GetAllDriveLetters() => DriveInfo.GetDrives().Select(drive => drive.Name).ToList();

        public string QueryDiskSerialNumber() => string.Empty;

        public string QueryDiskLayoutGuid() => string.Empty;

        public string QueryDiskFixGuid() => string.Empty;

        public void Dispose()
        {
        }
    }
}
