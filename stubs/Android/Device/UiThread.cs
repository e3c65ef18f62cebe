// Part of the device stand-in: the one UI thread (Android's main looper) with its SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidStandIn
{
    /// <summary>One thread that runs posted work in order, at or after its due time.</summary>
    internal sealed class UiThread : IDisposable
    {
        private readonly object gate = new object();
        private readonly List<(long Due, long Seq, Action Work)> queue = new List<(long, long, Action)>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly Thread thread;
        private readonly Action<Exception> onCrash;
        private long sequence;
        private bool running;
        private bool stopped;

        internal UiThread(Action<Exception> onCrash)
        {
            this.onCrash = onCrash;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        internal bool IsCurrent => Thread.CurrentThread == thread;

        internal void Post(Action work, long delayMillis = 0)
        {
            lock (gate)
            {
                queue.Add((clock.ElapsedMilliseconds + Math.Max(0, delayMillis), sequence++, work));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Completes once the work running now has ended (after a second at most, should that work wait for this).
        /// </summary>
        internal System.Threading.Tasks.Task Passed()
        {
            var passed = new System.Threading.Tasks.TaskCompletionSource(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => passed.TrySetResult());
            return System.Threading.Tasks.Task.WhenAny(passed.Task, System.Threading.Tasks.Task.Delay(1000));
        }

        /// <summary>Runs the work on the UI thread and waits for it (rethrowing what it threw).</summary>
        internal T Send<T>(Func<T> work)
        {
            if (IsCurrent)
                return work();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { result = work(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        /// <summary>No work due now and none running.</summary>
        internal bool IsIdle
        {
            get
            {
                lock (gate)
                {
                    var now = clock.ElapsedMilliseconds;
                    return !running && !queue.Exists(item => item.Due <= now);
                }
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
            while (true)
            {
                Action work;
                lock (gate)
                {
                    while (true)
                    {
                        if (stopped)
                            return;
                        var now = clock.ElapsedMilliseconds;
                        var next = -1;
                        for (var i = 0; i < queue.Count; i++)
                            if (next < 0 || queue[i].Due < queue[next].Due || (queue[i].Due == queue[next].Due && queue[i].Seq < queue[next].Seq))
                                next = i;
                        if (next >= 0 && queue[next].Due <= now)
                        {
                            work = queue[next].Work;
                            queue.RemoveAt(next);
                            running = true;
                            break;
                        }
                        Monitor.Wait(gate, next < 0 ? Timeout.Infinite : (int)Math.Min(int.MaxValue, queue[next].Due - now));
                    }
                }
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // An exception from posted work goes to onCrash, and the loop goes on with the
                    // next work; on Android an uncaught exception on the main thread ends the app.
                    onCrash(e);
                }
                finally
                {
                    lock (gate)
                        running = false;
                }
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                stopped = true;
                Monitor.PulseAll(gate);
            }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            private readonly UiThread ui;

            internal UiSynchronizationContext(UiThread ui) { this.ui = ui; }

            public override void Post(SendOrPostCallback d, object state) => ui.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => ui.Send<object>(() => { d(state); return null; });

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
