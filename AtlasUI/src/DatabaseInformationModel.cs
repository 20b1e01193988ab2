/*
 * Reads facts about the SQL Server instance and the current database over a direct SqlConnection
 * and exposes them as properties that raise PropertyChanged. The constructor gets the service
 * settings from the adapter and, only when the adapter is connected remotely, creates the backup
 * list and calls Update. Update opens one connection and runs up to five queries in a fixed order,
 * each filling its group of properties through the private setters. A SqlException stops the
 * remaining queries, so values set before the failure stay and the rest keep their earlier or
 * default values. ParseSizeToMb turns size texts such as those sp_helpdb returns into megabytes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Database Information
    /// </summary>
    public class DatabaseInformationModel : IDatabaseInformationModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Reference to the settings interface for the Atlas Service
        /// </summary>
        private readonly IAtlasServiceSettings settings;

        /// <summary>
        /// Gets or sets the Product Name
        /// </summary>
        public string ProductName
        {
            get { return productName; }
            // Like every setter here, it raises PropertyChanged on each assignment, even when the
            // value has not changed, so each Update notifies bindings for every field it reads.
            private set
            {
                productName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Product Version
        /// </summary>
        public string ProductVersion
        {
            get { return productVersion; }
            private set
            {
                productVersion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ProductLevel
        /// </summary>
        public string ProductLevel
        {
            get { return productLevel; }
            private set
            {
                productLevel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Edition
        /// </summary>
        public string Edition
        {
            get { return edition; }
            private set
            {
                edition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ServerName
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            private set
            {
                serverName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the InstanceName
        /// </summary>
        public string InstanceName
        {
            get { return instanceName; }
            private set
            {
                instanceName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the MachineName
        /// </summary>
        public string MachineName
        {
            get { return machineName; }
            private set
            {
                machineName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the LCID
        /// </summary>
        public int LCID
        {
            get { return lcid; }
            private set
            {
                lcid = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Collation
        /// </summary>
        public string Collation
        {
            get { return collation; }
            private set
            {
                collation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ProcessId
        /// </summary>
        public int ProcessId
        {
            get { return processId; }
            private set
            {
                processId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the IsIntegratedSecurityOnly
        /// </summary>
        public bool IsIntegratedSecurityOnly
        {
            get { return isIntegratedSecurityOnly; }
            private set
            {
                isIntegratedSecurityOnly = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the IsSingleUser
        /// </summary>
        public bool IsSingleUser
        {
            get { return isSingleUser; }
            private set
            {
                isSingleUser = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the CompatibilityLevel
        /// </summary>
        public byte CompatibilityLevel
        {
            get { return compatibilityLevel; }
            private set
            {
                compatibilityLevel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Database size
        /// </summary>
        public string DbSize
        {
            get { return dbSize; }
            private set
            {
                dbSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the data file size
        /// </summary>
        public string DataSize
        {
            get { return dataSize; }
            private set
            {
                dataSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the log file size
        /// </summary>
        public string LogSize
        {
            get { return logSize; }
            private set
            {
                logSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the database filename path
        /// </summary>
        public string DatabaseFilename
        {
            get { return databaseFilename; }
            private set
            {
                databaseFilename = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the log filename path
        /// </summary>
        public string LogFilename
        {
            get { return logFilename; }
            private set
            {
                logFilename = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the backupLogs data structure
        /// </summary>
        public List<BackupLog> BackupLogs
        {
            get { return backupLogs; }
            // Update clears and refills this same list instance and never assigns it, so this
            // setter and its notification run only from the constructor.
            private set
            {
                backupLogs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the server backup path
        /// </summary>
        public string ServerBackupPath
        {
            get { return serverBackupPath; }
            private set
            {
                serverBackupPath = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the server version
        /// </summary>
        public string Version
        {
            get { return version; }
            // This is the only property with a public setter; Update sets it from the first column
            // returned by atlas_version.
            set
            {
                version = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Backing fields; until Update succeeds, strings stay null, numbers 0 and flags false.
        /// </summary>
        private string productName;
        private string productVersion;
        private string productLevel;
        private string edition;
        private string serverName;
        private string instanceName;
        private string machineName;
        private int lcid;
        private string collation;
        private int processId;
        private bool isIntegratedSecurityOnly;
        private bool isSingleUser;
        private byte compatibilityLevel;
        private string dbSize;
        private string dataSize;
        private string logSize;
        private string databaseFilename;
        private string logFilename;
        private List<BackupLog> backupLogs;
        private string serverBackupPath;
        private string version;

        /// <summary>
        /// Sql statements
        /// </summary>
        private const string sqlValidateDatabase = "EXEC atlas_version;";

        /// <summary>
        /// The column order here fixes the reader ordinals 0 to 11 used in Update. InstanceName is
        /// coalesced to an empty string because SERVERPROPERTY returns NULL for a default instance,
        /// and GetString throws on NULL.
        /// </summary>
        private const string sqlGetServerInfo =
            "SELECT " +
            " @@VERSION as product_name, " +
            "SERVERPROPERTY('ProductVersion') as version, " +
            "SERVERPROPERTY('ProductLevel') as level, " +
            "SERVERPROPERTY('Edition') as edition," +
            "SERVERPROPERTY('ServerName') as server_name," +
            "COALESCE(SERVERPROPERTY('InstanceName'), '') as instance_name," +
            "SERVERPROPERTY('MachineName') as machine_name," +
            "SERVERPROPERTY('LCID') as locale_identifier," +
            "SERVERPROPERTY('Collation') as collation," +
            "SERVERPROPERTY('ProcessID') as process_id," +
            "SERVERPROPERTY('IsIntegratedSecurityOnly') as is_only_integrated_security," +
            "SERVERPROPERTY('IsSingleUser') as is_single_user;";

        /// <summary>
        /// sp_helpdb called with one name returns two result sets: one row for the database
        /// (db_size at ordinal 1, compatibility_level at 6), then one row per file (filename at 2,
        /// size at 4). Sizes are text such as "8192 KB".
        /// </summary>
        private const string sqlGetDatabaseSpace =
            "declare @name varchar(50);" +
            "set @name = DB_NAME();" +
            "EXEC sp_helpdb @name";

        private const string sqlGetBackupInfo = 
            "SELECT TOP 100 " +
             "s.database_name, " +
             "m.physical_device_name, " +
             "CAST(CAST(s.backup_size / 1000000 AS INT) AS VARCHAR(14)) + ' ' + 'MB' AS backup_size, " +
             "CAST(DATEDIFF(second, s.backup_start_date, s.backup_finish_date) AS VARCHAR(10)) + ' ' + 'Seconds' " +
             "as time_taken, s.backup_start_date, " +
             "CAST(s.first_lsn AS VARCHAR(50)) AS first_log_sequence_number, " +
             "CAST(s.last_lsn AS VARCHAR(50)) AS last_log_sequence_number, " +
             "CASE s.[type] " +
             "WHEN 'D' THEN 'Full' " +
             "WHEN 'I' THEN 'Differential' " +
             "WHEN 'L' THEN 'Transaction Log' " +
             "END AS BackupType, " +
             "s.server_name, " +
             "s.recovery_model " +
            "FROM [msdb].dbo.backupset s " +
            "INNER JOIN msdb.dbo.backupmediafamily m " +
            "ON s.media_set_id = m.media_set_id " +
            "WHERE s.database_name = DB_NAME() " +
            "ORDER BY backup_start_date DESC, backup_finish_date;";

        /// <summary>
        /// xp_instance_regread returns the value name and its data; Update reads ordinal 1, the
        /// data, as the backup directory.
        /// </summary>
        private const string sqlGetBackupPath =
            "EXECUTE [master].dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', " +
            "N'SOFTWARE\\Microsoft\\MSSQLServer\\MSSQLServer', N'BackupDirectory';";

        /// <summary>
        /// With a database version error the constructor returns at once, leaving settings null and
        /// every property at its default.
        /// </summary>
        public DatabaseInformationModel(IAtlasAdapter adapter)
        {
            if (adapter.ConnectionError == ConnectionError.DatabaseVersion)
            {
                return;
            }

            // Update reads the connection string from settings, which is only assigned past the
            // version check.
            settings = adapter.Service.GetInterface<IAtlasServiceSettings>();

            // When not connected remotely, settings is set but no list is created and Update is
            // not called.
            if (!adapter.ConnectedRemotely) return;

            // The list has to exist before Update, which skips the backup history query while
            // BackupLogs is null.
            BackupLogs = new List<BackupLog>();
            Update();
        }

        /// <summary>
        /// Re-reads the database information and updates the exposed data on this object instance.
        /// </summary>
        public void Update()
        {
            // Only SqlException is caught; other exceptions, such as a cast failing in a Get call,
            // reach the caller.
            try
            {
                using (var sqlConnection = new SqlConnection(settings.DsnString))
                {
                    sqlConnection.Open();

                    // get server information
                    using (var sqlCommand = new SqlCommand(sqlGetServerInfo, sqlConnection))
                    {
                        // This using covers the following if statement, so the reader is disposed
                        // before the next command runs; without multiple active result sets, a
                        // connection allows only one open reader at a time.
                        using (var sqlReader = sqlCommand.ExecuteReader())
                        if (sqlReader.HasRows && sqlReader.Read())
                        {
                            ProductName = sqlReader.GetString(0);
                            ProductVersion = sqlReader.GetString(1);
                            ProductLevel = sqlReader.GetString(2);
                            Edition = sqlReader.GetString(3);
                            ServerName = sqlReader.GetString(4);
                            InstanceName = sqlReader.GetString(5);
                            MachineName = sqlReader.GetString(6);
                            LCID = sqlReader.GetInt32(7);
                            Collation = sqlReader.GetString(8);
                            ProcessId = sqlReader.GetInt32(9);
                            // These two SERVERPROPERTY values come back as integers;
                            // Convert.ToBoolean maps 1 to true and 0 to false.
                            IsIntegratedSecurityOnly = Convert.ToBoolean(sqlReader.GetInt32(10));
                            IsSingleUser = Convert.ToBoolean(sqlReader.GetInt32(11));
                        }
                    }

                    // get db space
                    using (var sqlCommand = new SqlCommand(sqlGetDatabaseSpace, sqlConnection))
                    {
                        using (var sqlReader = sqlCommand.ExecuteReader())
                        if (sqlReader.HasRows && sqlReader.Read())
                        {
                            // Reads the first result set, the database summary row.
                            DbSize = sqlReader.GetString(1);
                            CompatibilityLevel = sqlReader.GetByte(6);

                            // NextResult moves to the file list; the first file row is taken as
                            // the data file.
                            if (sqlReader.NextResult() && sqlReader.Read())
                            {
                                DataSize = sqlReader.GetString(4);
                                DatabaseFilename = sqlReader.GetString(2);
                            }

                            // Reads the next row of the same file list and takes it as the log
                            // file; with a single file the log values are left as they were.
                            if (sqlReader.Read())
                            {
                                LogSize = sqlReader.GetString(4);
                                LogFilename = sqlReader.GetString(2);
                            }
                        }
                    }

                    // BackupLogs is null only when the constructor did not create it.
                    if (BackupLogs != null)
                    {
                        // Clearing first keeps a repeated Update from appending the same backups
                        // twice.
                        BackupLogs.Clear(); // Clear out back up logs data
                        using (var sqlCommand = new SqlCommand(sqlGetBackupInfo, sqlConnection))
                        {
                            using (var sqlReader = sqlCommand.ExecuteReader())
                            if (sqlReader.HasRows)
                            {
                                while (sqlReader.Read())
                                {
                                    BackupLogs.Add(new BackupLog
                                    {
                                        BackupSize = sqlReader.GetString(2),
                                        BackupType = sqlReader.IsDBNull(7) ? null : sqlReader.GetString(7),
                                        CatalogName = sqlReader.GetString(0),
                                        PhysicalDeviceName = sqlReader.GetString(1),
                                        RecoveryModel = sqlReader.GetString(9),
                                        ServerName = sqlReader.GetString(8),
                                        StartDate = sqlReader.GetDateTime(4),
                                        TimeTaken = sqlReader.GetString(3)
                                    });
                                }
                            }
                        }
                    }

                    using (var sqlCommand = new SqlCommand(sqlGetBackupPath, sqlConnection))
                    {
                        using (var sqlReader = sqlCommand.ExecuteReader())
                        if (sqlReader.HasRows)
                        {
                            // Each row overwrites the path, so the last row read wins.
                            while (sqlReader.Read())
                            {
                                ServerBackupPath = sqlReader.GetString(1);
                            }
                        }
                    }

                    // Runs last; Version is taken from the first column of the first row.
                    using (var sqlCommand = new SqlCommand(sqlValidateDatabase, sqlConnection))
                    {
                        using (var sqlReader = sqlCommand.ExecuteReader())
                        if (sqlReader.HasRows)
                        {
                            if (sqlReader.Read())
                            {
                                Version = sqlReader.GetString(0);
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // Breaks only when a debugger is attached; otherwise the error is dropped and
                // Update returns.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Retrieves the space used in MB.
        /// </summary>
        /// <param name="number">the number to interpret. It can be in the following formats:
        /// X
        /// X KB
        /// X MB
        /// X GB
        /// </param>
        /// <returns>the size back in MB</returns>
        public static double ParseSizeToMb(string number)
        {
            // Null or empty text yields 0.
            if (string.IsNullOrEmpty(number))
            {
                return 0;
            }

            // Splitting on single spaces keeps empty parts, so "5  MB" gives ["5", "", "MB"], its
            // second part is empty and the result falls to the default case, 0.
            var parts = number.Split(new[] { " " }, StringSplitOptions.None);

            if (parts.Length == 0)
            {
                return 0;
            }

            // The result of TryParse is ignored; text that fails to parse leaves size at 0. The
            // invariant culture means '.' is the decimal point, so "16.00" parses as 16 while
            // "1,5" fails and gives 0.
            double.TryParse(parts[0].Trim(),
                NumberStyles.Float, 
                CultureInfo.InvariantCulture,
                out double size);

            // A bare number such as "250" is taken as already in megabytes.
            if (parts.Length == 1)
            {
                return size;
            }

            // The unit is compared case-insensitively by lowering it: "8192 KB" gives 8192 / 1024
            // = 8, "16.00 MB" gives 16 and "1.5 GB" gives 1536.
            switch (parts[1].Trim().ToLower())
            {
                case "kb":
                    return size / 1024;

                case "mb":
                    return size;

                case "gb":
                    return size * 1024;

                default:
                    // Any other unit, such as "TB", gives 0 rather than a converted value.
                    return 0;
            }
        }


        /// <summary>
        /// Notifies when a change has been made to any of the exposed properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed]
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills propertyName with the calling setter's property name, so the
            // setters pass no argument.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
