/*
 * Numeric event identifiers 1000 to 1004, one for each kind of log entry.
 */
namespace ZALNERO.Atlas.Log
{
    public class Events
    {
        public static int AuditSuccess = 1000;
        public static int AuditFailure = 1001;
        public static int Info = 1002;
        public static int Warning = 1003;
        public static int Error = 1004;
    }
}
