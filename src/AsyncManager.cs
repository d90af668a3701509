/*
 * Runs callbacks and timers later, on whichever thread calls Process, while any thread may queue
 * work. Work is handed over through q under lockq, and timers through a linked list kept sorted by
 * due time under lockTimeQ. Process first runs the queue it already holds, then any due timers,
 * then swaps in the pending queue, and stops once the time budget is spent. Wrap turns an
 * AsyncCallback into one that queues the real call, so completions run inside Process. Initialize
 * must run once before any other static member, or Instance throws.
 */
using System;
using System.Collections.Generic;

namespace LiveSupport
{
    public class AsyncManager
    {
        /// <summary>
        /// lockq guards only q and lockTimeQ guards only the timer list, so queuing a callback
        /// never waits on timer insertion.
        /// </summary>
        protected AsyncManager()
        {

            q = new Queue<Callback>(); // callbacks
            leftQ = new Queue<Callback>();

            lockq = new Object();
            lockTimeQ = new Object();

            timedq = new Queue<Callback>();
        }
        /// <summary>
        /// Can be called from any thread; the callback runs only during a later Process call.
        /// </summary>
        public static void AddCallback(Callback callback)
        {
            Instance().DoAddCallback(callback);
        }
        private void DoAddCallback(Callback e)
        {
            Enqueue(e);
        }
        /// <summary>
        /// Throws until Initialize has run, so every public entry point fails fast when used too
        /// early.
        /// </summary>
        private static AsyncManager Instance()
        {
            AsyncManager res = instance;
            if (res == null) throw new Exception("not initialized");
            return res;
        }
        public static void Initialize()
        {
            // A second call throws rather than replacing the instance and dropping its queued
            // work.
            if (instance != null) throw new Exception("already initialized");
            instance = new AsyncManager();
        }
        private void LimitedReleasePush(Callback e)
        {
            leftQ.Enqueue(e);
        }
        /// <summary>
        /// Callbacks run synchronously on the caller's thread, so the host must call this
        /// repeatedly, for example from a loop or a timer.
        /// </summary>
        public static void Process(bool processNewQueue, TimeSpan timeout)
        {
            Instance().DoProcess(processNewQueue, timeout);
        }
        private void Enqueue(Callback e)
        {
            lock (lockq)
            {
                q.Enqueue(e);
            }
        }
        private void DoProcess(bool newProcess, TimeSpan timeout)
        {
            DateTime start = DateTime.Now;
            while (true)
            {
                // leftQ is read here without a lock because Enqueue only ever touches q.
                while (leftQ.Count > 0)
                {
                    leftQ.Dequeue()();

                    TimeSpan elapsed = DateTime.Now - start;
                    // Time is checked only after each callback, so one slow callback can overrun
                    // the budget. Callbacks not yet run stay in leftQ and run first on the next
                    // call. A callback that throws escapes Process, but it has already been
                    // dequeued, so it is not run again.
                    if (elapsed > timeout)
                    {
                        return;
                    }
                }


                // The drained leftQ is kept so it can become the new q, which reuses the two
                // queues as a double buffer.
                Queue<Callback> emptied = leftQ;

                if (timedq.Count == 0)
                {
                    // Timers are kept sorted by DueTicks, so processing stops at the first entry
                    // that is not yet due. The head is unlinked before Work runs, so a timer that
                    // throws is not run again; it is unlinked under lockTimeQ, as SetTimeout links.
                    while (headtimed != null && headtimed.DueTicks < DateTime.Now.Ticks)
                    {
                        TimerEntry due;
                        lock (lockTimeQ)
                        {
                            due = headtimed;
                            headtimed = headtimed.Next;
                            if (headtimed == null) tailtimed = null;
                        }


                        due.Work();

                        TimeSpan elapsed = DateTime.Now - start;
                        if (elapsed > timeout)
                        {
                            return;
                        }

                    }
                    lock (lockq)
                    {
                        if (q.Count == 0)
                        {
                            return;
                        }
                        // Swapping under lockq lets producers keep adding to a fresh empty queue
                        // while this thread runs the batch it took, without holding the lock.
                        leftQ = q;
                        q = emptied;
                    }
                    // if enough time then return
                    if (DateTime.Now - start > timeout)
                    {
                        return;
                    }
                }
                else
                {
                    leftQ = timedq;
                    timedq = emptied;
                }

                // When newProcess is false, the queue just swapped in is not run in this call; it
                // waits in leftQ and is drained first by the next call.
                if (!newProcess) break;
            }
        }


        public static void SetTimeout(TimeSpan timeout, Callback callback)
        {
            // The public overload takes (delay, callback) and passes them to the private one in
            // reverse order.
            Instance().SetTimeout(callback, timeout);
        }
        private void SetTimeout(Callback e, TimeSpan delay)
        {
            // A zero or negative delay gives a due time that has already passed, so the callback
            // runs on the next Process.
            DateTime dueTime = DateTime.Now + delay;

            long dueTicks = dueTime.Ticks;

            TimerEntry payload = new TimerEntry();
            payload.Work = e;
            payload.DueTicks = dueTicks;
            lock (this.lockTimeQ)
            {

                if (headtimed == null)
                {
                    tailtimed = headtimed = payload;
                }
                else if (dueTicks < headtimed.DueTicks)
                {
                    // The comparison is strict, so a timer due at the same tick as the head goes
                    // after it, which keeps equal timers in the order they were added.
                    payload.Next = headtimed;
                    headtimed = payload;
                }
                else if (dueTicks >= tailtimed.DueTicks)
                {
                    tailtimed.Next = payload;
                    tailtimed = payload;
                }
                else
                {

                    // Only reached when head <= dueTicks < tail, so some prev.Next has a later
                    // DueTicks before the tail. The loop returns before prev.Next can be null.
                    TimerEntry prev = headtimed;
                    // Example: with due times 10, 20, 30, adding 20 passes over 10 and the
                    // existing 20, then goes in before 30, giving 10, 20, 20 (new), 30.
                    for (; prev != null; prev = prev.Next)
                    {
                        if (dueTicks < prev.Next.DueTicks)
                        {
                            payload.Next = prev.Next;
                            prev.Next = payload;
                            return;
                        }
                    }

                    throw new Exception("logic error Q1");
                }
            }
        }
        Queue<Callback> q;
        Queue<Callback> leftQ;

        TimerEntry headtimed;
        TimerEntry tailtimed;

        public static void Uninitialize()
        {
        }
        /// <summary>
        /// The returned delegate may be invoked on a thread-pool thread; it only queues the work,
        /// and the user callback runs during Process.
        /// </summary>
        public static System.AsyncCallback Wrap(System.AsyncCallback callback)
        {
            return Instance().DoWrap(callback);
        }
        public static System.AsyncCallback Wrap(System.AsyncCallback callback, System.Action<Callback> callbackhandler)
        {
            return Instance().DoWrap(callback, callbackhandler);
        }
        public static System.AsyncCallback Wrap(System.AsyncCallback callback, ICallbackHandler callbackhandler)
        {
            return Instance().DoWrap(callback, callbackhandler);
        }
        public static System.AsyncCallback Wrap(System.AsyncCallback callback, System.Action<Exception> errhandler)
        {
            return Instance().DoWrap(callback, errhandler);
        }
        private System.AsyncCallback DoWrap(System.AsyncCallback e)
        {
            return DoWrap(e, (ICallbackHandler)null);
        }

        private System.AsyncCallback DoWrap(System.AsyncCallback e, System.Action<Callback> callbackhandler)
        {
            if (callbackhandler == null)
            {
                return DoWrap(e, (ICallbackHandler)null);
            }
            else
            {
                return DoWrap(e, new ActionCallbackHandler { action = callbackhandler });
            }
        }

        /// <summary>
        /// The handler decides how the call runs: it gets a Callback that invokes the original
        /// callback with the captured IAsyncResult. With no handler, the callback is called
        /// directly.
        /// </summary>
        private System.AsyncCallback DoWrap(System.AsyncCallback callback, ICallbackHandler callbackhandler)
        {

            return new System.AsyncCallback(delegate(System.IAsyncResult result)
            {
                Enqueue(delegate()
                {
                    if (callbackhandler == null) callback(result);
                    else callbackhandler.Execute(new Callback(delegate()
                    {
                        callback(result);
                    }));
                });
            });
            
        }
        private System.AsyncCallback DoWrap(System.AsyncCallback callback, System.Action<Exception> errhandler)
        {
            if (errhandler == null)
            {
                return DoWrap(callback, (ICallbackHandler)null);
            }
            else
            {
                return DoWrap(callback, new ErrorCallbackHandler { errorAction = errhandler });
            }
        }

        Object lockq;
        Object lockTimeQ;

        static AsyncManager instance;

        Queue<Callback> timedq;

        /// <summary>
        /// Passes the callback to the action, which decides whether and how to invoke it.
        /// </summary>
        private class ActionCallbackHandler : ICallbackHandler
        {
            public System.Action<Callback> action;
            public void Execute(Callback e)
            {
                action(e);
            }
        }
        /// <summary>
        /// Runs the callback and hands any exception to errorAction, so the exception does not
        /// propagate out of Process.
        /// </summary>
        private class ErrorCallbackHandler : ICallbackHandler
        {
            public System.Action<Exception> errorAction;
            public void Execute(Callback e)
            {
                try
                {
                    e();
                }
                catch (Exception e2)
                {
                    errorAction(e2);
                }
            }
        }

        /// <summary>
        /// A node in the singly linked timer list; DueTicks comes from local DateTime.Now ticks.
        /// </summary>
        private class TimerEntry
        {
            public Callback Work;
            public TimerEntry Next;
            public long DueTicks;
        }
    }
}
