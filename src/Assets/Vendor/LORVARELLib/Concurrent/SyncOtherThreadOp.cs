/*
 * Blocks the calling thread until an OtherThreadExecutor reports a result or an error through its
 * callbacks, or until timeoutMs passes. It then rethrows the error or returns the result.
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
            executor.execute(a => {
                result = a;
                evt.Set();
            }, err => {
                completedException = err;
                evt.Set();
            });
            // The WaitOne return value is not checked. After a timeout with no callback, result is
            // whatever it already holds, which is default(A) on a fresh op.
            evt.WaitOne(timeoutMs);
            if (completedException != null) throw completedException;
            return result;
        }
    }
}
