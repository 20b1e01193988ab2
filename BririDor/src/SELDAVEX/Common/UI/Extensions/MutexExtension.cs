using System;
using System.Threading;

namespace SELDAVEX.Common.UI.Extensions
{
    public static class MutexExtension
    {
        /// <summary>
        /// Runs the action unless an action with the same id is running already, in any process
        /// of this session; then it is skipped.
        /// </summary>
        public static void ExecuteSingle(Action action, Guid id)
        {
            using (var mutex = new Mutex(false, "Local\\" + id.ToString("B")))
            {
                if (!mutex.WaitOne(0))
                {
                    return;
                }

                try
                {
                    action();
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
