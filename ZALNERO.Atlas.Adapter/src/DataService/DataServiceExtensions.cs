using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using ZALNERO.Atlas.Adapter.DataService;

namespace ZALNERO.Atlas.Adapter
{
    public static class DataServiceExtensions
    {
        /// <summary>
        /// Runs the action with the context's MergeOption set to the given one, and restores the
        /// previous option afterwards, even if the action throws.
        /// </summary>
        public static void Refresh(this DataServiceContext context, Action action, MergeOption mergeOption)
        {
            var previous = context.MergeOption;
            context.MergeOption = mergeOption;
            try
            {
                action();
            }
            finally
            {
                context.MergeOption = previous;
            }
        }

        /// <summary>
        /// Loads a navigation property of a tracked entity. A null entity is left alone, and a
        /// failed load returns false and keeps what was loaded before.
        /// </summary>
        public static bool TryLoadProperty(this DataServiceContext context, object entity, string propertyName)
        {
            return context != null && entity != null && context.TryLoadProperty(entity, propertyName,
                ex => ex is DataServiceQueryException || ex is DataServiceRequestException || ex is DataServiceClientException || ex is InvalidOperationException);
        }

        /// <summary>
        /// Loads a navigation property of a tracked entity; a failure that the handler takes
        /// (returns true for) gives false, any other is thrown.
        /// </summary>
        public static bool TryLoadProperty(this DataServiceContext context, object entity, string propertyName, Func<Exception, bool> exceptionHandler)
        {
            try
            {
                context.LoadProperty(entity, propertyName);
                return true;
            }
            catch (Exception ex) when (exceptionHandler(ex))
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the pending changes; a failure that the handler takes gives false, any other is
        /// thrown.
        /// </summary>
        public static bool TrySaveChanges(this DataServiceContext context, Func<Exception, bool> exceptionHandler)
        {
            try
            {
                context.SaveChanges();
                return true;
            }
            catch (Exception ex) when (exceptionHandler(ex))
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A request to the data service that failed on its way, before the service answered.
    /// </summary>
    public class DataServiceTransportException : InvalidOperationException
    {
        public DataServiceTransportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public static class AsyncExtension
    {
        /// <summary>
        /// Runs the query against the context and gives its results. A failure goes to the handler
        /// and gives no results; without a handler it is thrown.
        /// </summary>
        public static IEnumerable<T> Expand<T>(DataServiceContext context, IQueryable<T> query, Action<Exception> exceptionHandler)
        {
            try
            {
                return query.ToList();
            }
            catch (Exception ex) when (exceptionHandler != null && (ex is DataServiceQueryException || ex is DataServiceClientException))
            {
                exceptionHandler(ex);
                return Enumerable.Empty<T>();
            }
        }
    }
}
