/*
 * Hands out at most MaxThreadCount unstarted tasks at a time, each kept in a slot of the tasks
 * array, and returns null past that limit so callers do the work themselves. ThreadCount rises
 * when a task is handed out and falls when it completes, and WaitAll awaits whatever the slots
 * hold.
 */
using Shared.Core;

using System;
using System.Threading;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace FolderExplorer
{
    public class ThreadPool : BindableObject
    {
        int threadcount;
        int maxthreadcount;

        object lockObject = new();
        public int MaxThreadCount
        {
            get { return maxthreadcount; }
            set
            {
                maxthreadcount = value;
                // A new empty slot array replaces the old one, so tasks in old slots are no longer
                // seen by RunTask or WaitAll; threadcount is kept.
                tasks = new Task[value];

            }
        }

        public int ThreadCount
        {
            get { return threadcount; }

        }
        public Task[] tasks { get; set; }

        public ThreadPool(int threadcount)
        {
            MaxThreadCount = threadcount;
        }

        /// <summary>
        /// With MaxThreadCount 4 and four tasks out, a fifth call raises the count to 5, puts it
        /// back to 4 and returns null. Otherwise it fills the first empty or completed slot with a
        /// task that the caller must Start.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Task RunTask(Action action)
        {
            lock (lockObject)
            {
                int thread = Interlocked.Increment(ref threadcount);

                if (thread > MaxThreadCount)
                {
                    Interlocked.Decrement(ref threadcount);
                    return null;
                }

                for (int i = 0; i < MaxThreadCount; i++)
                {
                    if (tasks[i] == null || tasks[i].IsCompleted)
                    {
                        tasks[i] = new Task(action);
                        tasks[i].GetAwaiter().OnCompleted(() =>
                        {
                            Interlocked.Decrement(ref threadcount);
                            this.RaisePropertyChanged("ThreadCount");
                        });
                        return tasks[i];
                    }
                }
                return null;
            }

        }

        /// <summary>
        /// Awaits the slots one by one in array order, so a task placed in a slot after the loop
        /// has passed it is not awaited.
        /// </summary>
        public async Task WaitAll()
        {
            if (this.tasks != null)
            {
                foreach (Task t in this.tasks)
                {
                    if (t != null)
                    {
                        await t.ConfigureAwait(false);
                    }
                }
            }
        }

    }
}
