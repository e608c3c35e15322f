/*
 * Declares an executor that reports a result of type A through success or error callbacks.
 */
using System;

namespace Assets.Vendor.LORVARELLib.Concurrent {
  public interface OtherThreadExecutor<A> {
    void execute(Act<A> onSuccess, Act<Exception> onError);
  }
}
