/*
 * Contract for a model that raises property-change notifications and exposes read-only database
 * server, file, size and backup details; Update is its only method.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ZALNERO.Atlas.UI
{
  public interface IDatabaseInformationModel : INotifyPropertyChanged
  {
    string ProductName { get; }
    string ProductVersion { get; }
    string ProductLevel { get; }
    string Edition { get; }
    string ServerName { get; }
    string InstanceName { get; }
    string MachineName { get; }
    int LCID { get; }
    string Collation { get; }
    int ProcessId { get; }
    bool IsIntegratedSecurityOnly { get; }
    bool IsSingleUser { get; }
    byte CompatibilityLevel { get; }
    string DbSize { get; }
    string DataSize { get; }
    string LogSize { get; }
    string DatabaseFilename { get; }
    string LogFilename { get; }
    /// <summary>
    /// Backup history is a mutable List, although the property itself is get-only.
    /// </summary>
    List<BackupLog> BackupLogs { get; }
    string ServerBackupPath { get; }

    string Version { get; }

    void Update();
  }
}
