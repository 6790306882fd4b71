// Stand-in for a phone's main thread and for MAUI's platform layer, which plain net10.0 leaves unimplemented.
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Dispatching;

namespace Stubs.Platform
{
    /// <summary>
    /// The phone: one UI thread with a work queue (awaits on it resume on it), MAUI's dispatcher and
    /// MainThread posting to that queue, and the Essentials stand-ins of <see cref="PhoneApps"/> and <see cref="PhoneDevice"/>.
    /// </summary>
    public static class HeadlessPlatform
    {
        private static readonly TimeSpan QuietPeriod = TimeSpan.FromMilliseconds(100);
        private static readonly object _gate = new object();
        private static readonly Queue<Action> _queue = new Queue<Action>();
        private static readonly SynchronizationContext _context = new UiContext();
        private static Thread _thread;
        private static int _busy;
        private static long _finished;
        private static Exception _crash;
        private static int _poolBaseline;

        public static bool IsUiThread => Thread.CurrentThread == _thread;

        public static void Install()
        {
            lock (_gate)
            {
                if (_thread != null)
                {
                    return;
                }
                // Pool threads the caller's own host keeps busy (a test runner's) are not the app's work.
                _poolBaseline = Enumerable.Range(0, 5).Min(_ =>
                {
                    Thread.Sleep(10);
                    return PoolThreadsBusy();
                });
                _thread = new Thread(Loop) { IsBackground = true, Name = "phone UI" };
                _thread.Start();
            }
            // The phone is set to US English (the machine running it may have no locale at all).
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            Set(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => IsUiThread), (Action<Action>)Post);
            DispatcherProvider.SetCurrent(new UiDispatcher());
            var apps = new PhoneApps();
            var device = new PhoneDevice();
            Set(typeof(Launcher), "SetDefault", apps);
            Set(typeof(Browser), "SetDefault", apps);
            Set(typeof(PhoneDialer), "SetDefault", apps);
            Set(typeof(Clipboard), "SetDefault", apps);
            Set(typeof(Map), "SetDefault", apps);
            Set(typeof(WebAuthenticator), "SetDefault", apps);
            Set(typeof(AppInfo), "SetCurrent", device);
            Set(typeof(Geolocation), "SetDefault", device);
            Set(typeof(Geocoding), "SetCurrent", device);
            Set(typeof(Connectivity), "SetCurrent", device);
            Set(typeof(DeviceDisplay), "SetCurrent", device);
            Set(typeof(FileSystem), "SetCurrent", device);
            // ReactiveUI's phone platforms deliver command results on the UI thread; do the same where the app uses it.
            var scheduler = Type.GetType("System.Reactive.Concurrency.SynchronizationContextScheduler, System.Reactive");
            Type.GetType("ReactiveUI.RxApp, ReactiveUI")?.GetProperty("MainThreadScheduler").SetValue(null, Activator.CreateInstance(scheduler, _context));
        }

        /// <summary>Runs <paramref name="work"/> on the UI thread and waits for its result.</summary>
        public static T Run<T>(Func<Task<T>> work)
        {
            var result = new TaskCompletionSource<Task<T>>();
            Post(() =>
            {
                try
                {
                    result.SetResult(work());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task.Unwrap().GetAwaiter().GetResult();
        }

        public static void Run(Func<Task> work) => Run(async () =>
        {
            await work();
            return true;
        });

        /// <summary>
        /// Waits until for a quiet period the UI queue has been empty, no thread-pool work has run, no delayed dispatch
        /// has been pending and every started timer has ticked once; rethrows the first exception left unhandled on the UI thread.
        /// </summary>
        public static void Settle()
        {
            lock (_gate)
            {
                var finished = -1L;
                var quietSince = DateTime.UtcNow;
                while (true)
                {
                    if (_busy > 0 || _finished != finished || PoolBusy())
                    {
                        finished = _finished;
                        quietSince = DateTime.UtcNow;
                    }
                    else if (DateTime.UtcNow - quietSince >= QuietPeriod)
                    {
                        break;
                    }
                    Monitor.Wait(_gate, 10);
                }
                var crash = _crash;
                _crash = null;
                if (crash != null)
                {
                    ExceptionDispatchInfo.Throw(crash);
                }
            }
        }

        private static bool PoolBusy() => ThreadPool.PendingWorkItemCount > 0 || PoolThreadsBusy() > _poolBaseline;

        private static int PoolThreadsBusy()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available;
        }

        private static void Set(Type type, string setter, params object[] args) =>
            type.GetMethod(setter, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);

        private static void Post(Action action)
        {
            lock (_gate)
            {
                _queue.Enqueue(action);
                _busy++;
                Monitor.PulseAll(_gate);
            }
        }

        private static void Hold()
        {
            lock (_gate)
            {
                _busy++;
            }
        }

        private static void Release()
        {
            lock (_gate)
            {
                _busy--;
                _finished++;
                Monitor.PulseAll(_gate);
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            while (true)
            {
                Action action;
                lock (_gate)
                {
                    while (_queue.Count == 0)
                    {
                        Monitor.Wait(_gate);
                    }
                    action = _queue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[phone] unhandled exception on the UI thread: {e}");
                    lock (_gate)
                    {
                        _crash ??= e;
                    }
                }
                Release();
            }
        }

        /// <summary>
        /// Send is not overridden, so the base class runs a Send callback at once on the calling
        /// thread rather than on the UI thread.
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => HeadlessPlatform.Post(() => callback(state));

            /// <summary>
            /// Returns this context, where the base class returns a new plain context that posts to
            /// the thread pool, so copies still post to the UI queue.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
        }

        private sealed class UiDispatcher : IDispatcher, IDispatcherProvider
        {
            public bool IsDispatchRequired => !IsUiThread;

            /// <summary>
            /// Every thread, pool threads included, gets this dispatcher, where MAUI gives null on
            /// a thread that has none.
            /// </summary>
            public IDispatcher GetForCurrentThread() => this;

            public bool Dispatch(Action action)
            {
                Post(action);
                return true;
            }

            public bool DispatchDelayed(TimeSpan delay, Action action)
            {
                Hold();
                Task.Delay(delay).ContinueWith(_ =>
                {
                    Post(action);
                    Release();
                });
                return true;
            }

            public IDispatcherTimer CreateTimer() => new UiTimer();
        }

        private sealed class UiTimer : IDispatcherTimer
        {
            private Timer _timer;
            private bool _holdReleased = true;

            public TimeSpan Interval { get; set; }

            public bool IsRepeating { get; set; } = true;

            public bool IsRunning => _timer != null;

            public event EventHandler Tick;

            public void Start()
            {
                if (_timer != null)
                {
                    return;
                }
                _holdReleased = false;
                Hold();
                _timer = new Timer(_ => Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                _timer?.Dispose();
                _timer = null;
                ReleaseHold();
            }

            private void OnTick()
            {
                if (_timer == null)
                {
                    return;
                }
                if (!IsRepeating)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                Tick?.Invoke(this, EventArgs.Empty);
                ReleaseHold();
            }

            private void ReleaseHold()
            {
                if (!_holdReleased)
                {
                    _holdReleased = true;
                    Release();
                }
            }
        }
    }
}
