/*
 * Gives callers an ILog through a replaceable factory delegate, which by default returns one
 * shared logger that discards every message.
 */
namespace ZALNERO.Atlas.Log
{
    using System;
    using ZALNERO.Atlas.Interface;

    public static class LogManager
    {
        private static readonly ILog nullLogInstance = new NullLog();
        /// <summary>
        /// Callers invoke GetLog() each time, so assigning a new delegate redirects all later
        /// calls; the default delegate always returns the same instance.
        /// </summary>
        public static Func<ILog> GetLog = () => nullLogInstance;

        private class NullLog : ILog
        {
            public void Info(string format, params object[] args)
            {
            }

            public void Warn(string format, params object[] args)
            {
            }

            public void Error(Exception exception)
            {
            }

            public void AuditSuccess(string format, params object[] args)
            {
            }

            public void AuditFailure(string format, params object[] args)
            {
            }

            public void Verbose(string format, params object[] args)
            {
            }
        }
    }
}
