using WindowsBackUp.Language.Constant;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Negative values mark entries that are not a file system: MICROSOFT is -3, SYSTEM_HIDE -2 and
    /// CORE_STORAGE -1. From HFS = 1 the values count up implicitly to REFS at 11, matching each
    /// ErrorDescription number.
    /// </summary>
    public enum FileSystemType
    {
        [ErrorDescription(-3, LangKeySet.CS_MICROSOFT)] 
        //微软保留分区
        MICROSOFT = -3,
        [ErrorDescription(-2, LangKeySet.CS_SYSTEMHIDE)]
        //未知类型
        //EFI，V盘
        SYSTEM_HIDE = -2,
        [ErrorDescription(-1, LangKeySet.CS_CORESTORAGE)]
        //双系统分区
        CORE_STORAGE = -1,
        [ErrorDescription(0, LangKeySet.CS_UNKNOW)]
        UNKNOWN = 0,
        [ErrorDescription(1, LangKeySet.CS_HFS)]
        HFS = 1,
        [ErrorDescription(2, LangKeySet.CS_APFS)]
        APFS,
        [ErrorDescription(3, LangKeySet.CS_NTFS)]
        NTFS,
        [ErrorDescription(4, LangKeySet.CS_FAT12)]
        FAT12,
        [ErrorDescription(5, LangKeySet.CS_FAT16)]
        FAT16,
        [ErrorDescription(6, LangKeySet.CS_FAT32)]
        FAT32,
        [ErrorDescription(7, LangKeySet.CS_EXFAT)]
        exFAT,
        [ErrorDescription(8, LangKeySet.CS_EXT2)]
        EXT2,
        [ErrorDescription(9, LangKeySet.CS_EXT3)]
        EXT3,
        [ErrorDescription(10, LangKeySet.CS_EXT4)]
        EXT4,
        [ErrorDescription(11, LangKeySet.CS_REFS)]
        REFS
    }
}
