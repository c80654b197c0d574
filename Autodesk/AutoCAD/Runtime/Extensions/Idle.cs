using Autodesk.AutoCAD.ApplicationServices.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics.Extensions;

namespace Autodesk.AutoCAD.Runtime.Extensions
{
    /// <summary>
    /// An Idle that can be invoked immediately/deferred with or without repetition.
    /// <para>
    /// Check the docs for ramificaction.
    /// </para>
    /// </summary>
    public class Idle
    {
        private Action action;
        private Func<bool> func;
        /// <summary>
        /// Subscribing to Application.Idle keeps the instance reachable through the event until the
        /// handler detaches itself, so callers need not hold a reference.
        /// </summary>
        private Idle(Action action) { Assert.IsNotNull(action, nameof(action)); this.action = action; Application.Idle += idle; }
        private Idle(Func<bool> func) { Assert.IsNotNull(func, nameof(func)); this.func = func; Application.Idle += idle; } // AKA InvokeWhile
        /// <summary>
        /// Non-null only while a deferred action is running inside the idle handler.
        /// </summary>
        private static Idle current = null;
        private static object currentLock = new object();

        /// <summary>
        /// Invokes the action immediately if not deferred, otherwise defers until idle time (occurs during uninterrupted idle state, 
        /// eg. without handling user input, etc.)
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public static void Invoke(Action action, bool deferred = false)
        {
            Assert.IsNotNull(action, nameof(action));
            // A non-deferred call runs inline only while another deferred action is running. Any
            // other call, including deferred=false outside idle time, waits for the next Idle
            // event.
            lock (currentLock)
            {
                // Invoke immediately only when not already deferred and not deferred argument
                if (current != null && !deferred) { action(); return; }

                // Defer otherwise
                new Idle(action);
            }
        }

        /// <summary>
        /// Invokes the provided Func{bool} on each idle-time until it returns false (usually, check for an availble state each time and invoke the appropriate action.)
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public static void InvokeWhile(Func<bool> func, bool deferred = false)
        {
            Assert.IsNotNull(func, nameof(func));
            // The func never runs here; its first call is on the next Idle event.
            new Idle(func);
        }

        private void idle(object sender, EventArgs e)
        {
            // First, the deferred version (ie. a disposable action)...
            if (action != null)
            {
                // Detach before running so the action fires exactly once, even if it throws or
                // queues more idle work.
                Application.Idle -= idle;
                var a = action;
                action = null;
                // Marks a deferred action as in progress so nested non-deferred Invoke calls run
                // inline.
                current = this;
                try { a(); }
                finally { current = null; }
            }

            // Second, the staying version (ie. a Func that returns false to dissappear)...
            else if (func != null)
            {
                // If func throws, result stays false, so the func is removed and the exception
                // still propagates.
                var result = false;
                try { result = func(); }
                finally
                {
                    // Disappear if result==false
                    if (!result)
                    {
                        func = null;
                        Application.Idle -= idle;
                    }
                }
            }
        }

        /// <summary>
        /// 'DistinctIdle's are buffered actions that when invoked may or may not occur immediately but only once per batch.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public static class Distinct
        {
            /// <summary>
            /// Duplicates are found by delegate equality, meaning the same method on the same
            /// target.
            /// </summary>
            private static HashSet<Action> actions = new HashSet<Action>();

            /// <summary>
            /// Invokes the actions immediately or defers a distinctive action until idle time.
            /// <para>
            /// Check the docs for ramificaction.
            /// </para>
            /// </summary>
            public static bool Invoke(Action action)
            {
                Assert.IsNotNull(action, nameof(action));
                // A second call before the pending run returns false and schedules nothing.
                var added = actions.Add(action);
                // Inside a running deferred action, Idle.Invoke runs inline, so Remove and the
                // action run at once.
                if (added) Idle.Invoke(() => Remove(action));
                return added;
            }

            private static void Remove(Action action)
            {
                // Removed before running, so the action can queue itself again during its own run.
                actions.Remove(action);
                action();
            }
        }
    }
}
