// Stands in for the UnityThreading types of the UnityThreadHelper library that src/UnityThreading
// (ActionExtension.cs, Channel.cs) and the game call.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityThreading
{
    /// <summary>A thread-safe queue of work for the main thread, run by UnityThreadHelper's Update.</summary>
    public class Dispatcher
    {
        private readonly ConcurrentQueue<(int frame, Action action)> _queue = new ConcurrentQueue<(int, Action)>();

        public void Dispatch(Action action)
        {
            _queue.Enqueue((UnityEngine.Time.frameCount, action));
        }

        /// <summary>Runs the work queued before this frame; work queued during it waits for the next one.</summary>
        internal void ProcessQueued()
        {
            while (_queue.TryPeek(out var queued) && queued.frame != UnityEngine.Time.frameCount && _queue.TryDequeue(out queued))
            {
                queued.action();
            }
        }
    }

    /// <summary>A piece of work; nothing in the game reads its outcome.</summary>
    public class Task
    {
        private readonly Action _work;

        protected Task(Action work)
        {
            _work = work;
        }

        public static Task Create(Action work)
        {
            return new Task(work);
        }

        internal void Run()
        {
            _work();
        }
    }

    public class Task<T> : Task
    {
        public Task(Func<T> work) : base(() => work())
        {
        }
    }

    /// <summary>Runs work on the thread pool.</summary>
    public class TaskDistributor
    {
        public Task Dispatch(Action work)
        {
            return Start(Task.Create(work));
        }

        public Task<T> Dispatch<T>(Func<T> work)
        {
            return Start(new Task<T>(work));
        }

        private static TTask Start<TTask>(TTask task) where TTask : Task
        {
            ThreadPool.QueueUserWorkItem(_ => task.Run());
            return task;
        }
    }

    /// <summary>The base of src's Channel; src only constructs it.</summary>
    public class Channel<T>
    {
    }
}
