/*
 * Blocks the calling thread until an OtherThreadExecutor reports a result or an error through its
 * callbacks, or until timeoutMs passes. It then rethrows the error or returns the result; a timeout
 * throws a TimeoutException.
 */
using System;
using System.Threading;

namespace Assets.Vendor.LORVARELLib.Concurrent
{
    public class SyncOtherThreadOp<A> {
        private readonly int timeoutMs;
        private readonly OtherThreadExecutor<A> executor;
        private readonly AutoResetEvent evt = new AutoResetEvent(false);

        private Exception completedException;
        private A result;

        public SyncOtherThreadOp(OtherThreadExecutor<A> executor, int timeoutMs = 1000) {
            this.executor = executor;
            this.timeoutMs = timeoutMs;
        }

        public A execute() {
            evt.Reset();
            completedException = null;
            executor.execute(a => {
                result = a;
                evt.Set();
            }, err => {
                completedException = err;
                evt.Set();
            });
            if (!evt.WaitOne(timeoutMs)) throw new TimeoutException();
            if (completedException != null) throw completedException;
            return result;
        }
    }
}
