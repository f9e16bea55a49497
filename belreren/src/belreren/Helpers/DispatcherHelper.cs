/*
 * Runs work on one captured WPF dispatcher from any thread. Work is either run inline when already
 * on that thread, queued, or run while the caller blocks until it finishes. Every entry point
 * first calls CheckUiDispatcher, which captures the calling thread's Dispatcher.CurrentDispatcher
 * if none is held, so Initialize should run on the UI thread first. Every method swallows all
 * exceptions; the async and value-returning ones then fall back to null or default.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace belreren.Helpers
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Shared by every method; Initialize or CheckUiDispatcher sets it, and Reset clears it.
        /// </summary>
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Runs action inline when the caller is on the dispatcher thread; otherwise it queues
        /// action at Normal priority and returns at once. An exception from the inline run is
        /// swallowed, while one from the queued run surfaces on the dispatcher.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            try
            {
                CheckUiDispatcher();
                if (UIDispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    UIDispatcher.BeginInvoke(action);
                }
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Always queues, even from the dispatcher thread, and discards the returned operation; ct
        /// can cancel it only while it is still pending.
        /// </summary>
        public static void BeginInvokeOnUI(Action action, DispatcherPriority priority, CancellationToken ct)
        {
            try
            {
                CheckUiDispatcher();
                UIDispatcher.InvokeAsync(action, priority, ct);
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Queues at Send, the highest priority, and returns null if capture or queuing threw, so
        /// callers must check before awaiting.
        /// </summary>
        public static DispatcherOperation RunAsyncOnUI(Action action)
        {
            try
            {
                CheckUiDispatcher();
                return UIDispatcher.BeginInvoke(action, DispatcherPriority.Send);
            }
            catch
            {
                //ignore
            }
            return null;
        }

        public static DispatcherOperation RunAsyncOnUI(Action action, DispatcherPriority priority)
        {
            try
            {
                CheckUiDispatcher();
                return UIDispatcher.BeginInvoke(action, priority);
            }
            catch
            {
                //ignore
            }
            return null;
        }

        public static DispatcherOperation InvokeAsyncOnUI(Action action)
        {
            try
            {
                CheckUiDispatcher();
                return UIDispatcher.InvokeAsync(action, DispatcherPriority.Normal, CancellationToken.None);
            }
            catch
            {
                //ignore
            }
            return null;
        }

        /// <summary>
        /// Blocks until action has run on the dispatcher thread, running it inline when already
        /// there. Exceptions from action are swallowed on both paths, since Invoke rethrows them to
        /// the caller.
        /// </summary>
        public static void CheckInvokeOnUI(Action action)
        {
            try
            {
                CheckUiDispatcher();
                if (UIDispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    UIDispatcher.Invoke(action);
                }
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Uses Send priority off-thread; whatever the dispatcher throws when ct cancels the wait
        /// is swallowed like any other exception.
        /// </summary>
        public static void CheckInvokeOnUI(Action action, CancellationToken ct)
        {
            try
            {
                CheckUiDispatcher();
                if (UIDispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    UIDispatcher.Invoke(action, DispatcherPriority.Send, ct);
                }
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Calls Invoke without a CheckAccess test; these overloads differ only in priority and
        /// cancellation.
        /// </summary>
        public static void InvokeOnUI(Action action)
        {
            try
            {
                CheckUiDispatcher();
                UIDispatcher.Invoke(action);
            }
            catch
            {
                //ignore
            }
        }

        public static void InvokeOnUI(Action action, DispatcherPriority priority)
        {
            try
            {
                CheckUiDispatcher();
                UIDispatcher.Invoke(action, priority, CancellationToken.None);
            }
            catch
            {
                //ignore
            }
        }

        public static void InvokeOnUI(Action action, CancellationToken ct)
        {
            try
            {
                CheckUiDispatcher();
                UIDispatcher.Invoke(action, DispatcherPriority.Send, ct);
            }
            catch
            {
                //ignore
            }
        }

        public static void InvokeOnUI(Action action, DispatcherPriority priority, CancellationToken ct)
        {
            try
            {
                CheckUiDispatcher();
                UIDispatcher.Invoke(action, priority, ct);
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Returns default(T) if anything throws, so a failed call yielding 0, false or null looks
        /// like a real result.
        /// </summary>
        public static T InvokeSynchronouslyOnUI<T>(Func<T> callback, DispatcherPriority priority,
            CancellationToken ct = default(CancellationToken))
        {
            try
            {
                CheckUiDispatcher();
                return UIDispatcher.CheckAccess()
                    ? callback()
                    : UIDispatcher.Invoke(callback, priority, ct);
            }
            catch
            {
                //ignore
            }

            return default(T);
        }

        /// <summary>
        /// Captures the dispatcher of whichever thread gets here first; on a worker thread that is
        /// a new dispatcher for that thread, not the UI one.
        /// </summary>
        private static void CheckUiDispatcher()
        {
            if (UIDispatcher == null)
            {
                UIDispatcher = Dispatcher.CurrentDispatcher;
            }
        }

        public static void Initialize()
        {
            // Keeps a capture whose thread is still alive, so later calls from other threads
            // cannot replace it; a dead thread's dispatcher is replaced by the caller's.
            if (UIDispatcher != null && UIDispatcher.Thread.IsAlive)
            {
                return;
            }
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// After this, the next call re-captures from the calling thread.
        /// </summary>
        public static void Reset()
        {
            UIDispatcher = null;
        }
    }
}
