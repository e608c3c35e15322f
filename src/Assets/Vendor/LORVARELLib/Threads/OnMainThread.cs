/*
 * Runs work on the engine's main thread: called there, at once; called from another thread, it is
 * queued and run from the ASync behaviour's next Update.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Threads {
  public static class OnMainThread {
    static readonly ConcurrentQueue<Act> queue = new ConcurrentQueue<Act>();
    static int mainThreadId = -1;

    public static bool isMainThread => Thread.CurrentThread.ManagedThreadId == mainThreadId;

    /// Call from the main thread.
    public static void init() {
      if (mainThreadId != -1) return;
      mainThreadId = Thread.CurrentThread.ManagedThreadId;
      ASync.init();
    }

    public static void run(Act act) {
      if (isMainThread) act();
      else queue.Enqueue(act);
    }

    internal static void runQueue() {
      while (queue.TryDequeue(out var act)) {
        try { act(); }
        catch (Exception e) { Log.error("Error in OnMainThread action", e); }
      }
    }
  }
}
