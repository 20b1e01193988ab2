using System;
using System.Threading.Tasks;

namespace SELDAVEX.Common.UI.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Runs the action on the scheduler's thread and waits for it: inline when called there,
        /// otherwise queued. An exception of the action is thrown to the caller.
        /// </summary>
        public static void Execute(this Action action, TaskScheduler taskScheduler)
        {
            var task = new Task(action);
            task.RunSynchronously(taskScheduler);
            task.GetAwaiter().GetResult();
        }
    }
}
