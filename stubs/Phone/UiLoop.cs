// Stand-in for the phone: its one UI thread, a loop that runs posted work in order (the main thread of the app).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// A single-thread <see cref="SynchronizationContext"/>: everything posted runs on its own thread, one at a time.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext, IDisposable
    {
        private readonly object gate = new object();
        private readonly Queue<(SendOrPostCallback Callback, object State)> queue = new Queue<(SendOrPostCallback, object)>();
        private readonly HashSet<Timer> timers = new HashSet<Timer>();
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();
        private readonly Thread thread;
        private bool drainPending;
        private bool idle;
        private bool stopped;
        private long finishedCount;

        public UiLoop()
        {
            thread = new Thread(RunLoop) { IsBackground = true, Name = "phone UI loop" };
            thread.Start();
        }

        /// <summary>
        /// Runs on the loop each time its queue has run dry (the phone uses it to bring the screen up to date).
        /// </summary>
        public event Action Drained;

        /// <summary>
        /// Raised on the loop for an exception that escaped posted work (an app on a phone would crash here).
        /// </summary>
        public event Action<Exception> UnhandledException;

        public bool IsLoopThread => Thread.CurrentThread == thread;

        /// <summary>
        /// How many pieces of work have finished so far; it moves whenever the loop does something.
        /// </summary>
        public long FinishedCount => Interlocked.Read(ref finishedCount);

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// Queues the work; once the loop has stopped it is dropped, as a phone's closed app runs nothing more.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state)
        {
            TryPost(callback, state);
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            Invoke(() => callback(state));
        }

        public void Post(Action action)
        {
            Post(_ => action(), null);
        }

        /// <summary>
        /// Runs the action on the loop and waits for it; its exception is thrown here. Throws
        /// <see cref="ObjectDisposedException"/> when the loop has stopped (or stops) before the action ran.
        /// </summary>
        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public T Invoke<T>(Func<T> function)
        {
            if (IsLoopThread)
            {
                return function();
            }
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            var posted = TryPost(_ =>
            {
                try
                {
                    completion.TrySetResult(function());
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            }, null);
            if (!posted)
            {
                throw new ObjectDisposedException(nameof(UiLoop), "The phone's UI loop has stopped.");
            }
            // Work still queued when the loop stops never runs: the wait ends with an error instead of hanging.
            using (stopping.Token.Register(() => completion.TrySetException(new ObjectDisposedException(nameof(UiLoop), "The phone's UI loop stopped before the work ran."))))
            {
                return completion.Task.GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Posts the action to the loop after the delay.
        /// </summary>
        public void Schedule(TimeSpan delay, Action action)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (gate)
                {
                    timers.Remove(timer);
                }
                timer.Dispose();
                Post(action);
            });
            lock (gate)
            {
                if (stopped)
                {
                    timer.Dispose();
                    return;
                }
                timers.Add(timer);
            }
            timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Waits until nothing is queued or running on the loop. Work started elsewhere (a server call) is not seen.
        /// </summary>
        public bool WaitForIdle(TimeSpan timeout)
        {
            if (IsLoopThread)
            {
                throw new InvalidOperationException("The UI loop cannot wait for itself.");
            }
            var deadline = DateTime.UtcNow + timeout;
            lock (gate)
            {
                while (!idle && !stopped)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(gate, left))
                    {
                        return idle;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Waits until the loop has been idle for the quiet time in a row (so replies that arrive soon after are seen too).
        /// </summary>
        public bool WaitForSettled(TimeSpan quiet, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < deadline)
            {
                if (!WaitForIdle(deadline - DateTime.UtcNow))
                {
                    return false;
                }
                var before = FinishedCount;
                Thread.Sleep(quiet);
                lock (gate)
                {
                    if (idle && FinishedCount == before)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Dispose()
        {
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                foreach (var timer in timers)
                {
                    timer.Dispose();
                }
                timers.Clear();
                Monitor.PulseAll(gate);
            }
            if (!IsLoopThread)
            {
                thread.Join(TimeSpan.FromSeconds(5));
            }
            stopping.Cancel();
        }

        private bool TryPost(SendOrPostCallback callback, object state)
        {
            lock (gate)
            {
                if (stopped)
                {
                    return false;
                }
                queue.Enqueue((callback, state));
                idle = false;
                Monitor.PulseAll(gate);
                return true;
            }
        }

        private void RunLoop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Callback, object State) work = default;
                var drain = false;
                lock (gate)
                {
                    while (queue.Count == 0 && !drainPending && !stopped)
                    {
                        idle = true;
                        Monitor.PulseAll(gate);
                        Monitor.Wait(gate);
                    }
                    if (stopped)
                    {
                        idle = true;
                        Monitor.PulseAll(gate);
                        return;
                    }
                    idle = false;
                    if (queue.Count > 0)
                    {
                        work = queue.Dequeue();
                        drainPending = true;
                    }
                    else
                    {
                        drain = true;
                        drainPending = false;
                    }
                }
                try
                {
                    if (drain)
                    {
                        Drained?.Invoke();
                    }
                    else
                    {
                        work.Callback(work.State);
                    }
                }
                catch (Exception exception)
                {
                    try
                    {
                        UnhandledException?.Invoke(exception);
                    }
                    catch
                    {
                        // The report itself failed; the loop keeps going.
                    }
                }
                Interlocked.Increment(ref finishedCount);
            }
        }
    }
}
