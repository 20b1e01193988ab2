using System;

namespace ZALNERO.Atlas.Tools
{
    public static class QueryExtensions
    {
        /// <summary>
        /// Runs the action until it succeeds. A failure that the handler takes (returns true for,
        /// for example after the connection was restored) runs it again; any other is thrown.
        /// </summary>
        public static void TryRepeat(Action action, Func<Exception, bool> exceptionHandler)
        {
            while (true)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex) when (exceptionHandler(ex))
                {
                }
            }
        }
    }
}
