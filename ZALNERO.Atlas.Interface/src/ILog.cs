namespace ZALNERO.Atlas.Interface
{
    using System;

    /// <summary>
    /// Logging contract that the parts write to; LogManager hands out the current implementation.
    /// </summary>
    public interface ILog
    {
        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(Exception exception);

        void AuditSuccess(string format, params object[] args);

        void AuditFailure(string format, params object[] args);

        void Verbose(string format, params object[] args);
    }
}
