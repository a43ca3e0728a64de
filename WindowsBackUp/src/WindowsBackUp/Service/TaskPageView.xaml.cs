using System.IO;
using System.Reflection;

namespace WindowsBackUp.Service
{
    /// <summary>
    /// Progress snapshot of a task. Byte counts are long, so sizes past 2 GB (int max
    /// 2,147,483,647) do not overflow.
    /// </summary>
    public class TaskProgressInfo
    {
        /// <summary>
        /// Plain auto-properties with no checks; string members stay null until set.
        /// </summary>
        public string Badclust_error
        {
            get;
            set;
        }

        public long Current_byte
        {
            get;
            set;
        }

        public TaskStep Migration_step
        {
            get;
            set;
        }

        public TaskStep Part_operate_step
        {
            get;
            set;
        }

        public long Remainder_byte
        {
            get;
            set;
        }

        public long Total_byte
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Free_space is a double, so large sizes keep their magnitude at some loss of exact integer
    /// precision.
    /// </summary>
    public class VolumeInfo
    {
        public double Free_space
        {
            get;
            set;
        }

        public int Part_index
        {
            get;
            set;
        }

        public string Volume_id
        {
            get;
            set;
        }
    }

    public class VolumeNumberGetMsg
    {
        public string Volume_id
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Settings for an upgrade image. The backing fields carry defaults that apply until a caller
    /// sets the properties.
    /// </summary>
    public class Win11Update
    {
        private string isopath, unzippath;

        /// <summary>
        /// Resolved once per instance against the entry executable's folder, so the result does not
        /// depend on the current working directory.
        /// </summary>
        private string path7zp = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), ExecutionGuard.aup(249301089));

        /// <summary>
        /// Defaults: needUnzip starts at 1 and flags at 237. Both are int, not bool or enum, so any
        /// value passes through.
        /// </summary>
        private int needi = 1;

        private int flag = 237;

        /// <summary>
        /// The accessors pass values straight to and from the fields, so null and empty strings are
        /// stored as given.
        /// </summary>
        public string isoPath
        {
            get
            {
                return this.isopath;
            }
            set
            {
                this.isopath = value;
            }
        }

        public string unZipPath
        {
            get
            {
                return this.unzippath;
            }
            set
            {
                this.unzippath = value;
            }
        }

        public string path7z
        {
            get
            {
                return this.path7zp;
            }
            set
            {
                this.path7zp = value;
            }
        }

        public int needUnzip
        {
            get
            {
                return this.needi;
            }
            set
            {
                this.needi = value;
            }
        }

        public int flags
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }
    }
}
