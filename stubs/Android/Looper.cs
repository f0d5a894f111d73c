// Stand-in for Android's main looper: one UI thread queue with a SynchronizationContext, and a way to tell when the app is idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace ZalbeRio.Stubs.Headless
{
    public sealed class UiLoop : SynchronizationContext
    {
        /// <summary>Quiet time before the app counts as idle.</summary>
        private const int QuietMs = 30;

        /// <summary>Quiet time after which async void work that waits on nothing visible counts as stuck.</summary>
        private const int StallMs = 3000;

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int asyncVoidOperations;
        private int stuckOperations;

        public Thread Thread { get; private set; }

        /// <summary>True while the app waits for the user (an open dialog, the sign-in page).</summary>
        public Func<bool> BlockedOnUser { get; set; } = () => false;

        /// <summary>Exceptions that escaped onto the UI thread; on Android each would end the app.</summary>
        public List<Exception> Unhandled { get; } = new List<Exception>();

        public int PendingAsyncVoid => Volatile.Read(ref this.asyncVoidOperations);

        /// <summary>Makes the calling thread the UI thread.</summary>
        public void Attach()
        {
            this.Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            this.queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == this.Thread)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                this.Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref this.asyncVoidOperations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref this.asyncVoidOperations);
        }

        /// <summary>
        /// Pumps until the queue is empty, no HTTP call is out, and no async void work is running (unless it waits for
        /// the user, or has waited on nothing for StallMs). Returns how many items ran, or -1 if still busy after maxMs.
        /// </summary>
        public int RunUntilIdle(int maxMs = 15000)
        {
            var clock = Stopwatch.StartNew();
            long lastWork = 0;
            int ran = 0;
            while (clock.ElapsedMilliseconds < maxMs)
            {
                if (this.queue.TryTake(out var action, 5))
                {
                    this.Execute(action);
                    ran++;
                    lastWork = clock.ElapsedMilliseconds;
                    continue;
                }

                if (HttpWatch.InFlight > 0)
                {
                    continue;
                }

                long quiet = clock.ElapsedMilliseconds - lastWork;
                int pending = this.PendingAsyncVoid;
                this.stuckOperations = Math.Min(this.stuckOperations, pending);
                bool settled = pending <= this.stuckOperations || this.BlockedOnUser();
                if (settled && quiet >= QuietMs)
                {
                    return ran;
                }

                if (!settled && quiet >= StallMs)
                {
                    this.stuckOperations = pending;
                    return ran;
                }
            }

            return -1;
        }

        /// <summary>Pumps for a fixed time (timers, Task.Delay).</summary>
        public void RunFor(int ms)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < ms)
            {
                if (this.queue.TryTake(out var action, 5))
                {
                    this.Execute(action);
                }
            }
        }

        private void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                this.Unhandled.Add(ex);
                Handset.Log?.Invoke("E/AndroidRuntime: FATAL EXCEPTION: main " + ex.GetType().FullName + ": " + ex.Message);
            }
        }
    }

    /// <summary>Counts the HTTP requests in flight in this process (HttpClient's diagnostic events).</summary>
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static readonly object Gate = new object();
        private static int inFlight;
        private static bool started;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start()
        {
            lock (Gate)
            {
                if (!started)
                {
                    started = true;
                    DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
                }
            }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref inFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
