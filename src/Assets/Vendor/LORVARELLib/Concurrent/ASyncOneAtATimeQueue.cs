/*
 * Runs asynchronous queries one at a time, in the order asked: the next query starts when the
 * previous one completes.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Concurrent {
  public class ASyncOneAtATimeQueue<P, R> {
    readonly string name;
    /// Starts the query for P and completes the promise with its result.
    readonly Act<P, Promise<R>> execute;
    readonly Queue<Tpl<P, FutureImpl<R>>> queue = new Queue<Tpl<P, FutureImpl<R>>>();
    bool running;

    public ASyncOneAtATimeQueue(string name, Act<P, Promise<R>> execute) {
      this.name = name;
      this.execute = execute;
    }

    public Future<R> query(P p) {
      var f = new FutureImpl<R>(name);
      lock (queue) {
        queue.Enqueue(F.t(p, f));
        if (running) return f;
        running = true;
      }
      next();
      return f;
    }

    void next() {
      Tpl<P, FutureImpl<R>> t;
      lock (queue) {
        if (queue.Count == 0) { running = false; return; }
        t = queue.Dequeue();
      }
      t._2.onComplete(_ => next());
      try { execute(t._1, t._2); }
      catch (Exception e) { t._2.tryCompleteError(e); }
    }
  }
}
