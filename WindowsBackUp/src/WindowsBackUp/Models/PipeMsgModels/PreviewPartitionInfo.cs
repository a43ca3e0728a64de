/*
 * Holds what is known about one partition for a preview: its drive letter, offset and sizes on the
 * disk, label, Windows version, file system, partition types, boot type and BitLocker state. Each
 * private field backs exactly one property, with no checks or conversion on get or set. Each
 * property's DataMember attribute gives a lowercase snake_case name.
 */
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class PreviewPartitionInfo
    {
        private string _Drive_letter;
        /// <summary>
        /// Offset and sizes are 64-bit, so disk-scale values do not overflow. Nothing here keeps
        /// Used_size at or below Part_size.
        /// </summary>
        private long _Part_offset;
        private long _Used_size;
        private long _Part_size;
        private string _Part_name;
        /// <summary>
        /// Reference-type fields start as null, so Drive_letter, Part_name and Windows_version stay
        /// null until they are assigned.
        /// </summary>
        private string _Windows_version;
        private FileSystemType _Filesys_type;
        private PartitionType _Partition_type;
        private OriginPartitionType _Origin_partition_type;
        /// <summary>
        /// Unlike the other type fields, which are enums, the boot type is a plain int, so any
        /// integer passes through unchecked.
        /// </summary>
        private int _Boot_type;
        private bool _Bitlocker_status;

        [DataMember(Name = "drive_letter")]
        public string Drive_letter { get => _Drive_letter; set => _Drive_letter = value; }
        [DataMember(Name = "part_offset")]
        public long Part_offset { get => _Part_offset; set => _Part_offset = value; }
        [DataMember(Name = "used_size")]
        public long Used_size { get => _Used_size; set => _Used_size = value; }
        [DataMember(Name = "part_size")]
        public long Part_size { get => _Part_size; set => _Part_size = value; }
        [DataMember(Name = "part_name")]
        public string Part_name { get => _Part_name; set => _Part_name = value; }

        [DataMember(Name = "windows_version")]
        public string Windows_version { get => _Windows_version; set => _Windows_version = value; }

        [DataMember(Name = "filesys_type")]
        public FileSystemType Filesys_type { get => _Filesys_type; set => _Filesys_type = value; }
        [DataMember(Name = "partition_type")]
        public PartitionType Partition_type { get => _Partition_type; set => _Partition_type = value; }
        [DataMember(Name = "origin_partition_type")]
        public OriginPartitionType Origin_partition_type { get => _Origin_partition_type; set => _Origin_partition_type = value; }
        [DataMember(Name = "boot_type")]
        public int Boot_type { get => _Boot_type; set => _Boot_type = value; }
        [DataMember(Name = "bitlocker_status")]
        public bool Bitlocker_status { get => _Bitlocker_status; set => _Bitlocker_status = value; }
    }
}
