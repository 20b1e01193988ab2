namespace ZALNERO.Atlas.Interface
{
    using System;

    /// <summary>
    /// Create, read, update and delete rights, combined as flags.
    /// </summary>
    [Flags]
    public enum Crud
    {
        None = 0,
        Create = 1,
        Read = 2,
        Update = 4,
        Delete = 8
    }

    /// <summary>
    /// The kinds of object that rights and changes are about. Each value has a short and a long
    /// name (Patient and PermissionObjectPatient).
    /// </summary>
    [Flags]
    public enum PermissionObject
    {
        PermissionObjectNone = 0,
        PermissionObjectContext = 1,
        PermissionObjectCategory = 2,
        PermissionObjectPatient = 4,
        PermissionObjectApplication = 8,
        PermissionObjectReport = 16,
        PermissionObjectCalendar = 32,
        PermissionObjectSchedule = 64,
        PermissionObjectSession = 128,
        PermissionObjectPermission = 256,
        PermissionObjectLog = 512,
        PermissionObjectDatabase = 1024,
        PermissionObjectSettings = 2048,
        PermissionObjectSecurity = 4096,
        PermissionObjectDataExchange = 8192,
        PermissionObjectExaminer = 16384,
        None = PermissionObjectNone,
        Context = PermissionObjectContext,
        Category = PermissionObjectCategory,
        Patient = PermissionObjectPatient,
        Application = PermissionObjectApplication,
        Report = PermissionObjectReport,
        Calendar = PermissionObjectCalendar,
        Schedule = PermissionObjectSchedule,
        Session = PermissionObjectSession,
        Permission = PermissionObjectPermission,
        Log = PermissionObjectLog,
        Database = PermissionObjectDatabase,
        Settings = PermissionObjectSettings,
        Security = PermissionObjectSecurity,
        DataExchange = PermissionObjectDataExchange,
        Examiner = PermissionObjectExaminer
    }

    /// <summary>
    /// The current user's rights on a kind of object.
    /// </summary>
    public interface IPermissions
    {
        Crud GetPermission(PermissionObject obj);

        bool HasCreate(PermissionObject obj);

        bool HasRead(PermissionObject obj);

        bool HasUpdate(PermissionObject obj);

        bool HasDelete(PermissionObject obj);

        bool HasCurrentUserPermissionGroup();
    }

    /// <summary>
    /// A change of data that the server reports: who changed which object of which kind, and how.
    /// </summary>
    public interface IHaveChanged
    {
        int UserId { get; }

        int PermissionObjectId { get; }

        int ObjectId { get; }

        Crud Crud { get; }
    }

    /// <summary>
    /// Audit entries stored with the data.
    /// </summary>
    public interface IDbLog
    {
        void Info(Crud crud, PermissionObject permissionObject, int objectId, string format, params object[] args);
    }
}
