// Stand-in for the phone's main thread (Android's main Looper): one queue of work that runs in
// order on the thread that drives the phone; `await` continuations and async void methods of the
// app come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIn
{
    public sealed class Looper : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();
        readonly SemaphoreSlim signal = new(0);
        int pending;
        Thread thread;

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue((d, state));
            signal.Release();
        }

        public void Post(Action action) => Post(_ => action(), null);

        /// <summary>An async void method of the app, or other tracked work, has started.</summary>
        public override void OperationStarted() => Interlocked.Increment(ref pending);
        public override void OperationCompleted() { Interlocked.Decrement(ref pending); signal.Release(); }

        /// <summary>Runs an action as the main thread, then lets the app settle.</summary>
        public void Run(Action action, int settleMs = 15000)
        {
            var previous = Enter();
            try
            {
                Invoke(action);
                Settle(settleMs);
            }
            finally { SetSynchronizationContext(previous); }
        }

        /// <summary>The calling thread acts as the main thread until the call returns.</summary>
        SynchronizationContext Enter()
        {
            var previous = Current;
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            return previous;
        }

        static void Invoke(Action action)
        {
            try { action(); }
            catch (Exception e) { Phone.Print("crash", e.GetType().Name + ": " + e.Message + " " + Where(e)); }
        }

        static string Where(Exception e)
        {
            var trace = e.StackTrace ?? "";
            int at = trace.IndexOf(" at ", StringComparison.Ordinal);
            var line = at < 0 ? trace : trace.Substring(at + 4);
            int end = line.IndexOf('\n');
            return "at " + (end < 0 ? line : line.Substring(0, end)).Trim();
        }

        /// <summary>Runs queued work until the queue is empty and no tracked work is under way,
        /// or until the time is up.</summary>
        public void Settle(int maxMs = 15000)
        {
            var previous = Enter();
            try { Drain(maxMs); }
            finally { SetSynchronizationContext(previous); }
        }

        void Drain(int maxMs)
        {
            var deadline = Environment.TickCount64 + maxMs;
            while (true)
            {
                while (queue.TryDequeue(out var item)) Invoke(() => item.Item1(item.Item2));
                long left = deadline - Environment.TickCount64;
                if (left <= 0) return;
                if (Volatile.Read(ref pending) <= 0)
                {
                    // Work handed to the thread pool posts back shortly; a short quiet spell ends it.
                    if (!signal.Wait(20)) return;
                }
                else signal.Wait((int)Math.Min(left, 1000));
            }
        }

        /// <summary>Lets time pass on the main thread: queued work and timers run meanwhile.</summary>
        public void Pump(int ms)
        {
            var previous = Enter();
            try
            {
                var until = Environment.TickCount64 + ms;
                while (true)
                {
                    while (queue.TryDequeue(out var item)) Invoke(() => item.Item1(item.Item2));
                    long left = until - Environment.TickCount64;
                    if (left <= 0) break;
                    signal.Wait((int)left);
                }
                Drain(15000);
            }
            finally { SetSynchronizationContext(previous); }
        }
    }
}
