using System;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Backup Log class
    /// </summary>
    public class BackupLog
    {
        /// <summary>
        /// Catalog name, which is the name of the database
        /// </summary>
        public string CatalogName { get; set; }

        /// <summary>
        /// Physical device name, which is the path of the saved backup file(.bak)
        /// </summary>
        public string PhysicalDeviceName { get; set; }

        /// <summary>
        /// Backup size in MB
        /// </summary>
        public string BackupSize { get; set; }

        /// <summary>
        /// Time takes to perform backup
        /// </summary>
        public string TimeTaken { get; set; }

        /// <summary>
        /// Start date of backup
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Type of backup, could be Full Backup, Differential Backup and Transaction Log
        /// </summary>
        public string BackupType { get; set; }

        /// <summary>
        /// Name of the server when backup was performed
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Database recovery model
        /// </summary>
        public string RecoveryModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupLog"/> class.
        /// </summary>
        public BackupLog()
        {

        }
    }
}
