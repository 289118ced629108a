/*
 * Runs async bodies one after another. Under taskLock, each new body is chained after the task
 * held in the shared currentTask and only starts once that task has finished, whether it
 * succeeded, failed or was cancelled. Each call records its own task as the new tail.
 */
using System;
using System.Threading.Tasks;

namespace SelraVio
{
    public static class TaskSyncHelper
    {
        private static readonly object taskLock = new object();
        private static Task currentTask = null;

        public static Task RunAsync(Func<Task> task)
        {
            // Adapts Func<Task> to the generic queue. The result value is the delegate itself,
            // which callers of this overload never see.
            return RunAsync(async () =>
            {
                await task();
                return task;
            });
        }

        private static Task<T> RunAsync<T>(Func<Task<T>> task)
        {
            lock (taskLock)
            {
                // With nothing tracked, the body starts at once on the caller's thread and becomes
                // the tail.
                if (currentTask == null)
                {
                    Task<T> result = task();
                    currentTask = result;
                    return result;
                }
                else
                {
                    // Otherwise a TaskCompletionSource stands in for the body. It receives the
                    // body's faults, cancellation or result. Once the tail has run to completion,
                    // currentTask is cleared so later calls start directly.
                    TaskCompletionSource<T> result = new TaskCompletionSource<T>();
                    currentTask.ContinueWith(t =>
                    {
                        task().ContinueWith(nt =>
                        {
                            if (nt.IsFaulted)
                            {
                                result.SetException(nt.Exception.InnerExceptions);
                            }
                            else if (nt.IsCanceled)
                            {
                                result.SetCanceled();
                            }
                            else
                            {
                                result.SetResult(nt.Result);
                            }
                            lock (taskLock)
                            {
                                if (currentTask.Status == TaskStatus.RanToCompletion)
                                {
                                    currentTask = null;
                                }
                            }
                        });
                    });
                    // The new tail is set while the lock is still held, so the next caller chains
                    // behind this call.
                    currentTask = result.Task;
                    return result.Task;
                }
            }
        }
    }
}
