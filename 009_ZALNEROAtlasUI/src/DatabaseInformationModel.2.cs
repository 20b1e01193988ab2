namespace ZALNERO.Atlas.UI
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using ZALNERO.Atlas.Adapter;
    using System.Runtime.CompilerServices;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System;
    using System.Globalization;
    using ZALNERO.Atlas.Interface;
    using ZALNERO.Atlas.Tools;

    /// <summary>
    /// Model which uses the Atlas Connection via ADO.NET to connect to the Atlas database and retrieves the sys tables 
    /// to access key information about the database, tables and general house keeping information about the database.
    /// </summary>
    public class DatabaseInformationModel : IDatabaseInformationModel, INotifyPropertyChanged
    {
        readonly IAtlasServiceSettings settings;

        /// <summary>
        /// Get the version of SQL Server that the product is currently running.
        /// </summary>
        public string ProductName
        {
            get { return this.productName; }
            private set
            {
                this.productName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the SQL Server product version of the instance.
        /// </summary>
        public string ProductVersion
        {
            get { return this.productVersion; }
            private set
            {
                this.productVersion = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the SQL Server product level of the instance.
        /// </summary>
        public string ProductLevel
        {
            get { return this.productLevel; }
            private set
            {
                this.productLevel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the SQL Sever database engine edition of the instance.
        /// </summary>
        public string Edition
        {
            get { return this.edition; }
            private set
            {
                this.edition = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the SQL server instance server name.
        /// </summary>
        public string ServerName
        {
            get { return this.serverName; }
            private set
            {
                this.serverName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the instance name.
        /// </summary>
        public string InstanceName
        {
            get { return this.instanceName; }
            private set
            {
                this.instanceName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the Microsoft Windows NT machine name for the process ID that SQL Server is running on.
        /// </summary>
        public string MachineName
        {
            get { return this.machineName; }
            private set
            {
                this.machineName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the Windows collation designator of the server.
        /// </summary>
        public int LCID
        {
            get { return this.lcid; }
            private set
            {
                this.lcid = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the name of the SQL Server instance default collation.
        /// </summary>
        public string Collation
        {
            get { return this.collation; }
            private set
            {
                this.collation = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the process ID of the SQL Server service
        /// </summary>
        public int ProcessId
        {
            get { return this.processId; }
            private set
            {
                this.processId = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the security mode under which the SQL Server instance is running.
        /// </summary>
        public bool IsIntegratedSecurityOnly
        {
            get { return this.isIntegratedSecurityOnly; }
            private set
            {
                this.isIntegratedSecurityOnly = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets whether the SQL Server instance is in single-user mode.
        /// </summary>
        public bool IsSingleUser
        {
            get { return this.isSingleUser; }
            private set
            {
                this.isSingleUser = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///Gets the compatibility level of the database.
        /// </summary>
        public byte CompatibilityLevel
        {
            get { return this.compatibilityLevel; }
            private set
            {
                this.compatibilityLevel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The Size of the Atlas Database (Includes all the Data and Log Files)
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
        /// The Size of the Atlas Data File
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
        /// The Size of the Atlas Log File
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
        /// The primary data file's DSN with full path
        /// </summary>
        public string DatabaseFilename
        {
            get { return this.databaseFilename; }
            private set
            {
                this.databaseFilename = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The Path to the Atlas Log File
        /// </summary>
        public string LogFilename
        {
            get { return this.logFilename; }
            private set
            {
                this.logFilename = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///The Last 100 Backup Logs on the Atlas Database.
        /// </summary>
        public List<BackupLog> BackupLogs
        {
            get { return this.backupLogs; }
            private set
            {
                this.backupLogs = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The default global configuration setting used when creating a database back up.
        /// </summary>
        public string ServerBackupPath
        {
            get { return this.serverBackupPath; }
            private set
            {
                this.serverBackupPath = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The Version of the Atlas Database.
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                version = value; 
                OnPropertyChanged();
            }
        }
        #region SQL Strings

        /// <summary>
        /// Atlas Version SQL String to validate the options used in the application.
        /// </summary>
        const string sqlValidateDatabase =      @"EXEC atlas_version;";
        /// <summary>
        /// Obtains general information about the sql server instance/
        /// </summary>
        const string sqlGetServerInfo =         "SELECT  " +
                                                     "@@VERSION as product_name, " +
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
        /// Obtains the specific database size and information about the log file and database file used on the sql server instance.
        /// </summary>
        const string sqlGetDatabaseSpace =      "declare @name varchar(50);set @name = DB_NAME();EXEC sp_helpdb @name";

        /// <summary>
        /// Obtains the 100 most recent backup logs on the sql server instance
        /// </summary>
        const string sqlGetBackupInfo =         "SELECT TOP 100 " +
                                            "s.database_name, m.physical_device_name, " +
                                            "CAST(CAST(s.backup_size / 1000000 AS INT) AS VARCHAR(14)) + ' ' + 'MB' AS backup_size, " +
                                            "CAST(DATEDIFF(second, s.backup_start_date, " +
                                            "s.backup_finish_date) AS VARCHAR(4)) + ' ' + 'Seconds' as time_taken, " +
                                            "s.backup_start_date, " +
                                            "CAST(s.first_lsn AS VARCHAR(50)) AS first_log_sequence_number, " +
                                            "CAST(s.last_lsn AS VARCHAR(50)) AS last_log_sequence_number, " +
                                            "CASE s.[type] " +
                                                "WHEN 'D' THEN 'Full' " +
                                                "WHEN 'I' THEN 'Differential' " +
                                                "WHEN 'L' THEN 'Transaction Log' " +
                                            "END AS BackupType, " +
                                                "s.server_name, s.recovery_model FROM [msdb].dbo.backupset s INNER JOIN " +
                                                "msdb.dbo.backupmediafamily m ON s.media_set_id = m.media_set_id " +
                                                "WHERE s.database_name = DB_NAME() " +
                                            "ORDER BY backup_start_date DESC, backup_finish_date;";

            /// <summary>
            /// xp_instance_regread maps this generic key to the running instance's own registry
            /// path before reading the value.
            /// </summary>
            const string sqlGetBackupPath = "EXECUTE [master].dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\MSSQLServer', N'BackupDirectory';";
        #endregion

        #region Properties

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


        #endregion
        public DatabaseInformationModel(IAtlasAdapter adapter)
        {
            // Returning here leaves settings null and nothing loaded.
            if (adapter.ConnectionError == ConnectionError.NoDataSourceNamesArePresent)
                return;

            settings =  adapter.Service.GetInterface<IAtlasServiceSettings>();
            
            // Without a remote connection BackupLogs stays null, so no initial load runs and later
            // updates skip the backup history.
            if (!adapter.ConnectedRemotely) 
                return;

            BackupLogs = new List<BackupLog>();
            Update();
        }

        public void Update()
        {
            // Only SqlException is handled. Other exceptions, such as a cast failure in a typed
            // getter, propagate. Properties assigned before a failure keep their new values, and
            // later ones keep their old values.
            try
            {
                // Each update opens its own connection, which is closed when the using block ends.
                using (var sqlConnection = new SqlConnection(settings.DsnString))
                {
                    sqlConnection.Open();

                    using (var sqlCommand = new SqlCommand(sqlGetServerInfo, sqlConnection))
                    {
                        var reader = sqlCommand.ExecuteReader();
                        if (reader.HasRows && reader.Read())
                        {
                            // The ordinals follow the SELECT list in sqlGetServerInfo; reordering
                            // the query requires changing these reads.
                            ProductName = reader.GetString(0);
                            ProductVersion = reader.GetString(1);
                            ProductLevel = reader.GetString(2);
                            Edition = reader.GetString(3);
                            ServerName = reader.GetString(4);
                            // A default instance reports a NULL instance name. The query turns it
                            // into an empty string so GetString does not fail.
                            InstanceName = reader.GetString(5);
                            MachineName = reader.GetString(6);
                            LCID = reader.GetInt32(7);
                            Collation = reader.GetString(8);
                            ProcessId = reader.GetInt32(9);
                            // These server properties come back as 1 or 0; any non-zero value maps
                            // to true.
                            IsIntegratedSecurityOnly = Convert.ToBoolean(reader.GetInt32(10));
                            IsSingleUser = Convert.ToBoolean(reader.GetInt32(11));
                        }
                    }
                    using (var sqlCommand = new SqlCommand(sqlGetDatabaseSpace, sqlConnection))
                    {
                        var reader = sqlCommand.ExecuteReader();
                        if (reader.HasRows && reader.Read())
                        {
                            // The first sp_helpdb result set has one row for the database: size
                            // text at ordinal 1, compatibility level at 6.
                            DbSize = reader.GetString(1);
                            CompatibilityLevel = reader.GetByte(6);
                            // The second result set has one row per file, with the filename at
                            // ordinal 2 and size text at 4. The first file row is taken as the
                            // data file.
                            if (reader.NextResult() && reader.Read())
                            {
                                DataSize = reader.GetString(4);
                                DatabaseFilename = reader.GetString(2);
                            }
                            // The next file row is taken as the log file, and any further file
                            // rows are ignored.
                            if (reader.Read())
                            {
                                LogSize = reader.GetString(4);
                                LogFilename = reader.GetString(2);
                            }
                        }
                    }

                    // The list is refilled in place, so no PropertyChanged is raised for
                    // BackupLogs during an update.
                    if (BackupLogs != null)
                    {
                        // Do a clear before we get new results.
                        BackupLogs.Clear();
                        using (var sqlCommand = new SqlCommand(sqlGetBackupInfo, sqlConnection))
                        {
                            var reader = sqlCommand.ExecuteReader();
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // The ordinals match sqlGetBackupInfo, and the log sequence
                                    // numbers at 5 and 6 are not read. Sizes are whole millions of
                                    // bytes, for example 1,234,567,890 bytes gives "1234 MB".
                                    BackupLogs.Add(new BackupLog
                                    {
                                        BackupSize = reader.GetString(2),
                                        BackupType = reader.GetString(7),
                                        CatalogName = reader.GetString(0),
                                        PhysicalDeviceName = reader.GetString(1),
                                        RecoveryModel = reader.GetString(9),
                                        ServerName = reader.GetString(8),
                                        StartDate = reader.GetDateTime(4),
                                        TimeTaken = reader.GetString(3)
                                    });
                                }
                            }
                        }
                    }

                    using (var sqlCommand = new SqlCommand(sqlGetBackupPath, sqlConnection))
                    {
                        var reader = sqlCommand.ExecuteReader();
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // The procedure returns a value name and its data; ordinal 1 is
                                // the data. If several rows came back, the last one would win.
                                ServerBackupPath = reader.GetString(1);
                            }
                        }
                    }

                    using (var sqlCommand = new SqlCommand(sqlValidateDatabase, sqlConnection))
                    {
                        var reader = sqlCommand.ExecuteReader();
                        if (reader.HasRows && reader.Read())
                        {
                            // Only the first column of the first row returned by atlas_version is
                            // used.
                            Version = reader.GetString(0);
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // The error is otherwise swallowed; the debugger breaks here only when one is
                // attached.
                if(Debugger.IsAttached)
                    Debugger.Break();
            }
        }

        /// <summary>
        /// Parses A string based value to Mb.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double ParseSizeToMb(string number)
        {
            // Expects "number unit" separated by one space, with '.' as the decimal mark. For
            // example "1024 KB" gives 1, "2 GB" gives 2048, and "12.5" with no unit gives 12.5.
            if (string.IsNullOrEmpty(number))
                return 0;
            var arrSize = number.Split(new[] { " " }, StringSplitOptions.None);
            if (arrSize.Length == 0)
                return 0;

            // If parsing fails, val stays 0, so an unreadable number yields 0 whatever the unit.
            double.TryParse(arrSize[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double val);
            if (arrSize.Length == 1)
                return val;

            // The unit is matched case-insensitively. Any unit other than KB, MB or GB yields 0.
            switch (arrSize[1].Trim().ToLower())
            {
                case "kb":
                    return val / 1024.0;
                case "mb":
                    return val;
                case "gb":
                    return val * 1024;
                default:
                    return 0;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
