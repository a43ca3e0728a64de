/*
 * Step codes a running task reports. Clone and shadow-copy steps are 1–16, partition-edit steps
 * 101–116, media-writing steps 117–119, and FSCS steps 301–306.
 */
namespace WindowsBackUp.Service
{
    public enum TaskStep
    {
        UNKNOWN = 0,
        GET_SOURCE_DISK = 1,
        SEPARATE_PART = 2,
        SET_TARGET_DISK = 3,
        DELETE_REG = 4,
        COPY_PART_EFI = 5,
        COPY_PART_MSR = 6,
        COPY_PART_OS = 7,
        SET_ONLINE_DISK = 8,
        REPAIR_BCD = 9,
        SET_GUID = 10,
        SHADOWCREATE = 11,
        SHADOWSUCCESS = 12,
        SHADOWFAIL = 13,
        RESIZESTART=14,
        COPYEND=15,
        RESIZEEND=16,

         CHANGE_LETTER = 101,
         DELETE_PART = 102,
         /// <summary>
         /// FORMAT_PART is 103 here but 2 in ProgressStep. The names match but the numbers do not.
         /// </summary>
         FORMAT_PART = 103,
         CREAT_PART = 104,
         EDIT_ADJUST = 105,
         TARGET_COMPRESS = 106,
         COMPRESS = 107,
         TARGET_EXTEND = 108,
         EXTEND = 109, 
         TARGET_MOVE = 110, 
         MOVE = 111,
         REVISE_PART_DATA=112,
         MOVE_FILE_DATA = 113,
         REPAIR_FILESYS=114,
         CHECKPART=115,

         CHECKPARTFILESIZE = 116,

        CONFIGDOWNLOAD=117,
        PEDOWNLOAD=118,
        BURNISO=119,

         FSCS_SACNFILE = 301,
         FSCS_CHECKSIZE = 302,
         FSCS_MOVEFILE = 303,
         FSCS_CREATE_ROOT = 304,
         FSCS_CREATE_DIR = 305,
         FSCS_WRITEBOOT = 306
    }
}
